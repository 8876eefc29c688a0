using Logs;
using Logs.Enum;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    /// <summary>
    ///  Represents a door for Satel integra installations
    /// </summary>
    [Serializable]
    public class IntegraDoor : Door
    {
        /// <summary>
        /// Redefines the function so when the door is open granted for 5 sec
        /// - Reset the state to default
        /// </summary>
        public void ReturnAfter5Sec()
        {
            // attendre 5 secondes et reprendre les états "basiques" de la porte
            System.Threading.Thread.Sleep(5000);
            // Blocks the calling thread for the full five seconds before clearing accessGranted,
            // so it should not be called from a thread that must stay responsive.
            Kernel.Instance.SetState(this, State.accessGranted, false);
        }


        /// <summary>
        /// Default constructor
        /// </summary>
        public IntegraDoor()
        {
        }

        /// <summary>
        /// Constructor that sets the values
        /// </summary>
        /// <param name="name">the door name</param>
        /// <param name="parentId">the parent id</param>
        /// <param name="doorNb">the door number</param>
        public IntegraDoor(string name, long parentId, int doorNb) : base(name, parentId, doorNb)
        {
        }


        /// <summary>
        /// Gets the possible logtype for this class
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                var a = new List<LogType>() {
                    LogType.Opened,
                    LogType.Operation,
                    LogType.MMI
                };
                // The three door log types come first, followed by the base types.
                a.AddRange(base.PossibleLogTypes);
                return a;
            }
        }
        /// <summary>
        /// Gets the possible orders for this class
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                // Unlock is the only order offered; base orders are not included.
                return new List<Order> { new Order(OrderKind.unlock) };
            }
        }

        /// <summary>
        /// Gets the possible states for this class
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                var a = new List<State>{
                    State.accessGranted,
                };
                a.AddRange(base.PossibleStates);
                // The alarm and locked states are removed after the base states are added, so they
                // never appear even if the base class lists them; Remove drops only the first
                // match.
                a.Remove(State.alarm);
                a.Remove(State.locked);
                return a;
            }
        }
    }
}
