using System;
using System.Collections.Generic;

using Control;
using Quasaren.Globalizator;

using Quasaren.Common;
using Quasaren.Common.Base;
using Quasaren.Common.Base.License;
using Quasaren.Common.Base.IO;
using Quasaren.Common.States;
using Quasaren.Common.Enums;
using Quasaren.Common.Enums.Devices;
using Quasaren.Common.Interfaces.Devices;
using Quasaren.Common.Interfaces.Ext;
using Quasaren.Common.Static;
using Seldelor.Utilities.Converter;

using RTP;
using RtspServer;

using Quasaren.Forms.NBase_GUI.Forms;
using System.Windows.Forms;
using Quasaren.Common.Forms;
using VSS.Common.Keys;
using Quasaren.Common.EventService.Defs;
using Quasaren.Common.EventService;
using Quasaren.Common.Event;
using Quasaren.Common.Event.Defs;
using Quasaren.Common.Base.Stamps;
using Quasaren.Common.Base.Senders;

using Quasaren.Common.Base.Position;
using Quasaren.Common.Base.Store;
using NRecorder.Helpers;

namespace Quasaren.Devices
{
    public class DevDVR : DeviceIP
    {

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
