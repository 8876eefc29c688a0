/*
 * Turns event frames from a ValbeBex reader into access events for one door. Add(frame) routes
 * each frame by its event type. A card or code frame is either logged at once or stored in Frames
 * with a WaitState, and a one-shot Timer is started. A later relay or intercom-button frame, or
 * the timer firing, uses the stored frames to look up the card and person, raises AccessResolved
 * and resets the state through Clear. Frames, State and Operator are touched only under SyncRoot,
 * and AccessResolved is raised after that lock is released.
 */
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.AccessEvents;
using Calsavex.NIS.Common.Devices;
using Calsavex.NIS.Common.Events.AccessEvents;
using ZENRIREN.Core.Communication;
using ZENRIREN.Core.Enums;
using Server.Core.AccessHolders;
using Server.Core.Cards;
using Server.Core.WeekSchedules;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DorsaTor.Essential;
using User = DorsaTor.Essential.User;

namespace Server.Core.Devices.ValbeBex
{
    internal class ValbeBexReaderEventBuilder : IValbeBexEventBuilder
    {
        #region Fields

        /// <summary>
        /// What the builder is waiting for after storing a frame; None means nothing is pending,
        /// and OnTimeout does nothing in that state.
        /// </summary>
        private enum WaitState
        {
            None,
            Code,
            CodeAndRemote,
            Remote
        }

        #endregion

        #region Delegates and Events

        /// <summary>
        /// Raised from the thread that called Add, or from the timer's thread when OnTimeout logs a
        /// denial.
        /// </summary>
        public event EventHandler<AccessEventArgs> AccessResolved;

        #endregion

        #region Constructors

        public ValbeBexReaderEventBuilder(DoorEventBuilder builder, ValbeBexReader reader)
        {
            Builder = builder;
            Reader = reader;

            Frames = new List<IValbeBexResponseFrameEvent>();

            SyncRoot = new object();
            // Created with no due time, so the timer stays idle until ProccessCard or ProcessCode
            // arms it with Timer.Change.
            Timer = new Timer(OnTimeout);
        }

        #endregion

        #region Properties
        /// <summary>
        /// Guards State, Frames, Operator and Command, which are shared between Add calls and the
        /// timer callback.
        /// </summary>
        public object SyncRoot { get; private set; }
        public ValbeBexReader Reader { get; private set; }
        public DoorEventBuilder Builder { get; private set; }

        /// <summary>
        /// Set by the operator Add overload; while present, the next relay frame with stored frames
        /// is logged as an operator event.
        /// </summary>
        private User Operator { get; set; }
        private Order Command { get; set; }

        private Timer Timer { get; set; }
        private WaitState State { get; set; }

        /// <summary>
        /// Pending card and code frames in arrival order; GetCardNumber and GetCode each take the
        /// first frame of their kind.
        /// </summary>
        private List<IValbeBexResponseFrameEvent> Frames { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Stores the operator and command for the next relay frame to use, and always returns
        /// true.
        /// </summary>
        public bool Add(User @operator, ZENRIREN.Entities.IValbeBexSettableDoor door, Order command)
        {
            Operator = @operator;
            Command = command;
            return true;
        }

        /// <summary>
        /// Routes the frame by EVENT_TYPE; any type not listed returns false without touching the
        /// pending state.
        /// </summary>
        public bool Add(IValbeBexResponseFrameEvent frame)
        {
            switch (frame.EVENT_TYPE)
            {
                case VALBEBEX_RESPONSE_EVENT_TYPE.RELAY_BY_CARD_ONLY:
                    return ProccessCard(frame, true);
                case VALBEBEX_RESPONSE_EVENT_TYPE.RELAY_BY_CARD_WITH_TEMP_CODE:
                    return ProccessCard(frame, false);
                case VALBEBEX_RESPONSE_EVENT_TYPE.RELAY_BY_TEMP_CODE_ONLY:
                    return ProcessCode(frame, true);
                case VALBEBEX_RESPONSE_EVENT_TYPE.RELAY_BY_CARD_AND_TEMP_CODE:
                    return ProcessCode(frame, false);
                case VALBEBEX_RESPONSE_EVENT_TYPE.BTN_ON_INTERCOM:
                    return ProcesButton(frame);
                case VALBEBEX_RESPONSE_EVENT_TYPE.RELAY_BY_CODE:
                    return ProcessDoorCode(frame);
                case VALBEBEX_RESPONSE_EVENT_TYPE.RELAY_CODE:
                    return ProccessRelay(frame);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Handles a relay frame: when STATE is true and frames are pending, it builds an operator
        /// or person context from them and clears the state. When no operator is set and the
        /// card-or-code mode does not apply, the pending frames and the running timer are left as
        /// they are.
        /// </summary>
        private bool ProccessRelay(IValbeBexResponseFrameEvent frame)
        {
            AccessContext log = null;
            lock (SyncRoot)
            {
                if (frame.STATE)
                {
                    // A relay with nothing pending also discards any stored operator and reports
                    // false.
                    if (Frames.Count == 0)
                    {
                        Clear();
                        return false;
                    }

                    if (Operator != null)
                    {
                        // Card number and code come from the pending frames, so a card-then-code
                        // sequence yields both parts for the card lookup.
                        long number = GetCardNumber();
                        long code = GetCode();
                        long id = GetCardId(number, code);
                        long personId = GetPersonId(id);
                        log = new OperatorPersonContext(Builder.Builder.Torlaren, new List<AppObject>() { Builder.Door, Reader }, false, personId, id, number, code, Operator.Id);
                        Clear();
                    }
                    else if (CanCardAndCodeOpenNow(Builder.GetDoorSchedule(), Frames.Last().DATE_TIME))
                    {
                        long number = GetCardNumber();
                        long code = GetCode();
                        long id = GetCardId(number, code);
                        long personId = GetPersonId(id);
                        log = new PersonContext(Builder.Builder.Torlaren, new List<AppObject>() { Builder.Door, Reader }, false, personId, id, number, code);
                        Clear();
                    }
                }
            }

            if (log != null)
            {
                // Unlike the other paths, the execution time here is the current clock, not a
                // frame's DATE_TIME.
                AccessEvent logg = CreateEvent(log, DateTime.Now);

                OnAccessResolved(new AccessEventArgs(logg));
            }

            return true;
        }

        /// <summary>
        /// Called with isDenied true for RELAY_BY_CARD_ONLY and false for
        /// RELAY_BY_CARD_WITH_TEMP_CODE. A denied card is logged at once without touching pending
        /// frames; otherwise the reader mode decides whether to grant, wait for a remote answer or
        /// wait for a code.
        /// </summary>
        private bool ProccessCard(IValbeBexResponseFrameEvent frame, bool isDenied)
        {
            AccessEvent log = null;
            var schedule = Builder.GetDoorSchedule();
            lock (SyncRoot)
            {
                if (isDenied)
                {
                    log = CreateEventFromCard(frame, false);
                }
                else if (CanCardOpenNow(schedule, frame.DATE_TIME))
                {
                    // A remote request is not granted yet: the frame is kept and the wait ends
                    // through a button or relay frame, or through OnTimeout logging a denial.
                    if (frame.REMOTE_REQUEST)
                    {
                        Frames.Add(frame);
                        State = WaitState.Remote;
                        // A period of -1 ms disables repeating, so the timer fires at most once
                        // per arming; re-arming replaces any earlier due time.
                        Timer.Change(Builder.Builder.RemoteTimeout, TimeSpan.FromMilliseconds(-1));
                    }
                    else
                    {
                        log = CreateEventFromCard(frame, true);
                    }
                }
                else if(CanCardAndCodeOpenNow(schedule, frame.DATE_TIME))
                {
                    // In card-or-code mode the card frame waits for a code frame; if CodeTimeout
                    // passes first, OnTimeout logs the card as denied.
                    Frames.Add(frame);
                    State = WaitState.Code;
                    Timer.Change(Builder.Builder.CodeTimeout, TimeSpan.FromMilliseconds(-1));
                }
            }

            if (log != null)
            {
                OnAccessResolved(new AccessEventArgs(log));
            }

            return true;
        }

        /// <summary>
        /// Handles a code frame, with isDenied true for RELAY_BY_TEMP_CODE_ONLY. The card number is
        /// taken from any pending card frame, and the frame's CARD_NB is passed through
        /// BcdConverter for the card lookup while the raw value is stored as the code in the
        /// context.
        /// </summary>
        private bool ProcessCode(IValbeBexResponseFrameEvent frame, bool isDenied)
        {
            AccessEvent log = null;
            var schedule = Builder.GetDoorSchedule();
            lock (SyncRoot)
            {
                // Denied codes are logged with the frame's time, and the state is cleared so a
                // pending card frame is dropped too.
                if (isDenied)
                {
                    long number = GetCardNumber();
                    long id = GetCardId(number, (long)BcdConverter.ToUInt64((ulong)frame.CARD_NB));
                    long personId = GetPersonId(id);
                    var context = new PersonContext(Builder.Builder.Torlaren, new List<AppObject>() { Builder.Door, Reader }, true, personId, id, number, frame.CARD_NB);
                    log = CreateEvent(context, frame.DATE_TIME);
                    Clear();
                }
                else if (CanCodeOpenNow(schedule, frame.DATE_TIME))
                {
                    // Code-only mode with a remote request keeps the frame and waits for
                    // RemoteTimeout, the same as the card path.
                    if (frame.REMOTE_REQUEST)
                    {
                        Frames.Add(frame);
                        State = WaitState.Remote;
                        Timer.Change(Builder.Builder.RemoteTimeout, TimeSpan.FromMilliseconds(-1));
                    }
                    else
                    {
                        long number = GetCardNumber();
                        long id = GetCardId(number, (long)BcdConverter.ToUInt64((ulong)frame.CARD_NB));
                        long personId = GetPersonId(id);
                        var context = new PersonContext(Builder.Builder.Torlaren, new List<AppObject>() { Builder.Door, Reader }, false, personId, id, number, frame.CARD_NB);
                        log = CreateEvent(context, frame.DATE_TIME);
                    }
                }
                else if (CanCardAndCodeOpenNow(schedule, frame.DATE_TIME))
                {
                    // In card-or-code mode, a code that arrives after a pending card frame
                    // completes the pair unless a remote answer is still needed.
                    if (frame.REMOTE_REQUEST)
                    {
                        Frames.Add(frame);
                        State = WaitState.Remote;
                        Timer.Change(Builder.Builder.RemoteTimeout, TimeSpan.FromMilliseconds(-1));
                    }
                    else
                    {
                        long number = GetCardNumber();
                        long id = GetCardId(number, (long)BcdConverter.ToUInt64((ulong)frame.CARD_NB));
                        long personId = GetPersonId(id);
                        var context = new PersonContext(Builder.Builder.Torlaren, new List<AppObject>() { Builder.Door, Reader }, false, personId, id, number, frame.CARD_NB);
                        log = CreateEvent(context, frame.DATE_TIME);
                        // The kept card frame is consumed by this code, so the pending state is
                        // cleared.
                        Clear();
                    }

                }
            }

            if (log != null)
            {
                OnAccessResolved(new AccessEventArgs(log));
            }

            return true;
        }

        /// <summary>
        /// A door-code frame only drops any pending state and returns false, so no access event is
        /// raised for it.
        /// </summary>
        private bool ProcessDoorCode(IValbeBexResponseFrameEvent frame)
        {
            lock (SyncRoot)
            {
                Clear();
            }
            return false;
        }

        /// <summary>
        /// Handles the intercom button: when STATE is true and frames are pending, it grants access
        /// for them as a device-resolved event and clears the state. A frame with STATE false
        /// changes nothing and still returns true.
        /// </summary>
        private bool ProcesButton(IValbeBexResponseFrameEvent frame)
        {
            AccessEvent log = null;

            lock (SyncRoot)
            {
                if (frame.STATE)
                {
                    // With nothing pending, the button press is ignored and reported as false.
                    if (Frames.Count == 0)
                    {
                        return false;
                    }

                    long number = GetCardNumber();
                    long code = GetCode();

                    long id = GetCardId(number, code);
                    long personId = GetPersonId(id);

                    DevicePersonContext context = new DevicePersonContext(
                        Builder.Builder.Torlaren, new List<AppObject>() { Builder.Door, Reader },
                        false, personId, id, number, code, true);

                    log = CreateEvent(context, frame.DATE_TIME);

                    Clear();
                }
            }

            if (log != null)
            {
                OnAccessResolved(new AccessEventArgs(log));
            }

            return true;
        }

        /// <summary>
        /// True if the mode in effect at the given time allows opening by card: the controlled-time
        /// mode while the door's schedule covers that time, the uncontrolled-time mode otherwise.
        /// </summary>
        private bool CanCardOpenNow(ValbeBexWeekScheduleCore schedule, DateTime time)
        {
            // For example, with a time inside the schedule and AutModeControlTime BY_ALL the
            // result is true; with a time outside it and AutModeUnControltime BY_CODE it is false.
            return schedule.Contains(time) ?
                   Reader.AutModeControlTime == ZENRIREN.Entities.Enums.AUTHENTICATION_MODE_OF_CONTROLLED_TIME.BY_CARD ||
                   Reader.AutModeControlTime == ZENRIREN.Entities.Enums.AUTHENTICATION_MODE_OF_CONTROLLED_TIME.BY_ALL :
                   Reader.AutModeUnControltime == ZENRIREN.Entities.Enums.AUTHENTICATION_MODE_OF_UNCONTROLLED_TIME.BY_CARD ||
                   Reader.AutModeUnControltime == ZENRIREN.Entities.Enums.AUTHENTICATION_MODE_OF_UNCONTROLLED_TIME.BY_ALL;
        }

        private bool CanCodeOpenNow(ValbeBexWeekScheduleCore schedule, DateTime time)
        {
            return schedule.Contains(time) ?
                   Reader.AutModeControlTime == ZENRIREN.Entities.Enums.AUTHENTICATION_MODE_OF_CONTROLLED_TIME.BY_CODE ||
                   Reader.AutModeControlTime == ZENRIREN.Entities.Enums.AUTHENTICATION_MODE_OF_CONTROLLED_TIME.BY_ALL :
                   Reader.AutModeUnControltime == ZENRIREN.Entities.Enums.AUTHENTICATION_MODE_OF_UNCONTROLLED_TIME.BY_CODE ||
                   Reader.AutModeUnControltime == ZENRIREN.Entities.Enums.AUTHENTICATION_MODE_OF_UNCONTROLLED_TIME.BY_ALL;
        }

        /// <summary>
        /// Only the exact BY_CARD_OR_CODE value of the mode in effect counts here; BY_ALL does not.
        /// </summary>
        private bool CanCardAndCodeOpenNow(ValbeBexWeekScheduleCore schedule, DateTime time)
        {
            return schedule.Contains(time) ?
                   Reader.AutModeControlTime == ZENRIREN.Entities.Enums.AUTHENTICATION_MODE_OF_CONTROLLED_TIME.BY_CARD_OR_CODE :
                   Reader.AutModeUnControltime == ZENRIREN.Entities.Enums.AUTHENTICATION_MODE_OF_UNCONTROLLED_TIME.BY_CARD_OR_CODE;
        }

        /// <summary>
        /// Runs on the timer's thread and takes SyncRoot, so if a frame resolved the wait first,
        /// State is already None and nothing happens. A CodeAndRemote wait is extended into a
        /// Remote wait of RemoteTimeout. Any other waiting state is logged as denied for the stored
        /// card and code.
        /// </summary>
        private void OnTimeout(object state)
        {
            AccessEvent log = null;

            lock (SyncRoot)
            {
                if (State != WaitState.None)
                {
                    if (State == WaitState.CodeAndRemote)
                    {
                        State = WaitState.Remote;
                        Timer.Change(Builder.Builder.RemoteTimeout, TimeSpan.FromMilliseconds(-1));
                    }
                    else
                    {
                        long number = GetCardNumber();
                        long code = GetCode();

                        long id = GetCardId(number, code);
                        long personId = GetPersonId(id);

                        PersonContext context = new PersonContext(
                            Builder.Builder.Torlaren, new List<AppObject>() { Builder.Door, Reader },
                            true, personId, id, number, code);

                        // Every path that sets a waiting state adds a frame first, and Clear
                        // resets both together, so Frames is not empty here; the denial is dated
                        // by the last stored frame.
                        log = CreateEvent(context, Frames.Last<IValbeBexResponseFrameEvent>().DATE_TIME);
                        Clear();
                    }
                }
            }

            if (log != null)
            {
                OnAccessResolved(new AccessEventArgs(log));
            }
        }

        private void OnAccessResolved(AccessEventArgs e)
        {
            // Copying the delegate to a local means a handler removed between the null check and
            // the call cannot turn the call into a null invocation.
            EventHandler<AccessEventArgs> handler = AccessResolved;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Stamps the event with the current time as its registered date, a fresh id from
        /// LogIdProvider, and the caller's time as its execution date.
        /// </summary>
        private AccessEvent CreateEvent(AccessContext context, DateTime time)
        {
            AccessEvent log = new AccessEvent(context);
            log.RegisteredDate = DateTime.Now;
            log.Id = Builder.Builder.LogIdProvider.CreateId();
            log.ExecutionDate = time;
            return log;
        }

        /// <summary>
        /// Every call in this class is made while SyncRoot is held. It does not stop the timer; a
        /// later tick sees State None and returns.
        /// </summary>
        private void Clear()
        {
            State = WaitState.None;
            Operator = null;
            Command = null;
            Frames.Clear();
        }

        /// <summary>
        /// Looks up the card by the frame's number and falls back to 0 for any card or person id
        /// that is not found. The code is always 0, and the denied flag is the inverse of
        /// isGranted.
        /// </summary>
        private AccessEvent CreateEventFromCard(IValbeBexResponseFrameEvent frame, bool isGranted)
        {
            PersonContext context;
            CompositeCardCore card = Builder.Builder.FindCardByNumber(frame.CARD_NB);
            if (card == null)
            {
                context = new PersonContext(Builder.Builder.Torlaren, new List<AppObject>() { Builder.Door, Reader }, !isGranted, 0, 0, frame.CARD_NB, 0);
            }
            else
            {
                CompositePersonCore person = Builder.Builder.Persons.Get(card.HolderId);
                if (person == null)
                {
                    context = new PersonContext(Builder.Builder.Torlaren, new List<AppObject>() { Builder.Door, Reader }, !isGranted, 0, card.Id, frame.CARD_NB, 0);
                }
                else
                {
                    context = new PersonContext(Builder.Builder.Torlaren, new List<AppObject>() { Builder.Door, Reader }, !isGranted, person.Id, card.Id, frame.CARD_NB, 0);
                }
            }

            return CreateEvent(context, frame.DATE_TIME);
        }

        /// <summary>
        /// Mirrors CreateEventFromCard but stores CARD_NB as the code and 0 as the card number.
        /// </summary>
        private AccessEvent CreateEventFromCode(ValbeBexReader reader, IValbeBexResponseFrameEvent frame, bool isGranted)
        {
            PersonContext context;
            CompositeCardCore card = Builder.Builder.FindCardByNumber(frame.CARD_NB);
            if (card == null)
            {
                context = new PersonContext(Builder.Builder.Torlaren, new List<AppObject>() { Builder.Door, Reader }, !isGranted, 0, 0, 0, frame.CARD_NB);
            }
            else
            {
                CompositePersonCore person = Builder.Builder.Persons.Get(card.HolderId);
                if (person == null)
                {
                    context = new PersonContext(Builder.Builder.Torlaren, new List<AppObject>() { Builder.Door, Reader }, !isGranted, 0, card.Id, 0, frame.CARD_NB);
                }
                else
                {
                    context = new PersonContext(Builder.Builder.Torlaren, new List<AppObject>() { Builder.Door, Reader }, !isGranted, person.Id, card.Id, 0, frame.CARD_NB);
                }
            }

            return CreateEvent(context, frame.DATE_TIME);
        }

        /// <summary>
        /// Returns CARD_NB of the first pending card frame, or 0 when there is none.
        /// </summary>
        private long GetCardNumber()
        {
            foreach (IValbeBexResponseFrameEvent frame in Frames)
            {
                if (frame.EVENT_TYPE == VALBEBEX_RESPONSE_EVENT_TYPE.RELAY_BY_CARD_ONLY || frame.EVENT_TYPE == VALBEBEX_RESPONSE_EVENT_TYPE.RELAY_BY_CARD_WITH_TEMP_CODE)
                {
                    return frame.CARD_NB;
                }
            }

            return 0;
        }

        /// <summary>
        /// Returns the first pending code frame's CARD_NB after BcdConverter.ToUInt64, or 0 when
        /// there is none.
        /// </summary>
        private long GetCode()
        {
            foreach (IValbeBexResponseFrameEvent frame in Frames)
            {
                if (frame.EVENT_TYPE == VALBEBEX_RESPONSE_EVENT_TYPE.RELAY_BY_TEMP_CODE_ONLY || frame.EVENT_TYPE == VALBEBEX_RESPONSE_EVENT_TYPE.RELAY_BY_CARD_AND_TEMP_CODE)
                {
                    return (long)BcdConverter.ToUInt64((ulong)frame.CARD_NB);
                }
            }

            return 0;
        }

        /// <summary>
        /// Picks the lookup from which parts are positive. For example, number 1234 with code 0
        /// uses FindCardByNumber(1234), number 0 with code 55 uses FindCardByCode(55), and both 0
        /// returns 0 without any lookup. A card that is not found also gives 0.
        /// </summary>
        private long GetCardId(long number, long code)
        {
            CompositeCardCore card;

            if (number > 0)
            {
                if (code > 0)
                {
                    card = Builder.Builder.FindCard(number, code);
                }
                else
                {
                    card = Builder.Builder.FindCardByNumber(number);
                }
            }
            else
            {
                if (code > 0)
                {
                    card = Builder.Builder.FindCardByCode(code);
                }
                else
                {
                    return 0;
                }
            }

            if (card == null)
            {
                return 0;
            }

            return card.Id;
        }

        /// <summary>
        /// A card id of 0 means no card was found, so it maps straight to person id 0 without a
        /// lookup.
        /// </summary>
        private long GetPersonId(long cardId)
        {
            if (cardId == 0)
            {
                return 0;
            }

            CompositePersonCore person = Builder.Builder.FindPerson(cardId);

            if (person == null)
            {
                return 0;
            }

            return person.Id;
        }

        /// <summary>
        /// Returns 0 when no operator is stored.
        /// </summary>
        private long GetOperatorId()
        {
            if (Operator == null)
            {
                return 0;
            }

            return Operator.Id;
        }

        #endregion
    }
}
