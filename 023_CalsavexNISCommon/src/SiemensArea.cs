/*
 * Models an area of a Siemens panel that can be armed, disarmed or part-set. Every order first
 * goes through the Partition base handling. The two part-set orders are then also sent to the
 * parent panel object, which is found by ParentId in the AppObjects singleton, together with this
 * area's PartitionNb. The lists of orders, states and log types are rebuilt on each read and
 * marked XmlIgnore, so XML serialisation leaves them out.
 */
using Calsavex.NIS.Common;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Translation;
using Utilities;

namespace Calsavex.NIS.Common {
    [Serializable]
    public class SiemensArea : Partition, ISiemensElement {
        public bool isActiveElement { get; set; }

        public SiemensArea() { }
        public SiemensArea(string name, long parentId, int partitionNb) : base(name, parentId, partitionNb) { }

        internal override void DoCommand(Order order) {
            base.DoCommand(order);
            // Only part-set orders get extra handling here. If the parent is missing or is not a
            // Siemens, the order ends after the base handling.
            if (order.Kind == OrderKind.partSetA || order.Kind == OrderKind.partSetB) {
                AppObject AppObjects = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(ParentId);
                if (AppObjects is Siemens) {
                    if (order.Kind == OrderKind.partSetA) {
                        (AppObjects as Siemens).PartSeTA(PartitionNb);
                    } else if (order.Kind == OrderKind.partSetB) {
                        (AppObjects as Siemens).PartSeTB(PartitionNb);
                    }
                }
            }
        }
        [XmlIgnore]
        public override IEnumerable<Order> PossibleOrders { get { return new List<Order>() { new Order(OrderKind.arm), new Order(OrderKind.disarm), new Order(OrderKind.partSetA), new Order(OrderKind.partSetB) }; } }
        [XmlIgnore]
        public override IEnumerable<State> PossibleStates {
            get {
                // Part-set states come first, then the base states. Remove drops only the first
                // match of each delay and not-ready state, and does nothing where the base list
                // lacks it.
                List<State> l = new List<State>() { State.partSetA, State.partSetB };
                l.AddRange(base.PossibleStates);
                l.Remove(State.entryDelay);
                l.Remove(State.exitDelay);
                l.Remove(State.notReady);
                return l;
            }
        }
        [XmlIgnore]
        public override IEnumerable<Logs.Enum.LogType> PossibleLogTypes {
            get {
                // Same pattern as PossibleStates: three entries of its own, then the base list
                // minus one test log type.
                List<Logs.Enum.LogType> l = new List<Logs.Enum.LogType>() { Logs.Enum.LogType.enters_the_armed_mode, Logs.Enum.LogType.exits_armed_mode, Logs.Enum.LogType.no_LogType };
                l.AddRange(base.PossibleLogTypes);
                l.Remove(Logs.Enum.LogType.test_costrol_enters_armed_mode);
                return l;
            }
        }

    }
}
