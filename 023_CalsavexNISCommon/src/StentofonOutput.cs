/*
 * Drives a Stentofon output. DoCommand finds the owning Stentofon device id via
 * ExtensionMethods.FindDeviceId, then tells that device to switch output Nb on or off, passing
 * ParentId along.
 */
using System;
using Logs.Enum;
using System.Collections.Generic;
using Calsavex.NIS.Common.Entities;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class StentofonOutput : Output
    {
        public StentofonOutput()
        {
        }

        public StentofonOutput(string name, int nb, long parentId)
                : base(name, nb, parentId)
        {
        }

        internal override void DoCommand(Order order)
        {
            long id = ExtensionMethods.FindDeviceId(this, AppObjects.Instance.Collection);
            // If the id does not resolve to a Stentofon object, the order is dropped.
            Stentofon stentofon = AppObjects.Instance.GetAppObjectById(id) as Stentofon;
            if (stentofon != null)
            {
                // turnOn passes true and turnOff passes false; other order kinds do nothing.
                switch (order.Kind)
                {
                    case OrderKind.turnOn:
                        stentofon.SetOutput(true, this.Nb, this.ParentId);
                        break;

                    case OrderKind.turnOff:
                        stentofon.SetOutput(false, this.Nb, this.ParentId);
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

        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                // Base log types come first, and COActivated and COSwitced are appended after
                // them.
                return new List<LogType>(base.PossibleLogTypes)
                        {
                                LogType.COActivated,
                                LogType.COSwitced
                        };
            }
        }
    }
}
