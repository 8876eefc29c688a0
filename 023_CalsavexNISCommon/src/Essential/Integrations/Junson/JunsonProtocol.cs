/*
 * Sends commands to a networked controller over UDP and returns the error code with the reply
 * text, alongside plain data types for controller, card, status and privilege values. Each call
 * builds a frame from the controller serial number and the command text, optionally followed by a
 * hex-encoded index and a privilege string. The frame is then sent with udp_comm to the given
 * address and port. Every call creates its own WComm_Operate, so calls share no state and ErrCode
 * always belongs to that call's exchange.
 */
using System.Collections.Generic;
using WComm_UDP;

namespace Calsavex.NIS.Common.Essential.Integrations.Junson
{
    public static class JunsonProtocol
    {
        /// <summary>
        /// Command codes as hex text; each is placed first in the frame payload, and any argument
        /// text is appended after it.
        /// </summary>
        public const string OPENDOOR = "9D10";
        public const string RESTARTCONTROLLER = "FF10";
        public const string READCARDRECORD = "8D10";
        public const string READSTATUS = "8110";
        public const string CLEARPOPEDOM = "9310";
        public const string READPOPEDOM = "9510";
        public const string SETPRIVILEGE = "9B10";
        public const string SETTIMESEQUENCE = "9710";
        public const string SEARCHCONTROLLER = "0111";
        public const string GETCONTROLLERTYPE = "8210";
        public const string ADDMODIFYCONTROLLER = "0711";

        /// <summary>
        /// Appends recInd, turned into hex text by NumToStrHex with len as its second argument,
        /// directly after the command code.
        /// </summary>
        public static CommandAnswer DoJunsonCommand(long controllerSerialNumber, string ipAddress, int port,string command, long recInd, long len)
        {
            WComm_Operate wComm = new WComm_Operate();
            string strFrame = wComm.CreateBstrCommand(controllerSerialNumber, command + wComm.NumToStrHex(recInd, len));
            string answer = wComm.udp_comm(strFrame, ipAddress, port);
            // ErrCode is read after udp_comm returns, so it reports this exchange; callers should
            // check Error before parsing Frame.
            return new CommandAnswer(wComm.ErrCode, answer);
        }
        /// <summary>
        /// Payload order is command code, then privInd as hex text via NumToStrHex with len, then
        /// the privilege string appended unchanged.
        /// </summary>
        public static CommandAnswer DoJunsonCommand(long controllerSerialNumber, string ipAddress, int port, string command, long privInd, long len,string privilege)
        {
            WComm_Operate wComm = new WComm_Operate();
            string strFrame = wComm.CreateBstrCommand(controllerSerialNumber, command + wComm.NumToStrHex(privInd, len)+privilege);
            string answer = wComm.udp_comm(strFrame, ipAddress, port);
            return new CommandAnswer(wComm.ErrCode, answer);
        }
        /// <summary>
        /// Sends the command code with no argument text.
        /// </summary>
        public static CommandAnswer DoJunsonCommand(long controllerSerialNumber, string ipAddress, int port, string command)
        {
            WComm_Operate wComm = new WComm_Operate();
            string strFrame = wComm.CreateBstrCommand(controllerSerialNumber, command);
            string answer = wComm.udp_comm(strFrame, ipAddress, port);
            return new CommandAnswer(wComm.ErrCode, answer);
        }
    }

    /// <summary>
    /// ErrCode after the exchange together with the reply frame text returned by udp_comm.
    /// </summary>
    public class CommandAnswer
    {
        public CommandAnswer(){}
        public CommandAnswer(long error,string frame)
        {
            Error = error;
            Frame = frame;
        }
        public long Error { get; set; }
        public string Frame { get; set; }
    }

    /// <summary>
    /// Controller network settings, all held as strings, including the UDP port; nothing is
    /// validated.
    /// </summary>
    public class JunsonControllerParameters
    {
        public JunsonControllerParameters() { }
        public JunsonControllerParameters(string macAddress,string ipAddress,string mask,string defaultGateway,string udpPort)
        {
            MACAddress = macAddress;
            IPAddress = ipAddress;
            Mask = mask;
            DefaultGateway = defaultGateway;
            UDPPort = udpPort;
        }
        public string MACAddress { get; set; }
        public string IPAddress { get; set; }
        public string Mask { get; set; }
        public string DefaultGateway { get; set; }
        public string UDPPort { get; set; }
    }

    /// <summary>
    /// Card identifier and status with the date kept as text.
    /// </summary>
    public class JunsonCardParameters{
        public JunsonCardParameters() { }
        public JunsonCardParameters(long cardId,long status, string date)
        {
            CardId = cardId;
            Status = status;
            Date = date;

        }

        public string Date { get; set; }

        public long CardId { get; set; }

        public long Status { get; set; }
    }
    /// <summary>
    /// The parameterless constructor starts with empty lists, so callers can add door, button and
    /// relay values without null checks.
    /// </summary>
    public class StatusRecord
    {
        public StatusRecord()
        {
            DoorStatus = new List<long>();
            ButtonStatus = new List<long>();
            RelayStatus = new List<long>();
        }
        /// <summary>
        /// Copies the given lists into new lists, so later changes to the caller's lists do not
        /// reach the record; a null list becomes an empty one.
        /// </summary>
        public StatusRecord(long controllerId, string time, long cardRecordId, long privillegeId, string date, long cardId, long cardStatus,List<long> doorStatus, List<long> buttonStatus, List<long> relayStatus, long error)
        {
            ControllerId = controllerId;
            this.Time = time;
            this.CardRecordId = cardRecordId;
            this.PrivillegeId = privillegeId;
            this.Date = date;
            this.CardId = cardId;
            this.CardStatus = cardStatus;
            DoorStatus = new List<long>();
            if (doorStatus != null)
            {
                DoorStatus.AddRange(doorStatus);
            }
            ButtonStatus = new List<long>();
            if (buttonStatus != null)
            {
                ButtonStatus.AddRange(buttonStatus);
            }
            RelayStatus = new List<long>();
            if (relayStatus != null)
            {
                RelayStatus.AddRange(relayStatus);
            }
            this.Error = error;
        }

        public long ControllerId { get; set; }

        public string Time { get; set; }

        public long CardRecordId { get; set; }

        public long PrivillegeId { get; set; }

        public string Date { get; set; }

        public long CardId { get; set; }

        public long CardStatus { get; set; }

        public List<long> DoorStatus { get; set; }

        public List<long> ButtonStatus { get; set; }

        public List<long> RelayStatus { get; set; }

        public long Error { get; set; }
    }

    /// <summary>
    /// Privilege entry linking a user and a door, with start and end dates and the password kept as
    /// text.
    /// </summary>
    public class JunsonPrivilegeParameters
    {
        public JunsonPrivilegeParameters() { }
        public JunsonPrivilegeParameters(long userId, long doorId, string startDate, string endDate, string password, long registerCardInformation)
        {
            UserId = userId;
            DoorId = doorId;
            StartDate = startDate;
            EndDate = endDate;
            Password = password;
            RegisterCardInformation = registerCardInformation;
        }
        public long UserId { get; set; }

        public long DoorId { get; set; }

        public string StartDate { get; set; }

        public string EndDate { get; set; }

        public string Password { get; set; }

        public long RegisterCardInformation { get; set; }
    }
}
