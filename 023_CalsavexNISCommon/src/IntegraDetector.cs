using Logs;
using Logs.Enum;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Represents a detector for Satel integra installations
    /// </summary>
    [Serializable]
    public class IntegraDetector : Detector
    {
        /// <summary>
        /// Gets the name that will be displayed in the frontend, including the zone number
        /// </summary>
        public override string DisplayName { get { return $"{Name} | {DetectorNb}"; } }

        /// <summary>
        /// Gets or sets the type of reaction
        /// </summary>
        public int ReactionType { get; set; }


        /// <summary>
        /// These four flags are not serialized, so after deserialization they all start false until
        /// the panel reports again.
        /// </summary>
        [NonSerialized, XmlIgnore]
        public bool alarm;
        [NonSerialized, XmlIgnore]
        public bool alarmMemory;
        [NonSerialized, XmlIgnore]
        public bool alarmTamper;
        [NonSerialized, XmlIgnore]
        public bool alarmTamperMemory;


        /// <summary>
        /// Default constructor
        /// </summary>
        public IntegraDetector()
        {
        }

        /// <summary>
        /// Constructor that sets the values
        /// </summary>
        /// <param name="name">the detector name</param>
        /// <param name="parentId">the parent id</param>
        /// <param name="detectorNb">the detector number</param>
        /// <param name="partitionNb">the partition number</param>
        public IntegraDetector(string name, long parentId, int detectorNb, int partitionNb) : base(name, parentId, detectorNb)
        {
            // The partition number is set after the base constructor has run.
            this.PartitionNb = partitionNb;
        }

        /// <summary>
        /// the possible states
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                // The subclass states come first, followed by every base state; duplicates in the
                // base list are kept as they are.
                List<State> base2 = new List<State>() { State.openToLong, State.masked };
                var b = base.PossibleStates;
                base2.AddRange(b);
                return base2;
            }
        }

        /// <summary>
        /// Updates one stored flag per call and returns the combined state; unknown command types
        /// change nothing but still return the current combined result.
        /// </summary>
        internal bool CheckIfInAlarm(bool val, byte cmdType)
        {
            switch (cmdType)
            {
                case 0x02: // Zone violation
                    alarm = val;
                    break;
                case 0x03: // Tamper alarm
                    alarmTamper = val;
                    break;
                case 0x04: // Zone violation memory
                    alarmMemory = val;
                    break;
                case 0x05: // Tamper alarm memory
                    alarmTamperMemory = val;
                    break;
            }

            // The result is true while any of the four flags is set, so clearing one flag keeps
            // the zone in alarm until the other three are also false.
            return alarm || alarmTamper || alarmMemory || alarmTamperMemory;
        }

        /// <summary>
        /// Execute a command of the class Order
        /// </summary>
        /// <param name="order">the command</param>
        internal override void DoCommand(Order order)
        {
            IntegraEthn integra = AppObjects.Instance.GetAppObjectById(ParentId) as IntegraEthn;
            // While the partition is armed no command reaches the panel; the refusal is only
            // written to the log, so the caller gets no exception or return value.
            if (!HasActive(State.armed))
            {
                // If the parent is missing or not an IntegraEthn, bypass and unbypass are silently
                // ignored.
                if (integra != null)
                {
                    switch (order.Kind)
                    {
                        case OrderKind.bypass:
                            integra.BypassZone(DetectorNb);
                            break;
                        case OrderKind.unbypass:
                            integra.UnbypassZone(DetectorNb);
                            break;
                    }
                }
            }
            else
            {
                switch (order.Kind)
                {
                    case OrderKind.bypass:
                        Kernel.Instance.AddLog(new DeviceLog(LogType.Any, this, Name, Translation.dictionary.Instance["The operation bypass is not available for armed partion. Before bypass, disarm partition"], DateTime.Now, true));
                        break;
                    case OrderKind.unbypass:
                        Kernel.Instance.AddLog(new DeviceLog(LogType.Any, this, Name, Translation.dictionary.Instance["The operation unbypass is not available for armed partion. Before unbypass, disarm partition"], DateTime.Now, true));
                        break;
                }
            }
        }


        /// <summary>
        /// Gets the possible logtypes
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                // The subclass log types come first, followed by the base ones; the list is
                // rebuilt on every read.
                var a = new List<LogType>(){
                    LogType.Unklnown,
                    LogType.Unbypass,
                    LogType.Fire,
                    LogType.Burglary,
                    LogType.Anti_panic,
                    LogType.Anti_hold_up,
                    LogType.Any,
                    LogType.Technical_Error
                };
                a.AddRange(base.PossibleLogTypes);
                return a;
            }
        }

        /// <summary>
        /// Gets the possible orders
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                // Only bypass and unbypass are offered; DoCommand ignores any other order kind.
                return new List<Order>()
                {
                    new Order(OrderKind.bypass),
                    new Order(OrderKind.unbypass)
                };
            }
        }

    }
}
