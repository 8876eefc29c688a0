/*
 * Represents one numbered output of an alarm panel: its on/off flag, hidden and connected flags, a
 * configuration timestamp, and links to the owning device and to the alarm-system source that
 * carries out commands. Both constructors set the name, an empty description, the number and a
 * ConfigStamp equal to the creation time. Set passes the output number to the source's
 * ChangeOutputState and reports whether that call threw.
 */
using System;
using System.Xml.Serialization;
using Quasaren.Common.Base;
using Quasaren.Common.Interfaces;
using Quasaren.Common.Interfaces.Devices;
using Quasaren.Common.Interfaces.Devices.Alarm;
using Quasaren.Common.Enums;

namespace Quasaren.Devices.Alarm
{
    [Serializable]
    public class DeviceOutput : QuasarenObject, IDeviceOutput
    {
        /// <summary>
        /// Marked NonSerialized, so an output restored by binary deserialization has no source
        /// until one is assigned again. The property below is also XmlIgnore.
        /// </summary>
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
        bool isOn = false;

        private DateTime configStamp;
        public int Num { get; set; }
        /// <summary>
        /// This parameterless form, as serializers use, gives no source, no owner, number 0 and the
        /// name "Relay 0".
        /// </summary>
        public DeviceOutput() : this(null, null, 0) { }
        public DeviceOutput(ISourceAlarmSystem sourceAlarmSystem, IDevice devOwner, int num)
        {
            SourceAlarmSystem = sourceAlarmSystem;
            owner = devOwner;
            Name = "Relay " + num;
            Description = "";
            ConfigStamp = DateTime.Now;
            Num = num;
        }

        public DeviceOutput(ISourceAlarmSystem sourceAlarmSystem, IDevice devOwner, int num, string name)
        {
            owner = devOwner;
            SourceAlarmSystem = sourceAlarmSystem;
            Name = name;
            Description = "";
            ConfigStamp = DateTime.Now;
            Num = num;
        }

        public bool Hidden { get; set; }
        public DateTime ConfigStamp
        {
            get
            {
                return configStamp;
            }
            set
            {
                configStamp = value;
            }
        }
        /// <summary>
        /// Reads always report true, whatever was written, while writes are still handed to the
        /// base class.
        /// </summary>
        public override bool Visible
        {
            get
            {
                return true;
            }
            set
            {
                base.Visible = value;
            }
        }
        private IDevice owner;
        [XmlIgnore]
        public IDevice Owner
        {
            get
            {
                return owner;
            }
            set
            {
                owner = value;
            }
        }
        public bool Connected { get; set; }
        public bool IsOn
        {
            get
            {
                return isOn;
            }
            set
            {
                isOn = value;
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


        /// <summary>
        /// Any exception from the call is swallowed and turned into false, including the one raised
        /// when SourceAlarmSystem is null. True only means the call returned.
        /// </summary>
        public bool Set(bool state)
        {
            try
            {
                SourceAlarmSystem.ChangeOutputState(1, Num);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
