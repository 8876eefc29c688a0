/*
 * Extends the base linear element with the deviceOn and deviceDamage states and their log types,
 * which the base SetDataOnElement already drives from the status register. Its orders and command
 * dispatch repeat the base behaviour: block, unblock, test on and test off, offered and executed
 * only while CurrentLicenseSetting.IsPolonControling is true.
 */
using Logs.Enum;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Utilities;
using Torlaren.Integrations;
using Torlaren.Integrations.Polon;
using Torlaren.Integrations.Polon.Common;
using Torlaren.Integrations.Polon.P6000;
using Calsavex.NIS.Common.Essential.Integrations.Polon6000;
using Calsavex.NIS.Common.ClientSide;
namespace Calsavex.NIS.Common {
    [Serializable]
    public class Polon6000SimpleLinearElement : Polon6000BaseLinearElement
    {

        public Polon6000SimpleLinearElement() : base() { }

        public Polon6000SimpleLinearElement(long parentId, BasePolonParameters param, Config6000ElemModbus config6000ElemModbus) : base(parentId, param, config6000ElemModbus) { }
        public Polon6000SimpleLinearElement(long parentId, XmlPolonLineElement param) : base(parentId, param) { }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                List<State> ret = new List<State>();
                ret.AddRange(base.PossibleStates);
                // These two states correspond to the DeviceOn and DeviceDamage flags decoded from
                // the status word.
                ret.Add(State.deviceOn);
                ret.Add(State.deviceDamage);
                return ret;
            }
        }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                // The three added log types come before the inherited ones, so a subclass removing
                // deviceOn removes this entry.
                List<LogType> ret = new List<LogType>
                {
                    LogType.deviceOn,
                    LogType.deviceDamage,
                    LogType.endOfDamageDevice
                };
                ret.AddRange(base.PossibleLogTypes);
                return ret;
            }
        }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                // Same license-gated list as the base, so an unlicensed installation is offered no
                // orders.
                var orders = new List<Order>();
                if (CurrentLicenseSetting.IsPolonControling)
                {
                    orders = new List<Order> {
                    new Order(OrderKind.blockElement),
                    new Order(OrderKind.unblockElement),
                    new Order(OrderKind.testOn),
                    new Order(OrderKind.testOff)
                };
                }
                return orders;
            }
        }

        /// <summary>
        /// Dispatches to the inherited Block, Unblock, TestOn and TestOff. Unknown kinds, and all
        /// orders without the license, are ignored.
        /// </summary>
        internal override void DoCommand(Order order)
        {
            if (CurrentLicenseSetting.IsPolonControling)
            {
                switch (order.Kind)
                {
                    case OrderKind.blockElement:
                        Block();
                        break;
                    case OrderKind.unblockElement:
                        Unblock();
                        break;
                    case OrderKind.testOn:
                        TestOn();
                        break;
                    case OrderKind.testOff:
                        TestOff();
                        break;
                }
            }
        }

    }
}
