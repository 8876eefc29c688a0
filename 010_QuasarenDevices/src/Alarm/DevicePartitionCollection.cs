/*
 * Holds the partitions of one alarm source in a list, together with that source, under the name
 * "Partitions". Both properties are XmlIgnore'd, so XML serialization carries neither of them.
 */
using System;
using Quasaren.Common.Base;
using Quasaren.Common.Static;
using Quasaren.Common.Interfaces.Devices.Alarm;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Quasaren.Devices.Alarm
{
    [Serializable]
    public class DevicePartitionCollection : QuasarenObject, IDevicePartitionCollection
    {
        [NonSerialized]
        ISourceAlarmSystem sourceAlarmSystem;

        [XmlIgnore]
        public List<IDevicePartition> DevicePartitionList
        {
            get { return devicePartitionList; }
            set { devicePartitionList = value; }
        }
        [XmlIgnore]
        public ISourceAlarmSystem SourceAlarmSystem
        {
            get { return sourceAlarmSystem; }
            set { sourceAlarmSystem = value; }
        }

        public DevicePartitionCollection()
            : this(null)
        {
        }

        /// <summary>
        /// The initializer runs before either constructor body, so the list starts empty and
        /// non-null. The setter accepts any list, including null.
        /// </summary>
        private List<IDevicePartition> devicePartitionList = new List<IDevicePartition>();

        public DevicePartitionCollection(ISourceAlarmSystem sourceAlarmSystem)
        {
            SourceAlarmSystem = sourceAlarmSystem;
            Name = "Partitions";
        }
    }
}
