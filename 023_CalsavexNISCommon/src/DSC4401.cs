/*
 * Decodes event messages from a DSC 4401 panel into zone, partition, key and system-trouble events
 * handled by the DSC base class, and sends disarm and bypass commands back to the panel.
 * DecodeMsgByType receives a command number with its packet bytes and maps the number to a
 * handler. Any code it does not list is passed to the base decoder. It returns false only when
 * parsing or a handler throws. The outgoing commands pause askTimer around SendPacket and do
 * nothing while the panel is disconnected.
 */
using System;
using Logs.Enum;
using Utilities;
using Translation;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// DSC Sytem type 4401
    /// </summary>
    [Serializable]
    public class DSC4401 : DSC, IByPassCommand
    {
        public DSC4401()
            : base()
        {
        }

        public DSC4401(string name, int comNb, int br)
            : base(name, comNb, br)
        {
        }

        /// <summary>
        /// Decode the received packets
        /// </summary>
        protected override bool DecodeMsgByType(int command, byte[] p)
        {
            // Any exception from reading a field or from a handler is caught below and written to
            // the log file with the command number, and the method then returns false; nothing
            // propagates to the caller.
            try
            {
                switch (command)
                {
                    /// Zone in alarm
                    case 601:
                        // The zone number is three characters read from index 3 of the packet, so
                        // a field of "012" gives zone 12; every zone command in this switch uses
                        // this layout.
                        GotZoneAlarm(int.Parse(encoder.GetString(p, 3, 3)));
                        break;
                    /// Zone ok
                    case 602:
                        GotZoneAlarmRestored(int.Parse(encoder.GetString(p, 3, 3)));
                        break;
                    /// Zone tamper
                    case 603:
                        GotZoneTamper(int.Parse(encoder.GetString(p, 3, 3)));
                        break; ;
                    /// Zone ok
                    case 604:
                        GotZoneTamperRestored(int.Parse(encoder.GetString(p, 3, 3)));
                        break;
                    /// Zone bypass
                    case 607:
                        GotZoneBypass(int.Parse(encoder.GetString(p, 3, 3)));
                        break;
                    /// Zone unbypass
                    case 608:
                        GotZoneBypassRestored(int.Parse(encoder.GetString(p, 3, 3)));
                        break;
                    /// Fire (alarm)
                    case 621:
                        // Key alarms carry no zone or partition number; only a translated message,
                        // looked up by its English text, is passed on.
                        GotKeyAlarmActive(Translation.dictionary.Instance["Fire key is actived"]);
                        break;
                    // Fire UL (alarm)
                    case 622:
                        // The command is accepted but raises no event. Because the case breaks
                        // instead of reaching default, the base decoder never sees it and the
                        // method still returns true; 624 and 626 behave the same way.
                        break;
                    /// Auxiliary (alarm)
                    case 623:
                        GotKeyAlarmActive(Translation.dictionary.Instance["Auxiliary key is actived"]);
                        break;
                    // Auxiliary UL (alarm)
                    case 624:
                        break;
                    /// Pannic (alarm)
                    case 625:
                        GotKeyAlarmActive(Translation.dictionary.Instance["Panic key is actived"]);
                        break;
                    // Panic (alarm)
                    case 626:
                        break;
                    /// Zone in alarm (includes on 4 and 5 priority entrance)
                    case 627:
                        // Codes 627 and 629 are handled exactly like 601 and raise a zone alarm
                        // from the same three-character field.
                        GotZoneAlarm(int.Parse(encoder.GetString(p, 3, 3)));
                        break;
                    /// All priority entrance zones ok
                    case 628:
                        GotZoneAlarmRestored(int.Parse(encoder.GetString(p, 3, 3)));
                        break;
                    /// Intrusion (includes 4/5 priority entrance)
                    case 629:
                        GotZoneAlarm(int.Parse(encoder.GetString(p, 3, 3)));
                        break;
                    /// Door left open restored
                    case 630:
                        GotDoorOpenToLongRestored();
                        break;
                    /// Sprinkler alarm
                    case 633:
                        GotWatterflowAlarm();
                        break;
                    /// Sprinkler alarm restored
                    case 634:
                        GotWatterflowAlarmRestored();
                        break;
                    /// Fire loop trouble (wire smoke trouble)
                    case 635:
                        GotWireSmokeTrouble();
                        break;
                    /// Fire loop restored
                    case 636:
                        GotWireSmokeTroubleRestored();
                        break;
                    /// Sprinkler trouble
                    case 637:
                        GotWatterflowTrouble();
                        break;
                    /// Sprinkler
                    case 638:
                        GotWatterflowTroubleRestored();
                        break;
                    /// Exit delay
                    case 652:
                        // The partition number is a single character at index 3, so it holds one
                        // digit: "2" gives partition 2. Codes 652 and 653 both start the exit
                        // delay.
                        GotPartitionExitDelay(int.Parse(encoder.GetString(p, 3, 1)));
                        break;
                    /// Exit delay
                    case 653:
                        GotPartitionExitDelay(int.Parse(encoder.GetString(p, 3, 1)));
                        break;
                    /// Auto home with bypass
                    case 654:
                        GotPartitionAlarm(int.Parse(encoder.GetString(p, 3, 1)));
                        break;
                    /// Arm by boss
                    case 700:
                        // Codes 700 and 701 both lead to GotPartitionArmed for the partition in
                        // the one-digit field.
                        GotPartitionArmed(int.Parse(encoder.GetString(p, 3, 1)));
                        break;
                    /// Unset by boss
                    case 701:
                        GotPartitionArmed(int.Parse(encoder.GetString(p, 3, 1)));
                        break;
                    /// Arm
                    case 750:
                        // Codes 750 and 751 both lead to GotPartitionDisarmed.
                        GotPartitionDisarmed(int.Parse(encoder.GetString(p, 3, 1)));
                        break;
                    /// Unset
                    case 751:
                        GotPartitionDisarmed(int.Parse(encoder.GetString(p, 3, 1)));
                        break;
                    /// Fire loop trouble
                    case 808:
                        GotCombusTrouble();
                        break;
                    /// Fire loop restored
                    case 809:
                        GotCombusTroubleRestored();
                        break;
                    /// Ground Fault
                    case 817:
                        GotGroundFault();
                        break;
                    /// Ground Fault restored
                    case 818:
                        GotGroundFaultRestored();
                        break;
                    /// System trouble
                    case 819:
                        GotSystemTrouble();
                        break;
                    /// System ok
                    case 820:
                        GotSystemTroubleRestored();
                        break;
                    /// Communication link trouble
                    case 823:
                        GotComFault();
                        break;
                    /// Communication link trouble restored
                    case 824:
                        GotComFaultRestored();
                        break;



                    default:

                        // The base decoder's return value is discarded, so an unlisted command
                        // makes this method return true unless the base call throws.
                        base.DecodeMsgByType(command, p);
                        break;
                }

            }
            catch (Exception e)
            {
                LogsTools.AddLogToFile("DSC 4401 packet decription, command: " + command + "; " + e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Only writes an ALARM_END log for the detector with this zone number and changes no
        /// state. A zone number with no matching detector is ignored without any log.
        /// </summary>
        private void GotZoneAlarmRestored(int zoneIdx)
        {

            var alarmDetector = GetMyDetectorByNb(zoneIdx);

            if (alarmDetector != null)
            {
                ///On historise
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.ALARM_END, alarmDetector, alarmDetector.Name, dictionary.Instance["End of alarm"], DateTime.Now, true));
            }
        }

        /// <summary>
        /// For a known partition, sets alarm and alarmProgram, logs an Alarm entry and then clears
        /// entryDelay and exitDelay. An unknown partition number does nothing.
        /// </summary>
        private void GotPartitionAlarm(int partitionIdx)
        {
            ///On historise
            var partition = GetMyPartitionByNb(partitionIdx);

            if (partition != null)
            {
                /// on exclut les cas où l'alarmes provient de temper.
                if (HasActive(State.sabotage) && !partition.HasActive(State.armed))
                    return;

                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(partition, State.alarm, Tools.BoolToInt(true));
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(partition, State.alarmProgram, Tools.BoolToInt(true));
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new Alarm(LogType.ALARM, partition, partition.Name, dictionary.Instance["Partition in alarm"], DateTime.Now, null));

                /// arrêt des temps d'entrée ou de sortie.

                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(partition, State.entryDelay, Tools.BoolToInt(false));
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(partition, State.exitDelay, Tools.BoolToInt(false));
            }
        }

        /// <summary>
        /// Send the string to disarm the alarm center
        /// </summary>
        public override void DisarmPartition(int idx)
        {
            // Nothing is sent while disconnected. askTimer is paused for the whole exchange and
            // then set to enabled, even if it was disabled before the call.
            if (IsConnected)
            {
                if (askTimer != null)
                    askTimer.Enabled = false;
                // A partition in alarm gets the disarm command twice: a one-second wait, a first
                // send, a half-second pause, then the send below. Otherwise only the single send
                // below goes out. The calling thread can block for up to 1.5 seconds.
                if (PartitionInAlarm(idx))
                {
                    System.Threading.Thread.Sleep(1000);
                    // Command 40 carries the partition index as plain text, so partition 2 is sent
                    // as "2".
                    SendPacket(MakePacket(40, encoder.GetBytes(idx.ToString())));
                    System.Threading.Thread.Sleep(500);
                }

                SendPacket(MakePacket(40, encoder.GetBytes(idx.ToString())));
                if (askTimer != null)
                    askTimer.Enabled = true;
            }
        }

        /// <summary>
        /// Sends command 100 with the zone number left-padded with zeros to three digits, so 7
        /// becomes "007". PadLeft never truncates, so 1234 is sent as "1234".
        /// </summary>
        public void ByPassDetector(int id)
        {
            if (IsConnected)
            {
                if (askTimer != null)
                    askTimer.Enabled = false;
                SendPacket(MakePacket(100, encoder.GetBytes(id.ToString().PadLeft(3, '0'))));
                if (askTimer != null)
                    askTimer.Enabled = true;
            }
        }

        /// <summary>
        /// Same exchange as ByPassDetector, using command 101 to remove the bypass.
        /// </summary>
        public void UnByPassDetector(int id)
        {
            if (IsConnected)
            {
                if (askTimer != null)
                    askTimer.Enabled = false;
                SendPacket(MakePacket(101, encoder.GetBytes(id.ToString().PadLeft(3, '0'))));
                if (askTimer != null)
                    askTimer.Enabled = true;
            }
        }

        /// <summary>
        /// specifies the log kind of the intrusion panel
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public override System.Collections.Generic.IEnumerable<LogType> PossibleLogTypes
        {
            // Copies the base list and drops ALARM_PROGRAM_ARMED. List.Remove takes out only the
            // first occurrence and does nothing if the value is absent.
            get
            {
                System.Collections.Generic.List<LogType> pLogType = new System.Collections.Generic.List<LogType>();
                pLogType.AddRange(base.PossibleLogTypes);
                pLogType.Remove(LogType.ALARM_PROGRAM_ARMED);
                return pLogType;
            }
        }

    }
}
