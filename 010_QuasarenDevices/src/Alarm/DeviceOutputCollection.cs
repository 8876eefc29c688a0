/*
 * Groups the outputs of an alarm panel under the name "Outputs", holding the output list and a
 * link to the alarm-system source. It only stores them and adds no behaviour of its own.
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
    public class DeviceOutputCollection : QuasarenObject, IDeviceOutputCollection
    {
        [NonSerialized] private ISourceAlarmSystem sourceAlarmSystem;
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

        /// <summary>
        /// Starts as an empty list rather than null. The setter swaps in a whole new list, and the
        /// property is XmlIgnore, so XML serialization does not write it.
        /// </summary>
        private List<IDeviceOutput> deviceOutputList = new List<IDeviceOutput>();
        [XmlIgnore]
        public List<IDeviceOutput> DeviceOutputList
        {
            get
            {
                return deviceOutputList;
            }
            set
            {
                deviceOutputList = value;
            }
        }
        public DeviceOutputCollection() : this(null) { }
        public DeviceOutputCollection(ISourceAlarmSystem sourceAlarmSystem)
        {
            Name = "Outputs";
            SourceAlarmSystem = sourceAlarmSystem;
        }
    }
}
