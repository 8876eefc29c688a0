using System;
using System.Collections.Generic;
using System.Linq;
using ZENRIREN.Core.Entities;
using Logs;
using Logs.Enum;
using ZENRIREN.Core.Communication;
using ZENRIREN.Core.Enums;
using ZENRIREN.Entities;
using ZENRIREN.Entities.Enums;
using Calsavex.NIS.Common.Essential.Integrations.AccessControl.Helpers;
using Calsavex.NIS.Common.Devices;
using Calsavex.NIS.Common.CardFormats;
using Calsavex.NIS.Common.WeekSchedules;
using Calsavex.NIS.Common.HolidaySchedules;
using System.Xml.Serialization;
using DorsaTor.Essential;
using DorsaTor;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Base Class of all ValbeBex controllers.
    /// </summary>
    [Serializable]
    public abstract class ValbeBexControllerBase : CommonSystem, IValbeBexSettableController, Entities.IAccessController
    {
        #region attributes

        /// <summary>
        /// The manager and event builder are not serialized, so they must be set again after
        /// deserialization before any device operation. Most methods dereference the manager
        /// without a null check.
        /// </summary>
        [NonSerialized]
        ValbeBexManager _controllerManager;

        [NonSerialized]
        protected IValbeBexEventBuilder _eventBuilder;

        #endregion

        #region properties

        /// <summary>
        /// Discover all of the available Systems' actions.
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                // A new list is built on each get, so callers can modify it without affecting the
                // controller.
                return new List<Order>() { new Order(OrderKind.initializeController), new Order(OrderKind.sendSettings), new Order(OrderKind.setTime) };

            }
        }

        /// <summary>
        /// Liste des log du type du module
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                // limitExceeded is listed before the base log types.
                var result = new List<LogType>() { LogType.limitExceeded };
                result.AddRange(base.PossibleLogTypes);
                return result;
            }
        }

        /// <summary>
        /// Gets the collection of elements which are determined by the corresponding ControllerID.
        /// </summary>
        [IgnorePropertyOnComparasion]
        [XmlIgnore]
        public IEnumerable<IValbeBexSettableElement> Elements
        {
            get
            {
                // This is queried again on every access, so it reflects elements added or removed
                // since the last call.
                return ValbeBexAppObjectsManager.GetValbeBexElementsOfTypeWhereContId<IValbeBexSettableElement>(Id);
            }

        }

        /// <summary>
        /// Gets or sets the _controllerManager.
        /// </summary>
        /// <value>
        /// The controllerManager.
        /// </value>
        [IgnorePropertyOnComparasion]
        [XmlIgnore]
        public virtual ValbeBexManager ControllerManager
        {
            get { return _controllerManager; }
            set { _controllerManager = value; }
        }

        /// <summary>
        /// Gets or sets the possible door count.
        /// </summary>
        [XmlIgnore]
        public List<int> PossibleDoorCount { get; set; }

        /// <summary>
        /// Gets or sets the nb.
        /// </summary>
        public int Nb { get; set; }


        /// <summary>
        /// Gets or sets the address.
        /// </summary>
        public virtual int Address { get; set; }

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        public virtual int Password { get; set; }

        /// <summary>
        /// Gets or sets the max door count.
        /// </summary>
        public virtual int MaxDoorCount { get; set; }

        /// <summary>
        /// Gets or sets the door count.
        /// </summary>
        public virtual int DoorCount { get; set; }


        /// <summary>
        /// Gets or sets the input count.
        /// </summary>
        public virtual int InputCount { get; set; }

        /// <summary>
        /// Gets or sets the output count.
        /// </summary>
        public virtual int OutputCount { get; set; }

        /// <summary>
        /// Gets or sets the reader count.
        /// </summary>
        public virtual int ReaderCount { get; set; }

        /// <summary>
        /// Gets or sets the door magnet input count.
        /// </summary>
        public virtual int DoorMagnetInputCount { get; set; }

        /// <summary>
        /// Gets or sets the exit button count.
        /// </summary>
        public virtual int ExitButtonCount { get; set; }

        /// <summary>
        /// Gets or sets the valbebex program card function.
        /// </summary>
        public virtual YES_NO ValbeBexProgramCardFunction { get; set; }

        /// <summary>
        /// Gets or sets the contId.
        /// </summary>
        public long ContID
        {
            get { return Id; }
            set { Id = value; }
        }

        /// <summary>
        /// Gets or sets the dismiss security week schedule id.
        /// </summary>
        public virtual long DismissSecurityWeekScheduleId { get; set; }

        /// <summary>
        /// Gets or sets the activate security holiday schedule id.
        /// </summary>
        public virtual long ActivateSecurityHolidayScheduleId { get; set; }


        /// <summary>
        /// Gets or sets the reader protocol id.
        /// </summary>
        public virtual long ReaderProtocolId { get; set; }

        /// <summary>
        /// Gets or sets the arm disarm password.
        /// </summary>
        public virtual string ArmDisarmPassword { get; set; }

        /// <summary>
        /// Gets the controller type string.
        /// </summary>
        public virtual string ControllerTypeString
        {
            get
            {
                return ControllerType.ToString();
            }
        }

        /// <summary>
        /// Gets or sets the type of the controller.
        /// </summary>
        public virtual CONTROLLER_TYPE ControllerType { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is dirty.
        /// </summary>
        public virtual bool IsDirty { get; set; }


        #endregion

        #region methods

        /// <summary>
        /// Handles the commands.
        /// </summary>
        /// <param name="order">The order.</param>
        internal override void DoCommand(Order order)
        {
            switch (order.Kind)
            {
                case OrderKind.initializeController:
                    InitController();
                    break;
                case OrderKind.sendSettings:
                    SendSettings();
                    break;
                case OrderKind.setTime:
                    // The setTime order always uses the server's local clock at the moment the
                    // command runs.
                    SetTime(DateTime.Now);
                    break;
            }
        }
        #endregion
        public ValbeBexControllerBase()
        {

        }
        /// <summary>
        /// Initializes a new instance of the <see cref="ValbeBexControllerBase"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        public ValbeBexControllerBase(string name)
            : base(name)
        {
            // These default schedule and protocol ids are set only by the named constructor. The
            // parameterless one, used when deserializing, leaves them at 0, which the getters
            // below treat as not set.
            DismissSecurityWeekScheduleId = 301;
            ReaderProtocolId = 304;
            ActivateSecurityHolidayScheduleId = 303;
            ArmDisarmPassword = "";
        }
        #region methods
        /// <summary>
        /// Determines whether [is controller available].
        /// </summary>
        /// <returns></returns>
        internal virtual PP_RESULT IsControllerAvailable()
        {
            // The result stays at -1 when there is no manager, so callers see a value that is not
            // PP_RESULT.OK rather than a false success.
            PP_RESULT r = (PP_RESULT)(-1);
            if (ControllerManager != null)
            {
                r = ControllerManager.Connect();
                if (r == PP_RESULT.OK)
                {
                    ControllerManager.AlarmRaised -= _controllerManager_AlarmRaised;
                    ControllerManager.EventRaised -= _controllerManager_EventRaised;
                    ControllerManager.StateRaised -= _controllerManager_StateRaised;
                    ControllerManager.ConnectionLost -= _controllerManager_ConnectionLost;
                    ControllerManager.AlarmRaised += _controllerManager_AlarmRaised;
                    ControllerManager.EventRaised += _controllerManager_EventRaised;
                    ControllerManager.StateRaised += _controllerManager_StateRaised;
                    ControllerManager.ConnectionLost += _controllerManager_ConnectionLost;
                    SetStatesConnected();
                    Kernel.Instance.AddLog(new DeviceLog(LogType.connect, this, Name, Translation.dictionary.Instance["Connected"], DateTime.Now, LogStatus.Succeed, true));
                }
            }
            return r;
        }

        /// <summary>
        /// Disconnects this instance.
        /// </summary>
        /// <returns></returns>
        public override bool Disconnect()
        {
            // Element states are marked disconnected before the manager is asked to disconnect, so
            // the UI shows the loss even when the manager call fails or there is no manager.
            SetStatesDisconnected();
            // A missing manager counts as a successful disconnect.
            return ControllerManager == null || ControllerManager.Disconnect();
        }

        /// <summary>
        /// Initializes the controller.
        /// </summary>
        public virtual void InitController()
        {
            bool result = ControllerManager.InitializeController();
            Add(new DeviceLog(LogType.controllerSettings, this, this.Name,
                Translation.dictionary.Instance["ControllerHasBeenInitialized"],
                DateTime.Now, result ? LogStatus.Succeed : LogStatus.Fail, true));
            if (result)
            {
                // Resources tracked by the mediator for this controller are reset only after a
                // successful initialization, since a failed one leaves the device contents
                // unchanged.
                Kernel.Instance.Torlaren.ValbeBexMediator.ResetResources(Id);
            }
        }

        /// <summary>
        /// Sets the time.
        /// </summary>
        /// <param name="dateTime">The date time.</param>
        public virtual void SetTime(DateTime dateTime)
        {
            bool result = ControllerManager.SET_Time(dateTime);
            Add(new DeviceLog(LogType.controllerSettings, this, this.Name, Translation.dictionary.Instance["TimeSet"] + ": " + dateTime.ToString(),
                DateTime.Now, result ? LogStatus.Succeed : LogStatus.Fail, true));
        }

        /// <summary>
        /// Called when [device disconnected].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event data.</param>
        protected void _controllerManager_ConnectionLost(object sender, EventArgs e)
        {
            // Handlers are detached only when Disconnect reports true. A failed disconnect leaves
            // them attached; IsControllerAvailable removes them before subscribing again.
            if (Disconnect())
            {
                ControllerManager.AlarmRaised -= _controllerManager_AlarmRaised;
                ControllerManager.EventRaised -= _controllerManager_EventRaised;
                ControllerManager.StateRaised -= _controllerManager_StateRaised;
                ControllerManager.ConnectionLost -= _controllerManager_ConnectionLost;
                Kernel.Instance.AddLog(new DeviceLog(LogType.disconnect, this, Name, Translation.dictionary.Instance["Disconnected"], DateTime.Now, LogStatus.Fail, true));
            }
        }



        /// <summary>
        /// Controllers the manager_ state raised.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PP.Core.Communication.ValbeBexStateEventArgs"/> instance containing the event data.</param>
        protected void _controllerManager_StateRaised(object sender, ValbeBexStateEventArgs e)
        {
            HandleState(e.State);
        }

        /// <summary>
        /// Controllers the manager_ event raised.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PP.Core.Communication.ValbeBexEventEventArgs"/> instance containing the event data.</param>
        protected void _controllerManager_EventRaised(object sender, ValbeBexEventEventArgs e)
        {
            HandleEvent(e.Event);
        }


        /// <summary>
        /// Controllers the manager_ alarm raised.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PP.Core.Communication.ValbeBexAlarmEventArgs"/> instance containing the event data.</param>
        protected void _controllerManager_AlarmRaised(object sender, ValbeBexAlarmEventArgs e)
        {
            HandleAlarm(e.Alarm);
        }

        internal void SetStatesConnected()
        {
            foreach (var v in AppObjects.Instance.Collection.OfType<IValbeBexElement>().Where(x => x.ContID == Id))
            {
                v.SetConnected();
            }
        }

        internal void SetStatesDisconnected()
        {
            foreach (var v in AppObjects.Instance.Collection.OfType<IValbeBexElement>().Where(x => x.ContID == Id))
            {
                v.SetDisconnected();
            }
        }

        #endregion
       

        #region main methods

        /// <summary>
        /// Sets the connected.
        /// </summary>
        public void SetConnected()
        {
            Kernel.Instance.SetState(this, State.connected, true);
        }

        /// <summary>
        /// Sets the disconnected.
        /// </summary>
        public void SetDisconnected()
        {
            Kernel.Instance.SetState(this, State.connected, false);
        }

        /// <summary>
        /// Handles the event.
        /// </summary>
        /// <param name="eventToHandle">The event to handle.</param>
        public void HandleEvent(IValbeBexResponseFrameEvent eventToHandle)
        {
            switch (eventToHandle.EVENT_TYPE)
            {
                //RREF_ACCESS
                case VALBEBEX_RESPONSE_EVENT_TYPE.RREF_ACCESS:
                    // Access events also set the reader state at the event's position. This cast
                    // assumes that every RREF_ACCESS and RREF_ACCESS_YES frame also implements
                    // IValbeBexEventalbeResponseFrame, otherwise an InvalidCastException is
                    // thrown.
                    _eventBuilder.Add(eventToHandle);
                    ValbeBexStateSetter.SetReaderState(this, ((IValbeBexEventalbeResponseFrame)eventToHandle).POSITION, State.accessDenied, true);
                    break;
                //RREF_ACCESS_YES
                case VALBEBEX_RESPONSE_EVENT_TYPE.RREF_ACCESS_YES:
                    _eventBuilder.Add(eventToHandle);
                    ValbeBexStateSetter.SetReaderState(this, ((IValbeBexEventalbeResponseFrame)eventToHandle).POSITION, State.accessGranted, true);
                    break;
                //DOOR_OPEN
                case VALBEBEX_RESPONSE_EVENT_TYPE.DOOR_OPEN:
                    _eventBuilder.Add(eventToHandle);
                    break;
                //DOORSENSOR_OPEN
                case VALBEBEX_RESPONSE_EVENT_TYPE.DOORSENSOR_OPEN:
                    _eventBuilder.Add(eventToHandle);
                    break;
                //ARM_DEVICE_ARMED
                case VALBEBEX_RESPONSE_EVENT_TYPE.ARM_DEVICE_ARMED:
                    _eventBuilder.Add(eventToHandle);
                    break;
                //CASETAMPER_OPEN
                case VALBEBEX_RESPONSE_EVENT_TYPE.CASETAMPER_OPEN:
                    _eventBuilder.Add(eventToHandle);
                    break;
                //EXIT_BUTTON_OPEN
                case VALBEBEX_RESPONSE_EVENT_TYPE.EXIT_BUTTON_OPEN:
                    _eventBuilder.Add(eventToHandle);
                    break;
                //SUPERVISION EVENT
                case VALBEBEX_RESPONSE_EVENT_TYPE.SUPERVISION:
                    _eventBuilder.Add(eventToHandle);
                    break;
                //PROGRAM_EVENT
                case VALBEBEX_RESPONSE_EVENT_TYPE.PROGRAM_EVENT:
                    _eventBuilder.Add(eventToHandle);
                    break;
                // Event types not listed here are dropped without being passed to the event
                // builder.
                default:
                    break;
            }
        }

        private void HandleAlarm(IValbeBexResponseFrameAlarm alarmToHandle)
        {
            AppObject elementReceivedAlarm = null;
            State state = State.connected;
            bool bstate = false;
            Log log = null;

            switch (alarmToHandle.ALARM_TYPE)
            {
                //OUTPUT OPEN TO LONG
                case VALBEBEX_RESPONSE_ALARM_TYPE.ALARM_OUTPUT_OPEN_TO_LONG:
                    elementReceivedAlarm = ValbeBexAppObjectsManager.SpecificElement<ValbeBexDoor>(alarmToHandle.POSITION, Id);
                    state = State.openToLong;
                    bstate = alarmToHandle.STATE;
                    log = ValbeBexLogger.GetLogFromAlarm<ValbeBexDoor, DeviceLog>(LogType.openToLong, alarmToHandle, this);
                    break;
                //OUTPUT INTRUSION ALARM
                case VALBEBEX_RESPONSE_ALARM_TYPE.ALARM_OUTPUT_INTRUSION_ALARM:
                    elementReceivedAlarm = ValbeBexAppObjectsManager.SpecificElement<ValbeBexDoor>(alarmToHandle.POSITION, Id);
                    state = State.alarm;
                    bstate = alarmToHandle.STATE;
                    log = ValbeBexLogger.GetDoorAlarmFromAlarm(alarmToHandle, this);
                    break;
                //INPUT ALARM
                case VALBEBEX_RESPONSE_ALARM_TYPE.ALARM_INPUT:
                    elementReceivedAlarm = ValbeBexAppObjectsManager.SpecificElement<ValbeBexInput>(alarmToHandle.POSITION, Id);
                    state = State.closed;
                    bstate = alarmToHandle.STATE;
                    break;
                //INPUT EX ALARM
                case VALBEBEX_RESPONSE_ALARM_TYPE.ALARM_INPUT_EX:
                    elementReceivedAlarm = ValbeBexAppObjectsManager.SpecificElement<ValbeBexExtensionInput>(alarmToHandle.POSITION, Id);
                    state = State.closed;
                    bstate = alarmToHandle.STATE;
                    break;
            }
           
            // The log is still null for input alarms and for any alarm type not listed above. The
            // element also stays null for unlisted alarm types, yet is passed on with state
            // connected and bstate false.
            Kernel.Instance.AddLog(log);
            ValbeBexStateSetter.SetStateFromAlarm((IValbeBexElement)elementReceivedAlarm, state, bstate);
            // An active intrusion alarm additionally sets alarmProgram on the same door. This
            // check relies on state, which is State.alarm only in the intrusion case.
            if ((alarmToHandle.STATE) && (state == State.alarm))
            {
                ValbeBexStateSetter.SetStateFromAlarm((IValbeBexElement)elementReceivedAlarm, State.alarmProgram, true);
            }
        }

        /// <summary>
        /// Handles the state.
        /// </summary>
        /// <param name="statesToHandle">The states to handle.</param>
        public void HandleState(IValbeBexsResponseFrameState statesToHandle)
        {
            // The state frame is applied to doors, then outputs, inputs, extension outputs and
            // extension inputs, in that order.
            ValbeBexStateSetter.SetDoorsState(statesToHandle, this);
            ValbeBexStateSetter.SetOutputsStateFromArray(statesToHandle, this);
            ValbeBexStateSetter.SetInputsStateFromArray(statesToHandle, this);
            ValbeBexStateSetter.SetExOutputsStateFromArray(statesToHandle, this);
            ValbeBexStateSetter.SetExInputsStateFromArray(statesToHandle, this);
        }
        #endregion

        #region Execute commands

        /// <summary>
        /// Toggles the ex output on.
        /// </summary>
        /// <param name="outputNb">The output nb.</param>
        internal virtual void ToggleExOutputOn(int outputNb)
        {

        }

        /// <summary>
        /// Toggles the ex output off.
        /// </summary>
        /// <param name="outputNb">The output nb.</param>
        internal virtual void ToggleExOutputOff(int outputNb)
        {

        }

        #endregion

        #region send settings

        /// <summary>
        /// Sends the valbebex element settings.
        /// </summary>
        /// <param name="elems">The elements.</param>
        internal virtual void SendValbeBexElementSettings(IEnumerable<IValbeBexSettableElement> elems)
        {
            foreach (var elem in elems)
            {
                // Each element's settings are sent on its own thread-pool task and not awaited, so
                // the method returns before any of them finish, they may run in any order, and
                // exceptions inside them are not observed here.
                System.Threading.Tasks.Task.Factory.StartNew(delegate
                {
                    elem.SendSettings();
                });
            }
        }



        /// <summary>
        /// Builds the string config log.
        /// </summary>
        /// <returns></returns>
        DeviceLog GetConfChangedLog(bool status)
        {
            return new DeviceLog(LogType.controllerSettings, this, this.Name, Translation.dictionary.Instance["ControllerConfigurationHasBeenChanged"] + " ", DateTime.Now, status ? LogStatus.Succeed : LogStatus.Fail, true);
        }

        void Add(Log log)
        {
            Kernel.Instance.AddLog(log);
        }

        /// <summary>
        /// Sends the settings.
        /// </summary>
        public virtual void SendSettings()
        {
            var doors = ValbeBexAppObjectsManager.GetElementsOfType<IValbeBexSettableDoor>(ContID);
            var readers = ValbeBexAppObjectsManager.GetElementsOfType<IValbeBexSettableReader>(ContID);
            var r = ControllerManager.SETUP(this, doors, readers);
            // On failure IsDirty is set, so the controller stays marked as needing a resend. The
            // configuration log is written in both branches, with its status taken from the SETUP
            // result.
            if (r)
            {
                IsDirty = false;
                Add(GetConfChangedLog(r));
            }
            else
            {
                IsDirty = true;
                Add(GetConfChangedLog(r));
            }
            // The remaining steps run even when SETUP failed, so element settings, schedules,
            // groups and cards are still pushed to the device. Controller-type elements are
            // skipped so that this method does not call itself again through SendSettings.
            foreach (var el in Elements)
            {
                if (!(el is IValbeBexSettableController))
                {
                    el.SendSettings();
                }
            }
            // Week and holiday schedules are sent before groups, and groups before cards. Group
            // data refers to schedule indexes and card data refers to a group index, so the items
            // they point to are already on the device.
            SendSchedules();
            SendHolidaySchedules();
            SendGroups();
            SendCards();
        }


        /// <summary>
        /// Sends the settings.
        /// </summary>
        /// <param name="elem">The elem.</param>
        public virtual void SendSettings(IValbeBexSettableElement elem)
        {
            // A failed SETUP sets IsDirty and writes the failure log.
            if (elem is IValbeBexSettableController)
            {
                IValbeBexSettableController _this = (elem as IValbeBexSettableController);
                if (ControllerManager != null)
                {
                    var doors = ValbeBexAppObjectsManager.GetElementsOfType<IValbeBexSettableDoor>(ContID);
                    var readers = ValbeBexAppObjectsManager.GetElementsOfType<IValbeBexSettableReader>(ContID);

                    var r = ControllerManager.SETUP(_this, doors, readers);
                    if (r)
                    {
                        IsDirty = false;
                        Add(GetConfChangedLog(r));
                    }
                    else
                    {
                        IsDirty = true;
                        Add(GetConfChangedLog(r));
                    }
                }
            }
        }

        /// <summary>
        /// Gets the card format.
        /// </summary>
        /// <returns></returns>
        public CardFormat GetCardFormat()
        {
            // A zero id means no protocol is selected and gives the default value of CardFormat. A
            // non-zero id that Get cannot resolve is not checked here.
            if (ReaderProtocolId != 0)
            {
                return Kernel.Instance.Torlaren.CardFormats.Get(ReaderProtocolId).GetCardFormat<ValbeBexCardFormat>().GetCardFormat();
            }
            return default(CardFormat);
        }

        /// <summary>
        /// Gets the dismiss security week schedule.
        /// </summary>
        /// <returns></returns>
        public int[] GetDismissSecurityWeekSchedule()
        {
            // A zero id, an unknown schedule, or a schedule without a ValbeBex form all give null
            // rather than an empty array, so callers must check for null.
            if (DismissSecurityWeekScheduleId != 0)
            {
                var wk = Kernel.Instance.Torlaren.WeekSchedules.Get(DismissSecurityWeekScheduleId);
                if (wk != null)
                {
                    var wpk = wk.GetWeekSchedule<IValbeBexWeekScheduleToken>();

                    if (wpk != null)
                    {
                        return wpk.ConvertToArray();
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the activate scurity holiday schedule.
        /// </summary>
        /// <returns></returns>
        public int[] GetActivateScurityHolidaySchedule()
        {
            // Same rule as for the week schedule: zero, unknown or unconvertible gives null.
            if (ActivateSecurityHolidayScheduleId != 0)
            {
                var hd = Kernel.Instance.Torlaren.HolidaySchedules.Get(ActivateSecurityHolidayScheduleId);
                if (hd != null)
                {
                    var hpk = hd.GetHolidaySchedule<IValbeBexHolidayScheduleToken>();

                    if (hpk != null)
                    {
                        return hpk.ConvertToArray();
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Controllers the send schedules.
        /// </summary>
        protected virtual void SendSchedules()
        {
            var wkList = Kernel.Instance.Torlaren.ValbeBexMediator.GetWeekSchedules(Id, true);
            foreach (var wk in wkList)
            {
                // The mediator is told a schedule was sent only on success. Failed items are left
                // for it to return on a later call.
                if (Send(wk))
                {
                    Kernel.Instance.Torlaren.ValbeBexMediator.CompleteSendWeekSchedule(Id, wk.Composite.Id);
                }
            }
        }

        /// <summary>
        /// Sends the holiday schedules.
        /// </summary>
        protected virtual void SendHolidaySchedules()
        {
            var whList = Kernel.Instance.Torlaren.ValbeBexMediator.GetHolidaySchedules(Id, true);
            foreach (var wh in whList)
            {
                if (Send(wh))
                {
                    Kernel.Instance.Torlaren.ValbeBexMediator.CompleteSendHolidaySchedule(Id, wh.Composite.Id);
                }
            }
        }

        /// <summary>
        /// Sends the groups.
        /// </summary>
        protected virtual void SendGroups()
        {
            var grList = Kernel.Instance.Torlaren.ValbeBexMediator.GetGroups(Id, true);
            foreach (var gr in grList)
            {
                if (Send(gr))
                {
                    Kernel.Instance.Torlaren.ValbeBexMediator.CompleteSendGroup(Id, gr.Group.Id);
                }
            }
        }

        /// <summary>
        /// Sends the cards.
        /// </summary>
        protected virtual void SendCards()
        {
            // Cards are sent in ascending CardIndex order. Only cards whose Send returns true are
            // reported as complete to the mediator, so failed ones can be picked up on a later
            // pass.
            var crList = Kernel.Instance.Torlaren.ValbeBexMediator.GetCards(Id, true).OrderBy(c => c.CardIndex);
            foreach (var cr in crList)
            {
                if (Send(cr))
                {
                    Kernel.Instance.Torlaren.ValbeBexMediator.CompleteSendCard(Id, cr.Card.Id);
                }
            }
        }

        /// <summary>
        /// Sends the schedule.
        /// </summary>
        /// <param name="weekSchedule">The schedule.</param>
        /// <returns></returns>
        public virtual bool Send(ValbeBexWeekScheduleDataToken weekSchedule)
        {
            if (ControllerManager != null)
            {
                int[] vs = weekSchedule.WeekSchedule.ConvertToArray();
                int wsId = weekSchedule.ScheduleIndex;
                return ValbeBexLogger.TrySetupElementAndAddLog(this, ControllerManager.SETUP_Schedule(wsId, vs), Translation.dictionary.Instance["SetWeekSchedule"] + ":  " + weekSchedule.Composite.Name + " [" + weekSchedule.ScheduleIndex + "]");
            }
            return false;
        }

        /// <summary>
        /// Sends the holiday.
        /// </summary>
        /// <param name="holidaySchedule">The holiday.</param>
        /// <returns></returns>
        public virtual bool Send(ValbeBexHolidayScheduleDataToken holidaySchedule)
        {
            if (ControllerManager != null)
            {
                short vh = holidaySchedule.ScheduleIndex;
                int[] wsA = holidaySchedule.HolidaySchedule.ConvertToArray();
                return ValbeBexLogger.TrySetupElementAndAddLog(this, ControllerManager.SETUP_HolidaySchedule(vh, wsA), Translation.dictionary.Instance["SetHolidaySchedule"] + ":  " + holidaySchedule.Composite.Name + " [" + holidaySchedule.ScheduleIndex + "]");
            }
            return false;
        }

        /// <summary>
        /// Sends the group.
        /// </summary>
        /// <param name="accessGroup">The access group.</param>
        /// <returns></returns>
        public virtual bool Send(ValbeBexGroupDataToken accessGroup)
        {
            if (ControllerManager != null)
            {
                var readerData = new List<ReaderData>();
                foreach (var a in accessGroup.Readers)
                {
                    ReaderData rData = new ReaderData()
                    {
                        Nb = a.Reader.Nb - 1,
                        WeekScheduleIndex = a.WeekSchedule.ScheduleIndex,
                        HolidayScheduleIndex = a.HolidaySchedule.ScheduleIndex
                    };
                    readerData.Add(rData);
                }
                GroupData groupData = new GroupData(accessGroup.GroupIndex, readerData);
                var r = ControllerManager.SETUP_Group(groupData);
                Kernel.Instance.AddLog(new DeviceLog(LogType.controllerSettings, this, this.Name, Translation.dictionary.Instance["SetAccessGroup"] + ": " + accessGroup.Group.Name + " [" + accessGroup.GroupIndex + "] ", DateTime.Now, r ? LogStatus.Succeed : LogStatus.Fail, true));
                return r;
            }
            return false;
        }
        /// <summary>
        /// Sends the card.
        /// </summary>
        /// <param name="card">The card.</param>
        /// <returns></returns>
        public virtual bool Send(ValbeBexCardDataToken card)
        {
            if (ControllerManager != null)
            {
                var ownerCard = card.Card.GetCard<Calsavex.NIS.Common.Cards.IValbeBexCard>();
                var cardData = new CardData()
                {
                    AccessGroupIndex = Convert.ToByte(card.GroupIndex),
                    CardNumber = ownerCard.Number,
                    CanExpire = Convert.ToByte(ownerCard.CanExpire ? 1 : 0),
                    DateTimeEnd = ValbeBexStaticTools.DateTimeToInt(ownerCard.ExpirationDate),
                    PinCode = Convert.ToInt32(ownerCard.Code),
                    FirstCard = 0

                };
                // The log text says DELETE or SET depending on IsRemoved, but the same SETUP_Card
                // call is made either way. Whether the card is removed depends on the CardData the
                // token produces at that index.
                return ValbeBexLogger.TrySetupElementAndAddLog(this, ControllerManager.SETUP_Card(card.CardIndex, cardData), (card.IsRemoved ? Translation.dictionary.Instance["DELETE"] : Translation.dictionary.Instance["SET"]) + " " + Translation.dictionary.Instance["CARD"] + ":  " + ownerCard.Number.ToString() + "[" + card.CardIndex+"]");
            }
            return false;
        }
        #endregion
        /// <summary>
        /// Compares with the specified object and marks this instance dirty when they differ.
        /// </summary>
        /// <param name="obj">The OBJ.</param>
        /// <returns>1 if this instance is dirty, otherwise 0.</returns>
        public override int CompareTo(object obj)
        {
            // A non-zero base comparison marks the instance dirty. The result is 1 whenever
            // IsDirty is already true, even if this comparison found no difference, and nothing
            // here clears the flag.
            if (System.Convert.ToBoolean(base.CompareTo(obj)))
            {
                IsDirty = true;
            }
            return System.Convert.ToInt16(IsDirty);
        }

        /// <summary>
        /// Occurs when an access is resolved.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="AccessEventArgs"/> instance containing the event data.</param>
        protected virtual void OnAccessResolved(object sender, AccessEventArgs e)
        {
            Kernel.Instance.AddLog(e.AccessEvent);
        }

        #region Actions

        #region Commands

        /// <summary>
        /// Executes the specified door command.
        /// </summary>
        /// <param name="door">The door.</param>
        /// <param name="command">The command.</param>
        internal void Execute(ValbeBexDoor door, Order command)
        {
            DorsaTor.Essential.User u = null;
            ClientCommunicationBase ccb = command.Source as ClientCommunicationBase;
            // Commands with no logged-in client user are recorded with an empty User, so the event
            // builder always receives a non-null user.
            if (ccb != null && ccb.CurrentLoggedUser != null)
            {
                u = new DorsaTor.Essential.User
                {
                    Id = ccb.CurrentLoggedUser.Id
                };
            }
            else
            {
                u = new DorsaTor.Essential.User();
            }
            _eventBuilder.Add(u, door, command);
        }

        #endregion

        #endregion

        private static object syncObject = new object();
    }
}
