/*
 * Texecom partition that adds a part-arm order to the inherited orders. DoCommand first runs the
 * base handling and then, for part-arm, asks the parent Texecom to part-arm this partition number.
 */
namespace Calsavex.NIS.Common
{
    using System;
    using System.Collections.Generic;

    [Serializable]
    public class TexecomPartition : Partition
    {
        public TexecomPartition()
            : base()
        {

        }

        public TexecomPartition(string name, long parentId, int partitionNb)
            : base(name, parentId, partitionNb)
        {
        
        }
        internal override void DoCommand(Order order)
        {
            // The base handling runs for every order kind, including partArm.
            base.DoCommand(order);
            var texecom = SingletonBase<AppObjects>.Instance.GetAppObjectById(this.ParentId);
            if (texecom is Texecom)
            {
                // Part-arm reaches the panel only when the parent is a Texecom; the panel is
                // addressed by PartitionNb.
                if (order.Kind == OrderKind.partArm)
                {
                    (texecom as Texecom).PartArmPartition(PartitionNb);
                }
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                // partArm is inserted at position 1. For example, a base list [arm, disarm] would
                // become [arm, partArm, disarm]. Insert needs the base list to hold at least one
                // order.
                List<Order> list = new List<Order>(base.PossibleOrders);
                list.Insert(1, new Order(OrderKind.partArm));
                return list;
            }

        }
        public override void CopyPropertiesFromAnother(AppObject anotherAppObject, bool actualiseNames = true)//Must be specific for each object
        {
        }
    }
}
