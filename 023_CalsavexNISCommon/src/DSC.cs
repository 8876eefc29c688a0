/*
 * Drives an alarm panel over a serial port using ASCII frames made of a three-digit command
 * number, optional data, a two-character hexadecimal checksum, and CR LF. ForceConnect opens the
 * port, sends a status request and starts a 2.5-second timer. Incoming bytes are cut into frames
 * by ReadPacket, checked by CheckCRC and dispatched by DecodeMsgByType to handlers that set states
 * and write logs on the panel, its partitions and its detectors, all found among this object's
 * children in the shared AppObjects registry. Each accepted frame sets gotReplay. Each timer tick
 * either polls the panel or, if nothing arrived since the last tick, marks everything disconnected
 * and calls Disconnect. SendPacket keeps a copy of each frame it writes, so the panel's rejection
 * report can trigger one resend.
 */
using System;
using System.IO.Ports;
using System.Text;
using System.Linq;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using Utilities;
using Seldelor.Utilities;
using Translation;

using Logs;
using Logs.Enum;
using System.Timers;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Abstract base for the panel: subclasses must supply DisarmPartition and may override
    /// DecodeMsgByType and ArmPartition. Binary serialization skips the fields marked NonSerialized
    /// and restores them as default values, so encoder and askTimer are null until ForceConnect
    /// creates them.
    /// </summary>
    [Serializable]
    public abstract class DSC : SystemRS, IAlarmSystem
    {
        /// <summary>
        /// Turns command numbers, checksums and payloads into bytes, and reads the digit fields out
        /// of received frames. MakePacket and DecodeMsg both need it, so ForceConnect creates it
        /// before the first send.
        /// </summary>
        [NonSerialized]
        protected ASCIIEncoding encoder;
        /// <summary>
        /// Poll and watchdog timer. Disconnect sets it to null, so every later ForceConnect builds
        /// a fresh one and wires OnTimedEvent to it again.
        /// </summary>
        [NonSerialized]
        protected System.Timers.Timer askTimer;
        /// <summary>
        /// Watchdog flag. GotPacket sets it for each accepted frame and every tick clears it. If it
        /// is still false at the next tick while connected, the link is dropped. It starts true, so
        /// the first tick after connecting polls instead of disconnecting.
        /// </summary>
        [NonSerialized]
        bool gotReplay = true;
        /// <summary>
        /// Allows a single "Connection error" log per outage. OnTimedEvent clears it after logging,
        /// and DecodeMsg sets it again on any frame whose checksum matches.
        /// </summary>
        bool setFirstTimeofConnectionError = true;
        /// <summary>
        /// Same one-log-per-outage guard for exceptions thrown in ForceConnect; a successful
        /// connect sets it back to true.
        /// </summary>
        bool evError = true;
        [NonSerialized]
        byte[] lastPacket;
        [NonSerialized]
        bool askForStateInTimer;

        /// <summary>
        /// Implemented per panel model; DisarmAllPartitions calls it once for every child partition
        /// that is currently armed.
        /// </summary>
        public abstract void DisarmPartition(int idx);

        #region AppObject
        #region Child
        #region Orders
        /// <summary>
        /// Builds a new list on every read with only arm-all and disarm-all; XmlIgnore keeps it out
        /// of XML serialization.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public override System.Collections.Generic.IEnumerable<Order> PossibleOrders
        {
            get
            {
                return new List<Order>() { new Order(OrderKind.armAll),
                                           new Order(OrderKind.disarmAll)};
            }
        }

        /// <summary>
        /// Maps the two orders offered by PossibleOrders onto the bulk arm and disarm methods; any
        /// other order kind is ignored without error.
        /// </summary>
        internal override void DoCommand(Order order)
        {
            switch (order.Kind)
            {
                case OrderKind.armAll:
                    ArmAllPartitions();
                    break;
                case OrderKind.disarmAll:
                    DisarmAllPartitions();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Zarzadzanie systemem alarmowym polega na uzbrajaniu i rozbrajaniu calego systemu (kazda izba rozbrajana jest osobna komenda)
        /// Metody, Arm i Diasarm AlarmSystem odnosza sie wiec do wszystkich izb.
        /// Uzbrojenie wszystkich izb
        /// </summary>
        public void ArmAllPartitions()
        {
            // Only partitions without an active armed state get a command, so calling this twice
            // does not re-send arm commands to partitions the panel has already reported armed.
            foreach (AppObject o in Singleton<AppObjects>.Instance.GetAppObjectsForParentId(Id))
            {
                if ((o is Partition) && (!o.HasActive(State.armed)))
                {
                    ArmPartition((o as Partition).PartitionNb);
                    // This one-second pause adds to the one-second pause inside ArmPartition, so
                    // arming three partitions blocks the calling thread for about six seconds.
                    Thread.Sleep(1000);
                }
            }
        }

        /// <summary>
        /// Roubezbrojenie wszystkich izb
        /// </summary>
        public void DisarmAllPartitions()
        {
            // Mirror of ArmAllPartitions: only partitions with an active armed state get
            // DisarmPartition, one second apart. No state is set here; the armed state changes
            // only when a report reaches GotPartitionDisarmed.
            foreach (AppObject o in Singleton<AppObjects>.Instance.GetAppObjectsForParentId(Id))
            {
                if ((o is Partition) && (o.HasActive(State.armed)))
                {
                    DisarmPartition((o as Partition).PartitionNb);
                    Thread.Sleep(1000);
                }
            }
        }
        #endregion
        #endregion
        #endregion

        #region Properties
        /// <summary>
        /// Plain-text code. ForceConnect moves a non-empty value into EncryptedUserCode through the
        /// DecryptedUserCode setter, and that setter then blanks this property.
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// Encrypted form written by the DecryptedUserCode setter; read back by its getter when
        /// UserCode is empty.
        /// </summary>
        public string EncryptedUserCode { get; set; }


        [System.Xml.Serialization.XmlIgnore]
        public string DecryptedUserCode
        {

            // A non-empty plain UserCode takes precedence. Otherwise the encrypted copy is
            // decrypted, and an empty store or any decryption exception yields an empty string
            // instead of throwing.
            get
            {
                if (!String.IsNullOrEmpty(UserCode))
                    return UserCode;
                else
                {
                    if (String.IsNullOrEmpty(EncryptedUserCode))
                        return "";
                    else
                    {
                        try
                        {
                            return SimpleEncryptor.DecryptFromString(EncryptedUserCode);
                        }
                        catch
                        {
                            return "";
                        }
                    }
                }
            }
            // Encrypts the new value into EncryptedUserCode, storing empty text if the input is
            // empty or encryption throws. UserCode is blanked in every case, so afterwards the
            // getter depends only on the encrypted form.
            set
            {
                if (String.IsNullOrEmpty(value))
                    EncryptedUserCode = "";
                else
                {
                    try
                    {
                        EncryptedUserCode = SimpleEncryptor.EncryptToString(value);
                    }
                    catch
                    {
                        EncryptedUserCode = "";
                    }
                }

                UserCode = "";
            }
        }


        /// <summary>
        /// Panel model. GenerateChildren and GeneratePGM take the model as an argument and do not
        /// read this property.
        /// </summary>
        public DSCCentralType CentralType { get; set; }
        #endregion

        public DSC()
            : base()
        {

        }

        /// <summary>
        /// Hands the name, COM port number and baud rate to SystemRS; nothing is opened until
        /// ForceConnect.
        /// </summary>
        public DSC(string name, int comNb, int baudRate)
            : base(name, comNb, baudRate)
        {
        }

        /// <summary>
        /// Entry point for every frame from serialPort_DataReceived. A null frame (the read failed)
        /// or a checksum mismatch goes to GotPacketError, so the next tick asks for status.
        /// Example: the bytes "6521CE" plus CR LF sum to 0xCE over "6521", so the frame passes, the
        /// command is 652 and GotPartitionArmed(1) runs.
        /// </summary>
        private void DecodeMsg(byte[] p)
        {
            try
            {
                if ((p != null) && (CheckCRC(p)))
                {
                    setFirstTimeofConnectionError = true;

                    // int.Parse throws if the first three bytes are not digits. The empty catch
                    // below then drops the frame with no state change at all, not even
                    // GotPacketError.
                    var msggNbr = int.Parse(encoder.GetString(p, 0, 3));

                    // A true result means the handler finished, and GotPacket refreshes the
                    // watchdog. A false result means a field failed to parse, and the error flag
                    // is set instead.
                    if (DecodeMsgByType(msggNbr, p))
                    {
                        GotPacket();
                    }
                    else
                    {
                        GotPacketError();
                    }
                }
                else
                {
                    GotPacketError();
                }

            }
            catch
            {
            }
        }

        /// <summary>
        /// Runs for every accepted frame. The follow-up work (clearing damage, logging the
        /// connection, marking children connected, asking for status) happens only when SetState
        /// returns true for the connected state. Disabling and then re-enabling a
        /// System.Timers.Timer restarts its interval, so each accepted frame puts the next tick a
        /// full 2.5 seconds away.
        /// </summary>
        private void GotPacket()
        {

            if (askTimer != null)
                askTimer.Enabled = false;
            if (Kernel.Instance.SetState(this, State.connected, Tools.BoolToInt(true)))
            {
                Kernel.Instance.SetState(this, State.damage, Tools.BoolToInt(false));

                Kernel.Instance.AddLog(new DeviceLog(LogType.deviceConnected, this, Name, dictionary.Instance["Connection has been made"] + ": " + PortName, DateTime.Now));
                SetAllChildrenDefaultState();
                SendStatusRequest();
            }

            gotReplay = true;
            if (askTimer != null)
                askTimer.Enabled = true;
        }

        /// <summary>
        /// Called for command 501. SendPacket stores a new copy of the frame in lastPacket and the
        /// next line clears it, so a second rejection in a row sends nothing until some other frame
        /// has gone out.
        /// </summary>
        protected void GotCentralGotBadPacket()
        {
            if (lastPacket != null)
            {
                SendPacket(lastPacket);
                lastPacket = null;
            }
        }

        /// <summary>
        /// Data fields start at byte 3, right after the command number. Zone and device numbers are
        /// three digits, partition numbers one digit, and the duress user four digits; for example,
        /// "605012" gives zone 12. Codes not listed fall out of the switch and return true, so they
        /// count as a good reply for the watchdog.
        /// </summary>
        protected virtual bool DecodeMsgByType(int command, byte[] p)
        {
            try
            {
                switch (command)
                {
                    /// Packet Rejected, błąd komunikacji
                    case 501:
                        GotCentralGotBadPacket();
                        break;
                    /// Usterka strefy
                    case 605:
                        GotZoneFault(int.Parse(encoder.GetString(p, 3, 3)));
                        break;
                    /// Koniec usterki strefy
                    case 606:
                        GotZoneFaultRestored(int.Parse(encoder.GetString(p, 3, 3)));
                        break;
                    /// Otwarto czujkę (Zone Open)
                    case 609:
                        GotZoneOpened(int.Parse(encoder.GetString(p, 3, 3)));
                        break;
                    /// Odzyskanie stref otwarcia
                    case 610:
                        GotZoneOpenedRestored(int.Parse(encoder.GetString(p, 3, 3)));
                        break;
                    /// Alarm Duress
                    case 620:
                        // The four-digit user number is parsed, so a non-digit field still fails
                        // the frame, but GotDuressAlarm does not use it.
                        GotDuressAlarm(int.Parse(encoder.GetString(p, 3, 4)));
                        break;
                    /// Alarm pożarowy wykryty przez przewodową czujkę dymu
                    case 631:
                        GotWireSmokeAlarm();
                        break;
                    /// Alarm pożarowy przywrócony
                    case 632:
                        GotWireSmokeAlarmRestored();
                        break;
                    /// Partycja jest gotowa
                    case 650:
                        // A single ASCII digit is read, so these partition reports can only
                        // address partitions 0 to 9.
                        GotPartitionReady(int.Parse(encoder.GetString(p, 3, 1)));
                        break;
                    /// Partycja nie jest gotowa
                    case 651:
                        GotPartitionNotReady(int.Parse(encoder.GetString(p, 3, 1)));
                        break;
                    /// Podział jest uzbrojony
                    case 652:
                        GotPartitionArmed(int.Parse(encoder.GetString(p, 3, 1)));
                        break;
                    /// Partycja w alarmie
                    case 654:
                        GotPartitionAlarm(int.Parse(encoder.GetString(p, 3, 1)));
                        break;
                    /// Partycja rozbrojona
                    case 655:
                        GotPartitionDisarmed(int.Parse(encoder.GetString(p, 3, 1)));
                        break;
                    /// Opóźnienie wyjścia jest aktywne
                    case 656:
                        GotPartitionExitDelay(int.Parse(encoder.GetString(p, 3, 1)));
                        break;
                    /// Opóźnienie wejścia jest aktywne
                    case 657:
                        GotPartitionEntryDelay(int.Parse(encoder.GetString(p, 3, 1)));
                        break;
                    /// Żądanie kodu dostępu
                    case 900:
                        // The panel's code request is answered straight away from inside the
                        // receive path.
                        SendUserCode();
                        break;
                    /// Bateria systemowa niska alarm
                    case 800:
                        GotPanelBatteryTrouble();
                        break;
                    /// Bateria systemowa niska przywrócona
                    case 801:
                        GotPanelBatteryTroubleRestored();
                        break;
                    /// Problem AC
                    case 802:
                        GotPanelACTrouble();
                        break;
                    case 803:
                        GotPanelACTroubleRestored();
                        break;
                    case 804:
                        GotPanelAuxTrouble();
                        break;
                    case 805:
                        GotPanelAuxTroubleRestored();
                        break;
                    case 806:
                        GotBellTrouble();
                        break;
                    case 807:
                        GotBellTroubleRestored();
                        break;
                    /// Usterka telefonu (awaria linii telefonicznej)
                    case 810:
                        GotPhoneFailure();
                        break;
                    case 811:
                        GotPhoneFailureRestored();
                        break;
                    /// Awaria telefonu 2
                    case 812:
                        GotPhone2Failure();
                        break;
                    case 813:
                        GotPhone2FailureRestored();
                        break;
                    /// Błąd przesyłania danych
                    case 814:
                        GotFTCTrouble();
                        break;
                    case 815:
                        GotFTCTroubleRestored();
                        break;
                    /// Bufor niemal pełny
                    case 816:
                        GotBufforNearFull();
                        break;
                    case 821:
                        // Codes 821 to 828 carry a three-digit device number that the handlers
                        // receive but never use to pick a child; each of them flags the panel
                        // itself.
                        GotLowBattery(int.Parse(encoder.GetString(p, 3, 3)));
                        break;
                    case 822:
                        GotLowBatteryRestored(int.Parse(encoder.GetString(p, 3, 3)));
                        break;
                    case 825:
                        GotWirelessKeyLowBattery(int.Parse(encoder.GetString(p, 3, 3)));
                        break;
                    case 826:
                        GotWirelessKeyLowBatteryRestored(int.Parse(encoder.GetString(p, 3, 3)));
                        break;
                    case 827:
                        GotKeypadBatteryAlarm(int.Parse(encoder.GetString(p, 3, 3)));
                        break;
                    case 828:
                        GotKeypadBatteryAlarmRestored(int.Parse(encoder.GetString(p, 3, 3)));
                        break;
                    case 829:
                        // Tamper reports carry no field and set the sabotage state on the panel
                        // object.
                        GotTamper();
                        break;
                    case 830:
                        GotTamperRestored();
                        break;
                }
            }
            catch (Exception e)
            {
                // A field that is not digits makes int.Parse throw. The command number and message
                // go to the file log, and false makes DecodeMsg call GotPacketError.
                LogsTools.AddLogToFile("DSC packet decription, command: " + command.ToString() + "; " + e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Only writes a log entry; no state is changed.
        /// </summary>
        protected void GotBadUserPassword()
        {
            Kernel.Instance.AddLog(new DeviceLog(LogType.devUnknownPassword, this, Name, dictionary.Instance["Incorrect user code"], DateTime.Now));
        }

        /// <summary>
        /// Logged with an empty description and no state change.
        /// </summary>
        protected void GotDoorOpenToLongRestored()
        {
            LogType log = LogType.devOpenDoorsRestored;
            string inf = String.Empty;

            Kernel.Instance.AddLog(new DeviceLog(log, this, Name, inf, DateTime.Now));
        }

        /// <summary>
        /// Finds the detector by its number among this panel's children; an unknown number does
        /// nothing. It sets the state and records an Alarm entry rather than a DeviceLog, which
        /// sets it apart from SetZoneSateAndAddEvent.
        /// </summary>
        protected void SetZoneSateAndAddEventWithAlarm(int zoneIdx, State state, bool value, LogType logType, string description)
        {
            Detector det = GetMyDetectorByNb(zoneIdx);
            if (det != null)
            {
                Kernel.Instance.SetState(det, state, Tools.BoolToInt(value));
                Kernel.Instance.AddLog(new Alarm(logType, det, det.Name, description, DateTime.Now));
            }
        }

        /// <summary>
        /// Same lookup and state change as the Alarm variant, but records a DeviceLog; used for
        /// restores and bypass changes.
        /// </summary>
        protected void SetZoneSateAndAddEvent(int zoneIdx, State state, bool value, LogType logType, string description)
        {
            Detector det = GetMyDetectorByNb(zoneIdx);

            if (det != null)
            {
                Kernel.Instance.SetState(det, state, Tools.BoolToInt(value));
                Kernel.Instance.AddLog(new DeviceLog(logType, det, det.Name, description, DateTime.Now));
            }
        }

        protected void GotZoneFault(int zoneIdx)
        {
            // A zone fault and a zone tamper both set sabotage with devZoneBroken and differ only
            // in the description text.
            SetZoneSateAndAddEventWithAlarm(zoneIdx, State.sabotage, true, LogType.devZoneBroken, dictionary.Instance["Detector fault has been detected"]);
        }

        protected void GotZoneFaultRestored(int zoneIdx)
        {
            SetZoneSateAndAddEvent(zoneIdx, State.sabotage, false, LogType.devZoneRestored, dictionary.Instance["End of detector fault"]);
        }

        protected void GotZoneTamper(int zoneIdx)
        {
            SetZoneSateAndAddEventWithAlarm(zoneIdx, State.sabotage, true, LogType.devZoneBroken, dictionary.Instance["Tamper"]);
        }
        protected void GotZoneTamperRestored(int zoneIdx)
        {
            SetZoneSateAndAddEvent(zoneIdx, State.sabotage, false, LogType.devZoneRestored, dictionary.Instance["End of tamper"]);
        }

        /// <summary>
        /// Logs the end of an alarm but leaves the detector's alarm state as it is.
        /// </summary>
        protected void GotZoneViolationRestored(int zoneIdx)
        {
            Detector det = GetMyDetectorByNb(zoneIdx);
            if (det != null)
            {
                Kernel.Instance.AddLog(new DeviceLog(LogType.devZoneViolationRestored, det, det.Name, dictionary.Instance["End of alarm"], DateTime.Now));
            }
        }

        protected void GotZoneOpened(int zoneIdx)
        {
            // Opening and closing a zone only toggles the detector's violation state; no log entry
            // is written.
            Detector det = GetMyDetectorByNb(zoneIdx);
            if (det != null)
            {
                Kernel.Instance.SetState(det, State.violation, Tools.BoolToInt(true));
            }
        }

        protected void GotZoneOpenedRestored(int zoneIdx)
        {
            Detector det = GetMyDetectorByNb(zoneIdx);
            if (det != null)
            {
                Kernel.Instance.SetState(det, State.violation, Tools.BoolToInt(false));
            }
        }

        protected void GotZoneBypass(int zoneIdx)
        {
            SetZoneSateAndAddEvent(zoneIdx, State.bypass, true, LogType.devZoneChange, dictionary.Instance["Blocked"]);
        }

        protected void GotZoneBypassRestored(int zoneIdx)
        {
            SetZoneSateAndAddEvent(zoneIdx, State.bypass, false, LogType.devZoneChange, dictionary.Instance["Unblocked"]);
        }

        /// <summary>
        /// Sets both alarm and alarmProgram on the detector before logging, matching what
        /// GotPartitionAlarm does for partitions.
        /// </summary>
        protected void GotZoneAlarm(int zoneIdx)
        {
            Detector det = GetMyDetectorByNb(zoneIdx);

            if (det != null)
            {
                Kernel.Instance.SetState(det, State.alarm, Tools.BoolToInt(true));
                Kernel.Instance.SetState(det, State.alarmProgram, Tools.BoolToInt(true));
                Kernel.Instance.AddLog(new Alarm(LogType.devAlarm, det, det.Name, dictionary.Instance["Detector in alarm"], DateTime.Now));
            }
        }

        /// <summary>
        /// Wywoływana przez centralę gdy nie występują już strefy otwarte w partycji ( i wtedy ustawiam stan notReady na false)
        /// Wyw również przy rozbrojeniu.
        /// </summary>
        /// <param name="partitionIdx"></param>
        protected void GotPartitionReady(int partitionIdx)
        {
            Partition part = GetMyPartitionByNb(partitionIdx);

            if (part != null)
            {
                Kernel.Instance.SetState(part, State.notReady, Tools.BoolToInt(false));

                // Both ready and not-ready reports clear an active partition alarm. Here the bool
                // overload of SetState is used directly instead of Tools.BoolToInt.
                if (part.HasActive(State.alarm))
                    Kernel.Instance.SetState(part, State.alarm, false);
            }
        }

        /// <summary>
        /// Ustawia stan notReady na wartość true - gdy istnieje wybudzona strefa w partycji.
        /// </summary>
        /// <param name="partitionIdx"></param>
        protected void GotPartitionNotReady(int partitionIdx)
        {
            Partition part = GetMyPartitionByNb(partitionIdx);

            if (part != null)
            {
                Kernel.Instance.SetState(part, State.notReady, Tools.BoolToInt(true));

                if (part.HasActive(State.alarm))
                    Kernel.Instance.SetState(part, State.alarm, false);
            }
        }

        /// <summary>
        /// Partition counterpart of SetZoneSateAndAddEvent: an unknown partition number does
        /// nothing, and a found one gets the state and a DeviceLog.
        /// </summary>
        protected void SetPartitionSateAndAddEvent(int partitionIdx, State state, bool value, LogType logType, string description)
        {
            Partition part = GetMyPartitionByNb(partitionIdx);
            if (part != null)
            {
                Kernel.Instance.SetState(part, state, Tools.BoolToInt(value));
                Kernel.Instance.AddLog(new DeviceLog(logType, part, part.Name, description, DateTime.Now));
            }
        }

        protected void GotPartitionAlarm(int partitionIdx)
        {
            Partition part = GetMyPartitionByNb(partitionIdx);

            if (part != null)
            {
                Kernel.Instance.SetState(part, State.alarm, Tools.BoolToInt(true));
                Kernel.Instance.SetState(part, State.alarmProgram, Tools.BoolToInt(true));
                Kernel.Instance.AddLog(new Alarm(LogType.devAlarm, part, part.Name, dictionary.Instance["Partition in alarm"], DateTime.Now));
                // Once the partition is in alarm, any running entry or exit delay is cleared so
                // both delay states are false.
                Kernel.Instance.SetState(part, State.entryDelay, Tools.BoolToInt(false));
                Kernel.Instance.SetState(part, State.exitDelay, Tools.BoolToInt(false));
            }
        }

        protected void GotPartitionArmed(int partitionIdx)
        {
            // The log description is the panel's own Name, not the partition's.
            SetPartitionSateAndAddEvent(partitionIdx, State.armed, true, LogType.devPartitionArmed, Name);
            Partition part = GetMyPartitionByNb(partitionIdx);

            if (part != null)
            {
                // The armed report ends the exit delay that GotPartitionExitDelay started. Every
                // detector in the partition is then armed too.
                Kernel.Instance.SetState(part, State.exitDelay, Tools.BoolToInt(false));
                SetArmToAllPartitionLines(partitionIdx, true);
            }
        }

        protected void GotPartitionDisarmed(int partitionIdx)
        {
            SetPartitionSateAndAddEvent(partitionIdx, State.armed, false, LogType.devPartitionUnarmed, Name);
            Partition part = GetMyPartitionByNb(partitionIdx);

            if (part != null)
            {
                // Disarming clears the partition alarm and both delays. SetArmToAllPartitionLines
                // with false also clears each detector's alarm.
                Kernel.Instance.SetState(part, State.alarm, Tools.BoolToInt(false));
                Kernel.Instance.SetState(part, State.exitDelay, Tools.BoolToInt(false));
                Kernel.Instance.SetState(part, State.entryDelay, Tools.BoolToInt(false));
                SetArmToAllPartitionLines(partitionIdx, false);
            }
        }

        protected void GotPartitionExitDelay(int partitionIdx)
        {
            Partition part = GetMyPartitionByNb(partitionIdx);

            if (part != null)
            {
                /// uwaga opóźnienie jest ustawiane mimo, że partycja nie jest jeszcze uzbrojona !!!!
                Kernel.Instance.SetState(part, State.exitDelay, Tools.BoolToInt(true));
                Kernel.Instance.SetState(part, State.armed, Tools.BoolToInt(true));
                // The detectors are armed together with the partition, so their states agree
                // throughout the delay; a later 652 report writes the same values again.
                SetArmToAllPartitionLines(partitionIdx, true);
            }
        }

        /// <summary>
        /// Aby uniknąć alarmu podczas uzbrojenia i rozbrojenia ja wykrywam kiedy na partycji zmienił sie stan uzbrojenia i ustawiam arm na wszystkich detektorach w tej partycji 
        /// </summary>
        /// <param name="partitionIdx"></param>
        /// <param name="armed"></param>
        protected void SetArmToAllPartitionLines(int partitionIdx, bool armed)
        {
            // Scans this panel's children for detectors whose PartitionNb matches; the partition
            // object itself is not touched. Disarming also clears each detector's alarm, while
            // arming leaves detector alarms as they are.
            foreach (AppObject pO in Singleton<AppObjects>.Instance.GetAppObjectsForParentId(Id))
            {
                if ((pO is Detector) && (((Detector)pO).PartitionNb == partitionIdx))
                {
                    Kernel.Instance.SetState(pO, State.armed, Tools.BoolToInt(armed));
                    if (!armed)
                        Kernel.Instance.SetState(pO, State.alarm, Tools.BoolToInt(false));
                }
            }
        }

        /// <summary>
        /// Wejście bez uzbrojenia - jawna prezentacja stanu opóźnienia
        /// </summary>
        /// <param name="partitionIdx"></param>
        protected void GotPartitionEntryDelay(int partitionIdx)
        {
            Partition part = GetMyPartitionByNb(partitionIdx);

            if (part != null)
            {
                // Only entryDelay is set here; it is cleared again by a partition alarm (654) or a
                // disarm (655).
                Kernel.Instance.SetState(part, State.entryDelay, Tools.BoolToInt(true));
            }
        }

        protected void GotPacketError()
        {
            // No state changes at once; the next timer tick sends a status request instead of a
            // poll.
            askForStateInTimer = true;
        }

        protected void GotDuressAlarm(int userIdx)
        {
            // Marks alarmProgram on the panel itself and logs an sbAlarm entry.
            Kernel.Instance.SetState(this, State.alarmProgram, Tools.BoolToInt(true));
            Alarm al = new Alarm(LogType.sbAlarm, this, Name, dictionary.Instance["Duress code has been entered"], DateTime.Now);
            Kernel.Instance.AddLog(al);
        }
        protected void GotWireSmokeAlarm()
        {
            // A wired smoke alarm is recorded on the panel object, not on a detector.
            Kernel.Instance.SetState(this, State.alarm, Tools.BoolToInt(true));
            Alarm al = new Alarm(LogType.devAlarm, this, Name, dictionary.Instance["Smoke alarm"], DateTime.Now);
            Kernel.Instance.AddLog(al);
        }

        protected void GotWireSmokeAlarmRestored()
        {
            Kernel.Instance.SetState(this, State.alarm, Tools.BoolToInt(false));
            DeviceLog dl = new DeviceLog(LogType.sbSuperbyTroubleRestored, this, Name, dictionary.Instance["End of smoke alarm"], DateTime.Now);
            Kernel.Instance.AddLog(dl);
        }

        protected void GotWireSmokeTrouble()
        {
            // All of the trouble handlers below share the panel's single damage state. A trouble
            // sets it and a restore clears it, so the last report decides, however many troubles
            // are open.
            Kernel.Instance.SetState(this, State.damage, Tools.BoolToInt(true));
            DeviceLog al = new DeviceLog(LogType.sbSuperbyTrouble, this, Name, dictionary.Instance["Smoke trouble"], DateTime.Now);
            Kernel.Instance.AddLog(al);
        }

        protected void GotWireSmokeTroubleRestored()
        {
            Kernel.Instance.SetState(this, State.damage, Tools.BoolToInt(false));
            DeviceLog al = new DeviceLog(LogType.sbSuperbyTroubleRestored, this, Name, dictionary.Instance["End of smoke trouble"], DateTime.Now);
            Kernel.Instance.AddLog(al);

            // Most restore handlers also send this frame, which is the one SendStatusRequest
            // builds. The bytes are "001", the checksum is 0x30+0x30+0x31 = 0x91, written as "91",
            // followed by CR LF.
            SendPacket(MakePacket(1, null));
        }

        protected void GotCombusTrouble()
        {
            Kernel.Instance.SetState(this, State.damage, Tools.BoolToInt(true));
            DeviceLog al = new DeviceLog(LogType.sbSuperbyTrouble, this, Name, dictionary.Instance["Combus trouble"], DateTime.Now);
            Kernel.Instance.AddLog(al);
        }

        protected void GotCombusTroubleRestored()
        {
            Kernel.Instance.SetState(this, State.damage, Tools.BoolToInt(false));
            DeviceLog al = new DeviceLog(LogType.sbSuperbyTroubleRestored, this, Name, dictionary.Instance["End of combus trouble"], DateTime.Now);
            Kernel.Instance.AddLog(al);

            SendPacket(MakePacket(1, null));
        }

        protected void GotBufforNearFull()
        {
            // Only a log entry; the damage state is not changed for this report.
            DeviceLog dl = new DeviceLog(LogType.sbSuperbyTrouble, this, Name, dictionary.Instance["Got buffor near full"], DateTime.Now);
            Kernel.Instance.AddLog(dl);
        }

        protected void GotKeyAlarmActive(string description)
        {
            // The description comes from the caller and is logged as an Alarm entry after
            // alarmProgram is set.
            Kernel.Instance.SetState(this, State.alarmProgram, Tools.BoolToInt(true));
            Alarm al = new Alarm(LogType.devAlarm, this, Name, description, DateTime.Now);
            Kernel.Instance.AddLog(al);
        }

        protected void GotFTCTrouble()
        {
            Kernel.Instance.SetState(this, State.damage, Tools.BoolToInt(true));
            DeviceLog dl = new DeviceLog(LogType.sbSuperbyTrouble, this, Name, dictionary.Instance["FTC trouble"], DateTime.Now);
            Kernel.Instance.AddLog(dl);
        }
        
        protected void GotFTCTroubleRestored()
        {
            Kernel.Instance.SetState(this, State.damage, Tools.BoolToInt(false));
            DeviceLog dl = new DeviceLog(LogType.sbSuperbyTroubleRestored, this, Name, dictionary.Instance["End of FTC trouble"], DateTime.Now);
            Kernel.Instance.AddLog(dl);

            SendPacket(MakePacket(1, null));
        }

        protected void GotLowBattery(int zoneIdx)
        {
            // The device number is ignored; the low battery shows up only as damage on the panel.
            Kernel.Instance.SetState(this, State.damage, Tools.BoolToInt(true));
            DeviceLog dl = new DeviceLog(LogType.sbSuperbyTrouble, this, Name, dictionary.Instance["Low battery level"], DateTime.Now);
            Kernel.Instance.AddLog(dl);
        }

        protected void GotLowBatteryRestored(int zoneIdx)
        {
            Kernel.Instance.SetState(this, State.damage, Tools.BoolToInt(false));
            DeviceLog dl = new DeviceLog(LogType.sbSuperbyTroubleRestored, this, Name, dictionary.Instance["End of low battery level"], DateTime.Now);
            Kernel.Instance.AddLog(dl);

            SendPacket(MakePacket(1, null));
        }

        protected void GotComFault()
        {
            Kernel.Instance.SetState(this, State.damage, Tools.BoolToInt(true));
            DeviceLog dl = new DeviceLog(LogType.sbSuperbyTrouble, this, Name, dictionary.Instance["Com fault"], DateTime.Now);
            Kernel.Instance.AddLog(dl);
        }

        protected void GotComFaultRestored()
        {
            Kernel.Instance.SetState(this, State.damage, Tools.BoolToInt(false));
            DeviceLog dl = new DeviceLog(LogType.sbSuperbyTroubleRestored, this, Name, dictionary.Instance["End of com fault"], DateTime.Now);
            Kernel.Instance.AddLog(dl);

            SendPacket(MakePacket(1, null));
        }

        protected void GotGroundFault()
        {
            Kernel.Instance.SetState(this, State.damage, Tools.BoolToInt(true));
            DeviceLog dl = new DeviceLog(LogType.sbSuperbyTrouble, this, Name, dictionary.Instance["Ground fault"], DateTime.Now);
            Kernel.Instance.AddLog(dl);
        }

        protected void GotGroundFaultRestored()
        {
            Kernel.Instance.SetState(this, State.damage, Tools.BoolToInt(false));
            DeviceLog dl = new DeviceLog(LogType.sbSuperbyTroubleRestored, this, Name, dictionary.Instance["End of ground fault"], DateTime.Now);
            Kernel.Instance.AddLog(dl);

            SendPacket(MakePacket(1, null));
        }

        protected void GotSystemTrouble()
        {
            Kernel.Instance.SetState(this, State.damage, Tools.BoolToInt(true));
            DeviceLog dl = new DeviceLog(LogType.sbSuperbyTrouble, this, Name, dictionary.Instance["System trouble"], DateTime.Now);
            Kernel.Instance.AddLog(dl);
        }

        protected void GotSystemTroubleRestored()
        {
            Kernel.Instance.SetState(this, State.damage, Tools.BoolToInt(false));
            DeviceLog dl = new DeviceLog(LogType.sbSuperbyTroubleRestored, this, Name, dictionary.Instance["End of system trouble"], DateTime.Now);
            Kernel.Instance.AddLog(dl);

            SendPacket(MakePacket(1, null));
        }

        protected void GotTamper()
        {
            // Sets sabotage on the panel itself and logs an Alarm entry with the zone-broken log
            // type.
            Kernel.Instance.SetState(this, State.sabotage, Tools.BoolToInt(true));
            Alarm al = new Alarm(LogType.devZoneBroken, this, Name, dictionary.Instance["General system tamper"], DateTime.Now);
            Kernel.Instance.AddLog(al);
        }

        protected void SendUserCode()
        {
            // Only sent while connected. The payload is DecryptedUserCode encoded as ASCII after
            // command 200, and pausing and resuming the timer restarts its 2.5-second countdown.
            if (IsConnected)
            {
                if (askTimer != null)
                    askTimer.Enabled = false;
                SendPacket(MakePacket(200, encoder.GetBytes(DecryptedUserCode)));
                if (askTimer != null)
                    askTimer.Enabled = true;
            }
        }

        protected void GotTamperRestored()
        {
            // Clears sabotage and logs, but sends no status request, unlike most other restore
            // handlers.
            Kernel.Instance.SetState(this, State.sabotage, Tools.BoolToInt(false));
            DeviceLog dl = new DeviceLog(LogType.devZoneRestored, this, Name, dictionary.Instance["End of general system tamper"], DateTime.Now);
            Kernel.Instance.AddLog(dl);
        }

        protected void GotKeypadBatteryAlarm(int keypadIdx)
        {
            // The keypad number is ignored; the whole panel is marked damaged.
            Kernel.Instance.SetState(this, State.damage, Tools.BoolToInt(true));
            DeviceLog dl = new DeviceLog(LogType.sbSuperbyTrouble, this, Name, dictionary.Instance["Keypad low battery level"], DateTime.Now);
            Kernel.Instance.AddLog(dl);
        }

        protected void GotKeypadBatteryAlarmRestored(int keypadIdx)
        {
            Kernel.Instance.SetState(this, State.damage, Tools.BoolToInt(false));
            DeviceLog dl = new DeviceLog(LogType.sbSuperbyTroubleRestored, this, Name, dictionary.Instance["End of keypad low battery level"], DateTime.Now);
            Kernel.Instance.AddLog(dl);

            SendPacket(MakePacket(1, null));
        }

        protected void GotPanelBatteryTrouble()
        {
            Kernel.Instance.SetState(this, State.damage, Tools.BoolToInt(true));
            DeviceLog dl = new DeviceLog(LogType.sbSuperbyTrouble, this, Name, dictionary.Instance["Panel low battery level"], DateTime.Now);
            Kernel.Instance.AddLog(dl);
        }

        protected void GotPanelBatteryTroubleRestored()
        {
            Kernel.Instance.SetState(this, State.damage, Tools.BoolToInt(false));
            DeviceLog dl = new DeviceLog(LogType.sbSuperbyTroubleRestored, this, Name, dictionary.Instance["End of panel low battery level"], DateTime.Now);
            Kernel.Instance.AddLog(dl);

            SendPacket(MakePacket(1, null));
        }

        protected void GotPanelACTrouble()
        {
            Kernel.Instance.SetState(this, State.damage, Tools.BoolToInt(true));
            DeviceLog dl = new DeviceLog(LogType.sbSuperbyTrouble, this, Name, dictionary.Instance["Panel AC trouble"], DateTime.Now);
            Kernel.Instance.AddLog(dl);
        }

        protected void GotPanelACTroubleRestored()
        {
            Kernel.Instance.SetState(this, State.damage, Tools.BoolToInt(false));
            // The log description for the AC restore reuses a low-battery wording; the state
            // handling is the same as the other restores.
            DeviceLog dl = new DeviceLog(LogType.sbSuperbyTroubleRestored, this, Name, dictionary.Instance["End of AC low battery level"], DateTime.Now);
            Kernel.Instance.AddLog(dl);

            SendPacket(MakePacket(1, null));
        }

        protected void GotPanelAuxTrouble()
        {
            Kernel.Instance.SetState(this, State.damage, Tools.BoolToInt(true));
            DeviceLog dl = new DeviceLog(LogType.sbSuperbyTrouble, this, Name, dictionary.Instance["Panel aux trouble"], DateTime.Now);
            Kernel.Instance.AddLog(dl);
        }

        protected void GotPanelAuxTroubleRestored()
        {
            Kernel.Instance.SetState(this, State.damage, Tools.BoolToInt(false));
            DeviceLog dl = new DeviceLog(LogType.sbSuperbyTroubleRestored, this, Name, dictionary.Instance["End of panel aux trouble"], DateTime.Now);
            Kernel.Instance.AddLog(dl);

            SendPacket(MakePacket(1, null));
        }

        protected void GotBellTrouble()
        {
            Kernel.Instance.SetState(this, State.damage, Tools.BoolToInt(true));
            DeviceLog dl = new DeviceLog(LogType.sbSuperbyTrouble, this, Name, dictionary.Instance["Bell trouble"], DateTime.Now);
            Kernel.Instance.AddLog(dl);
        }

        protected void GotBellTroubleRestored()
        {
            Kernel.Instance.SetState(this, State.damage, Tools.BoolToInt(false));
            DeviceLog dl = new DeviceLog(LogType.sbSuperbyTroubleRestored, this, Name, dictionary.Instance["End of bell trouble"], DateTime.Now);
            Kernel.Instance.AddLog(dl);

            SendPacket(MakePacket(1, null));
        }

        protected void GotPhoneFailure()
        {
            Kernel.Instance.SetState(this, State.damage, Tools.BoolToInt(true));
            DeviceLog dl = new DeviceLog(LogType.sbSuperbyTrouble, this, Name, dictionary.Instance["Phone trouble"], DateTime.Now);
            Kernel.Instance.AddLog(dl);
        }

        protected void GotPhoneFailureRestored()
        {
            Kernel.Instance.SetState(this, State.damage, Tools.BoolToInt(false));
            DeviceLog dl = new DeviceLog(LogType.sbSuperbyTroubleRestored, this, Name, dictionary.Instance["End of phone trouble"], DateTime.Now);
            Kernel.Instance.AddLog(dl);

            SendPacket(MakePacket(1, null));
        }

        protected void GotPhone2Failure()
        {
            Kernel.Instance.SetState(this, State.damage, Tools.BoolToInt(true));
            DeviceLog dl = new DeviceLog(LogType.sbSuperbyTrouble, this, Name, dictionary.Instance["Phone 2 trouble"], DateTime.Now);
            Kernel.Instance.AddLog(dl);
        }

        protected void GotPhone2FailureRestored()
        {
            Kernel.Instance.SetState(this, State.damage, Tools.BoolToInt(false));
            DeviceLog dl = new DeviceLog(LogType.sbSuperbyTroubleRestored, this, Name, dictionary.Instance["End of phone 2 trouble"], DateTime.Now);
            Kernel.Instance.AddLog(dl);

            SendPacket(MakePacket(1, null));
        }

        protected void GotWatterflowAlarm()
        {
            Kernel.Instance.SetState(this, State.alarm, Tools.BoolToInt(true));
            // A waterflow alarm sets the panel alarm and writes an Alarm entry using the trouble
            // log type.
            Alarm al = new Alarm(LogType.sbSuperbyTrouble, this, Name, dictionary.Instance["Watter flow alarm"], DateTime.Now);
            Kernel.Instance.AddLog(al);
        }

        protected void GotWatterflowAlarmRestored()
        {
            Kernel.Instance.SetState(this, State.alarm, Tools.BoolToInt(false));
            DeviceLog dl = new DeviceLog(LogType.sbSuperbyTroubleRestored, this, Name, dictionary.Instance["End of watter flow alarm"], DateTime.Now);
            Kernel.Instance.AddLog(dl);
        }

        protected void GotWatterflowTrouble()
        {
            Kernel.Instance.SetState(this, State.damage, Tools.BoolToInt(true));
            DeviceLog dl = new DeviceLog(LogType.sbSuperbyTrouble, this, Name, dictionary.Instance["Watter flow alarm"], DateTime.Now);
            Kernel.Instance.AddLog(dl);
        }

        protected void GotWatterflowTroubleRestored()
        {
            Kernel.Instance.SetState(this, State.damage, Tools.BoolToInt(false));
            DeviceLog dl = new DeviceLog(LogType.sbSuperbyTroubleRestored, this, Name, dictionary.Instance["End of watter flow alarm"], DateTime.Now);
            Kernel.Instance.AddLog(dl);

            SendPacket(MakePacket(1, null));
        }

        protected void GotWirelessKeyLowBattery(int keyIdx)
        {
            Kernel.Instance.SetState(this, State.damage, Tools.BoolToInt(true));
            DeviceLog dl = new DeviceLog(LogType.sbSuperbyTrouble, this, Name, dictionary.Instance["Wireless Key Low Battery Trouble"], DateTime.Now);
            Kernel.Instance.AddLog(dl);
        }

        protected void GotWirelessKeyLowBatteryRestored(int keyIdx)
        {
            // Clears damage and logs, but sends no status request, unlike most other restore
            // handlers.
            Kernel.Instance.SetState(this, State.damage, Tools.BoolToInt(false));
            DeviceLog dl = new DeviceLog(LogType.sbSuperbyTroubleRestored, this, Name, dictionary.Instance["Wireless Key Low Battery Trouble Restore"], DateTime.Now);
            Kernel.Instance.AddLog(dl);
        }

        /// <summary>
        /// Takes a label number and a frame but has no body, so calling it has no effect.
        /// </summary>
        public void GotLabel(int num, byte[] p)
        {
        }

        /// <summary>
        /// Renames the matching partition child; an unknown number leaves everything unchanged.
        /// </summary>
        private void SetPartitionName(int partitionIdx, string name)
        {
            Partition part = GetMyPartitionByNb(partitionIdx);
            if (part != null)
            {
                part.Name = name;
            }
        }
        /// <summary>
        /// Renames the matching detector child; an unknown number leaves everything unchanged.
        /// </summary>
        private void SetZoneName(int detectorIdx, string name)
        {
            Detector det = GetMyDetectorByNb(detectorIdx);
            if (det != null)
            {
                det.Name = name;
            }
        }

        /// <summary>
        /// Maps codes 0 through 7 to a Polish capital letter; any other code yields an empty
        /// string.
        /// </summary>
        private string GetPolishLetter(byte code)
        {
            string str = String.Empty;
            switch (code)
            {
                case 0: str = "Ą"; break;
                case 1: str = "Ć"; break;
                case 2: str = "Ę"; break;
                case 3: str = "Ł"; break;
                case 4: str = "Ń"; break;
                case 5: str = "Ó"; break;
                case 6: str = "Ś"; break;
                case 7: str = "Ż"; break;
            }

            return str;
        }

        protected void GotPartitionTrouble(int partitionIdx)
        {
            // The partition number is ignored, and the trouble is recorded as damage on the panel.
            Kernel.Instance.SetState(this, State.damage, Tools.BoolToInt(true));
            DeviceLog dl = new DeviceLog(LogType.sbSuperbyTrouble, this, Name, dictionary.Instance["Partition trouble"], DateTime.Now);
            Kernel.Instance.AddLog(dl);
        }
        
        protected void GotPartitionTroubleRestored(int partitionIdx)
        {
            Kernel.Instance.SetState(this, State.damage, Tools.BoolToInt(false));
            DeviceLog dl = new DeviceLog(LogType.sbSuperbyTroubleRestored, this, Name, dictionary.Instance["End of partition trouble"], DateTime.Now);
            Kernel.Instance.AddLog(dl);
            
            SendPacket(MakePacket(1, null));
        }

        #region Communication
        #region Encoding protocol
        /// <summary>
        /// Sums every byte except the last four (two checksum characters plus CR LF), wrapping at
        /// 256, and compares that value as two uppercase hex characters with the frame's checksum
        /// bytes. Frames under four bytes fail, and lowercase hex digits never match. Example: in
        /// "00090" plus CR LF, "000" sums to 0x90 and the frame passes.
        /// </summary>
        private bool CheckCRC(byte[] p)
        {
            if (p.Length >= 4)
            {
                byte checkSum = 0;
                for (int i = 0; i < p.Length - 4; ++i)
                {
                    checkSum = (byte)(checkSum + p[i]);
                }

                // ToString("X") gives one or two uppercase hex digits, so PadLeft makes a sum of
                // 0x0A into "0A" and keeps the checksum two bytes wide.
                byte[] CRCBytes = encoder.GetBytes(checkSum.ToString("X").PadLeft(2, '0'));


                return ((CRCBytes[0] == p[p.Length - 4]) && (CRCBytes[1] == p[p.Length - 3]));
            }
            return false;
        }

        /// <summary>
        /// Builds a frame from the command number, zero-padded to three digits, then the data
        /// bytes, two hex checksum characters, CR and LF. Example: ArmPartition(3) gives "030" and
        /// "3", which sum to 0x30+0x33+0x30+0x33 = 0xC6, so the frame is "0303C6" plus CR LF. A
        /// command number above 999 has four digits, of which only the first three are copied.
        /// </summary>
        protected byte[] MakePacket(int commandNb, byte[] data)
        {


            byte[] codeCommandNumber = encoder.GetBytes(commandNb.ToString().PadLeft(3, '0'));
            // Size is 3 command bytes, the data length (zero for null), 2 checksum bytes and 2
            // line-end bytes.
            byte[] command = new byte[3 + (data != null ? data.Length : 0) + 2 + 2];

            int i = 0;
            // checkSum holds the running checksum of the frame.
            byte checkSum = 0;
            for (; i < 3; ++i)
            {
                command[i] = codeCommandNumber[i];
                // The byte cast wraps the sum at 256, matching the summing in CheckCRC.
                checkSum = (byte)(checkSum + codeCommandNumber[i]);
            }
            if (data != null)
                foreach (byte b in data)
                {
                    command[i++] = b;
                    checkSum = (byte)(checkSum + b);
                }


            byte[] CRCBytes = encoder.GetBytes(checkSum.ToString("X").PadLeft(2, '0'));
            command[i++] = CRCBytes[0];
            command[i++] = CRCBytes[1];
            command[i++] = 0x0D;
            command[i++] = 0x0A;
            return command;
        }
        #endregion

        /// <summary>
        /// Returns true only if the port was open and the write did not throw; exceptions are
        /// written to the file log and give false. ReadPacket holds the same lock while it waits
        /// for a full line, so a send waits until that frame is complete or the read fails.
        /// </summary>
        protected bool SendPacket(byte[] packet)
        {
            bool res = false;
            lock (this)
            {
                try
                {
                    if (serialport.IsOpen)
                    {
                        // The copy is taken before writing, so GotCentralGotBadPacket can resend
                        // this frame even if the caller later reuses its array.
                        lastPacket = new byte[packet.Length];
                        Array.Copy(packet, lastPacket, packet.Length);

                        serialport.Write(packet, 0, packet.Length);
                        res = true;
                    }


                }
                catch (Exception e)
                {
                    LogsTools.AddLogToFile("DSC Com write: " + e.Message);
                }
                return res;
            }
        }

        /// <summary>
        /// Returns null at once if no bytes are waiting. Otherwise it reads byte by byte until the
        /// last two bytes are CR and LF. A -1 result or any exception, such as a read timeout,
        /// returns null and discards the bytes read so far.
        /// </summary>
        private byte[] ReadPacket()
        {
            lock (this)
            {
                if (serialport.BytesToRead > 0)
                {
                    List<byte> mess = new List<byte>();
                    // The Count check keeps the index lookups from running on a list with fewer
                    // than two bytes.
                    while ((mess.Count <= 1) || ((mess[mess.Count - 2] != 0x0D) || (mess[mess.Count - 1] != 0x0A)))
                    {
                        try
                        {
                            int b = serialport.ReadByte();
                            if (b != -1)
                            {
                                mess.Add((byte)b);
                            }
                            else
                                return null;
                        }
                        catch
                        {
                            return null;
                        }
                    }
                    return mess.ToArray();
                }
                return null;
            }
        }

        /// <summary>
        /// SerialPort raises this event on a secondary thread. The loop keeps calling ReadPacket
        /// while bytes remain, so several frames in one burst are decoded in order, and a null from
        /// a failed read becomes a packet error.
        /// </summary>
        void serialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            while ((serialport.IsOpen) && (serialport.BytesToRead > 0))
            {
                DecodeMsg(ReadPacket());
            }

        }

        /// <summary>
        /// Returns true only if the port opened and the first status request was written. Any
        /// exception marks the panel and its children disconnected and returns false.
        /// </summary>
        protected override bool ForceConnect()
        {
            bool res = false;
            try
            {
                // Moves a plain-text code into encrypted storage through the DecryptedUserCode
                // setter, which then blanks UserCode.
                if (!String.IsNullOrEmpty(UserCode))
                    DecryptedUserCode = UserCode;

                SetSerialSettings();

                serialport.Open();

                // The encoder must exist before SendStatusRequest, because MakePacket uses it to
                // build the frame.
                if (encoder == null)
                    encoder = new ASCIIEncoding();

                // The receive handler and the timer are wired up only after the first status
                // request could be written.
                if (SendStatusRequest())
                {
                    res = true;
                    serialport.DataReceived += new SerialDataReceivedEventHandler(serialPort_DataReceived);

                    if (askTimer == null)
                    {
                        askTimer = new System.Timers.Timer();
                        // Ticks every 2500 ms, so a panel silent for one full interval while
                        // connected gets disconnected at the next tick.
                        askTimer.Interval = 2500;
                        askTimer.Elapsed += new ElapsedEventHandler(OnTimedEvent);
                    }
                    askTimer.Enabled = true;
                    // Re-arms the one-time exception log for the next failed connect.
                    evError = true;
                }

            }
            catch (Exception e)
            {
                // Only the first exception since the last successful connect is logged; the
                // disconnected states are set on every failure.
                if (evError)
                {
                    DeviceLog dl = new DeviceLog(LogType.deviceConnectionError, this, Name, e.Message, DateTime.Now);
                    Kernel.Instance.AddLog(dl);
                    evError = false;
                }
                Kernel.Instance.SetState(this, State.connected, Tools.BoolToInt(false));
                SetAllChildrenDisconnected();
            }
            return res;
        }

        private void SetAllChildrenDefaultState()
        {
            // Marks every child of this panel, whatever its type, as connected.
            foreach (AppObject pO in Singleton<AppObjects>.Instance.GetAppObjectsForParentId(Id))
            {
                Kernel.Instance.SetState(pO, State.connected, Tools.BoolToInt(true));
            }
        }

        /// <summary>
        /// If a frame arrived since the last tick, or the panel is not connected, it clears
        /// gotReplay and sends either a status request or a poll. Otherwise the panel stayed silent
        /// for a whole interval, and the link is torn down.
        /// </summary>
        private void OnTimedEvent(Object source, ElapsedEventArgs e)
        {
            if ((gotReplay == true) || (IsConnected == false))
            {
                gotReplay = false;
                if (askForStateInTimer)
                {
                    SendStatusRequest();
                    // The flag is cleared only while connected, so status requests keep being sent
                    // on each tick until the connection is back.
                    if (IsConnected)
                        askForStateInTimer = false;
                }
                else
                {
                    SendPool();
                }
            }
            else
            {
                // Setting this flag makes the first tick after a reconnect ask for full status.
                askForStateInTimer = true;
                Kernel.Instance.SetState(this, State.connected, Tools.BoolToInt(false));
                SetAllChildrenDisconnected();
                if (setFirstTimeofConnectionError)
                {
                    Kernel.Instance.AddLog(new DeviceLog(LogType.deviceConnectionError, this, Name, dictionary.Instance["Connection error"], DateTime.Now));
                    setFirstTimeofConnectionError = false;
                }
                // Disconnect sets askTimer to null, so no further ticks happen until ForceConnect
                // creates a new timer.
                Disconnect();
            }
        }

        /// <summary>
        /// Sends command 0 with no data: "000" sums to 0x90, so the frame is "00090" plus CR LF.
        /// </summary>
        protected bool SendPool()
        {
            return SendPacket(MakePacket(000, null));
        }
        /// <summary>
        /// Unhooks the receive handler before closing, so no further frames are decoded. Close runs
        /// on a thread-pool task, so this method returns without waiting for the port to shut. It
        /// returns true whenever a port object exists.
        /// </summary>
        public override bool Disconnect()
        {
            bool res = false;
            try
            {
                base.Disconnect();
                if (serialport != null)
                {
                    serialport.DataReceived -= serialPort_DataReceived;
                    Task.Run(new Action(serialport.Close));
                    res = true;
                    Kernel.Instance.SetState(this, State.connected, Tools.BoolToInt(false));
                    SetAllChildrenDisconnected();
                    if (askTimer != null)
                    {
                        askTimer.Enabled = false;
                        askTimer = null;
                    }
                }
            }
            catch (Exception e)
            {
                LogsTools.AddLogToFile("DSC - Com error: " + e.Message);
            }
            return res;
        }

        /// <summary>
        /// Sends command 1 with no data, the same frame that most restore handlers send.
        /// </summary>
        private bool SendStatusRequest()
        {
            return SendPacket(MakePacket(001, null));
        }
        #endregion

        #region DSC

        /// <summary>
        /// PC1616, PC1832 and PC1864 each get 4 command outputs and PC4020A gets 8; any other model
        /// returns null.
        /// </summary>
        public AppObject[] GeneratePGM(DSCCentralType centType)
        {
            switch (centType)
            {
                case DSCCentralType.PC1616: return GenerateCommandOutputChildren(4);
                case DSCCentralType.PC1832: return GenerateCommandOutputChildren(4);
                case DSCCentralType.PC1864: return GenerateCommandOutputChildren(4);
                case DSCCentralType.PC4020A: return GenerateCommandOutputChildren(8);
                default: return null;
            }
        }

        /// <summary>
        /// Detector and partition counts per model are 16/2, 32/4, 64/8 and 128/8. Only PC4020A
        /// uses DetectorDSC4020A objects, and any other model returns null.
        /// </summary>
        public AppObject[] GenerateChildren(DSCCentralType centType)
        {
            switch (centType)
            {
                case DSCCentralType.PC1616: return GenerateChildren(16, 2);
                case DSCCentralType.PC1832: return GenerateChildren(32, 4);
                case DSCCentralType.PC1864: return GenerateChildren(64, 8);
                case DSCCentralType.PC4020A: return GenerateChildrenFor4020A(128, 8);
                default: return null;
            }
        }

        private AppObject[] GenerateChildrenFor4020A(int detectorNb, int partitionNb)
        {
            List<AppObject> newChildren = new List<AppObject>();

            // Numbering starts at 1, matching the three-digit zone numbers that DecodeMsgByType
            // passes to GetMyDetectorByNb.
            for (int i = 1; i <= detectorNb; i++)
            {
                newChildren.Add(new DetectorDSC4020A(dictionary.Instance["Detector"] + " " + i.ToString(), Id, i));
            }
            for (int i = 1; i <= partitionNb; i++)
            {
                newChildren.Add(new Partition(dictionary.Instance["DSC Partition"] + " " + i.ToString(), Id, i));
            }
            return newChildren.ToArray();
        }

        private AppObject[] GenerateCommandOutputChildren(int numberOfPGM)
        {
            List<AppObject> newChildren = new List<AppObject>();

            for (int i = 1; i <= numberOfPGM; i++)
            {
                // Outputs are numbered from 1 and tied to this panel through Id.
                newChildren.Add(new CommandOutput(dictionary.Instance["CommandOutput"] + " " + i.ToString(), 1, i, Id));
            }

            return newChildren.ToArray();
        }

        /// <summary>
        /// Detectors come first, then partitions, each numbered from 1 and named with the
        /// translated word and its number.
        /// </summary>
        private AppObject[] GenerateChildren(int detectorNb, int partitionNb)
        {
            List<AppObject> newChildren = new List<AppObject>();

            for (int i = 1; i <= detectorNb; i++)
            {
                newChildren.Add(new DSCDetector(dictionary.Instance["Detector"] + " " + i.ToString(), Id, i));
            }
            for (int i = 1; i <= partitionNb; i++)
            {
                newChildren.Add(new Partition(dictionary.Instance["DSC Partition"] + " " + i.ToString(), Id, i));
            }
            return newChildren.ToArray();
        }

        /// <summary>
        /// Both branches return the first Detector child with the given number, and null if there
        /// is none; the DetectorDSC4020A test does not change which object comes back.
        /// </summary>
        protected Detector GetMyDetectorByNb(int nb)
        {
            List<AppObject> listOfChildren = Singleton<AppObjects>.Instance.GetAppObjectsForParentId(Id);
            if (listOfChildren.Where(ob => (ob is Detector) && (((Detector)ob).DetectorNb == nb)).FirstOrDefault() is DetectorDSC4020A)
                return listOfChildren.Where(ob => (ob is Detector) && (((Detector)ob).DetectorNb == nb)).FirstOrDefault() as DetectorDSC4020A;
            else
                return listOfChildren.Where(ob => (ob is Detector) && (((Detector)ob).DetectorNb == nb)).FirstOrDefault() as Detector;
        }

        /// <summary>
        /// Returns the first partition child with that number, or null; the partition handlers use
        /// null to skip unknown partitions.
        /// </summary>
        protected Partition GetMyPartitionByNb(int nb)
        {
            return Singleton<AppObjects>.Instance.GetAppObjectsForParentId(Id).Where(ob => (ob is Partition) && (((Partition)ob).PartitionNb == nb)).FirstOrDefault() as Partition;
        }

        public bool PartitionInAlarm(int partitionIdx)
        {
            // An unknown partition number counts as not in alarm.
            Partition part = GetMyPartitionByNb(partitionIdx);

            if (part == null)
                return false;
            else
                return part.HasActive(State.alarm);
        }

        /// <summary>
        /// Po wysłaniu komendy z kodem i numerem partycji - z centrali dostajeme odpowiedź z numerem partycji i różnymi raportami - I czy w niej uzbrojono
        /// </summary>
        /// <param name="idx"></param>
        public virtual void ArmPartition(int idx)
        {
            if (IsConnected)
            {
                if (askTimer != null)
                    askTimer.Enabled = false;
                // The timer is paused and the method sleeps one second before writing; re-enabling
                // the timer afterwards restarts its countdown. The partition number is sent as
                // decimal digits after command 30, for example "0303C6" plus CR LF for partition
                // 3.
                Thread.Sleep(1000);
                SendPacket(MakePacket(030, encoder.GetBytes(idx.ToString())));
                if (askTimer != null)
                    askTimer.Enabled = true;
            }
        }

        /// <summary>
        /// Komenda powoduje włączenie PGM-y
        /// </summary>
        /// <param name="PartitionNb"></param>
        /// <param name="PGMNb"></param>
        public void SwitchOutput(int PartitionNb, int PGMNb)
        {
            if (IsConnected)
            {
                if (askTimer != null)
                    askTimer.Enabled = false;

                // The digits are joined with no separator. For partition 1 and output 2 the
                // payload is "12" and the checksum is 0xF5, while (1, 12) and (11, 2) both produce
                // "112".
                SendPacket(MakePacket(020, encoder.GetBytes(PartitionNb.ToString() + PGMNb.ToString())));

                if (askTimer != null)
                    askTimer.Enabled = true;
            }
        }

        public static DSCCentralType CentTypeFromString(string p)
        {
            // Matches the enum member name exactly and is case-sensitive. With no match,
            // FirstOrDefault gives 0, which is cast to DSCCentralType.
            return (DSCCentralType)(Enum.GetValues(typeof(DSCCentralType)).Cast<int>().Where(val => ((DSCCentralType)val).ToString() == p)).FirstOrDefault();
        }
        #endregion
        #region Logs and States
        [System.Xml.Serialization.XmlIgnore]
        public override System.Collections.Generic.IEnumerable<LogType> PossibleLogTypes
        {
            get
            {

                // Panel-specific log types come first, then the base list. List.Remove deletes
                // only the first occurrence of deviceIncomingMessageFault.
                List<LogType> res = new List<LogType>() {LogType.devUnknownPassword,
                                                         LogType.sbAlarm, LogType.sbSuperbyTrouble, LogType.sbSuperbyTroubleRestored, LogType.devZoneRestored, LogType.devZoneBroken };
                res.AddRange(base.PossibleLogTypes);
                res.Remove(LogType.deviceIncomingMessageFault);
                return res;
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public override System.Collections.Generic.IEnumerable<State> PossibleStates
        {
            get
            {
                // Adds damage and sabotage, which the trouble and tamper handlers set on the
                // panel, ahead of the base states.
                List<State> res = new List<State>() { State.damage, State.sabotage };
                res.AddRange(base.PossibleStates);
                return res;
            }
        }
        #endregion

    }
}
