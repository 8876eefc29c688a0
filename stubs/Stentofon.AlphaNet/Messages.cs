// Plain stand-in for the vendor's AlphaNet client library (Stentofon AlphaCom intercom
// exchange), which no registry serves: the message types its callers name, with the members
// they read. The AlphaNet protocol itself lives in the vendor library and is not rebuilt here.
namespace Stentofon.AlphaCom.AlphaNet.Messages
{
    public enum KeyPressState
    {
        Pressed,
        Released
    }

    public enum StationsSynchStatus
    {
        Completed
    }

    public enum StationUpdateReason
    {
        StateChanged
    }

    /// <summary>Reference to a station: its node and physical number.</summary>
    public class NetObjRef
    {
        public int Node { get; set; }

        public int PhysicalNumber { get; set; }

        public override string ToString()
        {
            return Node + "/" + PhysicalNumber;
        }
    }

    /// <summary>A directory (dial) number on a node.</summary>
    public class DirNumber
    {
        public int Node { get; set; }

        public string DigitString { get; set; }

        public override string ToString()
        {
            return DigitString + "@" + Node;
        }
    }

    /// <summary>
    /// A station and its state. The MakeCommand methods set the command that the next
    /// AlphaNetClient.SendAlphaCommand(station) sends for it.
    /// </summary>
    public class StationState
    {
        public DirNumber DirectoryNumber { get; set; }

        public string DisplayText { get; set; }

        public int PhysicalNumber { get; set; }

        public int LineState { get; set; }

        public bool Busy { get; set; }

        public ushort RciBitmap { get; set; }

        public ushort RcoBitmap { get; set; }

        public NetObjRef RelatedStation { get; set; }

        internal string PendingCommand { get; private set; }

        public bool IsBusy()
        {
            return Busy;
        }

        public void MakeCommandCallSetup(DirNumber to)
        {
            PendingCommand = "CALL " + to.DigitString;
        }

        public void MakeCommandDialDigits(string digits)
        {
            PendingCommand = "DIAL " + digits;
        }

        public void MakeCommandCKey()
        {
            PendingCommand = "CKEY";
        }

        public void MakeCommandMKey(KeyPressState state)
        {
            PendingCommand = "MKEY " + state;
        }

        public void MakeCommandSetIpStationOutput(byte output, byte state)
        {
            PendingCommand = "OUTPUT " + output + " " + state;
        }

        public override string ToString()
        {
            return DirectoryNumber + " " + DisplayText;
        }
    }

    public class StationFree
    {
        public NetObjRef Station { get; set; }
    }

    public class StationBusy
    {
        public NetObjRef Station { get; set; }
    }

    public class StationConnect
    {
        public NetObjRef StationA { get; set; }

        public NetObjRef StationB { get; set; }
    }

    public class StationDisconnect
    {
        public NetObjRef StationA { get; set; }

        public NetObjRef StationB { get; set; }
    }

    public class CallRequest
    {
        public int UniqueCallRequestID { get; set; }

        public string MailText { get; set; }

        public bool RequestRemoved { get; set; }

        public NetObjRef SendingStation { get; set; }

        public NetObjRef ReceivingStation { get; set; }
    }

    public class DeviceInfo
    {
        public string DeviceName { get; set; }

        public int SourceNode { get; set; }

        public int GetSourceNode()
        {
            return SourceNode;
        }
    }

    public class QElementAdded
    {
    }

    public class QElementRemoved
    {
    }

    public class ApplicationMessage
    {
    }

    public class AlarmMsgAck
    {
    }

    public class CallStatus
    {
    }

    public class CustomParameter
    {
    }

    public class CustomString
    {
    }

    public class CustomStringParameter
    {
    }

    public class CustomWordStringParameter
    {
    }
}
