/*
 * Presents one numbered Galaxy output as an Output whose on and off commands go to the parent
 * Galaxy, found by ParentId in the shared AppObjects registry.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Logs.Enum;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class GalaxyOutput : Output, IGalaxyElement
    {
        public override string DisplayName
        {
            get
            {
                // The address text comes from GalaxyProtocol for this Nb and the parent board. The
                // registry lookup is repeated on every read, and the cast yields null when
                // ParentId is not a Galaxy.
                string result = this.Name + " | " + GalaxyProtocol.getGalaxyOutputAdress(this.Nb, SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(ParentId) as Galaxy);
                return result;
            }
        }

        public GalaxyOutput() : base() { }

        public GalaxyOutput(string name, int nb, long parentId) : base(name, nb, parentId)
        {

        }


        /// <summary>
        /// Does not call the base class. Only turnOn and turnOff reach the board; any other order
        /// kind, or an unresolved parent, does nothing.
        /// </summary>
        internal override void DoCommand(Order order)
        {
            Galaxy galaxy = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(ParentId) as Galaxy;
            if (galaxy != null)
            {
                switch (order.Kind)
                {
                    case OrderKind.turnOn:
                        galaxy.TurnOnOutput(Nb);
                        break;
                    case OrderKind.turnOff:
                        galaxy.TurnOffOutput(Nb);
                        break;
                }
            }
        }
        [XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                return new List<Order>() { new Order(OrderKind.turnOn), new Order(OrderKind.turnOff) };
            }
        }

        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                List<LogType> possibleEvents = new List<LogType>() { };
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
