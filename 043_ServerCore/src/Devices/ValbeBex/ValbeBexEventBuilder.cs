/*
 * Routes events from one access controller to per-door builders and passes on their access
 * decisions. On construction it finds each door of this controller in the integrations repository,
 * creates one DoorEventBuilder per door and subscribes to its AccessResolved. An incoming frame is
 * matched to a door by reader number, door number or lock relay number. An unlock command is
 * matched by the door object itself. The matched builder then handles the frame or command, using
 * the card, person and element lookups here, since it receives this object as its context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.Cards;
using Calsavex.NIS.Common.Devices;
using Calsavex.NIS.Common.Entities;
using Calsavex.NIS.Common.Repositories;
using Calsavex.NIS.Providers;
using Server.Core.AccessGroups;
using Server.Core.AccessHolders;
using Server.Core.Cards;
using Server.Core.WeekSchedules;
using DorsaTor.Essential;
using User = DorsaTor.Essential.User;
using ValbeBexEntities = ZENRIREN.Entities;
using ValbeBexCore = ZENRIREN.Core;

namespace Server.Core.Devices.ValbeBex
{
    internal class ValbeBexEventBuilder : IValbeBexEventBuilder
    {
        public event EventHandler<AccessEventArgs> AccessResolved;

        public ITorlaren Torlaren { get; private set; }
        public IIdProvider LogIdProvider { get; private set; }
        public IReadOnlyRepository<long, AppObject> Integrations { get; private set; }
        public IReadOnlyRepository<long, CompositeWeekScheduleCore> WeekSchedules { get; private set; }
        public IReadOnlyRepository<long, AccessGroupCore> AccessGroups { get; private set; }
        public IReadOnlyRepository<long, CompositeCardCore> Cards { get; private set; }
        public IReadOnlyRepository<long, CompositePersonCore> Persons { get; private set; }
        public IReadOnlyRepository<long, User> Users { get; private set; }
        public TimeSpan RemoteTimeout { get; private set; }
        public TimeSpan CodeTimeout { get; private set; }
        public ValbeBexEntities.IValbeBexController Controller { get; private set; }
        /// <summary>
        /// Filled only in the constructor, so the set of doors is fixed at that point; a door added
        /// to the repository later gets no builder, and its frames and commands return false.
        /// </summary>
        private List<DoorEventBuilder> Builders { get; set; }

        // Parametrem konstruktora jest kontroler
        public ValbeBexEventBuilder(
            ITorlaren torlaren,
            IIdProvider logIdProvider,
            IReadOnlyRepository<long, AppObject> integrations,
            IReadOnlyRepository<long, CompositeWeekScheduleCore> weekSchedules,
            IReadOnlyRepository<long, AccessGroupCore> accessGroups,
            IReadOnlyRepository<long, CompositeCardCore> cards,
            IReadOnlyRepository<long, CompositePersonCore> persons,
            IReadOnlyRepository<long, User> users,
            ValbeBexEntities.IValbeBexController controller)
            : this(torlaren, logIdProvider, integrations, weekSchedules, accessGroups, cards, persons, users, controller, TimeSpan.Zero, TimeSpan.Zero)
        { }

        /// <summary>
        /// The shorter constructor delegates here with both timeouts set to TimeSpan.Zero.
        /// </summary>
        public ValbeBexEventBuilder(
            ITorlaren torlaren,
            IIdProvider logIdProvider,
            IReadOnlyRepository<long, AppObject> integrations,
            IReadOnlyRepository<long, CompositeWeekScheduleCore> weekSchedules,
            IReadOnlyRepository<long, AccessGroupCore> accessGroups,
            IReadOnlyRepository<long, CompositeCardCore> cards,
            IReadOnlyRepository<long, CompositePersonCore> persons,
            IReadOnlyRepository<long, User> users,
            ValbeBexEntities.IValbeBexController controller,
            TimeSpan remoteTimeout,
            TimeSpan codeTimeout)
        {
            Torlaren = torlaren;
            LogIdProvider = logIdProvider;
            Integrations = integrations;
            WeekSchedules = weekSchedules;
            AccessGroups = accessGroups;
            Cards = cards;
            Persons = persons;
            Users = users;
            RemoteTimeout = remoteTimeout;
            CodeTimeout = codeTimeout;
            // Controller and Builders must be set before the loop below: GetElements filters by
            // Controller.Id, and each DoorEventBuilder receives this object while the constructor
            // is still running, so every property is assigned first.
            Controller = controller;
            Builders = new List<DoorEventBuilder>();

            // Dla kazdych drzwi tworzymy fabryke ich zdarzen
            foreach (var door in GetElements<ValbeBexDoor>())
            {
                var builder = new DoorEventBuilder(this, door);
                Builders.Add(builder);
                // Each door builder's decision comes back through OnDoorAccessResolved and is
                // raised again with this object as sender, so subscribers see all doors of the
                // controller through one event.
                builder.AccessResolved += OnDoorAccessResolved;
            }
        }

        void OnDoorAccessResolved(object sender, AccessEventArgs e)
        {
            OnAccessResolved(e);
        }

        /// <summary>
        /// Only plain and timed unlock orders are accepted; any other kind throws before a door is
        /// looked up. The result is false when no builder matches or when the door builder itself
        /// returns false.
        /// </summary>
        public bool Add(User @operator, ValbeBexEntities.IValbeBexSettableDoor door, Order command)
        {
            if (command.Kind != OrderKind.DEV_DOOR_UNLOCK && command.Kind != OrderKind.DEV_DOOR_TIMED_UNLOCK)
                throw new ArgumentException();
            // A door that is not a ValbeBexDoor becomes null here, finds no builder, and the call
            // returns false.
            var doorBuilder = GetBuilderFromDoor(door as ValbeBexDoor);
            return doorBuilder != null && doorBuilder.Add(@operator, door, command);
        }

        public bool Add(ValbeBexCore.Communication.IValbeBexResponseFrameEvent frame)
        {
            DoorEventBuilder builder;
            // The event type decides how POSITION is read: the four code events treat it as a
            // reader number, the state and button events as a door number, and the relay event as
            // a lock relay number. Any other event type gets no builder, so the call returns
            // false.
            switch (frame.EVENT_TYPE)
            {
                case ValbeBexCore.Enums.VALBEBEX_RESPONSE_EVENT_TYPE.CODE_ACCEPTED:
                    builder = GetBuilderFromReader(frame);
                    break;
                case ValbeBexCore.Enums.VALBEBEX_RESPONSE_EVENT_TYPE.CODE_REJECTED:
                    builder = GetBuilderFromReader(frame);
                    break;
                case ValbeBexCore.Enums.VALBEBEX_RESPONSE_EVENT_TYPE.CODE_REJECTED_UNKNOW_CODE:
                    builder = GetBuilderFromReader(frame);
                    break;
                case ValbeBexCore.Enums.VALBEBEX_RESPONSE_EVENT_TYPE.CODE_REJECTED_TIME_OR_ANTIPASSBACK:
                    builder = GetBuilderFromReader(frame);
                    break;
                case ValbeBexCore.Enums.VALBEBEX_RESPONSE_EVENT_TYPE.DOOR_STATE_CHANGED:
                    builder = GetBuilderForDoor(frame);
                    break;
                case ValbeBexCore.Enums.VALBEBEX_RESPONSE_EVENT_TYPE.DOOR_UNLOCKED_BY_BUTTON:
                    builder = GetBuilderForDoor(frame);
                    break;
                case ValbeBexCore.Enums.VALBEBEX_RESPONSE_EVENT_TYPE.DOOR_STATE_RELAY_CHANGED:
                    builder = GetBuilderFromRelay(frame);
                    break;
                default:
                    builder = null;
                    break;
            }

            return builder != null && builder.Add(frame);
        }

        private DoorEventBuilder GetBuilderForDoor(ValbeBexCore.Communication.IValbeBexResponseFrameEvent frame)
        {
            var door = GetElement<ValbeBexDoor>(frame.POSITION);
            return GetBuilderFromDoor(door);
        }

        private DoorEventBuilder GetBuilderFromRelay(ValbeBexCore.Communication.IValbeBexResponseFrameEvent frame)
        {
            // Doors are checked in repository order and the first one whose lock relay equals
            // POSITION wins, so if two doors share a relay, all its events go to the earlier door.
            foreach (var door in GetElements<ValbeBexDoor>())
                if (door.DoorLockRelayNb == frame.POSITION)
                    return GetBuilderFromDoor(door);
            return null;
        }

        /// <summary>
        /// Example: a code event with POSITION 3 finds the reader whose Nb is 3; if that reader's
        /// ParentId is 17, the door with Id 17 is chosen and its builder returned. An unknown
        /// reader, or a reader whose parent door is not on this controller, yields null.
        /// </summary>
        private DoorEventBuilder GetBuilderFromReader(ValbeBexCore.Communication.IValbeBexResponseFrameEvent frame)
        {
            var doors = GetElements<ValbeBexDoor>();
            var reader = GetElement<ValbeBexReader>(frame.POSITION);
            if (reader == null)
                return null;
            foreach (var door in doors)
                if (door.Id == reader.ParentId)
                    return GetBuilderFromDoor(door);
            return null;
        }

        /// <summary>
        /// Searches only the list built in the constructor; a door with no builder in it returns
        /// null.
        /// </summary>
        private DoorEventBuilder GetBuilderFromDoor(ValbeBexDoor door)
        {
            foreach (var builder in Builders)
                if (builder.Door == door)
                    return builder;
            return null;
        }

        private void OnAccessResolved(AccessEventArgs e)
        {
            if (AccessResolved != null)
                AccessResolved(this, e);
        }

        public CompositeCardCore FindCardByNumber(long number)
        {
            // Linear scan over all cards on every call. Cards with no ValbeBex part are skipped,
            // and the first match is returned, so a duplicate number resolves to the earliest card
            // in enumeration order.
            foreach (var card in Cards.GetAll())
            {
                var patriCard = card.GetCard<IValbeBexCard>();
                // Sprawdzamy czy dana karta nalezy do ValbeBex
                if (patriCard != null)
                    if (patriCard.Number == number)
                        return card;
            }
            return null;
        }

        public CompositeCardCore FindCardByCode(long code)
        {
            // Same linear scan as FindCardByNumber but matched on the code; the first card with
            // that code wins, or null when none matches.
            foreach (var card in Cards.GetAll())
            {
                var prisCard = card.GetCard<IValbeBexCard>();
                // Sprawdzamy czy dana karta nalezy do PatriPika
                if (prisCard != null)
                    if (prisCard.Code == code)
                        return card;
            }
            return null;
        }

        public CompositeCardCore FindCard(long number, long code)
        {
            // Number and code must both match on the same card; a card matching only one of them
            // is skipped.
            foreach (var card in Cards.GetAll())
            {
                var prisCard = card.GetCard<IValbeBexCard>();
                // Sprawdzamy czy dana karta nalezy do ValbeBex
                if (prisCard != null)
                    if (prisCard.Number == number && prisCard.Code == code)
                        return card;
            }
            return null;
        }

        /// <summary>
        /// cardId is the card's repository key, not the number read at the reader. Returns null
        /// when the card is missing; otherwise whatever Persons.Get gives for the card's HolderId.
        /// </summary>
        public CompositePersonCore FindPerson(long cardId)
        {
            var card = Cards.Get(cardId);
            if (card == null)
                return null;
            return Persons.Get(card.HolderId);
        }

        private T GetElement<T>(int position)
            where T : AppObject, ValbeBexEntities.IValbeBexElementIdentifiable
        {
            // Takes the first element whose Nb equals position, in repository order; with no match
            // FirstOrDefault returns null, since T is constrained to a class.
            return GetElements<T>().Where(e => e.Nb == position).FirstOrDefault();
        }

        public IEnumerable<T> GetElements<T>()
            where T : AppObject, ValbeBexEntities.IValbeBexElement
        {
            // Keeps only elements of type T whose ContID equals this controller's Id, so elements
            // of other controllers are never returned. Integrations.GetAll is called anew each
            // time, so routing sees the repository's current content, while Builders stays fixed.
            return Integrations.GetAll(d => d is T && (d as T).ContID == Controller.Id).Cast<T>();
        }
    }
}
