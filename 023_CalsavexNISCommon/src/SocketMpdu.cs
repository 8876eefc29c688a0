using Logs.Enum;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Utilities;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Output socket , created for MPDU device
    /// </summary>
    [Serializable]
    public class SocketMpdu : Output
    {
        /// <summary>
        /// Main reset time
        /// </summary>
        public double ResetTime { get; set; } // Seconds

        /// <summary>
        /// Parameterless constructor for XML serialization.
        /// </summary>
        public SocketMpdu() { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">Socket name</param>
        /// <param name="nb">Socket Nb</param>
        /// <param name="parentId">Parent id devic</param>
        public SocketMpdu(string name, int nb, long parentId) : base(name, nb, parentId)
        {
        }

        /// <summary>
        /// Function which do command. Call before this function we should check if this device has in PossibleOrders selected order,
        /// this can be done by IsPossibleOrder() function, and we should check if device IsConnected.
        /// </summary>
        /// <param name="order">Order (Action which will be executed)</param>
        internal override void DoCommand(Order order)
        {
            // Commands are forwarded to the parent only when it is an MPDUSocket and this socket
            // is connected; otherwise the order is ignored.
            AppObject parent = AppObjects.Instance.GetAppObjectById(ParentId);
            if (parent is MPDUSocket && IsConnected)
            {
                switch (order.Kind)
                {
                    case OrderKind.turnOn:
                        (parent as MPDUSocket).SetOutputOnDevice(Nb, true);
                        break;
                    case OrderKind.turnOff:
                        (parent as MPDUSocket).SetOutputOnDevice(Nb, false);
                        break;
                    case OrderKind.Switch:
                        (parent as MPDUSocket).SwitchOutputOnDevice(Nb);
                        break;
                }
            }
        }

        /// <summary>
        /// Returns list of all possible orders
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                // A new list on each read.
                return new List<Order>
                {
                    new Order(OrderKind.turnOff),
                    new Order(OrderKind.turnOn),
                    new Order(OrderKind.Switch)
                };
            }
        }

        /// <summary>
        /// Return all available log types
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes 
        {
            get
            {
                // Output log types come before the base ones.
                List<LogType> possibleState = new List<LogType>
                (
                    new[]
                    {
                        LogType.OUTPUT_ON,
                        LogType.OUTPUT_STANDBY,
                    }
                );
                possibleState.AddRange(base.PossibleLogTypes);

                return possibleState;
            }
        }
    }
}
