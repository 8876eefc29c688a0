/*
 * Models one command output of an alarm panel as a system element that offers a single Switch
 * order. Executing that order looks up the parent object by ParentId and, if the parent is a DSC
 * panel, asks it to switch the output given by this element's partition and output number.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Logs.Enum;
using Translation;
using Utilities;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class CommandOutput : SystemElem, ICommandOutput
    {
        public int commandOutputNb { get; set; }

        public int PartitionNb { get; set; }
        public CommandOutput()
        {

        }

        public override string DisplayName
        {
            // A command output named "Gate" with number 3 is shown as "Gate | 3".
            get { return Name + " | " + commandOutputNb.ToString(); }
        }


        public CommandOutput(string name, int partition, int number, long parentID)
            : base(name, parentID)
        {
            commandOutputNb = number;
            PartitionNb = partition;
        }

        [XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                List<Order> pOrders = new List<Order>();
                pOrders.Add(new Order(OrderKind.Switch));
                return pOrders;
            }
        }

        internal override void DoCommand(Order order)
        {
            var Parent = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(ParentId);

            if (Parent is DSC && order.Kind == OrderKind.Switch)
            {
                ((DSC)Parent).SwitchOutput(PartitionNb, commandOutputNb);
            }
        }
    }
}
