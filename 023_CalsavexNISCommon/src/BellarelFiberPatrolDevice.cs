/*
 * Models an Ethernet-connected fiber patrol device and lists the seven orders it accepts.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [System.Serializable]
    public class BellarelFiberPatrolDevice : BellarelDevice
    {
        /// <summary>
        /// A new list on each get; the orders come as on/off pairs for input shunting, alarm
        /// monitoring and violation monitoring, plus Informations.
        /// </summary>
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                return new List<Order>() {
                            new Order(OrderKind.shuntAllInputs),
                            new Order(OrderKind.unshuntAllInputs),
                            new Order(OrderKind.Informations),
                            new Order(OrderKind.enableAlarmMonit),
                            new Order(OrderKind.disableAlarmMonit),
                            new Order(OrderKind.enableViolationMonit),
                            new Order(OrderKind.disableViolationMonit)
                };
            }
        }

        /// <summary>
        /// Leaves NetworkType at the base default; used for deserialization.
        /// </summary>
        public BellarelFiberPatrolDevice():base()
        {}

        public BellarelFiberPatrolDevice(long parentId, Bellarel.Common.Nodes.BellarelDeviceNode n) : base(parentId, n)
        {
            // Ethernet here, unlike the CCC devices, which are set to Serial.
            NetworkType = (int)Bellarel.Nodes.NetworkType.Ethernet;
        }
    }
}
