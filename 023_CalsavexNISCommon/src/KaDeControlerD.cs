/*
 * Drives a KaDe panel that pushes alarms, events and state snapshots over a second TCP connection
 * kept beside the base class's channel. Ask resets default states and loads stored records through
 * the base channel, then ForceConnect opens the event connection and enters monitoring mode on it.
 * Each loop pass sends queued commands, reads one buffer, dispatches it through HandleMessage and,
 * every fourth pass, requests a state snapshot. Alarms and events become Kernel logs and states,
 * while snapshots are spread over the doors, detectors, outputs, extension inputs and extension
 * relays found among the controller's logical children. A failed read or write goes to
 * DisconnectController, which either marks the controller disconnected or rebuilds the event
 * connection.
 */
using Logs.Enum;
using Calsavex.NIS.Common.Essential.Integrations.KaDe;
using ZENRIREN.Core.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Threading;
using Utilities;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class KaDeControlerD : KaDeControlerBase
    {
        /// <summary>
        /// The event-connection fields are not serialized, so a deserialized controller has no
        /// event connection until ForceConnect opens one.
        /// </summary>
        [NonSerialized]
        [IgnoreDataMember]
        private bool IsConnectedForEvent;
        [NonSerialized]
        [IgnoreDataMember]
        private TcpClient myClientForEvent;
        [NonSerialized]
        [IgnoreDataMember]
        private NetworkStream myStreamNetworkForEvent;

        /// <summary>
        /// Guards ForceConnect. Because it is NonSerialized it is null after deserialization, and
        /// SyncRoot always passes it by ref to EnsureObject before use.
        /// </summary>
        [NonSerialized]
        private object syncRoot;
        private object SyncRoot
        {
            get
            {
                return Utilities.StaticClasses.GenericStatic.EnsureObject(ref syncRoot);
            }
        }

        #region Constructors

        public KaDeControlerD() : base() { }

        public KaDeControlerD(string name, string ip, long parentId)
            : base(name, ip, parentId)
        {
        }

        public KaDeControlerD(DbController dbCont, long parentId, long contType)
            : base(dbCont, parentId, contType)
        {
        }

        #endregion

        protected override void Ask()
        {
            // Exit monitoring mode goes out on the base channel. Monitoring mode is entered later
            // on the event connection inside ForceConnect.
            SendAndReadAswer(KaDeProtocol.GetExitMonitoringMode(0), 3000, false);
            SetDoorDefaultState();
            SetDetectorDefaultState();
            SetOutputDefaultState();
            ReadAlarmsAndEvents();
            // ForceConnect does nothing unless the base connection is up. If it fails here,
            // ReadMessage and SendMessage retry it on later passes.
            ForceConnect();
            // Starting at 1 makes the first state request go out on the fourth pass rather than
            // the first.
            int tickTimeAskStates = 1;
            ask = true;

            while (ask)
            {
                SendAllCommands(false);
                // ReadMessage can block for up to the 3000 ms read timeout set in ForceConnect, so
                // a pass can take far longer than the 50 ms sleep.
                HandleMessage(ReadMessage());
                AskAboutStates(ref tickTimeAskStates);
                Thread.Sleep(50);
            }

            // Sent on the event connection after the loop, which is then closed. The base channel
            // is left as it is.
            SendMessage(KaDeProtocol.GetExitMonitoringMode(0));
            CloseConnectionForEvent();
        }

        /// <summary>
        /// Dispatches one buffer by the kind byte at index 3, with the record body at offset 4.
        /// When CheckResponseRead returns a further packet in readOtherPack, it is handled by a
        /// recursive call, so a buffer holding several packets is processed in order.
        /// </summary>
        private void HandleMessage(byte[] response)
        {
            byte[] readOtherPack;
            if (StaticToolsProtocol.CheckResponseRead(ref response, out readOtherPack))
            {
                Log log = null;

                switch (response[3])
                {
                    case 0xb1: //alarm
                        KaDeAlarmBase alarm = new KaDeAlarmD(response, 4, 0);
                        log = GetAlarm(alarm);
                        // LastAlarm and LastEvent move only when a log was produced, so records
                        // that GetAlarm or GetEvent turn into null do not advance them.
                        if (log != null) LastAlarm = alarm;
                        break;
                    case 0xca: //event
                        KaDeEventBase ev = new KaDeEventD(response, 4, 0);
                        CheckIfNeedToSynchronizeTime(ev);
                        log = GetEvent(ev);
                        if (log != null) LastEvent = ev;
                        break;
                    case 0xb2: //poket states
                        // A state snapshot yields no log. It updates element states directly.
                        SetStateFromStates(response);
                        break;
                }

                if (log != null)
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(log);

                if (readOtherPack != null)
                    HandleMessage(readOtherPack);
            }

        }

        protected override void SetStateFromEvent(KaDeAlarmBase ev, KaDeDoorBase door)
        {
            // Type 1 maps to openToLong and type 3 to alarm. Any other type maps to connected,
            // which serves as a "no door state" marker and is skipped.
            if (ev.EventTime > DateTime.Now.AddMinutes(-15) && door != null)
            {
                State s = GetStateFromAlarmEvent(ev);
                if (s != State.connected)
                {
                    // The mapped state follows the alarm's on/off flag. An active type 3 alarm
                    // also raises alarmProgram, and the end of a type 1 alarm also sets the door
                    // closed.
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(door, s, ev.AlarmState);
                    if (ev.AlarmState && s == State.alarm)
                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(door, State.alarmProgram, true);
                    else if (!ev.AlarmState && s == State.openToLong)
                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(door, State.closed, true);
                }
            }
        }

        /// <summary>
        /// Handles alarms that belong to inputs rather than doors. AlarmPosition is matched against
        /// DetectorNb of the controller's detectors for type 0x04 or its extension inputs for type
        /// 0x05, and the match's violation state follows AlarmState. Other types and unmatched
        /// positions change nothing.
        /// </summary>
        protected override void SetStateFromEvent(KaDeAlarmBase alarm)
        {
            switch (alarm.AlarmType)
            {
                case 0x04: //Det  (Pin 2)
                    KaDeDetectorD det = GetDetector(alarm.AlarmPosition);
                    if (det != null)
                    {
                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(det, State.violation, alarm.AlarmState);
                    }
                    break;

                case 0x05: //ExDet
                    KaDeExtensionInputD exInput = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAllChildrenForLogicalParentOfType<KaDeExtensionInputD>(Id)
              .Where(x => x.DetectorNb == alarm.AlarmPosition).FirstOrDefault();
                    if (exInput != null)
                    {
                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(exInput, State.violation, alarm.AlarmState);
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns null when the controller has no detectors or none has number Nb.
        /// </summary>
        private KaDeDetectorD GetDetector(int Nb)
        {
            KaDeDetectorD res = null;
            List<KaDeDetectorD> detectors = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAllChildrenForLogicalParentOfType<KaDeDetectorD>(Id);
            if (detectors != null && detectors.Count > 0)
            {
                res = detectors.FirstOrDefault(d => d.DetectorNb == Nb);
            }

            return res;
        }

        protected override void SetStateFromEvent(KaDeEventBase ev, KaDeDoorBase door)
        {
            // The checks run as an else-if chain, so an event whose AppType matches is never also
            // treated as movement or lock. For DoorMovement and DoorLock the state is the inverse
            // of eventState: eventState true sets closed (or locked) to false.
            if (ev.EventTime > DateTime.Now.AddMinutes(-2) && door != null)
            {
                if (ev.AppType == LogType.TimedReleasedByButtonOpen)
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(door, State.openByExitButton, true);
                else if (ev.AppType == LogType.ForcedOpen)
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(door, State.alarmProgram, true);
                else if (ev.eventType == KaDeEventBase.Type.DoorMovement)
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(door, State.closed, !ev.eventState);
                else if (ev.eventType == KaDeEventBase.Type.DoorLock)
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(door, State.locked, !ev.eventState);
            }
        }

        /// <summary>
        /// Builds a log in three cases only: active type 1 gives a DoorOpenTooLongAlarmBegin device
        /// log, active type 3 a ForcedOpen alarm, and inactive type 3 a ReaderAlarmStatusReset
        /// device log. Anything else returns null, and door must be non-null in those three cases
        /// because its Name is read.
        /// </summary>
        protected override Log SetLogFromAlarmEvent(KaDeAlarmBase alarm, KaDeDoorBase door)
        {
            Log log = null;
            if (alarm.AlarmState)
                switch (alarm.AlarmType)
                {
                    case 1://DoorOpenToLong
                        string description = Log.GetTypeDescription(LogType.DoorOpenTooLongAlarmBegin);
                        log = new DeviceLog(LogType.DoorOpenTooLongAlarmBegin, door, door.Name, description, alarm.EventTime);
                        break;
                    case 3://ALarm
                        string descrAlarm = Log.GetTypeDescription(LogType.ForcedOpen);
                        log = new Calsavex.NIS.Common.Alarm(LogType.ForcedOpen, door, door.Name, descrAlarm, alarm.EventTime);
                        break;
                }
            else
            if (alarm.AlarmType == 3) //End of alarm
            {
                string descriptionEnd = Log.GetTypeDescription(LogType.ReaderAlarmStatusReset);
                log = new DeviceLog(LogType.ReaderAlarmStatusReset, door, door.Name, descriptionEnd, alarm.EventTime);
            }

            return log;
        }

        /// <summary>
        /// Uses the same type numbers as SetLogFromAlarmEvent. For any other type it returns
        /// connected, meaning no door state applies.
        /// </summary>
        private State GetStateFromAlarmEvent(KaDeAlarmBase ev)
        {
            State s = State.connected;
            switch (ev.AlarmType)
            {
                case 1:
                    s = State.openToLong;
                    break;

                case 3:
                    s = State.alarm;
                    break;
            }

            return s;
        }

        private void SetStateFromStates(byte[] response)
        {
            // Nothing is updated while DoorCount is 0, so detectors and outputs on such a
            // controller get no states from snapshots either.
            if (DoorCount > 0)
            {
                // The snapshot body starts at byte 4, right after the kind byte that HandleMessage
                // switched on.
                ControllerElementsState res = new ControllerElementsState(response, 4);
                SetDoorsState(res);
                SetDetectorState(res.InputPinStates, res.IsArmDisabled); ;
                SetOuptupState(res.RelayStates);
                SetExInputsState(res.InputPinExtensionStates, res.IsArmDisabled);
                SetExOutputsState(res.RelayExtensionStates);
            }
        }

        /// <summary>
        /// Byte i (zero-based) updates the extension relay numbered i + 1. A nonzero byte means on,
        /// and entries with no matching relay are skipped.
        /// </summary>
        private void SetExOutputsState(byte[] array)
        {
            List<KaDeExtensionRelayD> outputs = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAllChildrenForLogicalParentOfType<KaDeExtensionRelayD>(Id);
            if (outputs != null && outputs.Count > 0)
            {
                // Loops over every entry of the RelayExtensionStates array.
                for (int i = 0; i < array.Length; i++)
                {
                    KaDeExtensionRelayD output = outputs.FirstOrDefault(o => o.Nb == i + 1);
                    if (output != null)
                    {
                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(output, State.on, array[i] != 0);
                    }
                }
            }
        }

        private void SetExInputsState(byte[] array, bool isArmDisabled)
        {
            List<KaDeExtensionInputD> inputs = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAllChildrenForLogicalParentOfType<KaDeExtensionInputD>(Id);
            if (inputs != null && inputs.Count > 0)
            {
                // Reads a fixed four entries, so the array must hold at least four bytes. Each
                // matched input takes its violation state from its byte and its armed flag from
                // the shared arm-disabled flag.
                for (int i = 0; i < 4; i++)
                {
                    KaDeExtensionInputD input = inputs.FirstOrDefault(o => o.DetectorNb == i + 1);
                    if (input != null)
                    {
                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(input, State.violation, array[i] != 0);
                        input.IsArmed = !isArmDisabled;
                    }
                }
            }
        }

        private void SetDoorsState(ControllerElementsState controlerState)
        {
            ConverterControlToDoorsState converter = new ConverterControlToDoorsState(controlerState, DoorCount);
            // Doors are numbered from 1 while the converter is indexed from 0, so door 1 takes
            // converter[0]. Each state/value pair in that entry is applied to the door in turn.
            for (int doorNb = 0; doorNb < DoorCount; doorNb++)
            {
                KaDeDoorBase door = GetDoor(doorNb + 1, false);
                if (door != null)
                {
                    foreach (StateValuePair pairStateValue in converter[doorNb])
                    {
                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(door, pairStateValue.Key, pairStateValue.Value);
                    }
                }
            }
        }

        private void SetDetectorState(byte[] detectorsStates, bool isArmDisabled)
        {
            List<KaDeDetectorD> detectors = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAllChildrenForLogicalParentOfType<KaDeDetectorD>(Id);
            if (detectors != null && detectors.Count > 0)
            {
                // InputNb entries are read, so detectorsStates must be at least that long.
                // Detector i + 1 takes byte i, and nonzero means violation.
                for (int i = 0; i < InputNb; i++)
                {
                    KaDeDetectorBase detector = detectors.FirstOrDefault(d => d.DetectorNb == i + 1);
                    if (detector != null)
                    {
                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(detector, State.violation, detectorsStates[i] != 0);
                        detector.IsArmed = !isArmDisabled;
                    }
                }
            }
        }

        private void SetOuptupState(byte[] outputsStates)
        {
            List<KaDeOutputD> outputs = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAllChildrenForLogicalParentOfType<KaDeOutputD>(Id);
            if (outputs != null && outputs.Count > 0)
            {
                // OutputNb entries are read, so outputsStates must be at least that long. Output i
                // + 1 is on when byte i is nonzero.
                for (int i = 0; i < OutputNb; i++)
                {
                    KaDeOutputD output = outputs.FirstOrDefault(o => o.Nb == i + 1);
                    if (output != null)
                    {
                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(output, State.on, outputsStates[i] != 0);
                    }
                }
            }
        }

        protected override void SetOutputStateFromEvent(KaDeEventBase ev)
        {
            // The output numbered EventPosition takes on = eventState. If no output matches,
            // nothing changes.
            KaDeOutputD output = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAllChildrenForLogicalParentOfType<KaDeOutputD>(Id).FirstOrDefault(o => o.Nb == ev.EventPosition);
            if (output != null)
            {
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(output, State.on, ev.eventState);
            }
        }

        protected override void SetExOutputStateFromEvent(KaDeEventBase ev)
        {
            // Same as for main outputs, but matched among the extension relays.
            KaDeExtensionRelayD output = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAllChildrenForLogicalParentOfType<KaDeExtensionRelayD>(Id).FirstOrDefault(o => o.Nb == ev.EventPosition);
            if (output != null)
            {
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(output, State.on, ev.eventState);
            }
        }

        /// <summary>
        /// Sends a state request every fourth call. The counter runs 1, 2, 3, 4, the request goes
        /// out at 4, and the counter resets to 0 and then becomes 1, so the cycle repeats every
        /// four passes. Any reply is picked up later by ReadMessage, not here.
        /// </summary>
        private void AskAboutStates(ref int tickTimeAskStates)
        {
            if (tickTimeAskStates % 4 == 0)
            {
                SendMessage(KaDeProtocol.GetStates(0));
                tickTimeAskStates = 0;
            }
            tickTimeAskStates++;
        }

        protected override KaDeDoorBase MakeDoor(DbDoor dbDoor)
        {
            // This constructor takes the controller Id before ParentId, while the detector, output
            // and extension constructors below take ParentId first.
            return new KaDeDoorD(dbDoor.Name, dbDoor.DoorNb, Id, ParentId);
        }

        protected override KaDeDetectorBase MakeDetector(DbDetector dbDetector)
        {
            return new KaDeDetectorD(dbDetector.Name, ParentId, Id, dbDetector.DetectorNb, dbDetector.WeekDbId);
        }


        private KaDeOutputD MakeOutput(DbOutput dbOutput)
        {
            return new KaDeOutputD(dbOutput.Name, ParentId, Id, dbOutput.OutputNb);
        }

        private KaDeExtensionInputD MakeExInput(DbExInput dbexInput)
        {
            return new KaDeExtensionInputD(dbexInput.Name, ParentId, Id, dbexInput.InputNb, dbexInput.WeekDbId);
        }

        private KaDeExtensionRelayD MakeExRelay(DbExOutput dbexOutput)
        {
            return new KaDeExtensionRelayD(dbexOutput.Name, ParentId, Id, dbexOutput.OutputExNb);
        }

        /// <summary>
        /// Matches each database output to an existing child by number, and a rename marks
        /// devicesChanged. A missing output is created, registered and announced only while its
        /// position in LDbOutputs is below OutputNb, and matched rows count toward that position:
        /// with OutputNb 2 and three new rows, the first two are created and the third is skipped.
        /// </summary>
        protected override void AddOutputs()
        {
            List<KaDeOutputD> outputs = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAllChildrenForLogicalParentOfType<KaDeOutputD>(Id);
            int indexOut = 0;
            foreach (DbOutput dbOutput in LDbOutputs)
            {
                KaDeOutputD output = null;
                if (outputs != null && outputs.Count > 0)
                {
                    output = outputs.FirstOrDefault(d => d.Nb == dbOutput.OutputNb);
                }
                if (output == null)
                {
                    if (indexOut < OutputNb)
                    {
                        output = MakeOutput(dbOutput);
                        SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.AddAppObject(output);
                        CommonSystem.SendNewDeviceToClients(output);
                    }
                }
                else
                {
                    if (output.Name != dbOutput.Name)
                    {
                        devicesChanged = true;
                        output.Name = dbOutput.Name;
                    }
                }
                indexOut++;
            }
        }

        /// <summary>
        /// Same pattern with a cap of four positions. Name and schedule are compared with else-if,
        /// so when both differ only the name is updated on this call and the schedule on the next.
        /// </summary>
        protected override void AddExInputs()
        {
            List<KaDeExtensionInputD> exInputs = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAllChildrenForLogicalParentOfType<KaDeExtensionInputD>(Id);
            int indexexIn = 0;
            foreach (DbExInput dbDetector in LDbExInputs)
            {
                KaDeExtensionInputD exInput = null;
                if (exInputs != null && exInputs.Count > 0)
                {
                    exInput = exInputs.FirstOrDefault(d => d.DetectorNb == dbDetector.InputNb);
                }
                if (exInput == null)
                {
                    if (indexexIn < 0x04)
                    {
                        exInput = MakeExInput(dbDetector);
                        SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.AddAppObject(exInput);
                        CommonSystem.SendNewDeviceToClients(exInput);
                    }
                }
                else
                {
                    if (exInput.Name != dbDetector.Name)
                    {
                        devicesChanged = true;
                        exInput.Name = dbDetector.Name;
                    }
                    else if (exInput.WeekScheduleDBId != dbDetector.WeekDbId)
                    {
                        devicesChanged = true;
                        exInput.WeekScheduleDBId = dbDetector.WeekDbId;
                    }
                }
                indexexIn++;
            }
        }

        /// <summary>
        /// Same pattern for extension relays, matched on OutputExNb and capped at four positions.
        /// Only the name is synchronised.
        /// </summary>
        protected override void AddExOutputs()
        {
            List<KaDeExtensionRelayD> exOutputs = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAllChildrenForLogicalParentOfType<KaDeExtensionRelayD>(Id);
            int indexexOut = 0;
            foreach (var dbExOutput in LDbExOutptus)
            {
                KaDeExtensionRelayD exOutput = null;
                if (exOutputs != null && exOutputs.Count > 0)
                {
                    exOutput = exOutputs.FirstOrDefault(d => d.Nb == dbExOutput.OutputExNb);
                }
                if (exOutput == null)
                {
                    if (indexexOut < 4)
                    {
                        exOutput = MakeExRelay(dbExOutput);
                        SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.AddAppObject(exOutput);
                        CommonSystem.SendNewDeviceToClients(exOutput);
                    }
                }
                else
                {
                    if (exOutput.Name != dbExOutput.Name)
                    {
                        devicesChanged = true;
                        exOutput.Name = dbExOutput.Name;
                    }
                }
                indexexOut++;
            }
        }

        /// <summary>
        /// Event records here are 12 bytes wide from offset 3, so record n (from 0) sits at 3 +
        /// 12n. Reading stops at the first empty record or after ten, and evId grows by one per
        /// record and flows back to the caller.
        /// </summary>
        protected override List<KaDeEventBase> GetEventsFromPacket(byte[] answer, ref int evId)
        {
            List<KaDeEventBase> result = new List<KaDeEventBase>();
            int numEv = 0;
            int offset = 3;
            while (!KaDeEventBase.IsThisPacketEmpty(answer, offset) && numEv < 10)
            {
                result.Add(new KaDeEventD(answer, offset, evId));
                offset = offset + 12;
                numEv++;
                evId += 1;
            }
            return result;
        }

        protected override List<KaDeAlarmBase> GetAlarmsFromPacket(byte[] answer, ref int evId)
        {
            List<KaDeAlarmBase> result = new List<KaDeAlarmBase>();
            int numEv = 0;
            int offset = 3;
            // Alarm records are 8 bytes wide from offset 3 (offsets 3, 11, 19, and so on), with
            // the same empty-record and ten-record limits.
            while (!KaDeAlarmBase.IsThisPacketEmpty(answer, offset) && numEv < 10)
            {
                result.Add(new KaDeAlarmD(answer, offset, evId));
                offset = offset + 8;
                numEv++;
                evId += 1;
            }
            return result;
        }

        /// <summary>
        /// In one-way mode, or when the mode is ignored, the position is the door number. Otherwise
        /// odd positions are rounded up and halved: p = 1 or 2 gives 1, p = 3 or 4 gives 2, p = 5
        /// gives 3, and p = 0 gives 0.
        /// </summary>
        protected override int GetDoorNumber(int p, bool considerDoorMode)
        {
            int doorNb = 0;
            if (!considerDoorMode || (considerDoorMode && DoorOneWay))
            {
                doorNb = p;
            }
            else
            {
                if (p % 2 != 0)
                    p++;

                doorNb = p / 2;
            }
            return doorNb;
        }

        #region Connection
        /// <summary>
        /// Connects only when the base connection is up and no event connection exists. TryEnter
        /// makes a concurrent caller skip the attempt and get false instead of waiting. On success
        /// the stream gets 3000 ms timeouts and monitoring mode is requested on it, while a failure
        /// to connect is written to the log file and leaves IsConnectedForEvent false.
        /// </summary>
        private bool ForceConnect()
        {
            bool res = false;

            if (!IsConnectedForEvent && IsConnected)
            {
                if (Monitor.TryEnter(SyncRoot))
                {
                    try
                    {
                        this.myClientForEvent = new TcpClient(IP, PortNb);
                        this.myStreamNetworkForEvent = myClientForEvent.GetStream();
                        myStreamNetworkForEvent.ReadTimeout = 3000;
                        myStreamNetworkForEvent.WriteTimeout = 3000;
                        res = true;
                        IsConnectedForEvent = true;
                        SendMessage(KaDeProtocol.GetEnterMonitoringMode(0));
                    }
                    catch (Exception ex)
                    {
                        LogsTools.AddLogToFile("KD ControllerD in ForceConnect: " + this.Name + " " + ex.Message);
                    }
                    finally
                    {
                        Monitor.Exit(SyncRoot);
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Returns one buffer from the event stream, or null. With no readable stream it may try to
        /// reconnect and returns null, and read errors go through DisconnectController.
        /// </summary>
        public byte[] ReadMessage()
        {
            try
            {
                if (myStreamNetworkForEvent != null && myStreamNetworkForEvent.CanRead)
                {
                    // A read gets at most 0x138 bytes. The buffer keeps its full length even when
                    // fewer bytes arrive, so the parser sees trailing zeros; a zero-byte read means
                    // the panel closed the link.
                    int buffSize = myClientForEvent.ReceiveBufferSize;
                    if (buffSize > 0)
                    {
                        if (buffSize > 0x138)
                        {
                            buffSize = 0x138;
                        }
                        byte[] buffer = new byte[buffSize];
                        int read = myStreamNetworkForEvent.Read(buffer, 0, buffSize);
                        if (read <= 0)
                        {
                            DisconnectController();
                            return null;
                        }
                        return buffer;
                    }
                }
                else if (IsConnected && !IsConnectedForEvent)
                {
                    this.ForceConnect();
                }
            }
            catch (Exception)
            {
                DisconnectController();
            }
            return null;
        }

        /// <summary>
        /// Returns true only when both the write and the flush succeed. With no writable stream the
        /// message is dropped, a reconnect may be attempted, and false is returned.
        /// </summary>
        private bool SendMessage(byte[] msg)
        {
            bool res = false;
            if (myStreamNetworkForEvent != null && myStreamNetworkForEvent.CanWrite)
            {

                try
                {
                    myStreamNetworkForEvent.Write(msg, 0, msg.Length);
                    myStreamNetworkForEvent.Flush();
                    res = true;
                }
                catch (Exception)
                {
                    DisconnectController();
                }
            }
            else if (IsConnected && !IsConnectedForEvent)
            {
                this.ForceConnect();
            }
            return res;
        }

        /// <summary>
        /// Both fields are nulled after closing, so later ReadMessage and SendMessage calls take
        /// their reconnect branches.
        /// </summary>
        public void CloseConnectionForEvent()
        {
            if (this.myStreamNetworkForEvent != null)
            {
                this.myStreamNetworkForEvent.Close();
                this.myStreamNetworkForEvent = null;
            }
            if (this.myClientForEvent != null)
            {
                this.myClientForEvent.Close();
                this.myClientForEvent = null;
            }
            this.IsConnectedForEvent = false;
        }

        /// <summary>
        /// If the base link is reported up but CheckConnection fails, the controller is marked
        /// disconnected and the event connection is left as is. Otherwise the event connection is
        /// closed and reopened, and when the base link is already down ForceConnect returns without
        /// connecting.
        /// </summary>
        public void DisconnectController()
        {
            if (IsConnected && !CheckConnection())
            {
                SetDisconnectedState();
                return;
            }
            CloseConnectionForEvent();
            ForceConnect();
        }
        #endregion
    }
}
