/*
 * Bridges a StentofonConnection to the application's Stentofon device. Connection events become
 * state changes on the device's nodes, stations, inputs and outputs through
 * Kernel.Instance.SetState, and connect, call and I/O transitions also add log entries. The
 * constructor subscribes only to OnAllStationsAdded. The other handlers are attached when that
 * event fires, followed by a full state refresh, and they are detached again by Disconnect,
 * including when the TCP link drops. Stations are found by passing a message reference through
 * Connection.GetStationState and matching node and physical number. The remaining internal methods
 * pass commands straight to the connection.
 */
namespace Calsavex.NIS.Common
{
    using IntegrationsCommunication.Stentofon;
    using Logs;
    using Logs.Enum;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using Utilities.Communication;
    using Utilities.ExtensionMethods;

    internal class StentofonConnectionManager
    {
        #region Construction

        /// <summary>
        /// Disconnect leaves this subscription in place, so each later OnAllStationsAdded attaches
        /// the other handlers again.
        /// </summary>
        internal StentofonConnectionManager(Stentofon stentofon)
        {
            Connection = new StentofonConnection();
            this.stentofon = stentofon;

            Connection.OnAllStationsAdded += OnAllStationsAdded;
        }

        #endregion

        #region Field

        Stentofon stentofon;

        #endregion

        #region Properties

        internal StentofonConnection Connection { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Both call-request events go to one handler; SendCallRequest tells them apart by the
        /// request's RequestRemoved flag.
        /// </summary>
        private void AttachToHandlers()
        {
            Connection.OnStationStateReceived += OnStationStateReceived;
            Connection.OnStationConnect += OnStationConnect;
            Connection.OnStationDisconnect += OnStationDisconnect;
            Connection.OnStationBusyReceived += OnStationBusyReceived;
            Connection.OnStationFreeReceived += OnStationFreeReceived;

            Connection.OnTCPConnectionUp += OnTCPConnectionUp;
            Connection.OnTCPConnectionDown += OnTCPConnectionDown;
            Connection.OnNodeConnectionUp += OnNodeConnectionUp;
            Connection.OnNodeConnectionDown += OnNodeConnectionDown;

            Connection.OnCallRequest += OnCallRequestAction;
            Connection.OnCallRequestRemoved += OnCallRequestAction;
        }

        /// <summary>
        /// This must mirror AttachToHandlers line for line, otherwise a handler stays attached
        /// after Disconnect.
        /// </summary>
        private void DetachHandlers()
        {
            Connection.OnStationStateReceived -= OnStationStateReceived;
            Connection.OnStationConnect -= OnStationConnect;
            Connection.OnStationDisconnect -= OnStationDisconnect;
            Connection.OnStationBusyReceived -= OnStationBusyReceived;
            Connection.OnStationFreeReceived -= OnStationFreeReceived;

            Connection.OnTCPConnectionUp -= OnTCPConnectionUp;
            Connection.OnTCPConnectionDown -= OnTCPConnectionDown;
            Connection.OnNodeConnectionUp -= OnNodeConnectionUp;
            Connection.OnNodeConnectionDown -= OnNodeConnectionDown;

            Connection.OnCallRequest -= OnCallRequestAction;
            Connection.OnCallRequestRemoved -= OnCallRequestAction;
        }

        #region Subscriptions

        private void OnStationStateReceived(object sender, global::Stentofon.AlphaCom.AlphaNet.Messages.StationState stationState)
        {
            SetStationStates(stationState);
        }

        private void OnStationConnect(object sender, global::Stentofon.AlphaCom.AlphaNet.Messages.StationConnect stationConnect)
        {
            // A connect message marks both stations as in a call with each other; a disconnect
            // clears the same two.
            SetActiveCallForStations(stationConnect.StationA, stationConnect.StationB, true);
        }

        private void OnStationDisconnect(object sender, global::Stentofon.AlphaCom.AlphaNet.Messages.StationDisconnect stationDisconnect)
        {
            SetActiveCallForStations(stationDisconnect.StationA, stationDisconnect.StationB, false);
        }

        private void OnStationBusyReceived(object sender, global::Stentofon.AlphaCom.AlphaNet.Messages.StationBusy sb)
        {
            // Busy and free messages change only the busy state and add no log entry.
            SetStateForStation(sb.Station, State.busy, true);
        }

        private void OnStationFreeReceived(object sender, global::Stentofon.AlphaCom.AlphaNet.Messages.StationFree sf)
        {
            SetStateForStation(sf.Station, State.busy, false);
        }

        private void OnTCPConnectionUp(object sender, EventArgs e)
        {
            // This only marks the device as connected; station and node states are filled in
            // later, once all stations are added.
            Kernel.Instance.SetState(stentofon, State.connected, true);
        }

        private void OnTCPConnectionDown(object sender, EventArgs e)
        {
            // The device is notified before Disconnect detaches the handlers and closes the
            // connection.
            stentofon.OnConnectionLost();
            Disconnect();
        }

        private void OnNodeConnectionUp(object sender, int nodeNb)
        {
            var node = stentofon.Nodes.FirstOrDefault(x => x.Nb == nodeNb);
            Kernel.Instance.SetState(node, State.connected, true);
        }

        private void OnNodeConnectionDown(object sender, int nodeNb)
        {
            var node = stentofon.Nodes.FirstOrDefault(x => x.Nb == nodeNb);
            Kernel.Instance.SetState(node, State.connected, false);

            // All stations which linked with this node are no connected
            foreach (var s in stentofon.Stations.Where(x => x.Node == nodeNb))
            {
                Kernel.Instance.SetState(s, State.connected, false);
                // Bitmaps of 0 together with isConnected false mark every input and output of the
                // station as not connected and leave their on state unchanged.
                SetInputsAndOutputsStates(s.Id, 0, 0, false);
            }
        }

        private void OnCallRequestAction(object sender, global::Stentofon.AlphaCom.AlphaNet.Messages.CallRequest cr)
        {
            SendCallRequest(cr);
        }

        /// <summary>
        /// The handlers are attached only now, so station events that arrive before the station
        /// list is complete are not processed.
        /// </summary>
        private void OnAllStationsAdded(object sender, EventArgs e)
        {
            AttachToHandlers();
            RefrehStatesForAll();
        }

        #endregion
        
        #region Set States

        /// <summary>
        /// Sets new state to some intercom station
        /// </summary>
        /// <param name="stationState"></param>
        private void SetStationStates(global::Stentofon.AlphaCom.AlphaNet.Messages.StationState stationState)
        {
            // The match is on node and physical number; a message for an unknown station is
            // ignored.
            var station = stentofon.Stations.FirstOrDefault(x => x.Is(stationState));
            if (station != null)
            {
                // Any LineState other than 0x0010 counts as connected.
                SetConnectedStateAndLog(station, stationState.LineState != 0x0010);
                Kernel.Instance.SetState(station, State.busy, stationState.IsBusy());
                // station.IsConnected is read after the line above has updated it, so the inputs
                // and outputs follow the new connection state.
                SetInputsAndOutputsStates(station.Id, stationState.RciBitmap, stationState.RcoBitmap, station.IsConnected);
                
                // A call counts as active only when a related station is present and its node is
                // not 0.
                bool isActiveCall = stationState.RelatedStation != null && stationState.RelatedStation.Node != 0;
                SetActiveCallStateAndLog(station, isActiveCall);
            }
        }

        /// <summary>
        /// Only the low 8 bits of each bitmap are used, and bit i decides element number i+1.
        /// Example: an rciBitmap of 0x0105 casts to 0x05, so the upper byte is dropped.
        /// </summary>
        private void SetInputsAndOutputsStates(long stationId, ushort rciBitmap, ushort rcoBitmap, bool isConnected)
        {
            byte iBitmap = (byte)rciBitmap;
            byte oBitmap = (byte)rcoBitmap;

            for (var i = 0; i < 8; i++)
            {
                SetStationInputOutputState(stationId, i + 1, iBitmap.IsBitSet(i), stentofon.Inputs, isConnected);
                SetStationInputOutputState(stationId, i + 1, oBitmap.IsBitSet(i), stentofon.Outputs, isConnected);
            }
        }

        /// <summary>
        /// The element is found by its parent station Id and its number; if none matches, nothing
        /// happens. The on state is written only while connected, so a disconnected element keeps
        /// its last on value, but its connected state is always written.
        /// </summary>
        private void SetStationInputOutputState(long stationId, int nb, bool isOn, IEnumerable<SimpleElemWithNb> elements, bool isConnected)
        {
            var element = elements.FirstOrDefault(x => x.ParentId == stationId && x.Nb == nb);
            if (element != null)
            {
                if (isConnected)
                {
                    SetInputOutputStateAndLog(element, isOn);
                }
                Kernel.Instance.SetState(element, State.connected, isConnected);
            }
        }

        /// <summary>
        /// CallingTo is set only when both stations resolve, but the call state and log are still
        /// attempted for each station separately.
        /// </summary>
        private void SetActiveCallForStations(global::Stentofon.AlphaCom.AlphaNet.Messages.NetObjRef stationObjA, global::Stentofon.AlphaCom.AlphaNet.Messages.NetObjRef stationObjB, bool isActive)
        {
            StentofonStation stationA = ObtainStation(stationObjA);
            StentofonStation stationB = ObtainStation(stationObjB);
            if (stationA != null && stationB != null)
            {
                stationA.CallingTo = isActive ? stationB.Name : string.Empty;
                stationB.CallingTo = isActive ? stationA.Name : string.Empty;
            }

            SetActiveCallStateAndLog(stationA, isActive);
            SetActiveCallStateAndLog(stationB, isActive);
        }

        private void SetActiveCallStateAndLog(StentofonStation station, bool isActive)
        {
            // A log entry is added only when SetState returns true.
            if (Kernel.Instance.SetState(station, State.activeCall, isActive))
            {
                var logtype = isActive ? LogType.Stentofon_CallStarted : LogType.Stentofon_CallEnded;
                var log = new DeviceLog(logtype, station, station.Name, Log.GetTypeDescription(logtype), DateTime.Now, true);
                Kernel.Instance.AddLog(log);
            }
        }

        private void SetInputOutputStateAndLog(SimpleElemWithNb element, bool isActive)
        {
            if (Kernel.Instance.SetState(element, State.on, isActive))
            {
                // Inputs log Activated or Deactivated, while every other element type logs Activ
                // or Deactiv.
                var logtype = element is Input
                    ? isActive ? LogType.Activated : LogType.Deactivated
                    : isActive ? LogType.Activ : LogType.Deactiv;
                var log = new DeviceLog(logtype, element, element.Name, Log.GetTypeDescription(logtype), DateTime.Now, true);
                Kernel.Instance.AddLog(log);
            }
        }

        private void SetConnectedStateAndLog(StentofonStation station, bool isConnected)
        {
            if (Kernel.Instance.SetState(station, State.connected, isConnected))
            {
                var logtype = isConnected ? LogType.Connected : LogType.Disconnected;
                var log = new DeviceLog(logtype, station, station.Name, Log.GetTypeDescription(logtype), DateTime.Now, true);
                Kernel.Instance.AddLog(log);
            }
        }

        /// <summary>
        /// This sets the state without adding a log entry.
        /// </summary>
        private void SetStateForStation(global::Stentofon.AlphaCom.AlphaNet.Messages.NetObjRef stationObj, State state, bool value)
        {
            var stationState = ObtainStation(stationObj);
            Kernel.Instance.SetState(stationState, state, value);
        }

        #endregion

        #region Call Requests

        /// <summary>
        /// The request is shown only when both stations resolve. It is added to or removed from the
        /// receiving station's list, and that station is then sent to every connection.
        /// </summary>
        private void SendCallRequest(global::Stentofon.AlphaCom.AlphaNet.Messages.CallRequest cr)
        {
            var station =  ObtainStation(cr.ReceivingStation);
            var sender = ObtainStation(cr.SendingStation);
            if (station != null && sender != null)
            {
                var callRequest = new StentofonCallRequest(cr, sender.Name);
                station.GotCallRequest(callRequest, cr.RequestRemoved);
                Kernel.Instance.Connections.SendToAll(MessageType.StentofonCallRequest, station);
            }
        }

        #endregion

        /// <summary>
        /// This method is called after establishment of tcp connection. Connected stations may don't send info about turn on , so need a method which update stations states first time.
        /// </summary>
        private void RefrehStatesForAll()
        {
            // Nodes are refreshed before stations.
            SetAllNodesStates();
            SetAllStationsStates();
        }

        private void SetAllNodesStates()
        {
            // Any node whose number is missing from the connected list is explicitly set to
            // disconnected.
            var connectedNodesNumbers = Connection.ObtainConnectedNodesNumbers();
            foreach (var node in stentofon.Nodes)
            {
                var isConnected = connectedNodesNumbers.Contains(node.Nb);
                Kernel.Instance.SetState(node, State.connected, isConnected);
            }
        }

        private void SetAllStationsStates()
        {
            var states = Connection.ObtainAllStations();
            foreach (var s in states)
            {
                SetStationStates(s);
            }
        }

        /// <summary>
        /// FirstOrDefault returns null when no station matches, and so does Is when given a null
        /// state.
        /// </summary>
        private StentofonStation ObtainStation(global::Stentofon.AlphaCom.AlphaNet.Messages.NetObjRef stationObj)
        {
            var stationState = Connection.GetStationState(stationObj);
            return stentofon.Stations.FirstOrDefault(x => x.Is(stationState));
        }

        /// <summary>
        /// Waiting for all stations are added and set its states. This method is called from ConnectionManager.
        /// </summary>
        internal void Reset()
        {
            // This polls once a second with no timeout, so the caller is blocked until the
            // connection reports every station as added.
            while (!Connection.AllStationsAdded)
            {
                Thread.Sleep(1000);
            }

            // Unlike OnAllStationsAdded, this attaches no handlers.
            RefrehStatesForAll();
        }

        #endregion

        #region Connection

        internal bool Connect(string ip, int port)
        {
            return Connection.Connect(ip, port);
        }

        internal bool Disconnect()
        {
            DetachHandlers();
            return Connection.Disconnect();
        }

        #endregion

        #region Stentofon calls

        internal void SetOutput(bool enabled, int nB, int directoryNb, int nodeNb)
        {
            // Each value is cast to byte, so numbers above 255 wrap; for example, 300 becomes 44.
            // The connection receives node, directory, output number, and 1 or 0.
            Connection.SetOutput((byte)nodeNb, (byte)directoryNb, (byte)(nB), (byte)(enabled ? 1 : 0));
        }

        internal void MakeCall(int fromDirectoryNb, int nodeFrom, int toDirectoryNb, int nodeTo)
        {
            Connection.MakeCall(fromDirectoryNb, nodeFrom, toDirectoryNb, nodeTo);
        }

        internal void DialTheNumber(int fromDirectoryNb, int nodeFrom, int numberToDial)
        {
            Connection.DialTheNumber(fromDirectoryNb, nodeFrom, numberToDial);
        }

        internal void SendCKeyPressed(int fromDirectoryNb, int nodeFrom)
        {
            Connection.SendCKeyPressed(fromDirectoryNb, nodeFrom);
        }

        internal void SendMKeyPressed(int fromDirectoryNb, int nodeFrom)
        {
            Connection.SendMKeyPressed(fromDirectoryNb, nodeFrom);
        }

        #endregion
    }
}
