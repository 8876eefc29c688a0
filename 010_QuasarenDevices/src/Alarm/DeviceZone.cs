/*
 * Models one alarm-panel zone: it keeps the zone status in a struct, sends bypass and unbypass
 * requests to the alarm source by zone number, and exposes alarm, open and tamper inputs through a
 * dictionary built on first use. The inputs are nested classes with a back reference to the zone.
 * Like the partition inputs, they report ON only on a false-to-true change, comparing the status
 * with a remembered flag stored on the zone. Unlike DevicePartition, the input objects are created
 * in the constructors and again in OpenInit.
 */
using System;
using Quasaren.Common.Base;
using Quasaren.Common.Interfaces.InputOutput;
using Quasaren.Common.Interfaces.Devices.Alarm;
using System.Collections.Generic;
using Quasaren.Common.Enums.InputOutput;
using Quasaren.Common.Static;
using System.Xml.Serialization;
using Quasaren.Devices.Camera;
using Quasaren.Common.Structs.Devices.Alarm;
using Quasaren.Common.Interfaces;
using Quasaren.Common.Interfaces.Devices;


namespace Quasaren.Devices.Alarm
{
    [Serializable]
    public class DeviceZone : QuasarenObject, IInputElementList, IDeviceZone
    {

        /// <summary>
        /// Built once by GetInputsCollection. A later InitInputs replaces the input fields but not
        /// the entries already in this dictionary, which keep referring to the earlier objects. The
        /// remembered flags live on the zone, so the old and new objects give the same results.
        /// </summary>
        [NonSerialized]
        Dictionary<int, IInputBaseElement> keyList = null;
        [NonSerialized]
        public bool isInAlarm = false;
        [NonSerialized]
        public bool isInTamper = false;
        [NonSerialized]
        public bool isOpen = false;
        [NonSerialized]
        private Alarm alarm;
        [NonSerialized]
        private Tamper tamper;
        [NonSerialized]
        private Open open;


        [NonSerialized]
        ISourceAlarmSystem sourceAlarmSystem;
        DateTime configStamp;
        private IDevice owner;
        public StructZone zoneData;


        public Dictionary<int, IInputBaseElement> GetInputsCollection()
        {
            if (keyList == null)
            {
                // Keys follow insertion order: alarm 0, open 1, tamper 2. The null check covers a
                // deserialized zone, whose NonSerialized inputs stay null until OpenInit or this
                // call recreates them.
                if (alarm == null || tamper == null || open == null) InitInputs();
                keyList = new Dictionary<int, IInputBaseElement>();

                keyList.Add(keyList.Count, alarm);
                keyList.Add(keyList.Count, open);
                keyList.Add(keyList.Count, tamper);
            }

            return keyList;
        }
        public string NameElement
        {
            get { return StaticTexts.text_zone + " " + zoneData.num.ToString(); }
        }

        public string DescriptionElement
        {
            get { return null; }
        }

        void InitInputs()
        {
            alarm = new Alarm(this);
            open = new Open(this);
            tamper = new Tamper(this);
        }

        /// <summary>
        /// True when either the tamper flag or the fault flag is set. The Tamper input below
        /// therefore also fires for a zone fault, while its LastOnStamp still reports the tamper
        /// stamp.
        /// </summary>
        public bool IsFaultOrTamper
        {
            get
            {
                int res;
                if (zoneData.tamper == false && zoneData.fault == false)
                    res = 0;
                else res = 1;

                return res != 0;
            }
        }
        [XmlIgnore]
        public ISourceAlarmSystem SourceAlarmSystem
        {
            get { return sourceAlarmSystem; }
            set { sourceAlarmSystem = value; }
        }

        public DateTime ConfigStamp
        {
            get { return configStamp; }
            set { configStamp = value; }
        }
        /// <summary>
        /// Returns true when BypassZone returns without throwing. Any exception, including one from
        /// an unset SourceAlarmSystem, yields false.
        /// </summary>
        public bool Bypass()
        {
            try
            {
                SourceAlarmSystem.BypassZone(zoneData.num);
                return true;
            }
            catch
            {
                return false;
            }

        }

        /// <summary>
        /// Same pattern as Bypass, using UnBypassZone.
        /// </summary>
        public bool UnBypass()
        {
            try
            {
                SourceAlarmSystem.UnBypassZone(zoneData.num);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Parameterless form for serializers. It chains to the three-argument constructor with no
        /// source, no owner and zone 0.
        /// </summary>
        public DeviceZone()
            : this(null, null, 0)
        {
        }

        /// <summary>
        /// Name and Description are copied from struct fields that this constructor does not set.
        /// </summary>
        public DeviceZone(ISourceAlarmSystem sourceAlarmSystem, IDevice devOwner, int num)
        {
            SourceAlarmSystem = sourceAlarmSystem;
            owner = devOwner;
            zoneData.num = num;
            Name = zoneData.name;
            Description = zoneData.description;
            ConfigStamp = DateTime.Now;
            InitInputs();
        }

        /// <summary>
        /// Sets the struct name before copying it and sets status to 1, where the matching
        /// DevicePartition constructor sets status 0.
        /// </summary>
        public DeviceZone(ISourceAlarmSystem sourceAlarmSystem, IDevice devOwner, int num, string name)
        {
            SourceAlarmSystem = sourceAlarmSystem;
            owner = devOwner;
            zoneData.num = num;
            zoneData.name = name;
            zoneData.status = 1;
            Name = zoneData.name;
            Description = zoneData.description;
            ConfigStamp = DateTime.Now;
            InitInputs();
        }

        public bool Hidden
        {
            get;
            set;
        }

        /// <summary>
        /// Always reports visible, whatever value was stored through the setter.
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

        /// <summary>
        /// The setter refreshes ConfigStamp. Direct writes to the public zoneData field do not.
        /// </summary>
        public StructZone ZoneData
        {
            get { return zoneData; }
            set
            {
                zoneData = value;
                ConfigStamp = DateTime.Now;
            }
        }

        /// <summary>
        /// Recreates the three input objects, which restores them after deserialization.
        /// </summary>
        public override string OpenInit(ICmd cmd)
        {
            InitInputs();
            return "";
        }

        public override string CloseInit(ICmd cmd)
        {
            return "";
        }

        #region InputClasses
        [Serializable]
        class Alarm : IInput_DSCZoneAlarm
        {
            /// <summary>
            /// Back reference to the zone. It is null with the parameterless constructor, and every
            /// member then throws.
            /// </summary>
            public DeviceZone Zone { get; set; }

            public Alarm() { }
            public Alarm(DeviceZone _zone)
            {
                Zone = _zone;
            }

            /// <summary>
            /// Edge-triggered: returns ON only on the first read after the alarm is set; isInAlarm
            /// is set back to false once the alarm clears, so a later alarm fires again.
            /// </summary>
            public InputOutputState IsOn
            {
                get
                {
                    if (Zone.zoneData.alarm && Zone.isInAlarm != Zone.zoneData.alarm)
                    {
                        Zone.isInAlarm = Zone.zoneData.alarm;
                        return InputOutputState.ON; 
                    }
                    else
                    {
                        Zone.isInAlarm = Zone.zoneData.alarm;
                        return InputOutputState.OFF;
                    }
                }
                    
            }
            public DateTime LastOnStamp
            {
                get { return Zone.zoneData.LastAlarmStamp; }
            }

            public string NameElement
            {
                get { return StaticTexts.text_alarm; }
            }

            public string DescriptionElement
            {
                get { return null; }
            }

            public int Id { get { return Zone.zoneData.num; } }
        }

        [Serializable]
        class Tamper : IInput_DSCZoneTamper
        {
            public DeviceZone Zone { get; set; }

            public Tamper() { }
            public Tamper(DeviceZone _zone)
            {
                Zone = _zone;
            }

            /// <summary>
            /// Example: fault true and tamper false make IsFaultOrTamper true, and with isInTamper
            /// false the read gives ON. If the fault then clears while tamper is set, the value
            /// stays true and no new ON fires. Only when both clear is the flag reset.
            /// </summary>
            public InputOutputState IsOn
            {
                get
                {
                    if (Zone.IsFaultOrTamper && Zone.isInTamper != Zone.IsFaultOrTamper)
                    {
                        Zone.isInTamper = Zone.IsFaultOrTamper;
                        return InputOutputState.ON;
                    }

                    Zone.isInTamper = Zone.IsFaultOrTamper;
                    return InputOutputState.OFF;
                }
            }

            public DateTime LastOnStamp
            {
                get { return Zone.zoneData.LastTamperStamp; }
            }

            public string NameElement
            {
                get { return StaticTexts.text_tamper; }
            }

            public string DescriptionElement
            {
                get { return null; }
            }

            public int Id { get { return Zone.zoneData.num; } }
        }

        [Serializable]
        class Open : IInput_DSCZoneOpen
        {
            public DeviceZone Zone { get; set; }

            public Open() { }
            public Open(DeviceZone _zone)
            {
                Zone = _zone;
            }

            /// <summary>
            /// Same one-shot rule: opening fires once, and closing and reopening fires again.
            /// </summary>
            public InputOutputState IsOn
            {
                get
                {
                    if (Zone.zoneData.open && Zone.isOpen != Zone.zoneData.open)
                    {
                        Zone.isOpen = Zone.zoneData.open;
                        return InputOutputState.ON;
                    }
                    Zone.isOpen = Zone.zoneData.open;
                    return InputOutputState.OFF;
                }
            }

            public DateTime LastOnStamp
            {
                // The stamp comes from the zone data and is not recorded by this getter.
                get { return Zone.zoneData.LastOpenStamp; }
            }

            public string NameElement
            {
                get { return StaticTexts.text_zoneOpened; }
            }

            public string DescriptionElement
            {
                get { return null; }
            }

            /// <summary>
            /// All three inputs return the zone number, so they are told apart only by their
            /// dictionary key.
            /// </summary>
            public int Id { get { return Zone.zoneData.num; } }

        }

        #endregion
    }
}
