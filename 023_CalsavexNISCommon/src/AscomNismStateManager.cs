/*
 * Turns messages from a nurse-call server connection into device state changes and log entries in
 * the kernel. ProcessIncomingMessage picks a handler by message type. Remote cancels and card uses
 * are logged against a resolved device. Call and nurse messages become AscomStateEvent objects
 * that either set state on a known device, and on its parent room for beds and toilets, or are
 * only logged under a location name when the device cannot be found. Interactive messages are
 * logged against the device of a remembered call. Every timestamp passes through GetDateTime,
 * which falls back to local time.
 */
using Ascom;
using Ascom.Communication;
using Ascom.Logger;
using Ascom.Xmls;
using Seldelor.Utilities.Logger.Implementation;
using Logs;
using Logs.Enum;
using Calsavex.NIS.Common.Essential.Integrations.ASCOM.NISM;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Utilities.Tools;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Holds the open-call list and the timestamp-notice flag per server connection, so each server
    /// should have its own instance.
    /// </summary>
    public class AscomNismStateManager
    {
        /// <summary>
        /// Points the Ascom library logger at the API logger as soon as the type is first used,
        /// before any instance is built.
        /// </summary>
        static AscomNismStateManager()
        {
            AscomLogger.Instance.SetLoger(TorlarenLogger.Instance.API);
        }
        /// <summary>
        /// Stays null when the parameterless constructor is used, and ProcessIncomingMessage then
        /// ignores every message.
        /// </summary>
        [NonSerialized]
        private AscomNismServer _server = null;
        /// <summary>
        /// Open calls, matched by TraceLogId: each AscomCallMessage is appended, and a cancel
        /// removes every entry with the same TraceLogId, so a repeated call id can appear more than
        /// once until cancelled.
        /// </summary>
        private List<AscomCallMessage> Calls = new List<AscomCallMessage>();
        /// <summary>
        /// True means the next unparsable timestamp will write a one-off notice log; GetDateTime
        /// clears it on failure and re-arms it on the next good timestamp.
        /// </summary>
        private bool firstDateTimeFormatTime = true;

        public AscomNismStateManager()
        {
            AscomLogger.Instance.SetLoger(TorlarenLogger.Instance.API);
        }
        /// <summary>
        /// Chains to the parameterless constructor so the logger is set up before the server is
        /// stored.
        /// </summary>
        public AscomNismStateManager(AscomNismServer server) : this()
        {
            _server = server;
        }
        /// <summary>
        /// Logs a remote cancel without changing any state, against the device named by Location
        /// or, when Location is empty or unknown, against the server itself.
        /// </summary>
        private void OnRemoteCancel(AscomRemoteCancel remoteCancel)
        {
            long deviceId = _server.Id;
            if (!String.IsNullOrEmpty(remoteCancel.Location))
            {
                AppObject device = _server.GetDeviceByName(remoteCancel.Location);
                if (device != null)
                {
                    deviceId = device.Id;
                }
            }
            // The text is the log type's description plus the Device field when present, for
            // example the description followed by a space and the device value.
            string description = Log.GetTypeDescription(LogType.RemoteCancel);
            if (!String.IsNullOrEmpty(remoteCancel.Device))
            {
                description += (" " + remoteCancel.Device);
            }
            // deviceId always ends up as the server id or a resolved device id, so SendLog never
            // has to fall back because of a zero id here.
            AscomNismLogMessage logMessage = new AscomNismLogMessage(LogType.RemoteCancel, description, remoteCancel.MessageDateTime, deviceId);
            SendLog(logMessage, "1");
        }
        /// <summary>
        /// Entry point for every message from the connection; does nothing when the message is null
        /// or no server is attached. Messages carrying a location are split into remote cancel,
        /// card, call and nurse branches, and the rest are interactive, SSH or unexpected messages.
        /// </summary>
        public void ProcessIncomingMessage(ISSHMessage incomingMessage)
        {
            if (incomingMessage != null && _server != null)
            {
                // Remote cancel is tested before the other location-based types, so it is the
                // branch taken if a message would match several.
                if (incomingMessage is AscomMessageFromLocation msg)
                {
                    if (msg is AscomRemoteCancel remoteCancel)
                    {
                        OnRemoteCancel(remoteCancel);
                        return;
                    }
                    else if (incomingMessage is AscomCard card)
                    {
                        OnCardUse(card);
                        return;
                    }
                    else if (incomingMessage is AscomBaseCallMessage call)
                    {
                        if (call is AscomCallMessage acall)
                        {
                            // The open-call list is updated before the location is resolved, so a
                            // call or cancel changes Calls even when its location is unknown.
                            if (Calls != null)
                            {
                                Calls.Add(acall);
                            }
                        }
                        else if (call is AscomCallCancelMessage)
                        {
                            if (Calls != null)
                            {
                                Calls.RemoveAll(x => x.TraceLogId == call.TraceLogId);
                            }
                        }
                        // A location that is empty or not found as a device still produces a log,
                        // but no device state is changed.
                        if (!String.IsNullOrEmpty(msg.Location))
                        {
                            AppObject device = _server.GetDeviceByName(msg.Location);
                            if (device != null)
                            {
                                CallsMessage(call, device);
                                return;
                            }
                            else
                            {
                                CallsMessageOnUnknownLocation(call);
                                return;
                            }
                        }
                        else
                        {
                            CallsMessageOnUnknownLocation(call);
                            return;
                        }
                    }
                    else if (incomingMessage is AscomNurseBase nb)
                    {
                        // Nurse messages follow the same location rules as call messages, with the
                        // state taken from Level instead of a category.
                        if (!String.IsNullOrEmpty(msg.Location))
                        {
                            AppObject device = _server.GetDeviceByName(msg.Location);
                            if (device != null)
                            {
                                NurseMessage(nb, device);
                                return;
                            }
                            else
                            {
                                NurseMessageOnUnknownLocation(nb);
                                return;
                            }
                        }
                        else
                        {
                            NurseMessageOnUnknownLocation(nb);
                            return;
                        }
                    }
                }
                else
                {
                    if (incomingMessage is AscomInteractiveMessage imsg)
                    {
                        OnInteractiveMessage(imsg);
                        return;
                    }
                    else if (incomingMessage is AscomInteractiveMessageResponse iret)
                    {
                        OnInteractiveMessageResponse(iret);
                        return;
                    }
                    else if (incomingMessage is SSHMessage sshmessage)
                    {
                        // An SSHMessage that reports an error disconnects the server; an
                        // SSHMessage without an error is dropped without a log.
                        if (sshmessage.IsError())
                        {
                            AscomLogger.Instance.Information("Single control char found: ");
                            _server.Disconnect();
                        }
                    }
                    else if (incomingMessage is UnexpectedMessage umsg)
                    {
                        // The raw XmlData becomes the log text when present. Log type 0 and device
                        // id 0 make SendLog attribute the entry to the server.
                        string messageText = !String.IsNullOrEmpty(umsg.XmlData) ? umsg.XmlData : Translation.dictionary.Instance["Unknown message"];
                        AscomNismLogMessage logmsg = new AscomNismLogMessage(0, messageText, umsg.MessageDateTime, 0);
                        SendLog(logmsg, "1");
                        AscomLogger.Instance.Information("AscomNism ProcessIncomingMessage Unexpected message " + (!String.IsNullOrEmpty(umsg.XmlData) ? (umsg.XmlData) : ""));
                    }
                    else
                    {
                        AscomLogger.Instance.Information("AscomNism ProcessIncomingMessage Unexpected message ");
                    }
                }
            }
        }
        /// <summary>
        /// Maps card State "1" to a card change, "2" to a programmer card, and any other value,
        /// including null, to a normal card use.
        /// </summary>
        private void OnCardUse(AscomCard cardLog)
        {
            LogType type = LogType.NormalCard;
            if (cardLog.State == "1")
            {
                type = LogType.NormalCardChange;
            }
            else if (cardLog.State == "2")
            {
                type = LogType.NormalCardProgrammer;
            }

            // The device falls back to the server when Location is empty or unknown, the same rule
            // as for remote cancels.
            long deviceId = _server.Id;
            if (!String.IsNullOrEmpty(cardLog.Location))
            {
                AppObject device = _server.GetDeviceByName(cardLog.Location);
                if (device != null)
                {
                    deviceId = device.Id;
                }
            }
            string description = Log.GetTypeDescription(type);
            if (!String.IsNullOrEmpty(cardLog.Device))
            {
                description += (" " + cardLog.Device);
            }
            // The card id is passed as 0; SendLog turns this message into an access-control log
            // because of its card message type.
            AscomNismCardLogMessage logMessage = new AscomNismCardLogMessage(0, cardLog.Username, type, description, cardLog.MessageDateTime, deviceId);
            SendLog(logMessage, "1");
        }
        /// <summary>
        /// Finds the first open call with the given TraceLogId and returns the id of the device
        /// named by its Location. It returns 0 when no call matches or the location is unknown, and
        /// SendLog then logs against the server.
        /// </summary>
        private long GetDeviceIdFromCallMessage(string logId)
        {
            long devId = 0;
            if (Calls != null)
            {
                AscomCallMessage oldCall = Calls.Where(x => x.TraceLogId == logId).FirstOrDefault();
                if (oldCall != null)
                {
                    AppObject device = _server.GetDeviceByName(oldCall.Location);
                    if (device != null)
                    {
                        devId = device.Id;
                    }
                }
            }
            return devId;
        }
        /// <summary>
        /// Incoming interactive messages carry no location of their own, so the device comes from
        /// the remembered call with the same TraceLogId.
        /// </summary>
        private void OnInteractiveMessage(AscomInteractiveMessage msg)
        {
            AscomNismLogMessage logmsg = new AscomNismLogMessage(LogType.TorlarenUnitePhoneInterectiveInComing, Log.GetTypeDescription(LogType.TorlarenUnitePhoneInterectiveInComing) + (String.IsNullOrEmpty(msg.CallId) ? "" : (" " + msg.CallId)), msg.MessageDateTime, 0);
            logmsg.DevId = GetDeviceIdFromCallMessage(msg.TraceLogId);
            SendLog(logmsg, "1");
        }
        /// <summary>
        /// OK maps to LogType.None, and any response type not listed keeps the generic
        /// InteractiveMessage type.
        /// </summary>
        private LogType getLogByResponse(AscomInteractiveMessageResponseType type)
        {
            LogType result = LogType.InteractiveMessage; switch (type)
            {
                case AscomInteractiveMessageResponseType.Busy: result = LogType.TorlarenUnitePhoneInterectiveInComingBusy; break;
                case AscomInteractiveMessageResponseType.NotFound: result = LogType.TorlarenUnitePhoneInterectiveInComingHangUp; break;
                case AscomInteractiveMessageResponseType.OK: result = LogType.None; break;
                case AscomInteractiveMessageResponseType.ADUTimeout: result = LogType.TorlarenUnitePhoneOutCallTimeout; break;
                case AscomInteractiveMessageResponseType.ADUBusy: result = LogType.TorlarenUnitePhoneOutCallBusy; break;
                case AscomInteractiveMessageResponseType.NotCorrect: result = LogType.InteractiveMessageIncorrect; break;
                default: break;
            }
            return result;
        }
        /// <summary>
        /// Builds a log from the response type and CallId, appends a phone name when one can be
        /// found, and attaches the device of the matching open call.
        /// </summary>
        private void OnInteractiveMessageResponse(AscomInteractiveMessageResponse msg)
        {
            LogType type = getLogByResponse(msg.ResponseType);
            AscomNismLogMessage logmsg = new AscomNismLogMessage(type, Log.GetTypeDescription(type) + (String.IsNullOrEmpty(msg.CallId) ? "" : (" " + msg.CallId)), msg.MessageDateTime, 0);
            {
                // Only when this server is linked to a Unite server is the UnitePhone child whose
                // PhoneNumber equals CallId looked up, so the log text reads as the description,
                // the call id and the phone's Name.
                if (_server.UniteServerId > 0)
                {
                    UnitePhone unitePhone = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(_server.UniteServerId).OfType<UnitePhone>().Where(x => x.PhoneNumber == msg.CallId).FirstOrDefault();
                    if (unitePhone != null)
                    {
                        logmsg.EventText += " " + unitePhone.Name;
                    }
                }
            }
            logmsg.DevId = logmsg.DevId = GetDeviceIdFromCallMessage(msg.TraceLogId);
            SendLog(logmsg, "1");
        }
        /// <summary>
        /// An AscomNursePresent message raises the state and any other nurse message clears it.
        /// Level "2" means an assistance call and every other level a medical call. Device id 0
        /// marks the event as having no device.
        /// </summary>
        private void NurseMessageOnUnknownLocation(AscomNurseBase msg)
        {
            bool value = msg is AscomNursePresent;
            // Level is compared as a string, so a missing Level also gives medicalCall.
            State state = msg.Level == "2" ? State.assistenceCall : State.medicalCall;
            string description = msg.Text;
            if (String.IsNullOrEmpty(msg.Text))
            {
                description = Translation.dictionary.Instance["Unknown medical call"];
            }
            AscomStateEvent e = new AscomStateEvent(0, state, value, msg.MessageDateTime, description);
            SetStateAndSendLogInUnknownLocation(e, msg);
        }
        /// <summary>
        /// An AscomCallMessage raises the state and a cancel message clears it. The state comes
        /// from the message category and is kept on the event for the log. The Device suffix is
        /// added later by SetStateAndSendLogInUnknownLocation.
        /// </summary>
        private void CallsMessageOnUnknownLocation(AscomBaseCallMessage msg)
        {
            bool value = msg is AscomCallMessage;
            AscomCategory category = msg.Category;
            State state = ConvertCategoryToState(category);
            string description = msg.Text;
            if (String.IsNullOrEmpty(msg.Text))
            {
                description = Translation.dictionary.Instance["Unknown medical call"];
            }

            AscomStateEvent e = new AscomStateEvent(0, state, value, msg.MessageDateTime, description, category);
            SetStateAndSendLogInUnknownLocation(e, msg);
        }

        /// <summary>
        /// Same mapping as the unknown-location variant, but the Device suffix is appended here
        /// because SetStateAndSendLog logs the description unchanged.
        /// </summary>
        private void CallsMessage(AscomBaseCallMessage msg, AppObject device)
        {
            bool value = msg is AscomCallMessage;
            AscomCategory category = msg.Category;
            State state = ConvertCategoryToState(category);
            string description = msg.Text;
            if (String.IsNullOrEmpty(msg.Text))
            {
                description = Translation.dictionary.Instance["Unknown medical call"];
            }
            // The description ends up as the call text, or the translated unknown-call text when
            // the call text is empty, followed by a space and the Device value.
            if (!String.IsNullOrEmpty(msg.Device))
            {
                description += (" " + msg.Device);
            }
            AscomStateEvent e = new AscomStateEvent(device.Id, state, value, msg.MessageDateTime, description, category);
            SetStateAndSendLog(e);
        }
        /// <summary>
        /// Same Level and presence rules as NurseMessageOnUnknownLocation, but tied to the resolved
        /// device so its state is actually set.
        /// </summary>
        private void NurseMessage(AscomNurseBase msg, AppObject device)
        {
            bool value = msg is AscomNursePresent;
            State state = msg.Level == "2" ? State.assistenceCall : State.medicalCall;
            string description = msg.Text;
            if (String.IsNullOrEmpty(msg.Text))
            {
                description = Translation.dictionary.Instance["Unknown medical call"];
            }
            if (!String.IsNullOrEmpty(msg.Device))
            {
                description += (" " + msg.Device);
            }
            AscomStateEvent e = new AscomStateEvent(device.Id, state, value, msg.MessageDateTime, description);
            SetStateAndSendLog(e);
        }
        /// <summary>
        /// Logs an event that has no resolvable device. No state is set, the device object is null,
        /// and the source name is the message Location or else the server's name.
        /// </summary>
        private void SetStateAndSendLogInUnknownLocation(AscomStateEvent e, AscomMessageFromLocation m)
        {
            string Logtext = "";
            if (!String.IsNullOrEmpty(m.Location))
                Logtext = m.Location;
            else
                Logtext = _server.Name;

            if (String.IsNullOrEmpty(e.Description))
                e.Description = "";
            string text = e.Description + (!String.IsNullOrEmpty(m.Device) ? (" " + m.Device) : "");

            // For call and presence states, a raised value is logged as an Alarm and a cleared
            // value as a DeviceLog; every other state always gives a DeviceLog.
            if (e.DeviceState == State.medicalCall || e.DeviceState == State.alarm || e.DeviceState == State.assistenceCall || e.DeviceState == State.staffPresence || e.DeviceState == State.assistencePresence)
            {
                if (e.DeviceStateValue)
                {
                    Alarm al = new Alarm(e.LogType, null, Logtext, text, GetDateTime(e.EventDate));
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(al);
                }
                else
                {
                    DeviceLog dev = new DeviceLog(e.LogType, null, Logtext, text, GetDateTime(e.EventDate), true);
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(dev);
                }
            }
            else
            {
                DeviceLog dev = new DeviceLog(e.LogType, null, Logtext, text, GetDateTime(e.EventDate), true);
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(dev);
            }

        }
        /// <summary>
        /// Sets the event state on its device and always logs it afterwards, even when SetState
        /// reports no change. Nothing at all happens when the device id is not found.
        /// </summary>
        private void SetStateAndSendLog(AscomStateEvent e)
        {
            AppObject device = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(e.DeviceId);
            if (device != null)
            {
                // Room propagation and alarmProgram run only when SetState returns true. A
                // repeated raise that SetState reports as unchanged therefore only produces a log.
                if (SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(device, e.DeviceState, e.DeviceStateValue))
                {
                    if (e.DeviceState == State.medicalCall || e.DeviceState == State.alarm || e.DeviceState == State.assistenceCall || e.DeviceState == State.staffPresence || e.DeviceState == State.assistencePresence)
                    {
                        // Bed and toilet states are mirrored onto the parent room, so the room
                        // shows the call too.
                        if (device is AscomNismBed || device is AscomNismToilet)
                        {
                            SetStateOnRoom(device, e);
                        }
                        if (e.DeviceState == State.medicalCall || e.DeviceState == State.alarm || e.DeviceState == State.assistenceCall)
                        {
                            // Raising a medical, alarm or assistance call also turns on
                            // alarmProgram. Clearing the call does not turn alarmProgram off here.
                            if (e.DeviceStateValue)
                            {
                                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(device, State.alarmProgram, true);
                            }
                        }
                    }
                }
                SendLog(e, device);
            }
        }
        /// <summary>
        /// The device's ParentId is looked up and used only if it is an AscomNismRoom. The room is
        /// logged only when its state actually changed, unlike the device itself.
        /// </summary>
        private void SetStateOnRoom(AppObject device, AscomStateEvent e)
        {
            AscomNismRoom room = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(((SystemElem)device).ParentId) as AscomNismRoom;
            if (room != null)
            {
                if (SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(room, e.DeviceState, e.DeviceStateValue))
                {
                    SendLog(e, room);
                    if (e.DeviceState == State.medicalCall || e.DeviceState == State.alarm || e.DeviceState == State.assistenceCall)
                    {
                        if (e.DeviceStateValue)
                        {
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(room, State.alarmProgram, true);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Resolves DevId to a device and falls back to the server when DevId is 0 or unknown. Card
        /// messages become ACLog entries with card id and name, and all others become DeviceLog
        /// entries; both get the given priority.
        /// </summary>
        private void SendLog(AscomNismLogMessage e, string priority = "1")
        {
            AppObject device = _server;
            if (e.DevId != 0)
            {
                device = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(e.DevId);
                if (device == null)
                {
                    device = _server;
                }
            }
            AscomNismCardLogMessage cardlog = e as AscomNismCardLogMessage;
            if (cardlog != null)
            {
                ACLog acLog = new ACLog(cardlog.Log, cardlog.CardId, cardlog.Name, device, device.Name, cardlog.EventText, GetDateTime(cardlog.EventDate)); acLog.Priority = priority;
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(acLog);
                return;
            }
            DeviceLog deviceLog = new DeviceLog(e.Log, device, device.Name, e.EventText, GetDateTime(e.EventDate), true); deviceLog.Priority = priority;
            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(deviceLog);
        }
        /// <summary>
        /// Several categories, such as the bathroom and repeated or automatic alarms, collapse into
        /// State.alarm. Any category not listed maps to State.connected.
        /// </summary>
        private static State ConvertCategoryToState(AscomCategory category)
        {
            State res = State.connected;
            switch (category)
            {
                case AscomCategory.NURSES_MEDICAL: res = State.medicalCall; break;
                case AscomCategory.NURSES_ASSISTENCE: res = State.assistenceCall; break;
                case AscomCategory.NURSES_BATHROOM: res = State.alarm; break;
                case AscomCategory.BATHROOM: res = State.alarm; break;
                case AscomCategory.DAMAGE: res = State.damage; break;
                case AscomCategory.NURSES_STAFF_PRESENCE: res = State.staffPresence; break;
                case AscomCategory.NURSES_TECHNOLOGY: res = State.techAlarm; break;
                case AscomCategory.FORCED_OPENED: res = State.ForcedOpen; break;
                case AscomCategory.ALARM_AGAIN: res = State.alarm; break;
                case AscomCategory.ALARM_AUTO: res = State.alarm; break;
                case AscomCategory.SERVICE: res = State.service; break;
            }
            return res;
        }
        /// <summary>
        /// Only the Alarm, MedicalCall, AssistenceCall and BathroomAlarm log types are written as
        /// Alarm entries, and every other type as a DeviceLog. A null device falls back to the
        /// server's name for the text.
        /// </summary>
        private void SendLog(AscomStateEvent devLog, AppObject device)
        {
            string deviceName = device != null ? device.Name : _server.Name;
            if (devLog.LogType == LogType.Alarm || devLog.LogType == LogType.MedicalCall || devLog.LogType == LogType.AssistenceCall || devLog.LogType == LogType.BathroomAlarm)
            {
                Alarm al = new Alarm(devLog.LogType, device, deviceName, devLog.Description, GetDateTime(devLog.EventDate));
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(al);
                return;
            }
            DeviceLog dev = new DeviceLog(devLog.LogType, device, deviceName, devLog.Description, GetDateTime(devLog.EventDate), true);
            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(dev);
        }
        /// <summary>
        /// Parses the device timestamp in the exact form "yyyy-MM-dd HH:mm:ss" using the current
        /// culture. A null or differently shaped string yields DateTime.Now instead. The fallback
        /// notice is logged once per run of failures, because the flag is cleared on the first
        /// failure and re-armed by the next good timestamp.
        /// </summary>
        private DateTime GetDateTime(string dt)
        {
            DateTime result;
            if (!DateTime.TryParseExact(dt, "yyyy-MM-dd HH:mm:ss", null, DateTimeStyles.None, out result))
            {
                result = DateTime.Now;
                if (firstDateTimeFormatTime)
                {
                    firstDateTimeFormatTime = false;
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.TIME_UPDATED, _server, _server.Name, Translation.dictionary.Instance["Date and time are from TORLAREN server rather than device software"], result, true));
                }
            }
            else
            {
                // A device timestamp that parses is passed to the server's synchronization check
                // together with the value 30.
                _server.CheckSynchronization(result, 30);
                firstDateTimeFormatTime = true;
            }
            return result;
        }
    }
}
