/*
 * Connects to a Bellarel central over TCP (optionally with SSL), polls each of its configured
 * devices for status in a background thread, and routes every incoming frame by message type to a
 * BellarelStateManager. InitializeClient builds a new logger and client, hooks the message,
 * connection-result and exception events, and rebuilds the connection parameters from the current
 * properties; ForceConnect repeats this before every connection attempt. A Connected result starts
 * the polling thread. Disconnect, a ServerDisconnected result and UpdateConfiguration clear the
 * shared volatile AskForStates flag to stop it, and a newer thread stops it by replacing
 * askThread.
 */
namespace Calsavex.NIS.Common
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Security.Authentication;
    using System.Threading;
    using System.Xml.Serialization;

    using Logs.Enum;
    using Bellarel.Comunication;
    using Bellarel.Comunication.TCPFrame;
    using Bellarel.Common;
    using Bellarel.Common.Nodes;
    using Bellarel.Enums;

    using Translation;

    using Utilities;

    /// <summary>
    /// Fields marked NonSerialized hold runtime-only connection objects and are left out of
    /// serialization; firstDateTimeFormatTime and AskForStates carry no such mark. Logger is also
    /// hidden from XML serialization by XmlIgnore.
    /// </summary>
    [Serializable]
    public class BellarelCentral : SystemIP, IUpdateConfiguration
    {
        /// <summary>
        /// Receives every frame routed by OnMessageReceived; each constructor creates a new one,
        /// and ForceConnect creates another after each connection attempt.
        /// </summary>
        [NonSerialized]
        private BellarelStateManager stateManager;

        [NonSerialized]
        [XmlIgnore]
        public BellarelLogger Logger;

        /// <summary>
        /// Replaced on every InitializeClient call, so handlers are subscribed on each new instance
        /// rather than once.
        /// </summary>
        [NonSerialized]
        internal BellarelTcp bellarelClient;

        /// <summary>
        /// The constructor that takes parameters stores them here, but the InitializeClient call
        /// that follows overwrites the field with the result of MakeParams.
        /// </summary>
        [NonSerialized]
        private BellarelConnectionParams bellarelClientParams;

        private bool firstDateTimeFormatTime = true;

        /// <summary>
        /// Identifies the one polling thread allowed to keep running: an AskFor loop exits as soon
        /// as this field points to a different thread.
        /// </summary>
        [NonSerialized]
        private volatile Thread askThread;

        /// <summary>
        /// Volatile so that a write from Disconnect, an event handler or UpdateConfiguration is
        /// seen by the polling thread at its next check.
        /// </summary>
        private volatile bool AskForStates;

        /// <summary>
        /// Builds the client from default property values; since ForceConnect calls
        /// InitializeClient again, IP, NetworkId and SSL settings assigned after construction still
        /// take effect at connect time.
        /// </summary>
        public BellarelCentral()
        {
            int networkId = this.NetworkId;
            this.InitializeClient();
            this.stateManager = new BellarelStateManager(this);
        }

        /// <summary>
        /// NetworkId is set before InitializeClient so that MakeParams builds its parameters with
        /// p.NetworkUnitId; that value is cast to int here and back to uint in MakeParams.
        /// </summary>
        public BellarelCentral(string name, BellarelConnectionParams p)
            : base(name, p.IpAddress, p.Port)
        {
            this.bellarelClientParams = p;
            this.NetworkId = (int)p.NetworkUnitId;
            this.Port = p.Port;
            this.InitializeClient();
            this.stateManager = new BellarelStateManager(this);
        }

        public SslProtocols SslProtocol { get; set; }

        public string CertificatePath { get; set; }

        public string KeyPath { get; set; }

        public int NetworkId { get; set; }

        /// <summary>
        /// Each call creates a new logger and client, subscribes this central's three handlers to
        /// the new client, then rebuilds the parameters from the current IP, NetworkId and SSL
        /// properties.
        /// </summary>
        private void InitializeClient()
        {
            this.Logger = new BellarelLogger(this.Name);
            this.bellarelClient = new BellarelTcp(this.Logger);
            this.bellarelClient.MessageReceived += this.OnMessageReceived;
            this.bellarelClient.OnConnectionResult += this.OnConnectionResult;
            this.bellarelClient.OnExceptionHandle += this.OnException;
            this.bellarelClientParams = this.MakeParams();
        }

        /// <summary>
        /// Restarts polling only while connected and not already polling; the new thread replaces
        /// askThread, so any older loop still running leaves at its next check.
        /// </summary>
        protected override void OnConfigurationHasChangedEvent(object sender, ConfigurationHasChangedEventArgs e)
        {
            if (this.IsConnected && !this.AskForStates)
            {
                Thread.Sleep(100);
                this.StartAsking();
            }
        }

        /// <summary>
        /// A SslProtocol of None selects the plain form (IP and network id only); any other value
        /// adds the protocol, certificate path and key path.
        /// </summary>
        private BellarelConnectionParams MakeParams()
        {
            if (SslProtocol == SslProtocols.None)
            {
                return new BellarelConnectionParams(this.IP, (uint)this.NetworkId);
            }
            else
            {
                return new BellarelConnectionParams(this.IP, (uint)this.NetworkId, this.SslProtocol, this.CertificatePath, this.KeyPath);
            }
        }

        /// <summary>
        /// Rebuilds the client and parameters, connects, then creates a new state manager; the
        /// client's IsConnected is returned. Any exception is written to the error file and the
        /// method returns false.
        /// </summary>
        protected override bool ForceConnect()
        {
            try
            {
                this.InitializeClient();
                if (this.bellarelClient != null)
                {
                    this.bellarelClient.ConnectTo(this.bellarelClientParams);
                    this.stateManager = new BellarelStateManager(this);
                    return this.bellarelClient.IsConnected;
                }
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("Bellarel ForceConnect error: ", ex);
            }

            return false;
        }

        /// <summary>
        /// Disconnects first when connected, which stops polling and resets the child elements. It
        /// then adds the error to the kernel log and writes the exception, with its inner
        /// exceptions, to the error file.
        /// </summary>
        private void OnException(object sender, BellarelExceptionEventArgs e)
        {
            if (this.IsConnected)
            {
                this.Disconnect();
            }

            DeviceLog centralError = new DeviceLog(LogType.ERROR, this, this.Name, e.Description, e.DateAndTime, true);
            Kernel.Instance.AddLog(centralError);

            LogsTools.AddErrorToFileWithInnerExceptions("Bellarel exception " + e.Description, e.BellarelException);
        }

        /// <summary>
        /// The flag is cleared first so the polling loop stops at its next check. The client is
        /// disconnected only when it reports a connection. Child states are then set to false
        /// before the base disconnect runs.
        /// </summary>
        public override bool Disconnect()
        {
            this.AskForStates = false;
            if (this.bellarelClient != null && this.bellarelClient.IsConnected)
            {
                this.bellarelClient.Disconnect(BellarelConnectionResult.ServerDisconnected);
            }

            this.SetAllChildren(false);
            return base.Disconnect();
        }

        /// <summary>
        /// Each pass reads this central's devices and sends twelve status requests for every device
        /// whose type the client accepts; the replies return as frames through OnMessageReceived.
        /// Any exception is logged and ends the thread, and polling resumes only when StartAsking
        /// runs again.
        /// </summary>
        private void AskFor()
        {
            try
            {
                // The loop runs until AskForStates is cleared by Disconnect, by a
                // ServerDisconnected result or by UpdateConfiguration, or until a newer polling
                // thread replaces this one.
                while (this.AskForStates && this.askThread == Thread.CurrentThread)
                {
                    // The list is read again on every pass, so devices added by a configuration
                    // update are polled on the next pass.
                    List<BellarelDevice> list = AppObjects.Instance.GetSystemElemsOfType<BellarelDevice>(this.Id).ToList();

                    if (list != null)
                    {
                        foreach (BellarelDevice device in list)
                        {
                            // Checked again for each device so that a stop request or a
                            // replacement thread takes effect between devices instead of after the
                            // whole pass.
                            if (!this.AskForStates || this.askThread != Thread.CurrentThread)
                            {
                                break;
                            }

                            BellarelDeviceNode deviceNode = device.GetBellarelNode();
                            if (deviceNode != null && deviceNode.DeviceAddress != null)
                            {
                                if (this.bellarelClient.CheckIfDeviceTypeIsOk(deviceNode.DeviceAddress.Value, (int)(deviceNode.Type.Value)))
                                {
                                    // The return values of these requests are not read here; the
                                    // central's answers come back as separate frames.
                                    this.bellarelClient.GetCommStatus((int)deviceNode.DeviceAddress);
                                    this.bellarelClient.GetDiagAlarm((int)(deviceNode.DeviceAddress));
                                    this.bellarelClient.GetSensorTrouble((int)(deviceNode.DeviceAddress));
                                    this.bellarelClient.GetControlOutputs((int)(deviceNode.DeviceAddress));
                                    this.bellarelClient.GetFilterAlarms((int)(deviceNode.DeviceAddress));
                                    this.bellarelClient.GetPreAlarms((int)(deviceNode.DeviceAddress));
                                    this.bellarelClient.GetSensorAlarmList((int)(deviceNode.DeviceAddress));
                                    this.bellarelClient.GetShuntList((int)(deviceNode.DeviceAddress));
                                    this.bellarelClient.GetSummaryDevice((int)(deviceNode.DeviceAddress));
                                    this.bellarelClient.GetSummaryDeviceInUse((int)(deviceNode.DeviceAddress));
                                    this.bellarelClient.GetSensorInUse((int)(deviceNode.DeviceAddress));
                                    this.bellarelClient.GetControlInUse((int)(deviceNode.DeviceAddress));
                                }

                                else if (device != null && (device.firstConnect || this.IsTimeout(device.firstConnectDate, 10000, DateTime.Now)))
                                {
                                    device.firstConnectDate = DateTime.Now;
                                    device.firstConnect = false;
                                    string mess = dictionary.Instance["Unknown device type"] + "/" + dictionary.Instance["Device doesn't answer"] + " " + dictionary.Instance["Number"] + " " + (int)(deviceNode.DeviceAddress);
                                    Kernel.Instance.AddLog(new DeviceLog(LogType.ERROR, this, this.Name, mess, DateTime.Now, true));
                                }

                                // Applies to every device that has an address, whatever branch
                                // ran, so a pass over N such devices lasts at least N seconds.
                                Thread.Sleep(1000);
                            }
                        }
                    }

                    // Stops the outer loop from spinning without any pause when the central has no
                    // devices.
                    if (list == null || list.Count == 0)
                    {
                        Thread.Sleep(1000);
                    }
                }
            }
            catch (Exception e)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("BellarelCentral AskFor Error ", e);
            }
        }

        /// <summary>
        /// Example: with date at 10:00:00.000 and 10000 ms, relativeTo 10:00:10.500 gives true
        /// because 10:00:10.000 is earlier, relativeTo 10:00:05 gives false, and relativeTo
        /// 09:59:59 gives true because date is later.
        /// </summary>
        private bool IsTimeout(DateTime date, int miliseconds, DateTime relativeTo)
        {
            DateTime dt = relativeTo;

            // Check if it is before now (or given time) or if it is too far in the future
            if (date.AddMilliseconds(miliseconds) < dt
                || date > dt)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds a new list on each read; Informations is the only order offered.
        /// </summary>
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                return new List<Order> { new Order(OrderKind.Informations) };
            }
        }

        /// <summary>
        /// Only Informations is handled, and only while a client exists; it asks for the version
        /// and then the mate state. Each result that reports it did not complete is logged as an
        /// error with its description. Any other order kind is ignored.
        /// </summary>
        internal override void DoCommand(Order order)
        {
            if (order != null)
            {
                if (order.Kind == OrderKind.Informations && this.bellarelClient != null)
                {
                    var taskResult = this.bellarelClient.AskForVersion();
                    if (taskResult != null)
                    {
                        if (taskResult.Result.IsCempleted == false)
                        {
                            Kernel.Instance.AddLog(new DeviceLog(LogType.ERROR, this, this.Name, taskResult.Result.Desc, DateTime.Now, true));
                        }
                    }

                    var taskResult1 = this.bellarelClient.GetMateState();
                    if (taskResult1 != null)
                    {
                        if (taskResult1.Result.IsCempleted == false)
                        {
                            Kernel.Instance.AddLog(new DeviceLog(LogType.ERROR, this, this.Name, taskResult1.Result.Desc, DateTime.Now, true));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The flag is set and askThread assigned before Start, so the new thread passes its loop
        /// condition while any older thread fails it and exits. As a background thread it does not
        /// keep the process alive.
        /// </summary>
        private void StartAsking()
        {
            this.AskForStates = true;
            this.askThread = new Thread(this.AskFor);
            this.askThread.IsBackground = true;
            this.askThread.Start();
        }

        /// <summary>
        /// Connected logs the start of communication and starts polling. ServerDisconnected only
        /// stops polling, logs the failure and marks the central not connected, without calling
        /// Disconnect. The not-running and cannot-connect results log and then call Disconnect. Any
        /// other result is ignored.
        /// </summary>
        private void OnConnectionResult(object sender, BellarelConnectionEventArgs e)
        {
            if (e.ConnectionResult == BellarelConnectionResult.Connected)
            {
                this.AddLogAndSetDeviceState(LogType.BEGIN_DEVICE_COMM, null);
                this.StartAsking();
            }
            else if (e.ConnectionResult == BellarelConnectionResult.ServerDisconnected)
            {
                this.AskForStates = false;
                DeviceLog deviceCommError = new DeviceLog(LogType.FAILED_DEVICE_COMM, this, this.Name, Log.GetTypeDescription(LogType.FAILED_DEVICE_COMM), e.DateAndTime, true);
                Kernel.Instance.AddLog(deviceCommError);

                this.SetConnectedState(false);
            }
            else if (e.ConnectionResult == BellarelConnectionResult.ServerDisconnectedCauseServerNotRunning)
            {
                this.AddLogAndSetDeviceState(LogType.COMMUNICATION_STOP, e.Description);
                this.Disconnect();
            }
            else if (e.ConnectionResult == BellarelConnectionResult.CantConnect)
            {
                // A CantConnect result is logged with the LicenseCardIsNotConnectedMessage type
                // and the event's description.
                this.AddLogAndSetDeviceState(LogType.LicenseCardIsNotConnectedMessage, e.Description);
                this.Disconnect();
            }
        }

        /// <summary>
        /// Returns the first device under this central whose address matches, or null when none
        /// does.
        /// </summary>
        public AppObject GetBellarelDevice(int deviceNum)
        {
            return AppObjects.Instance.GetSystemElemsOfType<BellarelDevice>(this.Id).Where(x => x.DeviceAddress == deviceNum).FirstOrDefault();
        }

        /// <summary>
        /// Searches under the parent id given by the caller, not under this central, and matches
        /// both the device address and the sensor number.
        /// </summary>
        public AppObject GetBellarelSensor(long parentId, int deviceNum, int sensorPoint)
        {
            return AppObjects.Instance.GetSystemElemsOfType<BellarelSensor>(parentId).Where(x => x.DeviceAddress == deviceNum && x.SensorNumber == sensorPoint).FirstOrDefault();
        }

        /// <summary>
        /// Finds the device first and searches for the output only among that device's children;
        /// returns null when no device has that address.
        /// </summary>
        public AppObject GetBellarelOutput(int deviceNum, int sensorPoint)
        {
            var device = this.GetBellarelDevice(deviceNum);
            if (device != null)
            {
                return AppObjects.Instance.GetSystemElemsOfType<BellarelOutput>(device.Id).Where(x => x.DeviceAddress == deviceNum && x.Nb == sensorPoint).FirstOrDefault();
            }

            return null;
        }

        #region RECEIVE

        /// <summary>
        /// Each predicate in this region compares the frame's MessageType with one value;
        /// OnMessageReceived tests them in order.
        /// </summary>
        private bool isCommunicationFrame(TCPFrameBase f)
        {
            return f.MessageType == MessageType.COMM;
        }

        private bool isControlInUseFrame(TCPFrameBase f)
        {
            return f.MessageType == MessageType.CONTROLINUSE;
        }

        private bool isControlOutputFrame(TCPFrameBase f)
        {
            return f.MessageType == MessageType.CONTROLOUTPUT;
        }

        private bool isControlOutputsFrame(TCPFrameBase f)
        {
            return f.MessageType == MessageType.CONTROLOUTPUTS;
        }

        private bool isDescriptionFrameFrame(TCPFrameBase f)
        {
            return f.MessageType == MessageType.DESC;
        }

        private bool isDiagAlarmFrame(TCPFrameBase f)
        {
            return f.MessageType == MessageType.DIAGALARM;
        }

        private bool isDiagAlarmsFrame(TCPFrameBase f)
        {
            return f.MessageType == MessageType.DIAGALARMS;
        }

        private bool isFilterAlarmFrame(TCPFrameBase f)
        {
            return f.MessageType == MessageType.FILTERALARM;
        }

        private bool isFilterAlarmsFrame(TCPFrameBase f)
        {
            return f.MessageType == MessageType.FILTERALARMS;
        }

        private bool isPreAlarmsFrame(TCPFrameBase f)
        {
            return f.MessageType == MessageType.PREALARMS;
        }

        private bool isSensorAlarmFrame(TCPFrameBase f)
        {
            return f.MessageType == MessageType.SENSORALARM;
        }

        private bool isSensorAlarmsFrame(TCPFrameBase f)
        {
            return f.MessageType == MessageType.SENSORALARMS;
        }

        private bool isSensorInUseFrame(TCPFrameBase f)
        {
            return f.MessageType == MessageType.SENSORINUSE;
        }

        private bool isSensorTroubleFrame(TCPFrameBase f)
        {
            return f.MessageType == MessageType.SENSORTROUBLE;
        }

        private bool isShuntFrame(TCPFrameBase f)
        {
            return f.MessageType == MessageType.SHUNT;
        }

        private bool isShuntListFrame(TCPFrameBase f)
        {
            return f.MessageType == MessageType.SHUNTLIST;
        }

        private bool isSummaryDeviceFrame(TCPFrameBase f)
        {
            return f.MessageType == MessageType.SUMMARYDEVICE;
        }

        private bool isSummaryInUseFrame(TCPFrameBase f)
        {
            return f.MessageType == MessageType.SUMMARYINUSE;
        }

        private bool isNullFrame(TCPFrameBase f)
        {
            return f.MessageType == MessageType.NULL;
        }

        private bool isDeviceTypeFrame(TCPFrameBase f)
        {
            return f.MessageType == MessageType.DeviceType;
        }

        private bool isVersionFrame(TCPFrameBase f)
        {
            return f.MessageType == MessageType.Version;
        }

        private bool isMateFrame(TCPFrameBase f)
        {
            return f.MessageType == MessageType.Mate;
        }

        private bool isStandByFrame(TCPFrameBase f)
        {
            return f.MessageType == MessageType.StandBy;
        }

        private bool isDataBaseVersionFrame(TCPFrameBase f)
        {
            return f.MessageType == MessageType.DataBaseVersion;
        }

        /// <summary>
        /// Frames are ignored while not connected. The first matching type wins, and the frame is
        /// cast with as to its concrete class before it reaches the state manager. An unknown type
        /// other than NULL is logged with the event's description as a Default entry; NULL frames
        /// are dropped silently.
        /// </summary>
        private void OnMessageReceived(object sender, BellarelFrameEventArgs e)
        {
            if (this.IsConnected && e.Frame != null)
            {
                if (this.isCommunicationFrame(e.Frame))
                {
                    this.stateManager.OnCommunicationFrame(e.Frame as CommunicationStatusFrame, e);
                }
                else if (this.isDeviceTypeFrame(e.Frame))
                {
                    this.stateManager.OnDeviceTypeFrame(e.Frame as DeviceTypeFrame, e);
                }
                else if (this.isControlInUseFrame(e.Frame))
                {
                    this.stateManager.OnControlInUseFrame(e.Frame as ControlInUseFrame, e);
                }
                else if (this.isControlOutputFrame(e.Frame))
                {
                    this.stateManager.OnControlOutputFrame(e.Frame as ControlOutputFrame, e);
                }
                else if (this.isControlOutputsFrame(e.Frame))
                {
                    this.stateManager.OnControlOutputsFrame(e.Frame as ControlOutputsFrame, e);
                }
                else if (this.isDiagAlarmFrame(e.Frame))
                {
                    this.stateManager.OnDiagAlarmFrame(e.Frame as DiagAlarmFrame, e);
                }
                else if (this.isDiagAlarmsFrame(e.Frame))
                {
                    this.stateManager.OnDiagAlarmsFrame(e.Frame as DiagAlarmsFrame, e);
                }
                else if (this.isFilterAlarmFrame(e.Frame))
                {
                    this.stateManager.OnFilterAlarmFrame(e.Frame as FilterAlarmFrame, e);
                }
                else if (this.isFilterAlarmsFrame(e.Frame))
                {
                    this.stateManager.OnFilterAlarmsFrame(e.Frame as FilterAlarmListFrame, e);
                }
                else if (this.isPreAlarmsFrame(e.Frame))
                {
                    this.stateManager.OnPreAlarmsFrame(e.Frame as PreAlarmsFrame, e);
                }
                else if (this.isSensorAlarmFrame(e.Frame))
                {
                    this.stateManager.OnSensorAlarmFrame(e.Frame as SensorAlarmFrame, e);
                }
                else if (this.isSensorAlarmsFrame(e.Frame))
                {
                    this.stateManager.OnSensorAlarmsFrame(e.Frame as SensorAlarmListFrame, e);
                }
                else if (this.isSensorInUseFrame(e.Frame))
                {
                    this.stateManager.OnSensorInUseFrame(e.Frame as SensorInUseFrame, e);
                }
                else if (this.isSensorTroubleFrame(e.Frame))
                {
                    this.stateManager.OnSensorTroubleFrame(e.Frame as SensorTroubleFrame, e);
                }
                else if (this.isShuntFrame(e.Frame))
                {
                    this.stateManager.OnShuntFrame(e.Frame as ShuntFrame, e);
                }
                else if (this.isShuntListFrame(e.Frame))
                {
                    this.stateManager.OnShuntListFrame(e.Frame as ShuntListFrame, e);
                }
                else if (this.isSummaryDeviceFrame(e.Frame))
                {
                    this.stateManager.OnSummaryDeviceFrame(e.Frame as SummaryDeviceFrame, e);
                }
                else if (this.isSummaryInUseFrame(e.Frame))
                {
                    this.stateManager.OnSummaryInUseFrame(e.Frame as SummaryInUseFrame, e);
                }
                else if (this.isVersionFrame(e.Frame))
                {
                    this.stateManager.OnVersionFrame(e.Frame as VersionFrame, e);
                }
                else if (this.isStandByFrame(e.Frame))
                {
                    this.stateManager.OnStandByFrame(e.Frame as StandByFrame, e);
                }
                else if (this.isMateFrame(e.Frame))
                {
                    this.stateManager.OnMateFrame(e.Frame as MateStatFrame, e);
                }
                else if (this.isDataBaseVersionFrame(e.Frame))
                {
                    this.stateManager.OnDataBaseVersionFrame(e.Frame as DataBaseVersionFrame, e);
                }
                else if (!this.isNullFrame(e.Frame))
                {
                    DeviceLog message = new DeviceLog(LogType.Default, this, this.Name, e.Description, e.DateAndTime, true);
                    Kernel.Instance.AddLog(message);
                }
            }
        }
        #endregion

        /// <summary>
        /// Polling is stopped and given 100 ms before the updater runs for this central's id.
        /// isActive and message are passed through by reference, and the updater's result is
        /// returned. Nothing here restarts polling; OnConfigurationHasChangedEvent does so when the
        /// central is connected and polling is stopped.
        /// </summary>
        public bool UpdateConfiguration(List<AppObject> newElements, Calsavex.NIS.Common.progressReportDel progressReporter, ref bool isActive, ref string message)
        {
            this.AskForStates = false;
            Thread.Sleep(100);

            return new BellarelConfigurationUpdater(newElements, progressReporter, this.Id, this).Update(ref isActive, ref message);
        }

        public override LicenseOption getLicenseOption()
        {
            return LicenseOption.Bellarel;
        }

        /// <summary>
        /// Builds a new list on each read, so callers can change it without affecting later reads.
        /// </summary>
        public override IEnumerable<Logs.Enum.LogType> PossibleLogTypes
        {
            get
            {
                List<LogType> res = new List<LogType>();
                // The base log types are kept, and the Bellarel communication and error types are
                // appended.
                res.AddRange(base.PossibleLogTypes);

                res.Add(LogType.FAILED_DEVICE_COMM);
                res.Add(LogType.Default);
                res.Add(LogType.ERROR);
                res.Add(LogType.LicenseCardIsNotConnectedMessage);
                res.Add(LogType.COMMUNICATION_STOP);
                res.Add(LogType.COMMUNICATION_FAILURE);
                res.Add(LogType.RESTORED_COMMUNICATION);
                return res;
            }
        }

        /// <summary>
        /// Adds only the alarm state to the states inherited from the base class, on a new list
        /// each read.
        /// </summary>
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                List<State> res = new List<State>();
                res.AddRange(base.PossibleStates);

                res.Add(State.alarm);

                return res;
            }
        }
    }
}
