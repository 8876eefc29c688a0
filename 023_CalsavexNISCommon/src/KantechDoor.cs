using Logs;
using Logs.Enum;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Kantech door.
    /// </summary>
    /// <seealso cref="Calsavex.NIS.Common.Door" />
    [System.Serializable]
    public class KantechDoor : Door
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="KantechDoor" /> class.
        /// </summary>
        public KantechDoor() : base() { }
        /// <summary>
        /// Initializes a new instance of the <see cref="KantechDoor" /> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="parentId">The parent identifier.</param>
        /// <param name="doorNb">The door nb in Kantech.</param>
        public KantechDoor(string name, long parentId, int doorNb) : base(name, parentId, doorNb) { }

        /// <summary>
        /// Gets the possible orders.
        /// </summary>
        /// <value>The possible orders.</value>
        [XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                // Each get builds a fresh list, so callers may modify the result without affecting
                // later calls.
                List<Order> orders = new List<Order>() {
                    new NumericOrder(OrderKind.unlockTemp, 1, 255, 10),
                    new Order(OrderKind.disable),
                    new Order(OrderKind.enable),
                    new Order(OrderKind.returnToSchedule)
                };

                // Base orders are inserted at index 0, so they come before the door-specific
                // orders in the returned sequence.
                orders.InsertRange(0, base.PossibleOrders);

                return orders;
            }
        }

        /// <summary>
        /// Gets the possible state.
        /// </summary>
        /// <value>The possible state.</value>
        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                // readerEnabled comes first, ahead of the states supplied by the base class.
                List<State> state = new List<State>() { State.readerEnabled };
                state.AddRange(base.PossibleStates);

                return state;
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
                List<LogType> logTypes = new List<LogType>()
                {
                    LogType.DoorUnlockTemp,
                    LogType.AlarmActivation,
                    LogType.CardAccessRefused,
                    LogType.CardAccessGranted,
                    LogType.CardUnknow,
                    LogType.AdminAlarm,
                    LogType.AdminReset,
                    LogType.DoorDisabled,
                    LogType.DoorEnabled,
                    LogType.ReaderEnabled,
                    LogType.ReaderDisabled,
                    LogType.emptyLog
                };

                logTypes.AddRange(base.PossibleLogTypes);

                return logTypes;
            }
        }

        /// <summary>
        /// Gets the possible pair state.
        /// </summary>
        /// <returns></returns>
        public override IEnumerable<List<State>> GetPossiblePairState()
        {
            // Two-element pairs from the base are modified in place with readerEnabled, and also
            // closed when locked is present, so each grows to three or four entries. Pairs of any
            // other size pass through unchanged.
            foreach (List<State> pair in base.GetPossiblePairState())
            {
                if (pair.Count == 2)
                {
                    // This mutates the list the base yielded, so if the base caches and reuses its
                    // lists, each enumeration would keep appending to them.
                    pair.Add(State.readerEnabled);

                    if (pair.Contains(State.locked))
                    {
                        pair.Add(State.closed);
                    }
                }

                yield return pair;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has card readers that could send card info.
        /// </summary>
        /// <value><c>true</c> if this instance has card readers with card information; otherwise, <c>false</c>.</value>
        public override bool HasCardReadersWithCardInformation
        {
            get { return true; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has card readers that could sent card information.
        /// </summary>
        /// <value><c>true</c> if this instance has card readers; otherwise, <c>false</c>.</value>
        public override bool HasCardReaders
        {
            get { return true; }
        }

        internal override void DoCommand(Order order)
        {
            // The base handling runs first, before the order is forwarded to the Kantech server.
            base.DoCommand(order);

            // Commands are sent only when the parent object is a KantechServer. Any other parent,
            // or none, means the order is silently dropped.
            AppObject app = AppObjects.Instance.GetAppObjectById(ParentId);

            if (app is KantechServer)
            {
                switch (order.Kind)
                {
                    case OrderKind.unlockTemp:
                        // A plain Order of kind unlockTemp has no duration, so it is ignored
                        // instead of being sent.
                        if (order is NumericOrder)
                        {
                            (app as KantechServer).UnlockDoorTemporary(DoorNb, (int)(order as NumericOrder).Value);
                        }
                        break;
                    case OrderKind.disable:
                        (app as KantechServer).DisableDoor(DoorNb);
                        break;
                    case OrderKind.enable:
                        (app as KantechServer).EnableDoor(DoorNb);
                        break;
                    case OrderKind.returnToSchedule:
                        (app as KantechServer).ReturnToSchedule(DoorNb);
                        break;
                    // Orders this class does not forward are still passed to the base handler
                    // above.
                    default:
                        break;
                }
            }
        }
    }
}
