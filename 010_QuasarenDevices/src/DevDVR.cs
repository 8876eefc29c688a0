/*
 * Device type derived from DeviceIP whose Channels property and InitDevice both throw an exception
 * when used.
 */
using System;
using System.Collections.Generic;

using Quasaren.Globalizator;

using Quasaren.Common;
using Quasaren.Common.Base;
using Quasaren.Common.Enums;
using Quasaren.Common.Enums.Devices;
using Quasaren.Common.Interfaces.Devices;
using Quasaren.Common.Static;


using Quasaren.Forms.NBase_GUI.Forms;
using System.Windows.Forms;


namespace Quasaren.Devices
{
    public class DevDVR : DeviceIP
    {

        /// <summary>
        /// XmlIgnore keeps XmlSerializer from reading this getter, which would throw during
        /// serialization.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public override List<IChannel> Channels
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public override Common.Enums.ReturnCode InitDevice()
        {
            throw new Exception("The method or operation is not implemented.");
        }
    }
}
