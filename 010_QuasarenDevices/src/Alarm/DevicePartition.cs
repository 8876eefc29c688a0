/*
 * Models one alarm-panel partition: it keeps the partition status in a struct, sends arm and
 * disarm requests to the alarm source by partition number, and exposes five inputs through a
 * dictionary built on first use. Each input is a nested class with a back reference to the
 * partition. Its IsOn getter compares a current status flag with a remembered flag stored on the
 * partition, returns ON only on a false-to-true change, and then stores the new value, so reading
 * IsOn changes state. The runtime objects are NonSerialized and are rebuilt on first use after
 * deserialization.
 */
using System;
using Quasaren.Common.Base;
using Quasaren.Common.Interfaces;
using Quasaren.Common.Interfaces.Devices.Alarm;
using System.Collections.Generic;
using Quasaren.Common.Enums.InputOutput;
using Quasaren.Common.Interfaces.InputOutput;
using Quasaren.Common.Structs.Devices.Alarm;
using Quasaren.Common.Interfaces.Devices;
using Quasaren.Common.Static;
using System.Xml.Serialization;


namespace Quasaren.Devices.Alarm
{
    [Serializable]
    public class DevicePartition : QuasarenObject, IDevicePartition, IInputElementList
    {
        /// <summary>
        /// Cache of the input objects, keyed by position and built once by GetInputsCollection. It
        /// holds its default null after binary deserialization, so the next call rebuilds it.
        /// </summary>
        [NonSerialized]
        Dictionary<int, IInputBaseElement> keyList = null;
        /// <summary>
        /// Remembered states, read and written only by the nested inputs' IsOn getters. Each holds
        /// the status seen at the last read, which is why a repeated read of an unchanged true
        /// status returns OFF. A change that starts and ends between two reads is never reported.
        /// </summary>
        [NonSerialized]
        public bool isInAlarm = false;
        [NonSerialized]
        public bool isInTamper = false;
        [NonSerialized]
        public bool isFault = false;
        [NonSerialized]
        public bool isInArmedState = false;
        [NonSerialized]
        public bool isDisarmed = false;
        /// <summary>
        /// The five input objects are created by InitInputs, not by the constructors, so they stay
        /// null until GetInputsCollection first runs.
        /// </summary>
        [NonSerialized]
        private Alarm alarm;
        [NonSerialized]
        private Tamper tamper;
        [NonSerialized]
        private Armed armed;
        [NonSerialized]
        private Disarmed disarmed;
        [NonSerialized]
        private Fault fault;

        //Valori necessari per configurazione partizioni
        DateTime configStamp;
        /// <summary>
        /// The alarm source that receives Arm and DisArm requests. It is not binary-serialized and
        /// its property is XmlIgnore'd, so it must be assigned again after loading.
        /// </summary>
        [NonSerialized]
        ISourceAlarmSystem sourceAlarmSystem;
        private IDevice owner;
        public StructPartition partitionData;

        /// <summary>
        /// Builds the dictionary on the first call and returns the same instance afterwards. Keys
        /// come from the running Count, so insertion order fixes them: alarm 0, armed 1, disarmed
        /// 2, fault 3, tamper 4. Reordering the Add calls renumbers the inputs for any caller that
        /// looks them up by key.
        /// </summary>
        public Dictionary<int, IInputBaseElement> GetInputsCollection()
        {
            if (keyList == null)
            {
                // If any of the five inputs is missing, all five are recreated, so the dictionary
                // never receives a null entry.
                if (alarm == null || tamper == null || armed == null || disarmed == null || fault == null) InitInputs();
                keyList = new Dictionary<int, IInputBaseElement>();

                keyList.Add(keyList.Count, alarm);
                keyList.Add(keyList.Count, armed);
                keyList.Add(keyList.Count, disarmed);
                keyList.Add(keyList.Count, fault);
                keyList.Add(keyList.Count, tamper);
            }

            return keyList;
        }

        void InitInputs()
        {
            // Every input gets this partition as its back reference and reads this partition's
            // status and flags, so all five report the same Id.
            alarm = new Alarm(this);
            tamper = new Tamper(this);
            armed = new Armed(this);
            disarmed = new Disarmed(this);
            fault = new Fault(this);
        }

        //ELEMENT IMPLEMENTATION
        public string NameElement
        {
            // For partition number 3 the result is text_partition, a space, then "3".
            get { return StaticTexts.text_partition + " " + partitionData.num.ToString(); }
        }

        public string DescriptionElement
        {
            get { return null; }
        }
        [XmlIgnore]
        public ISourceAlarmSystem SourceAlarmSystem
        {
            get { return sourceAlarmSystem; }
            set { sourceAlarmSystem = value; }
        }

        /// <summary>
        /// Returns true only when the source call returns without throwing. Any exception,
        /// including the NullReferenceException from an unset SourceAlarmSystem, is swallowed and
        /// reported as false. True means the request was sent; the partition status itself is not
        /// changed here.
        /// </summary>
        public bool Arm()
        {
            try
            {
                SourceAlarmSystem.ArmPartition(PartitionData.num);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Same pattern as Arm but calls DisarmPartition: false on any exception, true once the
        /// call returns.
        /// </summary>
        public bool DisArm()
        {

            try
            {
                SourceAlarmSystem.DisarmPartition(PartitionData.num);
                return true;
            }
            catch
            {
                return false;
            }

        }

        /// <summary>
        /// Counts entry delay and exit delay as armed, so a partition that is counting down reads
        /// true here. The Armed and Disarmed inputs look only at the armed flag and ignore the
        /// delays.
        /// </summary>
        public bool IsArmed
        {
            get
            {
                return (PartitionData.entryDelay || PartitionData.exitDelay || PartitionData.armed);
            }

        }

        public bool Hidden
        {
            get;
            set;
        }

        /// <summary>
        /// Set to the current time by both constructors and by the PartitionData setter. Writing
        /// the public partitionData field directly leaves it unchanged.
        /// </summary>
        public DateTime ConfigStamp
        {
            get { return configStamp; }
            set { configStamp = value; }
        }

        /// <summary>
        /// Gives serializers such as XmlSerializer the parameterless constructor they need. It
        /// chains to the three-argument form with no source, no owner and number 0.
        /// </summary>
        public DevicePartition()
            : this(null, null, 0)
        {
        }

        /// <summary>
        /// Only num is set on the struct, so Name and Description are copied from whatever its name
        /// and description fields already hold. No input objects are created here.
        /// </summary>
        public DevicePartition(ISourceAlarmSystem sourceAlarmSystem, IDevice devOwner, int num)
        {
            SourceAlarmSystem = sourceAlarmSystem;
            Owner = devOwner;
            partitionData.num = num;
            Name = partitionData.name;
            Description = partitionData.description;
            ConfigStamp = DateTime.Now;
        }

        /// <summary>
        /// Unlike the three-argument form, this sets the struct name before Name is copied from it,
        /// and it resets status to 0.
        /// </summary>
        public DevicePartition(ISourceAlarmSystem sourceAlarmSystem, IDevice devOwner, int num, string name)
        {
            SourceAlarmSystem = sourceAlarmSystem;
            Owner = devOwner;
            partitionData.num = num;
            partitionData.name = name;
            partitionData.status = 0;
            Name = partitionData.name;
            Description = partitionData.description;
            ConfigStamp = DateTime.Now;
        }

        /// <summary>
        /// The getter ignores the stored value and always reports visible. The setter still passes
        /// the value to the base class.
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
        /// The value is a struct, so the getter returns a copy. To change one field, read the whole
        /// value, modify it and assign it back; the assignment also refreshes ConfigStamp.
        /// </summary>
        public StructPartition PartitionData
        {
            get { return partitionData; }
            set
            {
                partitionData = value;
                ConfigStamp = DateTime.Now;
            }
        }

        #region InputClasses
        [Serializable]
        class Alarm : IInput_DSCPartitionAlarm
        {
            /// <summary>
            /// Back reference set by the one-argument constructor. With the parameterless
            /// constructor it stays null, and Id, IsOn and LastOnStamp then throw on use.
            /// </summary>
            public DevicePartition Partition { get; set; }

            public Alarm() { }
            public Alarm(DevicePartition _partition)
            {
                Partition = _partition;
            }

            public int Id
            {
                get { return Partition.PartitionData.num; }
            }
            /// <summary>
            /// Example: alarm active with isInAlarm false gives ON and sets the flag, and the next
            /// read gives OFF while the alarm stays active. Each read consumes the change, so when
            /// several callers poll this input, only the first one to read after the alarm starts
            /// sees ON.
            /// </summary>
            [XmlIgnore]
            public InputOutputState IsOn
            {
                get
                {
                    // When the alarm clears, the stored flag is reset below, so a later alarm
                    // fires again.
                    if (Partition.PartitionData.IsInAlarm() && Partition.isInAlarm != Partition.partitionData.IsInAlarm())
                    {
                        Partition.isInAlarm = Partition.partitionData.IsInAlarm();
                        return InputOutputState.ON;
                    }
                    Partition.isInAlarm = Partition.partitionData.IsInAlarm();
                    return InputOutputState.OFF;
                }

            }
            public DateTime LastOnStamp
            {
                // The stamp comes from the partition data and is not recorded when IsOn returns
                // ON.
                get { return Partition.PartitionData.LastAlarmStamp; }
            }


            public string NameElement
            {
                get { return StaticTexts.text_alarm; }
            }

            public string DescriptionElement
            {
                get { return null; }
            }

        }

        [Serializable]
        class Tamper : IInput_DSCPartitionTamper
        {
            public DevicePartition Partition { get; set; }

            public Tamper() { }
            public Tamper(DevicePartition _partition)
            {
                Partition = _partition;
            }

            public int Id
            {
                get { return Partition.PartitionData.num; }
            }

            public InputOutputState IsOn
            {
                get
                {
                    // Same one-shot rule as Alarm; isInTamper is reset when tamper clears, so a
                    // later tamper fires again.
                    if (Partition.PartitionData.tamper && Partition.isInTamper != Partition.partitionData.tamper)
                    {
                        Partition.isInTamper = Partition.partitionData.tamper;
                        return InputOutputState.ON;
                    }
                    Partition.isInTamper = Partition.partitionData.tamper;
                    return InputOutputState.OFF;
                }

            }
            public DateTime LastOnStamp
            {
                get { return Partition.PartitionData.LastTamperStamp; }
            }


            public string NameElement
            {
                get { return StaticTexts.text_tamper; }
            }

            public string DescriptionElement
            {
                get { return null; }
            }

        }

        [Serializable]
        class Armed : IInput_DSCPartitionArmed
        {
            public DevicePartition Partition { get; set; }

            public Armed() { }
            public Armed(DevicePartition _partition)
            {
                Partition = _partition;
            }

            public int Id
            {
                get { return Partition.PartitionData.num; }
            }
            [XmlIgnore]
            public InputOutputState IsOn
            {
                // Armed and Disarmed keep separate remembered flags. A change from disarmed to
                // armed fires this input, and the change back fires Disarmed, provided each input
                // was read while the previous state held.
                get
                {
                    // Fires once when armed becomes true; the flag is cleared on disarm, so
                    // re-arming fires again.
                    if (Partition.PartitionData.armed && Partition.isInArmedState != Partition.partitionData.armed)
                    {
                        Partition.isInArmedState = Partition.partitionData.armed;
                        return InputOutputState.ON;
                    }
                    Partition.isInArmedState = Partition.partitionData.armed;
                    return InputOutputState.OFF;
                }

            }
            public DateTime LastOnStamp
            {
                get { return Partition.PartitionData.LastArmedStamp; }
            }


            public string NameElement 
            {
                get { return StaticTexts.text_arm; }
            }

            public string DescriptionElement 
            {
                get { return null; }
            }

        }

        [Serializable]
        class Disarmed : IInput_DSCPartitionDisarmed
        {
            public DevicePartition Partition { get; set; }

            public Disarmed() { }
            public Disarmed(DevicePartition _partition)
            {
                Partition = _partition;
            }

            public int Id
            {
                get { return Partition.PartitionData.num; }
            }
            [XmlIgnore]
            public InputOutputState IsOn
            {
                get
                {
                    // Because isDisarmed starts false, the first read on a partition that is not
                    // armed returns ON even without an earlier arm. After that it returns OFF
                    // until a read sees the partition armed and a later read sees it disarmed
                    // again.
                    if (Partition.PartitionData.armed == false && Partition.isDisarmed != !Partition.partitionData.armed)
                    {
                        Partition.isDisarmed = !Partition.partitionData.armed;
                        return InputOutputState.ON;
                    }
                    Partition.isDisarmed = !Partition.partitionData.armed;
                    return InputOutputState.OFF;
                }

            }
            public DateTime LastOnStamp
            {
                get { return Partition.PartitionData.LastDisarmedStamp; }
            }


            public string NameElement
            {
                get { return StaticTexts.text_disarm; }
            }

            public string DescriptionElement
            {
                get { return null; }
            }

        }

        [Serializable]
        class Fault : IInput_DSCPartitionFault
        {
            public DevicePartition Partition { get; set; }

            public Fault() { }
            public Fault(DevicePartition _partition)
            {
                Partition = _partition;
            }

            public int Id
            {
                get { return Partition.PartitionData.num; }
            }
            [XmlIgnore]
            public InputOutputState IsOn
            {
                get
                {
                    // Same edge rule applied to the fault flag. Fault and tamper are tracked
                    // separately here, unlike DeviceZone, where a fault also drives the tamper
                    // input.
                    if (Partition.PartitionData.fault && Partition.isFault != Partition.partitionData.fault)
                    {
                        Partition.isFault = Partition.partitionData.fault;
                        return InputOutputState.ON;
                    }
                    Partition.isFault = Partition.partitionData.fault;
                    return InputOutputState.OFF;
                }

            }
            public DateTime LastOnStamp
            {
                get { return Partition.PartitionData.LastFaultStamp; }
            }


            public string NameElement 
            {
                get { return StaticTexts.text_fault; }
            }

            public string DescriptionElement 
            {
                get { return null; }
            }

        }
        #endregion
    }
}
