/*
 * Models a Kantech REST door under a controller, with card readers always reported as present. Its
 * orders are the base door orders followed by temporary unlock, disable, enable and
 * return-to-schedule. DoCommand lets the base handle the order first, then locates the owning
 * KantechRestServer through ParentId links and forwards those four kinds with DoorNb. State pairs
 * from the base are extended with reader and closed states, and comparison and property copying
 * key on DoorNb and ParentId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable()]
    public class KantechRestDoor : Door, IKantechRestElement, IHasChildrenToChangeParentId
    {
        public KantechRestDoor()
        {
        }

        public KantechRestDoor(string name, long parentId, int doorNb) : base(name, parentId, doorNb)
        {
        }
        [XmlIgnore()]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                // The door's own orders end up after the base ones, because InsertRange at index 0
                // puts the base list in front.
                var list = new List<Order>() {
                    new NumericOrder(OrderKind.unlockTemp,1,255,10),
                    new Order(OrderKind.disable),
                    new Order(OrderKind.enable),
                    new Order(OrderKind.returnToSchedule)
                };
                list.InsertRange(0, base.PossibleOrders);
                return list;
            }
        }
        public override bool IsTheSame(AppObject objectToCompare)
        {
            // Any Door with the same DoorNb matches, whatever its type or parent.
            return (objectToCompare is Door && (objectToCompare as Door).DoorNb == this.DoorNb);
        }
        [XmlIgnore()]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                // readerEnabled is listed first, followed by the base door states.
                List<State> res = new List<State>() { State.readerEnabled };
                res.AddRange(base.PossibleStates);
                return res;
            }
        }


        [XmlIgnore()]
        public override IEnumerable<Logs.Enum.LogType> PossibleLogTypes
        {
            get
            {
                var res = new List<Logs.Enum.LogType>() {  Logs.Enum.LogType.CARD_READER_DEVICE,
                                                            Logs.Enum.LogType.INPUT_ACTIVATED,
                                                            Logs.Enum.LogType.CONFIG_doorUnknownCards,
                                                            Logs.Enum.LogType.CONFIG_doorKnownCards,
                                                            Logs.Enum.LogType.CONFIG_alarmEventCardReader,
                                                            Logs.Enum.LogType.ALL,
                                                            Logs.Enum.LogType.CONFIG_doorReport,
                                                            Logs.Enum.LogType.CONFIG_doorAccessLimit,
                                                            Logs.Enum.LogType.CONFIG_doorEmailMessage,
                                                            Logs.Enum.LogType.CONFIG_doorEmailReport,
                                                            Logs.Enum.LogType.ALL_CARDREADERS,
                                                            Logs.Enum.LogType.ALL_DOORS,
                                                            Logs.Enum.LogType.ALL_INPUTS_OUTPUTS,
                                                            Logs.Enum.LogType.SEND_DOOR_ACCESS_LIMIT_EMAIL };
                res.AddRange(base.PossibleLogTypes);
                return res;
            }
        }
        /// <summary>
        /// Beyond the base copy, only ParentId is taken, and only from another KantechRestDoor.
        /// </summary>
        public override void CopyPropertiesFromAnother(AppObject anotherAppObject, bool actualiseNames = true)
        {
            base.CopyPropertiesFromAnother(anotherAppObject, actualiseNames);
            var typedDoor = anotherAppObject as KantechRestDoor;
            if (typedDoor != null)
            {
                this.ParentId = typedDoor.ParentId;
            }
        }
        /// <summary>
        /// Runs lazily, only when enumerated. Each two-state pair gains readerEnabled, and pairs
        /// containing locked also gain closed; for example, [locked, X] becomes [locked, X,
        /// readerEnabled, closed]. Lists of any other length pass through unchanged. The lists
        /// yielded by the base are modified in place.
        /// </summary>
        public override IEnumerable<List<State>> GetPossiblePairState()
        {
            foreach (var item in base.GetPossiblePairState())
            {
                if (item.Count == 2)
                {
                    item.Add(State.readerEnabled);
                    if (item.Contains(State.locked))
                    {
                        item.Add(State.closed);
                    }
                }
                yield return item;
            }
        }

        public override bool HasCardReadersWithCardInformation
        {
            get
            {
                return true;
            }
        }

        public override bool HasCardReaders
        {
            get
            {
                return true;
            }
        }

        public override int CompareTo(object obj)
        {
            KantechRestDoor anotherDoor = obj as KantechRestDoor;
            if (anotherDoor != null)
            {
                // Returns 1 when DoorNb or ParentId differs, as a not-equal signal. Equal doors
                // and non-door objects fall through to the base.
                if (anotherDoor.DoorNb != this.DoorNb ||
                    anotherDoor.ParentId != this.ParentId)
                { return 1; }
            }
            return base.CompareTo(obj);
        }

        internal override void DoCommand(Order order)
        {
            // Base handling runs first for every order, including the four kinds handled in the
            // switch below.
            base.DoCommand(order);
            AppObject appObject = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(this.ParentId);
            // Same parent climb as the other Kantech REST elements: it stops at the server, or at
            // null when a non-Kantech object or a missing id breaks the chain.
            while (appObject != null && !(appObject is KantechRestServer))
            {
                appObject = appObject is IKantechRestElement ke ? SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(ke.ParentId) : null;
            }
            if (appObject is KantechRestServer)
            {
                switch (order.Kind)
                {
                    case OrderKind.unlockTemp:
                        // A plain Order of kind unlockTemp carries no value and is ignored. The
                        // numeric value is cast to int before being sent.
                        if (order is NumericOrder)
                        { (appObject as KantechRestServer).UnlockDoorTemporary(this.DoorNb, (int)(order as NumericOrder).Value); }
                        break;
                    case OrderKind.disable:
                        (appObject as KantechRestServer).DisableDoor(this.DoorNb);
                        break;
                    case OrderKind.enable:
                        (appObject as KantechRestServer).EnableDoor(this.DoorNb);
                        break;
                    case OrderKind.returnToSchedule:
                        (appObject as KantechRestServer).ReturnToSchedule(this.DoorNb);
                        break;
                }

            }
        }
    }
}
