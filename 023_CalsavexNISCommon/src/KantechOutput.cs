using Logs;
using Logs.Enum;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Kantech output.
    /// </summary>
    /// <seealso cref="Calsavex.NIS.Common.Output" />
    [System.Serializable]
    public class KantechOutput : Output
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="KantechOutput"/> class.
        /// </summary>
        public KantechOutput() : base() { }
        /// <summary>
        /// Initializes a new instance of the <see cref="KantechOutput"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="nb">The number.</param>
        /// <param name="parentId">The parent identifier.</param>
        public KantechOutput(string name, int nb, long parentId) : base(name, nb, parentId) { }

        internal override void DoCommand(Order order)
        {
            // Unlike the door, this does not call the base DoCommand, so only the three relay
            // orders have any effect.
            AppObject app = AppObjects.Instance.GetAppObjectById(ParentId);
            if (app is KantechServer)
            {
                switch (order.Kind)
                {
                    case OrderKind.turnOn:
                        (app as KantechServer).TurnOnRelay(Nb);
                        break;
                    case OrderKind.turnOff:
                        (app as KantechServer).TrunOffRelay(Nb);
                        break;
                    case OrderKind.turnOnTemp:
                        // The duration comes from NumericOrder.Value, cast to int. The range
                        // offered in PossibleOrders is 1 to 255 with a default of 10.
                        if (order is NumericOrder)
                        {
                            (app as KantechServer).TurnOnRelayTemp(Nb, (int)(order as NumericOrder).Value);
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Gets the possible orders.
        /// </summary>
        /// <value>The possible orders.</value>
        [XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                // Base orders are not included, so only these three orders are offered for a
                // Kantech output.
                return new List<Order>() {
                    new Order(OrderKind.turnOn),
                    new Order(OrderKind.turnOff),
                    new NumericOrder(OrderKind.turnOnTemp,1,255,10),
                };
            }
        }

        /// <summary>
        /// Gets the possible log types.
        /// </summary>
        /// <value>The possible log types.</value>
        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                // Relay log types are listed first, then the ones from the base class.
                List<LogType> list = new List<LogType>() { LogType.RelayActivate, LogType.RelayDeactivate, LogType.RelayActivateTemp, LogType.emptyLog };
                list.AddRange(base.PossibleLogTypes);

                return list;
            }
        }
    }
}
