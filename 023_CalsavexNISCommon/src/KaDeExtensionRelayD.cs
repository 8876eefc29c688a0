/*
 * Controls a KaDe extension relay by sending on and off orders to its controller. DoCommand
 * resolves the controller by ContId, not ParentId, and calls the matching toggle method with the
 * relay number Nb.
 */
using System;
using System.Collections.Generic;
using Calsavex.NIS.Common.Entities;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class KaDeExtensionRelayD : KaDeOutputD, ILogicalChild
    {
        public KaDeExtensionRelayD()
        {
        }
        public KaDeExtensionRelayD(string name, long parentId, long contId, int nb)
            : base(name, parentId,contId,nb)
        {
            // ContId is set again here after the base constructor has run.
            this.ContId = contId;
            
        }

        #region IOutput Members

        internal override void DoCommand(Order order)
        {
            // Nothing happens when ContId does not resolve to a KaDeControlerD. Orders other than
            // turnOn and turnOff are ignored.
            var KaDeControlD = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(this.ContId) as KaDeControlerD;
            if (KaDeControlD != null)
            {
                switch (order.Kind)
                {
                    case OrderKind.turnOn:
                        KaDeControlD.ToggleExtensionRelayON(this.Nb);
                        break;

                    case OrderKind.turnOff:
                        KaDeControlD.ToggleExtensionRelayOFF(this.Nb);
                        break;

                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Only on and off are offered, matching the two cases DoCommand handles.
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                return new List<Order>
                        {
                                new Order(OrderKind.turnOn), 
                                new Order(OrderKind.turnOff)
                        };
            }
        }

        #endregion
    }
}
