/*
 * Represents a relay on an expander as an ObvariaRelay subclass that changes only the reported log
 * types. Orders, states and DoCommand go directly to the base, and the constructors forward their
 * arguments as received.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Relay on an expander; it lists relay, sabotage and system error log types ahead of those of
    /// ObvariaRelay.
    /// </summary>
    [Serializable]
    public class ObvariaExpanderRelay : ObvariaRelay
    {
        public ObvariaExpanderRelay()
            : base()
        {
        }
        /// <summary>
        /// ObvariaRelay gives jsonRelay.RelayNumber to Output and copies the event and area
        /// numbers, using 0 when either is null.
        /// </summary>
        public ObvariaExpanderRelay(string name, long parentId, ObvariaJSONRelay jsonRelay) : base(name, parentId, jsonRelay) { }

        [XmlIgnore]
        public override IEnumerable<Logs.Enum.LogType> PossibleLogTypes
        {
            get
            {
                // Created afresh on every get: the four relay and fault types sit at the front,
                // and ObvariaRelay's full list follows them.
                List<Logs.Enum.LogType> logTypes = new List<Logs.Enum.LogType>()
                                {
                                    Logs.Enum.LogType.relayOn,
                   Logs.Enum.LogType.relayOff,
                    Logs.Enum.LogType.sabotage,
                    Logs.Enum.LogType.systemError
                    };
                logTypes.AddRange(base.PossibleLogTypes);
                return logTypes;
            }
        }

        [XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                return base.PossibleOrders;
            }
        }

        /// <summary>
        /// Passes to ObvariaRelay, whose switch ignores every order.
        /// </summary>
        internal override void DoCommand(Order order)
        {
            base.DoCommand(order);
        }

        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                return base.PossibleStates;
            }
        }
    }
}
