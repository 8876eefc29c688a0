/*
 * Models an intercom system reached over IP: it turns client orders into commands sent through a
 * connection manager and keeps the connection state of its child inputs and outputs in step. Nodes
 * and stations are read from the shared application object collection by this system's Id. Inputs
 * and outputs are the objects whose parent is one of those stations, recomputed on every read. The
 * connection manager is created by ForceConnect, so it must run before commands, SetOutput,
 * MakeCall or UpdateConfiguration use it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Logs.Enum;
using Calsavex.NIS.Common;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Representation of the Stentofon intercom system in the database
    /// </summary>
    [Serializable]
    public class Stentofon : SystemIP, IUpdateConfiguration
    {
        #region Public Members
        /// <summary>
        /// Return the license option of the device
        /// </summary>
        public override LicenseOption getLicenseOption()
        {
            return LicenseOption.Stentofon;
        }

        /// <summary>
        /// Nodes and Stations query the shared collection on every read, so they follow the current
        /// configuration but walk the collection each time.
        /// </summary>
        internal List<StentofonNode> Nodes { get { return SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetSystemElemsOfType<StentofonNode>(Id); } }
        internal List<StentofonStation> Stations { get { return SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetSystemElemsOfType<StentofonStation>(Id); } }
        internal List<StentofonInput> Inputs
        {
            get
            {
                // stationsIDs is a deferred projection over one Stations list, so Contains rescans
                // it for each input; the cost grows as inputs times stations.
                var stationsIDs = from station in Stations select station.Id;
                return (from baseInput in SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.Collection.OfType<StentofonInput>()
                        where stationsIDs.Contains(baseInput.ParentId)
                        select baseInput).ToList();
            }
        }
        internal List<StentofonOutput> Outputs
        {
            get
            {
                var stationsIDs = from station in Stations select station.Id;
                return (from baseOutput in SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.Collection.OfType<StentofonOutput>()
                        where stationsIDs.Contains(baseOutput.ParentId)
                        select baseOutput).ToList();
            }
        }

        /// <summary>
        /// XmlIgnore keeps this computed list out of XML serialization; a new list is built on each
        /// read.
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<Order> PossibleOrders =>
            new List<Order>
            {
                new NumericOrder(OrderKind.dialTheNumber, 0, double.MaxValue, 0),
                new Order(OrderKind.pressCKey),
                new Order(OrderKind.pressMKey)
            };
        #endregion Public Members

        #region Non-public Members
        #region Fields
        /// <summary>
        /// Not serialized, so it is null after construction or deserialization until ForceConnect
        /// first runs.
        /// </summary>
        [NonSerialized]
        private StentofonConnectionManager connectionManager;
        #endregion

        #region Constructors
        public Stentofon() { }
        public Stentofon(string name, string ip, int port)
            : base(name, ip, port)
        { }
        #endregion

        /// <summary>
        /// Only orders from a ClientCommunicationBase are handled; other sources and unlisted kinds
        /// are ignored. The calling station is the logged user's StentofonStationId, not a value
        /// carried by the order.
        /// </summary>
        internal override void DoCommand(Order order)
        {
            if (order.Source is ClientCommunicationBase clientSource)
            {
                switch (order.Kind)
                {
                    case OrderKind.dialTheNumber:
                        // The as cast yields null if a dialTheNumber order is not a NumericOrder;
                        // the int cast drops any fraction of the value.
                        var numericOrder = order as NumericOrder;
                        DialTheNumber((int)numericOrder.Value, clientSource.CurrentLoggedUser.StentofonStationId);
                        break;
                    case OrderKind.pressCKey:
                        SendCKeyPressed(clientSource.CurrentLoggedUser.StentofonStationId);
                        break;
                    case OrderKind.pressMKey:
                        SendMKeyPressed(clientSource.CurrentLoggedUser.StentofonStationId);
                        break;
                }
            }
        }

        /// <summary>
        /// The manager is created once and reused across attempts. On success the state is logged
        /// and the manager reset.
        /// </summary>
        protected override bool ForceConnect()
        {
            if (connectionManager == null)
            {
                connectionManager = new StentofonConnectionManager(this);
            }

            bool connected = connectionManager.Connect(IP, Port);
            if (connected)
            {
                AddLogAndSetDeviceState(LogType.SYSTEM_CONNECT_OK);
                connectionManager.Reset();
            }
            else
            {
                // A failure is logged and children are marked disconnected only if the previous
                // connection log was not already a failure, so repeated retries add a single
                // entry.
                if (lastConnectionLogType != LogType.SYSTEM_CONNECT_FAILED)
                {
                    AddLogAndSetDeviceState(LogType.SYSTEM_CONNECT_FAILED);
                    SetAllChildren(false);
                }

                connectionManager.Disconnect();
            }
            return connected;
        }

        /// <summary>
        /// When not connected, this returns true without touching the manager. Otherwise the device
        /// state and children are marked disconnected before the link is closed.
        /// </summary>
        public override bool Disconnect()
        {
            if (IsConnected)
            {
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.connected, false);
                SetAllChildren(false);
                return connectionManager.Disconnect();
            }

            return true;
        }

        /// <summary>
        /// Only logs the loss and marks children disconnected; it neither closes nor reopens the
        /// link.
        /// </summary>
        internal void OnConnectionLost()
        {
            AddLogAndSetDeviceState(LogType.SYSTEM_CONNECTION_LOST);
            SetAllChildren(false);
        }

        /// <summary>
        /// Extends the base child update with the inputs and outputs found through this system's
        /// stations.
        /// </summary>
        protected override void SetAllChildren(bool condition)
        {
            base.SetAllChildren(condition);
            Inputs.ForEach(x => SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(x, State.connected, condition));
            Outputs.ForEach(x => SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(x, State.connected, condition));
        }

        /// <summary>
        /// Appends the current inputs and outputs to the caller's list, which is modified in place,
        /// then updates over the live connection. connectionManager must already exist.
        /// </summary>
        public bool UpdateConfiguration(List<AppObject> newElements, progressReportDel progressReporter, ref bool isActive, ref string message)
        {
            newElements.AddRange(Inputs);
            newElements.AddRange(Outputs);

            var upd = new StentofonConfigurationUpdater(newElements, progressReporter, Id, connectionManager.Connection);
            return upd.Update(ref isActive, ref message);
        }

        protected override void OnConfigurationHasChangedEvent(object sender, ConfigurationHasChangedEventArgs e)
        {
            // The reset runs only while connected, so nothing is attempted before a connection has
            // been made.
            if (IsConnected)
            {
                connectionManager.Reset();
            }
        }

        /// <summary>
        /// The station is looked up only among this system's own stations; an unknown id is
        /// ignored.
        /// </summary>
        internal void SetOutput(bool enabled, int nB, long stationId)
        {
            var station = Stations.FirstOrDefault(x => x.Id == stationId);
            if (station != null)
            {
                connectionManager.SetOutput(enabled, nB, station.DirectoryNumber, station.Node);
            }
        }

        private void DialTheNumber(int numberToDial, long stationIdFrom)
        {
            // Unlike SetOutput, this resolves the id against the whole collection, so any
            // StentofonStation matches; a missing id or another type is ignored.
            var station = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(stationIdFrom) as StentofonStation;
            if (station != null)
            {
                connectionManager.DialTheNumber(station.DirectoryNumber, station.Node, numberToDial);
            }
        }

        private void SendCKeyPressed(long stationIdFrom)
        {
            var station = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(stationIdFrom) as StentofonStation;
            if (station != null)
            {
                connectionManager.SendCKeyPressed(station.DirectoryNumber, station.Node);
            }
        }

        private void SendMKeyPressed(long stationIdFrom)
        {
            var station = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(stationIdFrom) as StentofonStation;
            if (station != null)
            {
                connectionManager.SendMKeyPressed(station.DirectoryNumber, station.Node);
            }
        }

        /// <summary>
        /// The caller is resolved by station id, while the target is given directly as a directory
        /// number and a node.
        /// </summary>
        internal void MakeCall(int directoryNbTo, int nodeNbTo, long stationIdFrom)
        {
            var station = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(stationIdFrom) as StentofonStation;
            if (station != null)
            {
                connectionManager.MakeCall(station.DirectoryNumber, station.Node, directoryNbTo, nodeNbTo);
            }
        }

        #endregion Non-public Members
    }
}
