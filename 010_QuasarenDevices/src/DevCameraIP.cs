/*
 * IP camera device built on DeviceIP that supplies the two abstract Device members, the channel
 * list and device initialization.
 */
using Quasaren.Common;
using Quasaren.Common.Base;
using Quasaren.Common.Base.Accounts;
using Quasaren.Common.Base.DataStream;
using Quasaren.Common.Base.Devices;
using Quasaren.Common.Base.Events.Device;
using Quasaren.Common.Enums;
using Quasaren.Common.Enums.Devices;
using Quasaren.Common.Enums.LogSystem;
using Quasaren.Common.Enums.WatchDog;
using Quasaren.Common.Interfaces;
using Quasaren.Common.Interfaces.Devices;
using Quasaren.Common.Static;
using Quasaren.Net.NvRTP.Rtp;
using Quasaren.Net.RtspServer;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Quasaren.Devices
{
    public class DevCameraIP : DeviceIP
    {
        [XmlIgnore]
        public override List<IChannel> Channels
        {
            get
            {
                throw new System.Exception("The method or operation is not implemented.");
            }
        }
        public override ReturnCode InitDevice()
        {
            throw new System.Exception("The method or operation is not implemented.");
        }
    }
}
