/*
 * Represents an alarm-system partition identified by PartitionNb and turns arm and disarm orders
 * into calls on the owning IAlarmSystem. DoCommand finds that system by walking up parent ids
 * through the shared AppObjects collection. The state and log type lists put partition-specific
 * entries ahead of the base ones.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Obvaria.Interfaces;
using Logs.Enum;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class Partition : SystemElem
    {
        public int PartitionNb { get; set; }

        public Partition() {}
        public Partition(string name, long parentId, int partitionNb)
            : base(name, parentId)
        {
            PartitionNb = partitionNb;
        }
        
        internal override void DoCommand(Order order)
        {
            AppObject parent;
            // For Kantech REST partitions, the climb reads ParentId through IKantechRestElement at
            // each step, so every ancestor below the alarm system must implement that interface
            // and must resolve to an object.
            if(this is IKantechRestElement)
            {
                parent = AppObjects.Instance.GetAppObjectById(ParentId);
                while(!(parent is IAlarmSystem))
                {
                    parent = AppObjects.Instance.GetAppObjectById(((IKantechRestElement)parent).ParentId);
                }
            }
            else if(this is IObvariaElement)
            {
                parent = AppObjects.Instance.GetAppObjectById(ParentId);
                while(!(parent is IAlarmSystem))
                {
                    // Obvaria partitions climb the same way but read ParentId as a SystemElem, so
                    // each intermediate ancestor must be one.
                    parent = AppObjects.Instance.GetAppObjectById(((SystemElem)parent).ParentId);
                }
            }
            else
            {
                // Other partitions use their direct parent only; if that parent is not an
                // IAlarmSystem, the order is dropped.
                parent = AppObjects.Instance.GetAppObjectById(ParentId);
            }
            if (parent is IAlarmSystem)
            {
                switch (order.Kind)
                {
                    // The alarm system is given the partition number, not the element id; order
                    // kinds other than arm and disarm are ignored.
                    case OrderKind.arm:
                        (parent as IAlarmSystem).ArmPartition(this.PartitionNb);
                        break;
                    case OrderKind.disarm:
                        (parent as IAlarmSystem).DisarmPartition(this.PartitionNb);
                        break;
                }
            }
        }

        [XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            get { return new List<Order> { new Order(OrderKind.arm), new Order(OrderKind.disarm) }; }
        }

        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                List<LogType> logTypes = new List<LogType>
                {
                    LogType.PartitionWasArmed,
                    LogType.PartitionWasDisarmed,
                    LogType.InputShort
                };
                logTypes.AddRange(base.PossibleLogTypes);
                return logTypes;
            }
        }

        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                List<State> states = new List<State> { State.alarm, State.entryDelay, State.exitDelay, State.notReady, State.armed };
                states.AddRange(base.PossibleStates);
                return states;
            }
        }

        public override bool IsTheSame(AppObject objectToCompare)
        {
            // Two partitions are the same when their numbers match, regardless of name or parent.
            return objectToCompare is Partition && (objectToCompare as Partition).PartitionNb == this.PartitionNb;
        }
    }
}
