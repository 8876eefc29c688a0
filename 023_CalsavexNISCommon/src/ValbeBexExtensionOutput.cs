/*
 * Handles an output on a ValbeBex extension. It switches on and off through methods on the
 * controller itself, indexed by Nb, instead of through ControllerManager. It offers only turnOn
 * and turnOff, and its SendSettings override does nothing, so no settings push or dirty tracking
 * happens for it.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using ZENRIREN.Entities;
using Kernel = Calsavex.NIS.Common.Kernel;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class ValbeBexExtensionOutput : ValbeBexOutput
    {
        /// <summary>
        /// The arguments are forwarded in the same order ValbeBexOutput takes them: name, parentId,
        /// contId, nb.
        /// </summary>
        public ValbeBexExtensionOutput(string name,long parentId, long contId, int nb)
            : base(name,  parentId, contId,  nb)
        {
        }

        public ValbeBexExtensionOutput()
            :base()
        {           
        }

        /// <summary>
        /// Orders are dropped when ContID does not resolve to a ValbeBexControllerBase in
        /// AppObjects, and so is any kind other than turnOn or turnOff.
        /// </summary>
        internal override void DoCommand(Order order)
        {
            var contr = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(ContID) as ValbeBexControllerBase;
            if (contr != null)
            {
                switch (order.Kind)
                {
                    case OrderKind.turnOn:
                        contr.ToggleExOutputOn(this.Nb);
                        break;
                    case OrderKind.turnOff:
                        contr.ToggleExOutputOff(this.Nb);
                        break;
                    default:
                        break;
                }
            }
        }
        [XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                // A new list on each read. sendSettings is left out, unlike the base output.
                return new List<Order>()
                    {
                        new Order(OrderKind.turnOn),
                        new Order(OrderKind.turnOff)   
                    };
            }
        }

        public override void SendSettings()
        {
        }
    }
}
