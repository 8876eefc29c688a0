/*
 * Presents an area of a Galaxy panel as a Partition. Commands go through the base class first;
 * then the parent Galaxy, found by ParentId in the shared AppObjects registry, receives the panel
 * call for PartitionNb. The three list properties build a fresh list on every read, extend what
 * Partition offers, and are left out of XML serialization.
 */
using Logs.Enum;
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Xml.Serialization;
namespace Calsavex.NIS.Common
{
    [Serializable]
    public class GalaxyGroup : Partition, IGalaxyElement
    {
        public GalaxyGroup() : base() { }
        public GalaxyGroup(string name, long parentId, int partitionNb) : base(name, parentId, partitionNb) { }
     
        

        /// <summary>
        /// Base handling runs for every order. Only clearAlarm, forceArm and arm are then forwarded
        /// to the board; disarm and any other kind get no call here. If ParentId does not resolve
        /// to a Galaxy, the base step has still run.
        /// </summary>
        internal override void DoCommand(Order order)
        {
            base.DoCommand(order);
            Galaxy board = (SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(ParentId) as Galaxy);
            if (board != null)
            {
                if (order.Kind == OrderKind.clearAlarm)
                {
                    board.ClearAlarmPartition(PartitionNb);
                }
                else if (order.Kind == OrderKind.forceArm)
                {
                    board.ForceSetPartition(PartitionNb);
                }
                else if (order.Kind == OrderKind.arm)
                {
                    board.ArmPartition(PartitionNb);
                }
            }




        }

        [XmlIgnore]

        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                List<Order> possibleOrders = new List<Order>() { };
                possibleOrders.Add(new Order(OrderKind.arm));
                possibleOrders.Add(new Order(OrderKind.forceArm));
                possibleOrders.Add(new Order(OrderKind.disarm));
                possibleOrders.Add(new Order(OrderKind.clearAlarm));

                return possibleOrders;

            }
        }

        [XmlIgnore]

        public override IEnumerable<State> PossibleStates
        {
            get
            {
                // Adds five panel states ahead of the base ones, then drops entryDelay, exitDelay
                // and notReady. List.Remove deletes only the first match, so a state listed twice
                // by the base would remain once. A state that the base also lists among these five
                // appears twice.
                List<State> possibleStates = new List<State>() { };
                possibleStates.Add(State.open);
                possibleStates.Add(State.damage);
                possibleStates.Add(State.sabotage);
                possibleStates.Add(State.masked);
                possibleStates.Add(State.resistance);
                possibleStates.AddRange(base.PossibleStates);
                possibleStates.Remove(State.entryDelay);
                possibleStates.Remove(State.exitDelay);
                possibleStates.Remove(State.notReady);

                return possibleStates;

            }
        }

        [XmlIgnore]

        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                // The panel-specific log kinds come first, followed by everything the base
                // partition allows; duplicates are not filtered out.
                List<LogType> possibleEvents = new List<LogType>() { 
                    LogType.EvtSupervision, 
                    LogType.EvtBypass,
                    LogType.CancelAlarm,
                    LogType.RestoreTrouble,
                    LogType.AlarmReset,
                    LogType.EvtUnBypass,
                    LogType.EvtTestAlarm,
                    LogType.EvtWarningBit,
                    LogType.EvtWarningBitReturn,
                    LogType.EvtWarningBitRestore,
                    LogType.EvtSystem 
                };
                possibleEvents.AddRange(base.PossibleLogTypes);

                return possibleEvents;

            }
        }


      
        public long GetParentId()
        {
            return ParentId;
        }
    }
}
