/*
 * Models a Kantech REST alarm-system partition, which the updater parents directly to the server
 * rather than to a controller. It offers only arm and disarm, drops notReady from the base states,
 * and compares and copies by PartitionNb and ParentId.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable()]
    public class KantechRestPartition : Partition, IKantechRestElement, IHasChildrenToChangeParentId
    {
        public KantechRestPartition()
        {
        }

        public KantechRestPartition(string name, long parentId, int partitionNb) : base(name, parentId, partitionNb)
        {
        }

        [XmlIgnore()]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                // Replaces the base orders with arm and disarm alone.
                return new List<Order>() { new Order(OrderKind.arm), new Order(OrderKind.disarm) };
            }
        }
        public override void CopyPropertiesFromAnother(AppObject anotherAppObject, bool actualiseNames = true)
        {
            base.CopyPropertiesFromAnother(anotherAppObject, actualiseNames);
            var typedPartition = anotherAppObject as KantechRestPartition;
            if (typedPartition != null)
            {
                // ParentId is taken only from another KantechRestPartition.
                this.ParentId = typedPartition.ParentId;
            }
        }
        public override int CompareTo(object obj)
        {
            KantechRestPartition anotherPartition = obj as KantechRestPartition;
            if (anotherPartition != null)
            {
                // Returns 1 when the number or the parent differs. Identical partitions and
                // objects of other types go to the base comparison.
                if (anotherPartition.PartitionNb != this.PartitionNb ||
                    anotherPartition.ParentId != this.ParentId)
                { return 1; }
            }
            return base.CompareTo(obj);
        }
        [XmlIgnore()]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                List<State> res = new List<State>();
                res.AddRange(base.PossibleStates);
                // Removes only the first notReady entry in the base list.
                res.Remove(State.notReady);
                return res;
            }
        }

        [XmlIgnore()]
        public override IEnumerable<Logs.Enum.LogType> PossibleLogTypes
        {
            get
            {
                // These two log types are listed ahead of whatever the base contributes.
                var res = new List<Logs.Enum.LogType>() { Logs.Enum.LogType.INPUT_ACTIVATED, Logs.Enum.LogType.ALL };
                res.AddRange(base.PossibleLogTypes);
                return res;
            }
        }
    }
}
