/*
 * Drives a Junson access controller by sending hex command strings through
 * JunsonProtocol.DoJunsonCommand, addressed by serial number, IP address and port. It turns the
 * returned hex frames into parameter and status objects by reading fixed character offsets.
 * Connect pings the device, checks its type code, marks it connected and starts a background
 * thread. That thread drains commandQueue every 250 ms until Disconnect clears the ask flag. Three
 * flags make connection-failure messages log once per outage, and a successful Connect rearms
 * them.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using System.Xml.Serialization;
using Logs.Enum;
using Calsavex.NIS.Common.Essential.Integrations.Junson;
using Translation;
using Utilities;
using WComm_UDP;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class JunsonController : SystemElem
    {
        #region Properties

        public long SerialNumber { get; set; }
        public string IPAddress { get; set; }
        public int Port { get; set; }
        public string ControllerType { get; set; }

        #endregion

        #region Non serializable fields

        /// <summary>
        /// One-shot flag: the first failed ping logs and clears it; only a successful Connect sets
        /// it back.
        /// </summary>
        [NonSerialized]
        protected bool evPing = true;
        /// <summary>
        /// Same one-shot pattern as evPing, for failures after the ping, in OnCantConnect.
        /// </summary>
        [NonSerialized]
        protected bool evConnectionError = true;
        /// <summary>
        /// Lets SetDisconnectedState log ConnectionLost once until the next successful Connect.
        /// </summary>
        [NonSerialized, XmlIgnore]
        public bool firstLostConnection = true;
        /// <summary>
        /// Loop condition of the asker thread; Disconnect sets it false so Ask exits after its
        /// current pass.
        /// </summary>
        protected bool ask = true;
        /// <summary>
        /// Concurrent queue because it is drained on the asker thread while other threads may
        /// enqueue.
        /// </summary>
        internal ConcurrentQueue<byte[]> commandQueue = new ConcurrentQueue<byte[]>();

        #endregion

        #region Constructor

        /// <summary>
        /// Just for serialization
        /// </summary>
        public JunsonController()
        {
        }

        public JunsonController(long serialNumber, string ipAddress, int port)
        {
            SerialNumber = serialNumber;
            IPAddress = ipAddress;
            Port = port;
        }
        #endregion

        #region Connect / Disconnect

        /// <summary>
        /// Connect logic
        /// Ping
        /// GetControllerType
        /// if all ok -> StartAskingEvents
        /// </summary>
        public virtual bool Connect()
        {
            // An already connected controller returns false, so callers cannot treat false alone
            // as a failure.
            if (IsConnected)
            {
                return false;
            }
            Ping ping = new Ping();
            // Waits at most 1000 ms for the echo reply.
            PingReply pr = ping.Send(this.IPAddress, 1000);
            if (pr.Status != IPStatus.Success)
            {
                if (evPing)
                {
                    Kernel.Instance.AddLog(new DeviceLog(LogType.Junson_LostCommunication, this, Name, dictionary.Instance["No ping answer"] + ": " + IPAddress, DateTime.Now));
                    evPing = false;
                }
                return false;
            }
            string type;
            try
            {
                type = GetControllerType();
                // GetControllerType returns null on a failed command, which also fails this check,
                // so a silent controller goes through OnCantConnect too.
                if (type != "61" && type != "62" && type != "64")
                {
                    this.OnCantConnect();
                    return false;
                }
                Kernel.Instance.SetState(this, State.connected);
                Kernel.Instance.AddLog(new DeviceLog(LogType.Osd_Connected, this, Name, dictionary.Instance["Connected"], DateTime.Now));
                // The asker thread starts only after the state is set to connected.
                this.StartAskingEvents();
                // A successful connection rearms all three one-shot log flags for the next outage.
                this.evPing = true;
                this.evConnectionError = true;
                this.firstLostConnection = true;
                return true;
            }
            catch (Exception ex)
            {
                LogsTools.AddLogToFile("Junson Connect : " + this.Name, " " + ex.Message);
                this.OnCantConnect();
                return false;
            }
        }

        protected void OnCantConnect()
        {
            // Disconnects first, so a partial connection is torn down whether or not the log is
            // written.
            this.Disconnect();
            if (this.evConnectionError)
            {
                Kernel.Instance.AddLog(new DeviceLog(LogType.Junson_LostCommunication, this, Name, dictionary.Instance["Can't connect to Junson controller"] + ": " + this.IPAddress, DateTime.Now));
                this.evConnectionError = false;
            }
        }

        private void StartAskingEvents()
        {
            Thread thread = new Thread(Ask);
            thread.Name = "Junson asker " + IPAddress;
            // Background, so this thread does not keep the process alive at shutdown.
            thread.IsBackground = true;
            thread.Start();
        }

        private void Ask()
        {
            // Sets the flag at thread start; the loop then runs until Disconnect clears it.
            this.ask = true;
            while (this.ask)
            {
                SendAllCommands();
                Thread.Sleep(250);
            }
        }

        private void SendAllCommands()
        {
            while (!this.commandQueue.IsEmpty)
            {
                byte[] array;
                // Each frame is removed in turn, with a 50 ms pause after each one.
                this.commandQueue.TryDequeue(out array);
                Thread.Sleep(50);
            }
        }

        public void SetDisconnectedState()
        {
            this.Disconnect();
            if (this.firstLostConnection)
            {
                Kernel.Instance.AddLog(new DeviceLog(LogType.Device_ConnectionLost, this, Name, dictionary.Instance["ConnectionLost"], DateTime.Now));
                this.firstLostConnection = false;
            }
        }

        public virtual void Disconnect()
        {
            this.ask = false;
            // Clears the connected state and stops the asker loop.
            Kernel.Instance.SetState(this, State.connected, false);
            this.SetDisconnectedStateForAllDependent();
        }

        protected void SetDisconnectedStateForAllDependent()
        {
            
        }

        #endregion

        #region Events one by one

        #region Commands

        /// <summary>
        /// Protocol rev1.9 - 3.1
        /// </summary>
        public bool OpenDoor(int doorNb)
        {
            // The door number is appended as decimal text, e.g. door 2 gives "9D1002". Success
            // means a zero error code and a non-empty reply frame.
            CommandAnswer commandAnswer = JunsonProtocol.DoJunsonCommand(this.SerialNumber, this.IPAddress, this.Port, "9D100" + doorNb.ToString());
            if (commandAnswer.Error != 0L || commandAnswer.Frame.Length == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Protocol rev1.9 - 3.6
        /// </summary>
        public JunsonCardParameters ReadCardRecord(long recordInd)
        {
            // The record index goes as a separate argument together with the value 4; a failed
            // call yields null rather than throwing.
            CommandAnswer commandAnswer = JunsonProtocol.DoJunsonCommand(this.SerialNumber, this.IPAddress, this.Port, "8D10", recordInd, 4L);
            if (commandAnswer.Error != 0L || commandAnswer.Frame.Length == 0)
            {
                return null;
            }
            return GetConvertedReadCardRecord(commandAnswer.Frame);
        }

        public void RestartController()
        {
            JunsonProtocol.DoJunsonCommand(this.SerialNumber, this.IPAddress, this.Port, "FF10551C");
        }

        public bool ClearPopedom()
        {
            CommandAnswer commandAnswer = JunsonProtocol.DoJunsonCommand(this.SerialNumber, this.IPAddress, this.Port, "9310");
            if (commandAnswer.Error != 0L || commandAnswer.Frame.Length == 0)
            {
                return false;
            }
            // Reads the reply byte at character offset 10 as hex; only "01" counts as success.
            return int.Parse(commandAnswer.Frame.Substring(10, 2), NumberStyles.HexNumber) == 1;
        }

        public JunsonPrivilegeParameters ReadPopedom(long privInd)
        {
            CommandAnswer commandAnswer = JunsonProtocol.DoJunsonCommand(this.SerialNumber, this.IPAddress, this.Port, "9510", privInd, 4L);
            if (commandAnswer.Error != 0L || commandAnswer.Frame.Length == 0)
            {
                return null;
            }
            return GetConvertedReadPopedom(commandAnswer.Frame);
        }

        public StatusRecord ReadStatus(int doorNb, int buttonNb, int relayNb, long recordInd)
        {
            // The door, button and relay counts are not sent; they only decide how many entries
            // the parsed status lists get.
            CommandAnswer commandAnswer = JunsonProtocol.DoJunsonCommand(this.SerialNumber, this.IPAddress, this.Port, "8110", recordInd, 3L);
            if (commandAnswer.Error != 0L || commandAnswer.Frame.Length == 0)
            {
                return null;
            }
            return GetConvertedReadStatus(commandAnswer.Frame, doorNb, buttonNb, relayNb);
        }

        #region Check sets

        public bool SetPrivilege(long privInd, string privilege)
        {
            // Sends the privilege string built by PrivilegeString under the given index.
            CommandAnswer commandAnswer = JunsonProtocol.DoJunsonCommand(this.SerialNumber, this.IPAddress, this.Port, "9B10", privInd, 2L, privilege);
            if (commandAnswer.Error != 0L || commandAnswer.Frame.Length == 0)
            {
                return false;
            }
            return true;
        }

        public string PrivilegeString(long cardNb, long doorNb, string startDate, string endDate, long password)
        {
            WComm_Operate wcomm = new WComm_Operate();
            string text = "";
            text += wcomm.CardToStrHex(cardNb);
            text += wcomm.NumToStrHex(doorNb, 1L);
            text += wcomm.MSDateYmdToWCDateYmd(startDate);
            text += wcomm.MSDateYmdToWCDateYmd(endDate);
            text += wcomm.NumToStrHex(1L, 1L);
            text += wcomm.NumToStrHex(password, 3L);
            text += wcomm.NumToStrHex(0L, 4L);
            // The concatenated fields must total exactly 32 hex characters; any other length
            // returns null so no malformed record is sent.
            if (text.Length != 32)
            {
                return null;
            }
            return text;
        }

        public bool SetTimeSequence(long timeIndex, string timeSeq)
        {
            CommandAnswer commandAnswer = JunsonProtocol.DoJunsonCommand(this.SerialNumber, this.IPAddress, this.Port, "9710", timeIndex, 2L, timeSeq);
            if (commandAnswer.Error != 0L || commandAnswer.Frame.Length == 0)
            {
                return false;
            }
            return true;
        }

        public string TimeSequenceString(string strStartTime1, string strStartTime2, string strStartTime3, string strEndTime1, string strEndTime2, string strEndTime3, string strStartDate, string strEndDate)
        {
            WComm_Operate wcomm = new WComm_Operate();
            string text = "";
            // The leading fields are fixed values; then come three start times, three end times, a
            // date range and a zeroed tail.
            text += wcomm.NumToStrHex(31L, 1L);
            text += wcomm.NumToStrHex(0L, 1L);
            text += wcomm.NumToStrHex(0L, 2L);
            text += wcomm.MSDateHmsToWCDateHms(strStartTime1);
            text += wcomm.MSDateHmsToWCDateHms(strStartTime2);
            text += wcomm.MSDateHmsToWCDateHms(strStartTime3);
            text += wcomm.MSDateHmsToWCDateHms(strEndTime1);
            text += wcomm.MSDateHmsToWCDateHms(strEndTime2);
            text += wcomm.MSDateHmsToWCDateHms(strEndTime3);
            text += wcomm.MSDateYmdToWCDateYmd(strStartDate);
            text += wcomm.MSDateYmdToWCDateYmd(strEndDate);
            text += wcomm.NumToStrHex(0L, 4L);
            // Must come to exactly 48 hex characters, otherwise null is returned.
            if (text.Length != 48)
            {
                return null;
            }
            return text;
        }

        #endregion

        #region Get parameters

        public JunsonControllerParameters SearchController()
        {
            CommandAnswer commandAnswer = JunsonProtocol.DoJunsonCommand(this.SerialNumber, this.IPAddress, this.Port, "0111");
            if (commandAnswer.Error != 0L || commandAnswer.Frame.Length == 0)
            {
                return null;
            }
            // Reply layout by character offset: MAC at 10–21, IP at 22–29, mask at 30–37 and
            // gateway at 38–45. Each returned string ends with its separator, e.g. "C0A80001"
            // becomes "192.168.0.1.".
            return new JunsonControllerParameters
            {
                MACAddress = GetConvertedSearchControllerFrame(commandAnswer.Frame.Substring(10, 12), ":", false),
                IPAddress = GetConvertedSearchControllerFrame(commandAnswer.Frame.Substring(22, 8), ".", true),
                Mask = GetConvertedSearchControllerFrame(commandAnswer.Frame.Substring(30, 8), ".", true),
                DefaultGateway = GetConvertedSearchControllerFrame(commandAnswer.Frame.Substring(38, 8), ".", true),
                UDPPort = int.Parse(commandAnswer.Frame.Substring(48, 2) + commandAnswer.Frame.Substring(46, 2), NumberStyles.HexNumber).ToString()
            };
        }

        public string GetControllerType()
        {
            CommandAnswer commandAnswer = JunsonProtocol.DoJunsonCommand(this.SerialNumber, this.IPAddress, this.Port, "8210");
            if (commandAnswer.Error != 0L || commandAnswer.Frame.Length == 0)
            {
                return null;
            }
            // The type code is the two characters at offset 18, compared in Connect against the
            // accepted codes.
            return commandAnswer.Frame.Substring(18, 2);
        }

        #endregion

        /// <summary>
        /// Protocol rev1.9 - 3.15
        /// </summary>
        public bool AddModifyPermissions(string strPermission)
        {
            // The permission string is appended straight to the command, unlike the index-based
            // commands.
            CommandAnswer commandAnswer = JunsonProtocol.DoJunsonCommand(this.SerialNumber, this.IPAddress, this.Port, "0711" + strPermission);
            if (commandAnswer.Error != 0L || commandAnswer.Frame.Length == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Protocol rev1.9 - 3.14
        /// </summary>
        public string PermissionString(long cardNb, long doorNb, string strStartDate, string strEndDate, long password)
        {
            WComm_Operate wcomm = new WComm_Operate();
            // Unlike PrivilegeString, this uses a literal "01", adds a "0000" prefix and checks no
            // length.
            return string.Concat(new string[]
                {
                    "",
                    "0000",
                    wcomm.CardToStrHex(cardNb),
                    wcomm.NumToStrHex(doorNb, 1L),
                    wcomm.MSDateYmdToWCDateYmd(strStartDate),
                    wcomm.MSDateYmdToWCDateYmd(strEndDate),
                    "01",
                    wcomm.NumToStrHex(password, 3L),
                    wcomm.NumToStrHex(0L, 4L)
                });
        }

        #endregion

        #endregion

        #region Converting frames in response to useful info

        private StatusRecord GetConvertedReadStatus(string frame, int doorNb, int buttonNb, int relayNb)
        {
            long cardId = 0L;
            long cardStatus = 0L;
            WComm_Operate wcomm = new WComm_Operate();

            // GetSwipeDateFromRunInfo fills cardId and cardStatus through its ref arguments, so
            // the Date initializer must run before CardId and CardStatus are read. Object
            // initializers run in written order.
            var ret = new StatusRecord
            {
                ControllerId = wcomm.GetSNFromRunInfo(frame),
                Time = wcomm.GetClockTimeFromRunInfo(frame),
                CardRecordId = wcomm.GetCardRecordCountFromRunInfo(frame),
                PrivillegeId = wcomm.GetPrivilegeNumFromRunInfo(frame),
                Date = wcomm.GetSwipeDateFromRunInfo(frame, ref cardId, ref cardStatus),
                CardId = cardId,
                CardStatus = cardStatus
            };
            ret.DoorStatus.AddRange(GetDoorsStatus(frame, doorNb));
            ret.ButtonStatus.AddRange(GetButtonStatus(frame, buttonNb));
            ret.RelayStatus.AddRange(GetRelayStatus(frame, relayNb));
            ret.Error = wcomm.GetErrorNoFromRunInfo(frame);
            return ret;
        }

        private List<long> GetDoorsStatus(string frame, int doorNb)
        {
            WComm_Operate wcomm = new WComm_Operate();
            var ret = new List<long>();
            // Door numbers are 1-based here; a count of zero or less gives an empty list.
            for (int i = 1; i <= doorNb; i++)
                ret.Add(wcomm.GetDoorStatusFromRunInfo(frame, i));
            return ret;
        }

        private List<long> GetButtonStatus(string frame, int buttonNb)
        {
            WComm_Operate wcomm = new WComm_Operate();
            var ret = new List<long>();
            for (int i = 1; i <= buttonNb; i++)
                ret.Add(wcomm.GetButtonStatusFromRunInfo(frame, i));
            return ret;
        }

        private List<long> GetRelayStatus(string frame, int relayNb)
        {
            WComm_Operate wcomm = new WComm_Operate();
            var ret = new List<long>();
            for (int i = 0; i < relayNb; i++)
            {
                // Masks bit i of the byte at offset 50, so each entry is 0 or that bit's value,
                // not 0/1. For example, byte "05" with three relays gives 1, 0, 4.
                ret.Add(wcomm.StrHexToNum(frame.Substring(50, 2)) & (long)Math.Pow(2, i));
            }
            return ret;
        }

        private JunsonCardParameters GetConvertedReadCardRecord(string frame)
        {
            long cardId = 0L;
            long cardStatus = 0L;
            WComm_Operate wcomm = new WComm_Operate();
            string text = wcomm.GetSwipeDateFromRunInfo(frame, ref cardId, ref cardStatus);
            // An empty swipe date means no usable record, so the caller gets null.
            if (text.Length == 0)
            {
                return null;
            }
            return new JunsonCardParameters(cardId, cardStatus, text);
        }

        private string GetConvertedSearchControllerFrame(string frame, string separator, bool convert)
        {
            string text = "";
            // Walks the hex text two characters (one byte) at a time. If convert is true, each
            // byte becomes decimal; otherwise the hex is kept. The separator is appended after
            // every byte.
            for (int i = 0; i < frame.Length; i += 2)
            {
                if (convert)
                {
                    text = text + int.Parse(frame.Substring(i, 2), NumberStyles.HexNumber).ToString() + separator;
                }
                else
                {
                    text = text + frame.Substring(i, 2) + separator;
                }
            }
            return text;
        }

        private JunsonPrivilegeParameters GetConvertedReadPopedom(string frame)
        {
            WComm_Operate wComm_Operate = new WComm_Operate();
            // Offsets: user id at 14–15, door id at 16–17, start date at 18–21, end date at 22–25,
            // and the password kept as the raw six hex characters at 28–33.
            return new JunsonPrivilegeParameters
            {
                StartDate = wComm_Operate.WCDateToMSDate(frame.Substring(18, 4)),
                EndDate = wComm_Operate.WCDateToMSDate(frame.Substring(22, 4)),
                DoorId = wComm_Operate.StrHexToNum(frame.Substring(16, 2)),
                UserId = wComm_Operate.StrHexToNum(frame.Substring(14, 2)),
                Password = frame.Substring(28, 6)
            };
        }
        #endregion

        #region Commands for controller

        internal virtual void ForceUnlock(int doorNb)
        {
        }
        #endregion

        #region Overrides

        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                // Adds the two connection-loss types before the inherited ones.
                List<LogType> list = new List<LogType>() {
                    LogType.Device_ConnectionLost,
                    LogType.Junson_LostCommunication
                }; 
                list.AddRange(base.PossibleLogTypes);
                return list;
            }
        }
        #endregion
    }
}
