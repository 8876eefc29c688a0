/*
 * Represents a detector zone on a Siemens panel, identified by DetectorNb and grouped by
 * PartitionNb. Isolate and inhibit orders, both setting and clearing, are passed to the parent
 * panel, which is looked up by ParentId in the AppObjects singleton. The state and log-type lists
 * start from Siemens-specific entries, append the base lists and then remove a few base entries.
 */
using Calsavex.NIS.Common;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Translation;
using Utilities;
using Logs.Enum;
using Utilities.StaticClasses;

namespace Calsavex.NIS.Common {
    [Serializable]
    public class SiemensDetector : Detector, ISiemensElement {
        /// <summary>
        /// Set-mode flags. The parameterised constructor turns all three on; the parameterless one
        /// leaves them false.
        /// </summary>
        public bool fullSet { get; set; }
        public bool partSetA { get; set; }
        public bool partSetB { get; set; }
        public bool isActiveElement { get; set; }
        /// <summary>
        /// Name and detector number joined by " | ", e.g. "Hall | 12".
        /// </summary>
        public override string DisplayName { get { return this.Name + " | " + this.DetectorNb.ToString(); } }

        public SiemensDetector() { }
        /// <summary>
        /// groupNb is stored as PartitionNb, tying the detector to that area number.
        /// </summary>
        public SiemensDetector(string name, long parentId, int detectorNb, int groupNb) : base(name, parentId, detectorNb) {
            PartitionNb = groupNb;
            fullSet = true;
            partSetA = true;
            partSetB = true;
        }

        [XmlIgnore]
        public override IEnumerable<State> PossibleStates {
            get {
                List<State> l = new List<State>() { State.isolate, State.inhibit, State.soak, State.offline, State.masked, State.open, State.damage, State.dcsub, State.partSetA, State.partSetB };
                l.AddRange(base.PossibleStates);
                l.Remove(State.bypass);
                l.Remove(State.violation);
                return l;
            }
        }
        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes {
            get {
                List<LogType> l = new List<LogType>() { LogType.inhibit, LogType.inhibit_reset, LogType.no_LogType, LogType.isolate, LogType.open_circuit, LogType.dc_level, LogType.inhibit_level, LogType.isolate_level };
                l.AddRange(base.PossibleLogTypes);
                l.Remove(LogType.sabotage_reset);
                return l;
            }
        }

        /// <summary>
        /// Unlike SiemensArea, base.DoCommand is not called here. Orders other than the four cases
        /// below, or a parent that is not a Siemens, do nothing.
        /// </summary>
        internal override void DoCommand(Order order) {
            Siemens sie = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(ParentId) as Siemens;
            if (sie != null)
                switch (order.Kind) {
                    case OrderKind.isolate:
                        sie.IsolateZone(this);
                        break;
                    case OrderKind.deIsolate:
                        sie.DeIsolateZone(this);
                        break;
                    case OrderKind.inhibit:
                        sie.InhibitZone(this);
                        break;
                    case OrderKind.deInhibit:
                        sie.DeInhibitZone(this);
                        break;
                }
        }
        [XmlIgnore]
        public override IEnumerable<Order> PossibleOrders { get { return new List<Order>() { new Order(OrderKind.isolate), new Order(OrderKind.deIsolate), new Order(OrderKind.inhibit), new Order(OrderKind.deInhibit) }; } }
    }
}
