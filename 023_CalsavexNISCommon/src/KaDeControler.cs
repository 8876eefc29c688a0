/*
 * Polls a KaDe panel over the base class's request/response channel and turns its replies into
 * logs and door states. Ask enters monitoring mode, resets door and detector states and loads
 * stored alarms and events. It then loops every 250 ms, sending queued commands and calling
 * GetNewEventOrAlarm, and adds any resulting log to the Kernel. When ask is cleared the loop ends
 * and monitoring mode is left. GetEventsFromPacket and GetAlarmsFromPacket split stored-record
 * packets, and GetDoorNumber maps a panel position value to a door number.
 */
using Logs.Enum;
using System;
using System.Collections.Generic;
using ZENRIREN.Core.Entities;
using System.Threading;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class KaDeControler : KaDeControlerBase
    {
        #region Constructors

        public KaDeControler() : base() { }

        public KaDeControler(string name, string ip, long parentId)
            : base(name, ip, parentId)
        {
        }

        public KaDeControler(DbController dbCont, long parentId, long contType)
            : base(dbCont, parentId, contType)
        {
        }

        #endregion

        protected override void Ask()
        {
            // Monitoring mode is entered first, so the panel is in that mode before stored records
            // are read and before polling starts.
            SendAndReadAswer(KaDeProtocol.GetEnterMonitoringMode(0), 2000, false);
            SetDoorDefaultState();
            SetDetectorDefaultState();
            ReadAlarmsAndEvents();
            ask = true;
            // The loop runs until ask is set to false elsewhere. The exit command below goes out
            // only after the current pass has finished.
            while (ask)
            {
                SendAllCommands(true);
                Log newEventLog = GetNewEventOrAlarm(true);
                if (newEventLog != null)
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(newEventLog);
                Thread.Sleep(250);
            }
            SendAndReadAswer(KaDeProtocol.GetExitMonitoringMode(0), 2000, true);
        }

        /// <summary>
        /// One request can be followed by several packets. Each is read with a 50 ms wait until
        /// none is left. Earlier logs in the same burst are added here; only the last log is
        /// returned.
        /// </summary>
        protected override Log GetNewEventOrAlarm(bool saveLatest = true)
        {
            Log res = null;
            byte[] answer = SendAndReadAswer(KaDeProtocol.GetInformToSendState(0), 2000, false);

            try
            {
                // Byte 3 picks the record kind and the record body starts at byte 4. A null reply,
                // or one of three bytes or fewer, ends the loop, whether it comes from the first
                // request or from ReadPacket.
                while (answer != null && answer.Length > 3)
                {
                    if (answer[3] == 0xca)
                    {
                        KaDeEventBase ev = new KaDeEvent(answer, 4, 0);
                        CheckIfNeedToSynchronizeTime(ev);
                        // The previous log is added before it is overwritten. With records A, B
                        // and C, A and B are added here and C is returned.
                        if (res != null) SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(res);
                        res = GetEvent(ev);
                        if (saveLatest) LastEvent = ev;
                    }
                    else if (answer[3] == 0xb1)
                    {
                        KaDeAlarmBase alarm = new KaDeAlarm(answer, 4, 0);
                        if (res != null) SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(res);
                        res = GetAlarm(alarm);
                        if (saveLatest) LastAlarm = alarm;
                    }
                    answer = ReadPacket(50);
                }
            }
            catch (Exception) { CloseConnectionWithController(); }

            return res;
        }

        protected override void SetStateFromEvent(KaDeAlarmBase ev, KaDeDoorBase door)
        {
            // Alarms older than 15 minutes, or without a door, leave the door state untouched.
            if (ev.EventTime > DateTime.Now.AddMinutes(-15) && door != null)
            {
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(door, State.alarmProgram, true);
            }
        }

        protected override void SetStateFromEvent(KaDeEventBase ev, KaDeDoorBase door)
        {
            // Events older than two minutes are ignored. Otherwise the application log type picks
            // one of three door states, and any other type changes nothing.
            if (ev.EventTime > DateTime.Now.AddMinutes(-2) && door != null)
            {
                if (ev.AppType == LogType.AccessGranted)
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(door, State.accessGranted, true);
                else if (ev.AppType == LogType.TimedReleasedByButtonOpen)
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(door, State.openByExitButton, true);
                else if (ev.AppType == LogType.ForcedOpen)
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(door, State.alarmProgram, true);
            }
        }

        protected override Log SetLogFromAlarmEvent(KaDeAlarmBase alarm, KaDeDoorBase door)
        {
            // Every alarm becomes a ForcedOpen Alarm log with a translated description, whatever
            // its type. door must be non-null because its Name is read.
            return new Calsavex.NIS.Common.Alarm(LogType.ForcedOpen, door, door.Name, Translation.dictionary.Instance["Door open too long"], alarm.EventTime);
        }

        protected override List<KaDeEventBase> GetEventsFromPacket(byte[] answer, ref int evId)
        {
            List<KaDeEventBase> result = new List<KaDeEventBase>();
            int numEv = 0;
            int offset = 3;
            // Records are 10 bytes wide starting at offset 3, so record n (from 0) sits at 3 +
            // 10n. Reading stops at the first empty record or after ten records, and evId grows by
            // one per record and flows back to the caller.
            while (!KaDeEventBase.IsThisPacketEmpty(answer, offset) && numEv < 10)
            {
                result.Add(new KaDeEvent(answer, offset, evId));
                offset = offset + 10;
                numEv++;
                evId += 1;
            }
            return result;
        }

        protected override List<KaDeAlarmBase> GetAlarmsFromPacket(byte[] answer, ref int evId)
        {
            return KaDeProtocol.GetAlarmsFromPacket(answer, ref evId);
        }

        /// <summary>
        /// Returns 0 whenever p matches no case below.
        /// </summary>
        protected override int GetDoorNumber(int p, bool considerDoorMode)
        {
            int doorNb = 0;
            if (!considerDoorMode || (considerDoorMode && this.DoorOneWay))
            {
                // In one-way mode, or when the door mode is ignored, each single bit is its own
                // door: p = 4 gives door 3 and p = 8 gives door 4.
                switch (p)
                {
                    case 1:
                        doorNb = 1;
                        break;
                    case 2:
                        doorNb = 2;
                        break;
                    case 4:
                        doorNb = 3;
                        break;
                    case 8:
                        doorNb = 4;
                        break;
                    case 3: //3 doors with 1 door electronics
                        break;
                }
            }
            else
            {
                // Two positions share a door here: p = 1 or 2 gives door 1, p = 4 or 8 gives door
                // 2, and any other value gives 0.
                switch (p)
                {
                    case 1:
                    case 2:
                        doorNb = 1;
                        break;
                    case 4:
                    case 8:
                        doorNb = 2;
                        break;
                }
            }
            return doorNb;
        }
    }
}
