/*
 * Groups an alarm panel's zones under the name "Zones", storing the zone list and the alarm-system
 * source passed to the constructor. Its open and close initialisation hooks return empty strings
 * and do nothing else.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Quasaren.Common.Base;
using Quasaren.Common.Enums;
using Quasaren.Common.Interfaces;
using Quasaren.Common.Interfaces.Devices;
using Quasaren.Common.Interfaces.Devices.Alarm;
using System.Windows.Forms;
using Quasaren.Common.Structs;
using Quasaren.Common.Structs.Devices.Alarm;

namespace Quasaren.Devices.Alarm
{
    [Serializable]
    public class DeviceZoneCollection : QuasarenObject, IDeviceZoneCollection
    {
        /// <summary>
        /// Marked NonSerialized, so the source is lost on binary deserialization and must be
        /// assigned again.
        /// </summary>
        [NonSerialized] private ISourceAlarmSystem sourceAlarmSystem;
        private List<IDeviceZone> deviceZoneList = new List<IDeviceZone>();

        public DeviceZoneCollection() : this(null) { }
        public DeviceZoneCollection(ISourceAlarmSystem sourceAlarmSystem)
        {
            SourceAlarmSystem = sourceAlarmSystem;
            Name = "Zones";
        }

        /// <summary>
        /// Starts as an empty list. The setter replaces it wholesale, and XmlIgnore keeps it out of
        /// XML serialization.
        /// </summary>
        [XmlIgnore]
        public List<IDeviceZone> DeviceZoneList
        {
            get
            {
                return deviceZoneList;
            }
            set
            {
                deviceZoneList = value;
            }
        }
        [XmlIgnore]
        public ISourceAlarmSystem SourceAlarmSystem
        {
            get
            {
                return sourceAlarmSystem;
            }
            set
            {
                sourceAlarmSystem = value;
            }
        }
        public override string OpenInit(ICmd cmd)
        {
            return "";
        }
        public override string CloseInit(ICmd cmd)
        {
            return "";
        }
    }
}
