/*
 * Tracks a phone reached through a UniteServer. Availability messages set its connected flag and
 * seven presence states: present, busy, do not disturb, absent, general absence, in meeting and in
 * storage rack. A device log is written whenever one of these states actually changes, and
 * SendMessage orders are passed to the parent server according to their message type.
 * OnAvailabilityResponse and OnAvailabilityStatus both funnel into SetPhoneState, while
 * SetPhoneStateByCodeNumber applies a numeric code directly. All three go through SetElemState,
 * which ties each state change to its log, and the states themselves are held by Kernel.Instance
 * rather than by fields here.
 */
using NorroTor.Interfaces;
using CalreVan.OAXMLMessages;
using Logs.Enum;
using System;
using System.Collections.Generic;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class UnitePhone : SystemElem, IUniteElement, IPhoneDevice
    {
        public UnitePhone() : base() { }
        public UnitePhone(string name, long parent) : base(name, parent) { }
        /// <summary>
        /// A null code only marks the phone connected and leaves the presence states as they are.
        /// phoneOff marks it disconnected and clears all seven states. Any other code marks it
        /// connected and sets each state to whether the code is its matching one, so at most one
        /// stays active. Example: phonePresent activates present and clears the other six, logging
        /// each one that had been active.
        /// </summary>
        protected void SetPhoneState(StatusCode? code, DateTime dt)
        {
            if (code.HasValue)
            {
                if (code.Value == StatusCode.phoneOff)
                {
                    // connected is set through Kernel directly rather than through SetElemState,
                    // so no log is written for it here.
                    Kernel.Instance.SetState(this, State.connected, false);
                    SetElemState(this, State.present, false, LogType.userBecamePresent, Log.GetTypeDescription(LogType.userBecamePresent), LogType.userBecameAbsent, Log.GetTypeDescription(LogType.userBecameAbsent), dt);
                    SetElemState(this, State.busy, false, LogType.busyTrue, Log.GetTypeDescription(LogType.busyTrue), LogType.busyFalse, Log.GetTypeDescription(LogType.busyFalse), dt);
                    SetElemState(this, State.doNotDisturb, false, LogType.Do_not_disturb_true, Log.GetTypeDescription(LogType.Do_not_disturb_true), LogType.Do_not_disturb_false, Log.GetTypeDescription(LogType.Do_not_disturb_false), dt);
                    SetElemState(this, State.absent, false, LogType.absent_true, Log.GetTypeDescription(LogType.absent_true), LogType.absent_false, Log.GetTypeDescription(LogType.absent_false), dt);
                    // The general-absence pair begins with userBecamePresent and ends with
                    // generalAbsent_false, which carries the description text of absent_false.
                    SetElemState(this, State.generalAbsent, false, LogType.userBecamePresent, Log.GetTypeDescription(LogType.userBecamePresent), LogType.generalAbsent_false, Log.GetTypeDescription(LogType.absent_false), dt);
                    SetElemState(this, State.onMeeting, false, LogType.onMeeting_true, Log.GetTypeDescription(LogType.onMeeting_true), LogType.onMeeting_false, Log.GetTypeDescription(LogType.onMeeting_false), dt);
                    SetElemState(this, State.inStorageRack, false, LogType.storageRack_true, Log.GetTypeDescription(LogType.storageRack_true), LogType.storageRack_false, Log.GetTypeDescription(LogType.storageRack_false), dt);

                    return;
                }
                else
                {
                    Kernel.Instance.SetState(this, State.connected, true);
                    SetElemState(this, State.present, code.Value == StatusCode.phonePresent, LogType.userBecamePresent, Log.GetTypeDescription(LogType.userBecamePresent), LogType.userBecameAbsent, Log.GetTypeDescription(LogType.userBecameAbsent), dt);
                    SetElemState(this, State.busy, code.Value == StatusCode.phoneBusy, LogType.busyTrue, Log.GetTypeDescription(LogType.busyTrue), LogType.busyFalse, Log.GetTypeDescription(LogType.busyFalse), dt);
                    SetElemState(this, State.doNotDisturb, code.Value == StatusCode.phoneDoNotDisturb, LogType.Do_not_disturb_true, Log.GetTypeDescription(LogType.Do_not_disturb_true), LogType.Do_not_disturb_false, Log.GetTypeDescription(LogType.Do_not_disturb_false), dt);
                    SetElemState(this, State.absent, code.Value == StatusCode.phoneAbsent, LogType.absent_true, Log.GetTypeDescription(LogType.absent_true), LogType.absent_false, Log.GetTypeDescription(LogType.absent_false), dt);
                    SetElemState(this, State.generalAbsent, code.Value == StatusCode.phoneGeneralAbsent, LogType.userBecamePresent, Log.GetTypeDescription(LogType.userBecamePresent), LogType.generalAbsent_false, Log.GetTypeDescription(LogType.absent_false), dt);
                    SetElemState(this, State.onMeeting, code.Value == StatusCode.phoneOnMeet, LogType.onMeeting_true, Log.GetTypeDescription(LogType.onMeeting_true), LogType.onMeeting_false, Log.GetTypeDescription(LogType.onMeeting_false), dt);
                    SetElemState(this, State.inStorageRack, code.Value == StatusCode.phoneInRecharging, LogType.storageRack_true, Log.GetTypeDescription(LogType.storageRack_true), LogType.storageRack_false, Log.GetTypeDescription(LogType.storageRack_false), dt);
                    return;
                }

            }
            Kernel.Instance.SetState(this, State.connected, true);

        }
        /// <summary>
        /// An error only marks the phone disconnected and leaves the presence states untouched. A
        /// null response without an error changes nothing.
        /// </summary>
        public void OnAvailabilityResponse(AvailabilityResponse resp, DateTime dt, bool hasError)
        {
            if (hasError)
            {
                Kernel.Instance.SetState(this, State.connected, false);
                return;
            }
            if (resp != null)
            {
                SetPhoneState(resp.Code, dt);
            }
        }
        /// <summary>
        /// Logs only real transitions. When HasActive(s) differs from val, the new value goes to
        /// Kernel, and a begin or end log follows only if Kernel.SetState reports success. When the
        /// value already matches, an active state is re-asserted without a log and an inactive one
        /// is left alone. Example: busy is inactive and val is true, so SetState runs and busyTrue
        /// is logged; an identical second call only sets busy again. HasActive is read on this
        /// while the state is set on ao, and every caller here passes this.
        /// </summary>
        public void SetElemState(AppObject ao, State s, bool val, LogType begin, string beginText, LogType end, string endText, DateTime dt)
        {
            if (HasActive(s) != val)
            {
                if (Kernel.Instance.SetState(ao, s, val))
                    AddLog(ao, val, begin, beginText, end, endText, dt);
            }
            else
            {
                if (val)
                {
                    Kernel.Instance.SetState(ao, s, val);
                }
            }
        }
        #region logs
        void AddLog(AppObject ao, bool val, LogType begin, string beginText, LogType end, string endText, DateTime dt)
        {
            DeviceLog d;
            // val picks the log: the begin type and text when the state turns on, the end type and
            // text when it turns off. The entry is stamped with the dt supplied by the caller.
            if (val)
            {
                d = new DeviceLog(begin, ao, ao.Name, beginText, dt, true);
            }
            else
            {
                d = new DeviceLog(end, ao, ao.Name, endText, dt, true);
            }
            if (d != null)
            {
                Kernel.Instance.AddLog(d);
            }
        }
        #endregion
        #region состояние связи
        /// <summary>
        /// Whatever value is given, every presence state is cleared through Kernel without logs,
        /// and then the base records the connection change. When connecting while damage is active,
        /// a device log of type startAudio is first written with DateTime.Now, and damage is
        /// cleared.
        /// </summary>
        public override bool SetConnectedState(bool value)
        {
            if (value && this.HasActive(State.damage))
            {
                var l = new DeviceLog(LogType.startAudio, this, Name, Log.GetTypeDescription(LogType.startAudio), DateTime.Now, true);
                Kernel.Instance.AddLog(l);
                Kernel.Instance.SetState(this, State.damage, false);
            }
            Kernel.Instance.SetState(this, State.busy, false);
            Kernel.Instance.SetState(this, State.present, false);
            Kernel.Instance.SetState(this, State.doNotDisturb, false);
            Kernel.Instance.SetState(this, State.absent, false);
            Kernel.Instance.SetState(this, State.generalAbsent, false);
            Kernel.Instance.SetState(this, State.onMeeting, false);
            Kernel.Instance.SetState(this, State.inStorageRack, false);

            return base.SetConnectedState(value);
        }
        #endregion

        /// <summary>
        /// Base log types come first, followed by this phone's own; the list is rebuilt on every
        /// read.
        /// </summary>
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                List<LogType> res = new List<LogType>();
                res.AddRange(base.PossibleLogTypes);
                res.Add(LogType.noUniteConnection);
                res.Add(LogType.noConnection);
                res.Add(LogType.deviceInjured);
                res.Add(LogType.phoneOff);
                res.Add(LogType.userBecamePresent);
                res.Add(LogType.userBecameAbsent);
                res.Add(LogType.onMeeting_true);
                res.Add(LogType.storageRack_true);
                res.Add(LogType.storageRack_false);
                res.Add(LogType.busyTrue);
                res.Add(LogType.uniteAlarm);
                res.Add(LogType.uniteMessageConfirmed);
                res.Add(LogType.damage);
                res.Add(LogType.stopAudio);
                res.Add(LogType.startAudio);
                res.Add(LogType.busyFalse);
                res.Add(LogType.absent_false);
                res.Add(LogType.absent_true);
                res.Add(LogType.generalAbsent_false);
                res.Add(LogType.onMeeting_false);
                res.Add(LogType.Do_not_disturb_true);
                res.Add(LogType.Do_not_disturb_false);
                res.Add(LogType.Service);
                res.Add(LogType.Guard);
                res.Add(LogType.Not_assigned);
                res.Add(LogType.Sos);
                res.Add(LogType.Health_Care_Provider);
                res.Add(LogType.Guard_Patrol);
                res.Add(LogType.Tour_Guide);
                res.Add(LogType.Doctor);
                res.Add(LogType.Nurse);
                res.Add(LogType.Technician);
                res.Add(LogType.broken);
                res.Add(LogType.lowBattery);
                res.Add(LogType.batteryCharged);
                res.Add(LogType.outOfCoverage);

                return res;
            }
        }

        /// <summary>
        /// The phone's alarm, presence and damage states precede the base states.
        /// </summary>
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                List<State> res = new List<State>()
                {
                    State.alarm,
                    State.present,
                    State.busy,
                    State.generalAbsent,
                    State.doNotDisturb,
                    State.absent,
                    State.onMeeting,
                    State.inStorageRack,
                    State.damage
                };
                res.AddRange(base.PossibleStates);

                return res;
            }
        }

        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                // The one order offered carries PhoneNumber converted with Convert.ToInt32. A null
                // number gives 0, while non-numeric or out-of-range text throws FormatException or
                // OverflowException when the orders are read.
                return new List<Order>()
                {
                    new UniteSendBaseMessageOrder (OrderKind.SendMessage,Convert.ToInt32(this.PhoneNumber))
                };
            }
        }
        public String PhoneNumber { get; set; }
        /// <summary>
        /// Only a direct parent that is a UniteServer is used. Message types other than the three
        /// handled are ignored, and so is every order when the parent is missing or of another
        /// type.
        /// </summary>
        private void SendMessage(UniteSendBaseMessageOrder order)
        {

            var par = AppObjects.Instance.GetAppObjectById(this.ParentId);
            if (par != null)
            {
                var server = par as UniteServer;
                if (server != null)
                {
                    if (order.MessageType == UniteMessages.NormalMessage)
                    {
                        server.SendNormalMessage(order);
                    }
                    else if (order.MessageType == UniteMessages.InteractiveMessage)
                    {
                        server.SendInteractiveMessage(order);
                    }
                    else if (order.MessageType == UniteMessages.MessageWithConfirmation)
                    {
                        server.SendMessageWithRequest(order);
                    }
                }
            }
        }
        /// <summary>
        /// Выполняет команду, посланную на объект
        /// </summary>
        /// <param name="order"></param>
        internal override void DoCommand(Order order)
        {
            // A null order, or one of any other kind, is ignored.
            if (order != null && order.Kind == OrderKind.SendMessage)
            {
                SendMessage(order as UniteSendBaseMessageOrder);
            }
        }

        /// <summary>
        /// Maps a numeric code straight onto states: 203 busy, 400 general absence, 401 do not
        /// disturb, 402 absent, 403 meeting and 404 storage rack, each cleared when the code
        /// differs. present is set only for 200–299 and cleared only for 405–499; other codes,
        /// including 400–404, leave it unchanged. Example: 203 activates busy and present and
        /// clears the other five, while 402 activates absent and leaves present as it was. Unlike
        /// SetPhoneState, this method never changes the connected state.
        /// </summary>
        public void SetPhoneStateByCodeNumber(int code, DateTime dt)
        {
            SetElemState(this, State.busy, code == 203, LogType.busyTrue, Log.GetTypeDescription(LogType.busyTrue), LogType.busyFalse, Log.GetTypeDescription(LogType.busyFalse), dt);
            SetElemState(this, State.generalAbsent, code == 400, LogType.userBecamePresent, Log.GetTypeDescription(LogType.userBecamePresent), LogType.generalAbsent_false, Log.GetTypeDescription(LogType.absent_false), dt);
            SetElemState(this, State.doNotDisturb, code == 401, LogType.Do_not_disturb_true, Log.GetTypeDescription(LogType.Do_not_disturb_true), LogType.Do_not_disturb_false, Log.GetTypeDescription(LogType.Do_not_disturb_false), dt);
            SetElemState(this, State.absent, code == 402, LogType.absent_true, Log.GetTypeDescription(LogType.absent_true), LogType.absent_false, Log.GetTypeDescription(LogType.absent_false), dt);
            SetElemState(this, State.onMeeting, code == 403, LogType.onMeeting_true, Log.GetTypeDescription(LogType.onMeeting_true), LogType.onMeeting_false, Log.GetTypeDescription(LogType.onMeeting_false), dt);
            SetElemState(this, State.inStorageRack, code == 404, LogType.storageRack_true, Log.GetTypeDescription(LogType.storageRack_true), LogType.storageRack_false, Log.GetTypeDescription(LogType.storageRack_false), dt);
            if (code >= 200 && code <= 299)
            {
                SetElemState(this, State.present, true, LogType.userBecamePresent, Log.GetTypeDescription(LogType.userBecamePresent), LogType.userBecameAbsent, Log.GetTypeDescription(LogType.userBecameAbsent), dt);
            }
            else if (code >= 405 && code <= 499)
            {
                SetElemState(this, State.present, false, LogType.userBecamePresent, Log.GetTypeDescription(LogType.userBecamePresent), LogType.userBecameAbsent, Log.GetTypeDescription(LogType.userBecameAbsent), dt);
            }
        }

        /// <summary>
        /// Handled like OnAvailabilityResponse, except that the code is read from StatusField, and
        /// a missing StatusField is ignored.
        /// </summary>
        public void OnAvailabilityStatus(AvailabilityStatus resp, DateTime dt, bool hasError)
        {
            if (hasError)
            {
                Kernel.Instance.SetState(this, State.connected, false);
                return;
            }
            if (resp != null && resp.StatusField != null)
            {
                SetPhoneState(resp.StatusField.CodeEnum, dt);
            }
        }
    }
}
