// Plain stand-in for the vendor's AlphaNet client library (Stentofon AlphaCom intercom
// exchange), which no registry serves. Connect opens a TCP connection to the exchange's address
// and port and raises the connection events; the AlphaNet protocol itself is inside the vendor
// library, so no station list is synchronised and commands are not put on the wire.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using Stentofon.AlphaCom.AlphaNet.Messages;

namespace Stentofon.AlphaCom.AlphaNet.Client
{
    public enum AlphaComConnctionType
    {
        IP
    }

    public enum VerboseLevel
    {
        None
    }

    /// <summary>The stations the client knows; this stand-in learns none from the exchange.</summary>
    public class StationList
    {
        private readonly List<StationState> _stations = new List<StationState>();

        public List<StationState> GetFullStationList()
        {
            return _stations.ToList();
        }

        public List<StationState> GetStationListOnDirnNo(string digits)
        {
            return _stations.Where(s => s.DirectoryNumber != null && s.DirectoryNumber.DigitString == digits).ToList();
        }

        public StationState GetStationState(NetObjRef station)
        {
            return _stations.FirstOrDefault(s => s.DirectoryNumber != null && s.DirectoryNumber.Node == station.Node && s.PhysicalNumber == station.PhysicalNumber);
        }
    }

    public class AlphaNetClient : IDisposable
    {
        private readonly string _ip;
        private readonly int _port;
        private TcpClient _tcp;

        public AlphaNetClient(string ip, int port, AlphaComConnctionType connectionType)
        {
            _ip = ip;
            _port = port;
            Stations = new StationList();
        }

        public bool DoSynchronizeStates { get; set; }

        public VerboseLevel VerbosePrintLevel { get; set; }

        public StationList Stations { get; private set; }

        public bool IsConnected
        {
            get { return _tcp != null && _tcp.Connected; }
        }

        public event Action<StationState> OnStationStateReceived;
        public event Action<StationFree> OnStationFreeReceived;
        public event Action<StationBusy> OnStationBusyReceived;
        public event Action<StationConnect> OnStationConnect;
        public event Action<StationDisconnect> OnStationDisconnect;
        public event Action<int> OnTCPConnectionUp;
        public event Action<string> OnTCPConnectionDown;
        public event Action<int> OnNodeConnectionUp;
        public event Action<int> OnNodeConnectionDown;
        public event Action<DeviceInfo> OnNodeInfoReceived;
        public event Action<int, int, StationsSynchStatus> OnNodeStationsAdded;
        public event Action<QElementAdded> OnQueueElementAdded;
        public event Action<QElementRemoved> OnQeueuElementRemoved;
        public event Action<CallRequest> OnCallRequest;
        public event Action<CallRequest> OnCallRequestRemoved;
        public event Action OnCallRequestsSynchronized;
        public event Action OnAllStationsAdded;
        public event Action<TimeSpan> OnAlphaComPingTime;
        public event Action<ApplicationMessage> OnAlphaNetMessageReceived;
        public event Action<CustomParameter> OnCustomParameter;
        public event Action<CustomString> OnCustomString;
        public event Action<AlarmMsgAck> OnAlarmMsgAck;
        public event Action<CallStatus> OnBusyCallStatus;
        public event Action<CallStatus> OnCallStatus;
        public event Action<CallStatus> OnOpenCallStatus;
        public event Action<CallStatus> OnPrivateCallStatus;
        public event Action<StationState, StationUpdateReason> OnStationState;
        public event Action<CustomWordStringParameter> OnCustomWordStringParameter;
        public event Action<CustomStringParameter> OnCustomStringParameter;
        public event Action<int> OnTCPConnecting;

        /// <summary>Opens the TCP connection; a refused or unreachable exchange throws.</summary>
        public void Connect()
        {
            OnTCPConnecting?.Invoke(1);
            _tcp = new TcpClient();
            _tcp.Connect(_ip, _port);
            OnTCPConnectionUp?.Invoke(0);
        }

        public void SendAlphaCommand(StationState station)
        {
            CheckConnected();
        }

        public void SendAlphaCommand(string command)
        {
            CheckConnected();
        }

        public void BroadCastGetDevicInfo()
        {
            CheckConnected();
        }

        public void Dispose()
        {
            if (_tcp != null)
            {
                _tcp.Close();
                _tcp = null;
                OnTCPConnectionDown?.Invoke("closed");
            }
        }

        private void CheckConnected()
        {
            if (!IsConnected)
            {
                throw new InvalidOperationException("Not connected to the AlphaCom exchange.");
            }
        }
    }
}
