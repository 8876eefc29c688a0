using Logs.Enum;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Describes a detector of a Galaxy panel together with its group number. It adds
    /// Galaxy-specific states and log types to those of Detector and drops the generic violation
    /// entries. Bypass and unbypass orders are carried out by finding the parent Galaxy in the
    /// shared AppObjects singleton and calling it with DetectorNb.
    /// </summary>
    [Serializable]
    public class GalaxyDetector : Detector, IGalaxyElement
    {
        /// <summary>
        /// Returns Name as it is, with no added formatting.
        /// </summary>
        public override string DisplayName
        {
            get
            {
                return Name;
            }
        }

        public GalaxyDetector()
        { }

        /// <summary>
        /// groupNb is stored as PartitionNb, which updateConfiguration also updates on re-import.
        /// </summary>
        public GalaxyDetector(string name, Int64 parentId, int detectorNb, int groupNb) : base(name, parentId, detectorNb)
        {
            PartitionNb = groupNb;
        }

        /// <summary>
        /// Not set by either constructor, so it stays 0 unless assigned elsewhere.
        /// </summary>
        public int GalaxyNumber { get; set; }

        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {

                // The four Galaxy states come first, then the base states. Violation is removed
                // after the merge, and List.Remove drops only its first occurrence.
                var state = new List<State>
                {
                    State.open, State.damage, State.masked, State.resistance
                };
                state.AddRange(base.PossibleStates);
                state.Remove(State.violation);
                return state;
            }
        }


        /// <summary>
        /// Does nothing when the parent id does not resolve to a Galaxy. Order kinds other than
        /// bypass and unbypass are ignored.
        /// </summary>
        internal override void DoCommand(Order order)
        {
            Galaxy o = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(this.ParentId) as Galaxy;
            if (o != null)
            {
                switch (order.Kind)
                {
                    case OrderKind.bypass:
                        o.ByPassDetector(DetectorNb);
                        break;
                    case OrderKind.unbypass:
                        o.UnByPassDetector(DetectorNb);
                        break;
                }
            }

        }

        public long GetParentId()
        {
            return ParentId;
        }

        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                var log = new List<LogType>()
                {
                    LogType.Bypassed,
                    LogType.Unknown,
                    LogType.Masked,
                    LogType.PostMasked,
                    LogType.FalseAlarm,
                    LogType.FalseAlarmReset,
                    LogType.Opened,
                    LogType.Command,
                    LogType.PinCodeViolation,
                    LogType.PinReady,
                    LogType.Disabled,
                    LogType.NotOpened
                };
                log.AddRange(base.PossibleLogTypes);
                // Removes the first Violation entry taken from the base list.
                log.Remove(LogType.Violation);
                return log;
            }
        }

        /// <summary>
        /// Holds only bypass and unbypass; no orders are taken from the base class.
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                var orders = new List<Order>()
                {
                    new Order(OrderKind.bypass),
                    new Order(OrderKind.unbypass)
                };
                return orders;
            }
        }
    }
}
