/*
 * Wraps an AlphaNetClient connection to an AlphaCom exchange. It opens the TCP link, sends station
 * commands such as call setup, digit dialling, key presses and output changes, and re-raises a
 * subset of the client's events with itself as sender. Connect must run first, because every
 * command method reads the client it creates. Two ten-slot arrays, indexed by node number minus
 * one, hold node state that the event handlers update: connectedNodes is set by the node up and
 * down events and read by ObtainConnectedNodesNumbers, and NodesNames is filled from node info
 * replies. AllStationsAdded is cleared on each Connect and set again when the client reports that
 * all stations were added.
 */
using Stentofon.AlphaCom.AlphaNet.Client;
using Stentofon.AlphaCom.AlphaNet.Messages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Utilities;

namespace IntegrationsCommunication.Stentofon
{
    public class StentofonConnection
    {
        /// <summary>
        /// Replaced on each Connect; the command and query methods dereference it, so calling them
        /// before Connect throws NullReferenceException.
        /// </summary>
        private AlphaNetClient client;
        /// <summary>
        /// Slot n-1 holds whether node n is up, so a node number outside 1 to 10 raises
        /// IndexOutOfRangeException in the up and down handlers.
        /// </summary>
        private bool[] connectedNodes;
        private static readonly string ErrorLogFileName = "stentofon.log";

        public StentofonConnection()
        {
            connectedNodes = new bool[10];
            NodesNames = new string[10];
        }

        #region PublicMethods

        /// <summary>
        /// Returns false when creating or connecting the client throws, and logs the message to
        /// stentofon.log. Otherwise it blocks for two seconds and returns whatever IsConnected
        /// reports at that moment, which can also be false.
        /// </summary>
        public bool Connect(string ip, int port = 61112)
        {
            try
            {
                // A new client is built on every call, and the previous one is disposed; handlers
                // are attached fresh to the new client by InitHandlers.
                client?.Dispose();
                client = new AlphaNetClient(ip, port, AlphaComConnctionType.IP);
                client.DoSynchronizeStates = true;
                client.VerbosePrintLevel = VerboseLevel.None;
            }
            catch (Exception e)
            {
                LogsTools.AddLogToFile($"Error connecting to AlphaCom, details: {e.Message}", ErrorLogFileName);
                return false;
            }

            // Handlers are attached before client.Connect, so events raised while the link comes
            // up already reach this class.
            InitHandlers();

            try
            {
                client.Connect();
            }
            catch (Exception e)
            {
                LogsTools.AddLogToFile($"Error Listening to AlphaCom socket, details: {e.Message}", ErrorLogFileName);
                return false;
            }

            // Cleared only after client.Connect returns; Client_OnAllStationsAdded sets it again
            // when the client reports that all stations were added.
            AllStationsAdded = false;
            System.Threading.Thread.Sleep(2000);

            return client.IsConnected;
        }

        /// <summary>
        /// Clears the node flags before disposing, while NodesNames keeps the last names received.
        /// If Connect never ran, client is null, and the resulting exception is logged and reported
        /// as false.
        /// </summary>
        public bool Disconnect()
        {
            try
            {
                connectedNodes = new bool[10];
                client.Dispose();
            }
            catch (Exception e)
            {
                LogsTools.AddLogToFile($"Error Disconnect from AlphaCom, details: {e.Message}", ErrorLogFileName);
                return false;
            }

            return true;
        }

        public bool IsConnected
        {
            get
            {
                // False when no client has been created yet.
                return client?.IsConnected??false;
            }
        }

        public List<StationState> ObtainAllStations()
        {
            return client.Stations.GetFullStationList();
        }

        /// <summary>
        /// number - 1..10
        /// </summary>
        public List<int> ObtainConnectedNodesNumbers()
        {
            // Example: if nodes 1 and 4 are up, slots 0 and 3 are true and the result is [1, 4].
            return Enumerable.Range(0, 10).Where<int>(x => connectedNodes[x]).Select(x => x + 1).ToList();
        }

        public string[] NodesNames { get; private set; }

        /// <summary>
        /// The station found for fromDirectoryNb and nodeFrom receives a call-setup command
        /// carrying the directory number of the station found for toDirectoryNb and nodeTo, and the
        /// command is sent from that first station. If either lookup returns null, the method
        /// throws NullReferenceException.
        /// </summary>
        public void MakeCall(int fromDirectoryNb, int nodeFrom, int toDirectoryNb, int nodeTo)
        {
            StationState toStation = GetStationState(fromDirectoryNb, nodeFrom);
            StationState fromStation = GetStationState(toDirectoryNb, nodeTo);

            toStation.MakeCommandCallSetup(fromStation.DirectoryNumber);
            client.SendAlphaCommand(toStation);
        }

        public void DialTheNumber(int fromDirectoryNb, int nodeFrom, int numberToDial)
        {
            StationState from = GetStationState(fromDirectoryNb, nodeFrom);
            from.MakeCommandDialDigits(numberToDial.ToString());
            client.SendAlphaCommand(from);
        }

        public void SendCKeyPressed(int fromDirectoryNb, int nodeFrom)
        {
            StationState from = GetStationState(fromDirectoryNb, nodeFrom);
            from.MakeCommandCKey();
            client.SendAlphaCommand(from);
        }

        /// <summary>
        /// The key is pressed and then released as two separate commands on the same station
        /// object, and each command is sent before the next one is prepared.
        /// </summary>
        public void SendMKeyPressed(int fromDirectoryNb, int nodeFrom)
        {
            StationState from = GetStationState(fromDirectoryNb, nodeFrom);
            from.MakeCommandMKey(KeyPressState.Pressed);
            client.SendAlphaCommand(from);

            from.MakeCommandMKey(KeyPressState.Released);
            client.SendAlphaCommand(from);
        }

        /// <summary>
        /// Nothing is sent when no station matches directoryNb and node.
        /// </summary>
        public void SetOutput(byte node, int directoryNb, byte outNb, byte state)
        {
            StationState from = GetStationState(directoryNb, node);

            if (from != null)
            {
                from.MakeCommandSetIpStationOutput(outNb, state);
                client.SendAlphaCommand(from);
            }
        }

        /// <summary>
        /// Sends a raw command string; for example, rcoNb 3 and state 1 produce "$SLRC W3 U1".
        /// </summary>
        public void SetRCO(byte rcoNb, int state)
        {
            client.SendAlphaCommand($"$SLRC W{rcoNb} U{state}");
        }

        /// <summary>
        /// Looks up stations by the directory number as a string and picks the first whose node
        /// matches; returns null when none does.
        /// </summary>
        private StationState GetStationState(int directoryNumber, int node)
        {
            return client.Stations.GetStationListOnDirnNo(directoryNumber.ToString()).FirstOrDefault(x => x.DirectoryNumber.Node == node);
        }

        public StationState GetStationState(NetObjRef newObjRef)
        {
            return client.Stations.GetStationState(newObjRef);
        }
        #endregion

        #region PublicInitializes

        #region Refresh

        /// <summary>
        /// BroadCastGetDevicInfo
        /// </summary>
        public void Refresh()
        {
            this.client.BroadCastGetDevicInfo();
            // Blocks the caller for 500 ms after the broadcast; NodesNames changes only when node
            // info replies arrive through Client_OnNodeInfoReceived.
            System.Threading.Thread.Sleep(500);
        }

        /// <summary>
        /// Need to identify when we are fully connected to the device.
        /// </summary>
        public bool AllStationsAdded { get; private set; }

        #endregion Refresh

        #endregion

        #region EventHandlers
        /// <summary>
        /// The private handlers below re-raise these events with this object as sender,
        /// synchronously, on whatever thread the client raised its own event.
        /// </summary>
        public event EventHandler<StationState> OnStationStateReceived;
        public event EventHandler<StationFree> OnStationFreeReceived;
        public event EventHandler<StationBusy> OnStationBusyReceived;
        public event EventHandler<StationConnect> OnStationConnect;
        public event EventHandler<StationDisconnect> OnStationDisconnect;
        public event EventHandler OnTCPConnectionUp;
        public event EventHandler OnTCPConnectionDown;
        public event EventHandler<int> OnNodeConnectionUp;
        public event EventHandler<int> OnNodeConnectionDown;
        public event EventHandler<CallRequest> OnCallRequest;
        public event EventHandler<CallRequest> OnCallRequestRemoved;
        public event EventHandler OnAllStationsAdded;
        #endregion EventHandlers

        #region PrivateMethods

        /// <summary>
        /// Subscribes to thirty client events. Only some are forwarded as public events; the others
        /// are only written to the debug output or ignored.
        /// </summary>
        private void InitHandlers()
        {
            client.OnStationStateReceived += Client_OnStationStateReceived;
            client.OnStationFreeReceived += Client_OnStationFreeReceived;
            client.OnStationBusyReceived += Client_OnStationBusyReceived;
            client.OnStationConnect += Client_OnStationConnect;
            client.OnStationDisconnect += Client_OnStationDisconnect;
            client.OnTCPConnectionUp += (Client_OnTCPConnectionUp);
            client.OnTCPConnectionDown += Client_OnTCPConnectionDown;
            client.OnNodeConnectionUp += Client_OnNodeConnectionUp;
            client.OnNodeConnectionDown += Client_OnNodeConnectionDown;
            client.OnNodeInfoReceived += Client_OnNodeInfoReceived;
            client.OnNodeStationsAdded += Client_OnNodeStationsAdded;
            client.OnQueueElementAdded += Client_OnQueueElementAdded;
            client.OnQeueuElementRemoved += Client_OnQeueuElementRemoved;
            client.OnCallRequest += Client_OnCallRequest;
            client.OnCallRequestRemoved += Client_OnCallRequestRemoved;
            client.OnCallRequestsSynchronized += Client_OnCallRequestsSynchronized;
            client.OnAllStationsAdded += Client_OnAllStationsAdded;
            client.OnAlphaComPingTime += Client_OnAlphaComPingTime;
            client.OnAlphaNetMessageReceived += Client_OnAlphaNetMessageReceived;
            client.OnCustomParameter += Client_OnCustomParameter;
            client.OnCustomString += Client_OnCustomString;
            client.OnAlarmMsgAck += Client_OnAlarmMsgAck;
            client.OnBusyCallStatus += Client_OnBusyCallStatus;
            client.OnCallStatus += Client_OnCallStatus;
            client.OnOpenCallStatus += Client_OnOpenCallStatus;
            client.OnPrivateCallStatus += Client_OnPrivateCallStatus;
            client.OnStationState += Client_OnStationState;
            client.OnCustomWordStringParameter += Client_OnCustomWordStringParameter;
            client.OnCustomStringParameter += Client_OnCustomStringParameter;
            client.OnTCPConnecting += Client_OnTCPConnecting;
        }

        private void Client_OnStationStateReceived(StationState ss)
        {
            DebugTools.WriteLine($"Client_OnStationStateReceived {ss}");
            OnStationStateReceived?.Invoke(this, ss);
        }

        private void Client_OnStationFreeReceived(StationFree sf)
        {
            DebugTools.WriteLine($"Client_OnStationFreeReceived {sf}");
            OnStationFreeReceived?.Invoke(this, sf);
        }

        private void Client_OnStationBusyReceived(StationBusy sb)
        {
            DebugTools.WriteLine($"Client_OnStationBusyReceived {sb}");
            OnStationBusyReceived?.Invoke(this, sb);
        }

        private void Client_OnStationConnect(StationConnect sc)
        {
            DebugTools.WriteLine($"Client_OnStationConnect {sc}");
            OnStationConnect?.Invoke(this, sc);
        }

        private void Client_OnStationDisconnect(StationDisconnect sd)
        {
            DebugTools.WriteLine($"Client_OnStationDisconnect {sd}");
            OnStationDisconnect?.Invoke(this, sd);
        }

        /// <summary>
        /// The status code is only logged; subscribers receive EventArgs.Empty.
        /// </summary>
        private void Client_OnTCPConnectionUp(int status)
        {
            DebugTools.WriteLine($"Client_OnTCPConnectionUp {status}");
            OnTCPConnectionUp?.Invoke(this, EventArgs.Empty);
        }

        private void Client_OnTCPConnectionDown(string message)
        {
            DebugTools.WriteLine("Client_OnTCPConnectionDown " + message);
            OnTCPConnectionDown?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The flag is updated before the event is raised, so a subscriber calling
        /// ObtainConnectedNodesNumbers already sees the node as up.
        /// </summary>
        private void Client_OnNodeConnectionUp(int node)
        {
            connectedNodes[node - 1] = true;
            DebugTools.WriteLine($"Client_OnNodeConnectionUp {node}");
            OnNodeConnectionUp?.Invoke(this, node);
        }

        /// <summary>
        /// The flag is cleared before the event is raised, so subscribers no longer see the node in
        /// ObtainConnectedNodesNumbers.
        /// </summary>
        private void Client_OnNodeConnectionDown(int node)
        {
            connectedNodes[node - 1] = false;
            DebugTools.WriteLine($"Client_OnNodeConnectionDown {node}");
            OnNodeConnectionDown?.Invoke(this, node);
        }

        private void Client_OnNodeInfoReceived(DeviceInfo deviceInfo)
        {
            DebugTools.WriteLine($"Client_OnNodeInfoReceived {deviceInfo}");

            // Keeps the device name up to the first NUL character, so "Node A" followed by NUL
            // padding becomes "Node A". The source node must be 1 to 10 to fit NodesNames.
            NodesNames[deviceInfo.GetSourceNode() - 1] = deviceInfo.DeviceName.Split((char)0)[0];
        }

        private void Client_OnNodeStationsAdded(int node, int stationCount, StationsSynchStatus status)
        {
            DebugTools.WriteLine($"Client_OnNodeStationsAdded node:{node} stationCount:{stationCount} StationsSynchStatus:{status}");
        }

        /// <summary>
        /// The queue, ping and application message events are subscribed but have no effect.
        /// </summary>
        private void Client_OnQueueElementAdded(QElementAdded qea)
        {
        }

        private void Client_OnQeueuElementRemoved(QElementRemoved qer)
        {
        }

        private void Client_OnCallRequest(CallRequest cr)
        {
            DebugTools.WriteLine($"Client_OnCallRequest {cr}");
            OnCallRequest?.Invoke(this, cr);
        }

        private void Client_OnCallRequestRemoved(CallRequest cr)
        {
            DebugTools.WriteLine($"Client_OnCallRequestRemoved {cr}");
            OnCallRequestRemoved?.Invoke(this, cr);
        }

        private void Client_OnCallRequestsSynchronized()
        {
            DebugTools.WriteLine($"Client_OnCallRequestsSynchronized");
        }

        /// <summary>
        /// The flag is set before the event is raised, so subscribers read AllStationsAdded as
        /// true.
        /// </summary>
        private void Client_OnAllStationsAdded()
        {
            AllStationsAdded = true;
            DebugTools.WriteLine($"Client_OnAllStationsAdded");
            OnAllStationsAdded?.Invoke(this, EventArgs.Empty);
        }

        private void Client_OnAlphaComPingTime(TimeSpan time)
        {
        }

        private void Client_OnAlphaNetMessageReceived(ApplicationMessage message)
        {
        }

        private void Client_OnCustomParameter(CustomParameter cp)
        {
            DebugTools.WriteLine("Client_OnCustomParameter {0}", cp);
        }

        private void Client_OnCustomString(CustomString cs)
        {
            DebugTools.WriteLine("Client_OnCustomString {0}", cs);
        }

        private void Client_OnAlarmMsgAck(AlarmMsgAck alarmAck)
        {
            DebugTools.WriteLine($"Client_OnAlarmMsgAck {alarmAck}");
        }

        private void Client_OnBusyCallStatus(CallStatus cs)
        {
            DebugTools.WriteLine($"Client_OnBusyCallStatus {cs}");
        }

        private void Client_OnCallStatus(CallStatus cs)
        {
            DebugTools.WriteLine($"Client_OnCallStatus {cs}");
        }

        private void Client_OnOpenCallStatus(CallStatus cs)
        {
            DebugTools.WriteLine($"Client_OnOpenCallStatus {cs}");
        }

        private void Client_OnPrivateCallStatus(CallStatus cs)
        {
            DebugTools.WriteLine($"Client_OnPrivateCallStatus {cs}");
        }

        private void Client_OnStationState(StationState st, StationUpdateReason reason)
        {
            DebugTools.WriteLine($"Client_OnStationState {st} {reason}");
        }

        private void Client_OnCustomWordStringParameter(CustomWordStringParameter cup)
        {
            DebugTools.WriteLine($"Client_OnCustomWordStringParameter {cup}");
        }

        private void Client_OnCustomStringParameter(CustomStringParameter cus)
        {
            DebugTools.WriteLine($"Client_OnCustomStringParameter {cus}");
        }

        private void Client_OnTCPConnecting(int attemptCount)
        {
            DebugTools.WriteLine($"Client_OnTCPConnecting {attemptCount}");
        }

        #endregion PrivateMethods
    }
}
