/*
 * Connects to a remote QUASAREN server through a QuasarenClient and keeps this object's child
 * streams, inputs and outputs in step with what the server reports. Connect configures the client
 * from the stored settings and starts its watchdog. Once connected it may open three local proxy
 * listeners, then requests counters, marks the device connected and logs success. GotChannelList
 * and GotIOList pass each reported DevicesInfo through UpdateItem, which finds a child by Path and
 * then creates or updates it; children missing from the report are removed, clients are told and
 * AppObjects is saved. GotEvent turns TransportEvent messages into DeviceLog entries through
 * TranslateLogType. The password is stored encrypted through DecryptedPassword, which clears the
 * plain Pass.
 */
using Quasaren.Common.Enums.PTZ;
using Quasaren.Common.Net;
using Quasaren.Common.Base;
using Quasaren.Common.Enums.Devices;
using Quasaren.Devices.DradeRa;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Calsavex.NIS.Common.Counters;
using LogsTools = Utilities.LogsTools;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class QUASAREN : SystemIP
    {
        public ServerInfo ServerInfo;
        public const string COMMANDENDSTRING = "<endOfMessage/>";

        public int PortRtsp { get; set; }

        public int PortPlay { get; set; }

        /// <summary>
        /// Local port on which the main proxy listens when EnableProxy is set; the proxy forwards
        /// it to Port on IP.
        /// </summary>
        public int QUASARENProxy { get; set; }

        /// <summary>
        /// Local port forwarded to PortRtsp by the RTSP proxy.
        /// </summary>
        public int RtspProxy { get; set; }

        /// <summary>
        /// Local port forwarded to PortPlay by the playback proxy.
        /// </summary>
        public int PlayProxy { get; set; }

        /// <summary>
        /// When true, a connection counts only if all three proxy listeners start; otherwise
        /// Connect disconnects again.
        /// </summary>
        public bool EnableProxy { get; set; }

        public string Login { get; set; }

        /// <summary>
        /// Holds a plain password only for a short time: the constructor, Connect and the
        /// DecryptedPassword setter move it into PasswordEncrypted and leave it empty.
        /// </summary>
        public string Pass { get; set; }

        // New encrypted password properties
        public string PasswordEncrypted { get; set; } // Encrypted password for serialization

        /// <summary>
        /// The getter returns Pass while it is non-empty and otherwise decrypts PasswordEncrypted,
        /// so a plain value that has not yet been moved still wins.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore] // Don't serialize the plain password
        public string DecryptedPassword
        {
            get
            {
                // If Pass is set (during loading), use it
                if (!string.IsNullOrEmpty(Pass))
                    return Pass;

                // Otherwise decrypt from PasswordEncrypted
                if (string.IsNullOrEmpty(PasswordEncrypted))
                    return "";

                // A decryption failure gives an empty string instead of an exception, so Connect
                // would then log in with an empty password.
                try
                {
                    return Seldelor.Utilities.SimpleEncryptor.DecryptFromString(PasswordEncrypted);
                }
                catch
                {
                    return "";
                }
            }
            set
            {
                // Always encrypt when value is set
                if (string.IsNullOrEmpty(value))
                {
                    PasswordEncrypted = "";
                }
                else
                {
                    try
                    {
                        PasswordEncrypted = Seldelor.Utilities.SimpleEncryptor.EncryptToString(value);
                    }
                    catch
                    {
                        PasswordEncrypted = "";
                    }
                }

                // Clear Pass to ensure we don't store plain password
                Pass = "";
            }
        }

        /// <summary>
        /// Reused by GetLogDevice on every event. A deserialized instance can hold null here, which
        /// GetLogDevice checks for.
        /// </summary>
        [NonSerialized]
        private List<DeviceLog> lLogs = new List<DeviceLog>();
        [NonSerialized]
        private Timer aliveTimer;
        /// <summary>
        /// Created on the first Connect and then reused by every later Connect, Disconnect, PTZ,
        /// output, alarm and panic call.
        /// </summary>
        [NonSerialized]
        private QuasarenClient clientQUASAREN;
        /// <summary>
        /// Keeps a run of failing Connect attempts down to one error log. It is reset at the end of
        /// a Connect that neither throws nor fails on the proxy.
        /// </summary>
        [NonSerialized]
        private bool connectionErrorEventAdded;

        public QUASAREN()
            : base()
        {
        }

        /// <summary>
        /// The password goes through DecryptedPassword, so only its encrypted form is kept on the
        /// object.
        /// </summary>
        public QUASAREN(string ip, int port, int portRTSP, int portPlay, string login, string pass, string name, bool proxy, int proxyPort, int proxyRTSP, int proxyPLAY)
            : base(name, ip, port)
        {
            // Simply set the plain password through DecryptedPassword setter
            DecryptedPassword = pass;

            PortRtsp = portRTSP;
            PortPlay = portPlay;
            Login = login;
            EnableProxy = proxy;
            QUASARENProxy = proxyPort;
            RtspProxy = proxyRTSP;
            PlayProxy = proxyPLAY;
        }

        /// <summary>
        /// Works in this order: move any plain password, create or reuse the client, and, only when
        /// the client is not yet connected, copy login, address and ports into it and start the
        /// watchdog. If the client is already connected, only the error flag is reset.
        /// </summary>
        protected override bool Connect()
        {
            bool val = false;
            try
            {
                // remove plain text from xml
                if (!string.IsNullOrEmpty(Pass))
                {
                    DecryptedPassword = Pass;
                }

                if (clientQUASAREN == null)
                {
                    clientQUASAREN = new QuasarenClient(this);
                }
                if (!clientQUASAREN.IsConnected)
                {
                    clientQUASAREN.Enabled = true;
                    clientQUASAREN.Login = Login;
                    clientQUASAREN.Password = DecryptedPassword;
                    clientQUASAREN.Address = new Quasaren.Common.Base.AddressIP(IP);
                    clientQUASAREN.QuasarenPort = Port;
                    clientQUASAREN.RtspPort = PortRtsp;
                    clientQUASAREN.QuasarenPlaybackPort = PortPlay;

                    // IsConnected is read straight after WatchDogStart. If it is still false and
                    // the state is not an authentication error, nothing is logged here.
                    clientQUASAREN.WatchDogStart();
                    if (clientQUASAREN.IsConnected)
                    {
                        if (EnableProxy)
                        {
                            // When a proxy fails to start, Disconnect also stops any listeners
                            // that did start. The flag stays set after return, so repeated proxy
                            // failures log once.
                            if (!StartListeningForProxyConnection())
                            {
                                Disconnect();
                                if (!connectionErrorEventAdded)
                                {
                                    connectionErrorEventAdded = true;
                                    Kernel.Instance.AddLog(new DeviceLog(Logs.Enum.LogType.error, this, Name, Translation.dictionary.Instance["Can't connect to QUASAREN"] + ". " + Translation.dictionary.Instance["Port error."], DateTime.Now));
                                }
                                return false;
                            }
                        }

                        // Runs only after a successful connect. Counters are requested first, then
                        // the connected state is set, then the time check and the success log
                        // follow.
                        SendCounterListRequest();

                        Kernel.Instance.SetState(this, State.connected, true);

                        CheckTimeSynchronization(clientQUASAREN.TimeServer, 30);

                        OnAuthenticated();
                    }
                    else if (clientQUASAREN.State == DeviceIPState.authenticationError)
                    {
                        // Logs the failure and disposes the alive timer.
                        OnAuthenticationError();
                    }
                }

                // Cleared so that a later failure, after a good or neutral attempt, is logged
                // again.
                connectionErrorEventAdded = false;
            }
            catch (Exception ex)
            {
                // A thrown exception is logged with its message, but only once per run of
                // failures.
                if (!connectionErrorEventAdded)
                {
                    connectionErrorEventAdded = true;
                    Kernel.Instance.AddLog(new DeviceLog(Logs.Enum.LogType.error, this, Name, Translation.dictionary.Instance["Can't connect to QUASAREN"] + ": " + ex.Message, DateTime.Now));
                }
            }

            return val;
        }

        [NonSerialized]
        private RemoteProxyQuasaren mainProxy;
        [NonSerialized]
        private RemoteProxyQuasaren rstpProxy;
        [NonSerialized]
        private RemoteProxyQuasaren playProxy;

        /// <summary>
        /// Starts, in order, the main, RTSP and playback proxies, each mapping a local port to the
        /// matching server port on IP. It returns false at the first proxy that fails to start, and
        /// earlier proxies keep listening until StopListening runs, which Disconnect calls through
        /// Disconnected.
        /// </summary>
        private bool StartListeningForProxyConnection()
        {
            mainProxy = new RemoteProxyQuasaren();
            mainProxy.listen = true;
            mainProxy.ClientPort = QUASARENProxy;
            mainProxy.QuasarenPort = Port;
            mainProxy.QuasarenIP = IP;
            if (!mainProxy.Start())
            {
                return false;
            }

            rstpProxy = new RemoteProxyQuasaren();
            rstpProxy.listen = true;
            rstpProxy.ClientPort = RtspProxy;
            rstpProxy.QuasarenPort = PortRtsp;
            rstpProxy.QuasarenIP = IP;
            if (!rstpProxy.Start())
            {
                return false;
            }

            playProxy = new RemoteProxyQuasaren();
            playProxy.listen = true;
            playProxy.ClientPort = PlayProxy;
            playProxy.QuasarenPort = PortPlay;
            playProxy.QuasarenIP = IP;
            if (!playProxy.Start())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Each proxy is checked for null, stopped and dropped, so a second call, or a call when
        /// the proxy was never enabled, does nothing.
        /// </summary>
        private void StopListening()
        {
            if (mainProxy != null)
            {
                mainProxy.listen = false;
                mainProxy.StopListener();
                mainProxy = null;
            }

            if (rstpProxy != null)
            {
                rstpProxy.listen = false;
                rstpProxy.StopListener();
                rstpProxy = null;
            }

            if (playProxy != null)
            {
                playProxy.listen = false;
                playProxy.StopListener();
                playProxy = null;
            }

        }

        /// <summary>
        /// The base class disconnects first. The client is disconnected and disabled only if it is
        /// connected. Disconnected then stops the proxies and updates the state.
        /// </summary>
        public override bool Disconnect()
        {
            base.Disconnect();

            if (clientQUASAREN != null && clientQUASAREN.IsConnected)
            {
                clientQUASAREN.Disconnect();
                clientQUASAREN.Enabled = false;
            }

            Disconnected();
            return true;
        }

        /// <summary>
        /// Stops the proxies every time. The state is set to disconnected only when the device was
        /// connected, and "ConnectionLost" is logged only if SetState reports a change and the
        /// device is not a permanent connection.
        /// </summary>
        internal void Disconnected()
        {
            StopListening();

            if (IsConnected)
            {
                if (Kernel.Instance.SetState(this, State.connected, false))
                {
                    if (!this.ifPermanentConnection)
                    {
                        Kernel.Instance.AddLog(new DeviceLog(Logs.Enum.LogType.unpluged, this, Name, Translation.dictionary.Instance["ConnectionLost"], DateTime.Now));
                    }
                }
            }
        }

        private void OnAuthenticationError()
        {
            Kernel.Instance.AddLog(new DeviceLog(Logs.Enum.LogType.error, this, Name, Translation.dictionary.Instance["Authentication error"], DateTime.Now));
            StopQUASARENListner();
        }

        private void OnAuthenticated()
        {
            Kernel.Instance.AddLog(new DeviceLog(Logs.Enum.LogType.ok, this, Name, Translation.dictionary.Instance["Connection has been made"], DateTime.Now));
        }

        /// <summary>
        /// Moves the next tick 5000 ms ahead with a 5000 ms period. It does nothing when no timer
        /// exists.
        /// </summary>
        private void ResetTimer()
        {
            if (aliveTimer != null)
            {
                aliveTimer.Change(5000, 5000);
            }
        }

        /// <summary>
        /// Disposes the timer and drops the reference, so a second call is harmless.
        /// </summary>
        private void StopQUASARENListner()
        {
            if (aliveTimer != null)
            {
                aliveTimer.Dispose();
            }
            aliveTimer = null;
        }

        /// <summary>
        /// Turning connected off (val maps to false through IntToBool) is passed on to every child
        /// object, so streams and I/Os drop with their server. Turning it on is not passed on; each
        /// child gets its own connected state from UpdateItem.
        /// </summary>
        public override bool SetState(State state, int val)
        {
            bool doChange = base.SetState(state, val);

            if (state == State.connected && !Tools.IntToBool(val))
            {
                foreach (AppObject ob in AppObjects.Instance.GetAppObjectsForParentId(Id))
                {
                    Kernel.Instance.SetState(ob, State.connected, val);
                }
            }

            return doChange;
        }

        /// <summary>
        /// The result includes StreamShot objects, because they are Streams; GotChannelList skips
        /// them when it removes streams.
        /// </summary>
        private List<AppObject> GetStreams()
        {
            return AppObjects.Instance.GetAppObjectsForParentId(Id).Where(s => s is Stream).ToList();
        }

        /// <summary>
        /// Used by needToRemoveIO to find the input and output children that are compared against a
        /// reported list.
        /// </summary>
        private List<AppObject> GetIOs()
        {
            return AppObjects.Instance.GetAppObjectsForParentId(Id).Where(s => s is QUASARENInput || s is QUASARENOutput).ToList();
        }

        /// <summary>
        /// Needs clientQUASAREN to exist; Connect calls it only after the client reports connected.
        /// </summary>
        public void SendCounterListRequest()
        {
            clientQUASAREN.SendCounterListRequest();
        }

        /// <summary>
        /// Counter values are stored in Torlaren.DeviceCounters under this device's Id.
        /// </summary>
        internal void CounterValueUpdate(Counter counter)
        {
            Kernel.Instance.Torlaren.DeviceCounters.Update(Id, (ICounter<Int64>)counter);
        }

        /// <summary>
        /// Replaces or merges the whole counter list for this device's Id; which of the two depends
        /// on DeviceCounters.Update.
        /// </summary>
        internal void CounterListUpdate(ICollection<Counter> counters)
        {
            Kernel.Instance.Torlaren.DeviceCounters.Update(Id, (IEnumerable<ICounter<long>>)counters);
        }


        /// <summary>
        /// Finds the first child INMSElem whose Path equals ds.Path and applies the reported state
        /// and value to it. A null ds is ignored.
        /// </summary>
        internal void GotIOStateChange(DevState ds)
        {
            if (ds != null)
            {
                AppObject ob = AppObjects.Instance.GetAppObjectsForParentId(Id).Where(o => o is INMSElem && (o as INMSElem).Path == ds.Path).FirstOrDefault();

                Kernel.Instance.SetState(ob, ds.MyState, ds.Value);
            }
        }

        /// <summary>
        /// A positive DevId means the event concerns a device behind the server. Its logs come from
        /// GetLogDevice, and each one is added and checked for motion. Otherwise it is a
        /// server-level event, logged against this object unless its type maps to none. Any
        /// exception is written to the log file and does not leave this method.
        /// </summary>
        internal void GotEvent(TransportEvent ev)
        {
            try
            {
                if (ev.DevId > 0)
                {
                    List<DeviceLog> lLogs = GetLogDevice(ev);
                    foreach (DeviceLog l in lLogs)
                    {
                        Kernel.Instance.AddLog(l);
                        GetEventFromLog(l);
                    }
                }
                else
                {
                    Logs.Enum.LogType logType = TranslateLogType(ev.Type);
                    if (logType != Logs.Enum.LogType.none || ev.Type == "aplicationOff")
                    {
                        Kernel.Instance.AddLog(new DeviceLog(logType, this, Name, ev.Name, ev.Date));
                    }
                }
            }
            catch (Exception ex)
            {
                LogsTools.AddLogToFile("QUASAREN.GotEvent: " + ex.Message);
            }
        }

        /// <summary>
        /// UpdateItem runs for every entry even after a change has been found, so all entries get
        /// created or updated. For example, with entries A, B and C, where only B is new, it
        /// returns true after all three are processed.
        /// </summary>
        private bool IsConfigurationIOChanged(DevicesInfoList list)
        {
            bool is_conf_changed = false;

            foreach (DevicesInfo devInfo in list.list)
            {
                if (UpdateItem(devInfo))
                    is_conf_changed = true;
            }

            return is_conf_changed;
        }

        /// <summary>
        /// Any input or output child whose Path matches no non-null entry in the list is removed
        /// from AppObjects and reported to clients. Returns true only if something was removed.
        /// </summary>
        private bool needToRemoveIO(DevicesInfoList list)
        {
            bool result = false;
            bool ischanged = false;

            List<AppObject> ios = GetIOs();
            List<AppObject> aobjs = new List<AppObject>();
            if (ios != null)
            {
                foreach (AppObject o in ios)
                {
                    INMSElem s = (INMSElem)o;
                    DevicesInfo dev = list.list.Where(info => { return info != null && info.Path == s.Path; }).FirstOrDefault();
                    if (dev == null)
                    {
                        aobjs.Add(s as AppObject);
                        ischanged = true;
                    }
                }
            }

            if (ischanged)
            {
                AppObjects.Instance.RemoveAppObjects(aobjs);
                CommonSystem.SendDelDeviceToClients(aobjs);
                result = true;
            }

            return result;
        }
        
        /// <summary>
        /// Both steps run before they are combined: new and changed items are applied first, then
        /// stale items are removed. AppObjects is saved once, and only if either step reports a
        /// change.
        /// </summary>
        internal void GotIOList(DevicesInfoList list)
        {
            bool isconfigureUpdated = IsConfigurationIOChanged(list);
            bool needToRemove = needToRemoveIO(list);
            bool updated = isconfigureUpdated | needToRemove;

            string msgConfigUpdated = this.Name + string.Format("Update Input/Output: ChangesOrRemove - {0} (changed: {1}, remove: {2})", updated, isconfigureUpdated, needToRemove);
            Utilities.Tools.Logs.DiagnosticLogTools.Instance.AddLog(
                Utilities.Enums.LogSectionType.Communication, 
                Utilities.Enums.LogsType.Log, 
                msgConfigUpdated);

            if (updated)
            {
                AppObjects.Instance.Save();
                Utilities.Tools.Logs.DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.Communication, Utilities.Enums.LogsType.Log, this.Name + " - appobjects are saved");
            }
        }

        /// <summary>
        /// Updates or creates every reported channel, then removes streams the server no longer
        /// lists. The removal loop runs only while there are more streams than reported entries.
        /// Example: streams A, B, C and D with entries A and C. A matches, so index goes to 1. B
        /// has no match and is removed, leaving 3 streams, and index 1 now points at C. C matches,
        /// so index goes to 2. D is removed, leaving 2 streams, and the loop stops.
        /// </summary>
        internal void GotChannelList(DevicesInfoList list)
        {
            bool needToSave = false;
            foreach (DevicesInfo devInfo in list.list)
            {
                needToSave |= UpdateItem(devInfo);
            }

            List<AppObject> streams = GetStreams();
            if (streams != null)
            {

                List<AppObject> aobjs = new List<AppObject>();
                Int32 index = 0;

                while (streams.Count > list.list.Count && index < streams.Count)
                {
                    Stream s = (Stream)streams[index];
                    DevicesInfo dev = list.list.Where(info => { return info != null && info.Path == s.Path; }).FirstOrDefault();

                    // StreamShot children are never removed on their own here. A fish-eye stream
                    // takes its StreamShot views with it, so no view keeps an orphaned
                    // parentStreamID.
                    if (dev == null && !(s is StreamShot))
                    {
                        if (s.IsFishEye)
                        {
                            List<AppObject> fishStream = AppObjects.Instance.GetSystemElemsOfType<StreamShot>(s.ParentId).Where(x => x.parentStreamID == s.Id).ToList<AppObject>();
                            aobjs.AddRange(fishStream);
                        }
                        aobjs.Add(s as AppObject);
                        // index is not advanced after a removal, because the next stream has moved
                        // into the current slot.
                        streams.Remove(s as AppObject);
                        needToSave = true;
                    }
                    else
                        index++;
                }

                // Called even when aobjs is empty.
                AppObjects.Instance.RemoveAppObjects(aobjs);
                CommonSystem.SendDelDeviceToClients(aobjs);
            }

            if (needToSave)
            {
                AppObjects.Instance.Save();
            }
        }


        /// <summary>
        /// Only motionStarted changes state, by setting motion on the device the log belongs to.
        /// The motion flag is reset from IsMotion the next time UpdateStream runs.
        /// </summary>
        private void GetEventFromLog(DeviceLog l)
        {
            if (l.LType == Logs.Enum.LogType.motionStarted)
            {
                Kernel.Instance.SetState(l.DevId, State.motion, 1);
            }
        }

        /// <summary>
        /// Matches the server's event type strings exactly and case-sensitively. Several strings
        /// share a log type: both network and camera stream loss map to unpluged, and StreamStatus
        /// and AnalogVideoLost map to videoLost. Unknown strings are written to the diagnostic log
        /// and return none.
        /// </summary>
        private Logs.Enum.LogType TranslateLogType(string p)
        {
            switch (p)
            {
                case "aplicationOn":
                    return Logs.Enum.LogType.applicationStart;
                case "aplicationOff":
                    return Logs.Enum.LogType.applicationStop;
                case "LogingInError":
                    return Logs.Enum.LogType.AuthorizationFalure;
                case "ConfigurationChanged":
                    return Logs.Enum.LogType.ConfigUpdated;
                case "Panic":
                    return Logs.Enum.LogType.Panic;
                case "deviceNetworkLost":
                    return Logs.Enum.LogType.unpluged;
                case "deviceMotionDetection":
                    return Logs.Enum.LogType.motionStarted;
                case "deviceCameraStreamLost":
                    return Logs.Enum.LogType.unpluged;
                case "devicecameraStreamLive":
                    return Logs.Enum.LogType.ok;
                case "LocalUser":
                    return Logs.Enum.LogType.userLogin;
                case "LocalUserOut":
                    return Logs.Enum.LogType.userLogOut;
                case "StreamStatus":
                case "AnalogVideoLost":
                    return Logs.Enum.LogType.videoLost;
                case "deviceAnalyticDetection":
                    return Logs.Enum.LogType.analyticDetection;
                default:
                    Utilities.Tools.Logs.DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.Communication, Utilities.Enums.LogsType.Log, "QUASAREN - ", p);
                    return Logs.Enum.LogType.none;
            }
        }

        /// <summary>
        /// Returns the shared lLogs list, cleared at each call, so the caller must use the result
        /// before the next event arrives. A positive ChannelId gives one log per non-StreamShot
        /// Stream child whose OwnerQUASARENId equals DevId and whose QUASARENId equals ChannelId,
        /// even when the type maps to none. Otherwise one log is attached to this server, unless
        /// the type is none or deviceNetworkLost.
        /// </summary>
        private List<DeviceLog> GetLogDevice(TransportEvent ev)
        {
            List<AppObject> obs = AppObjects.Instance.GetAppObjectsForParentId(Id);
            if (lLogs == null)
                lLogs = new List<DeviceLog>();

            lLogs.Clear();

            if (ev.ChannelId > 0)
            {
                List<AppObject> llobj = obs.Cast<AppObject>().Where(ob => ob is Stream && (ob as Stream).OwnerQUASARENId == ev.DevId && (ob as Stream).QUASARENId == ev.ChannelId).ToList<AppObject>();
                if (llobj != null)

                    foreach (AppObject obj in llobj)
                    {
                        if (!(obj is StreamShot))
                        {
                            Utilities.Tools.Logs.DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.Communication, Utilities.Enums.LogsType.Log, "[Event] - ", TranslateLogType(ev.Type).ToString(), ev.Name, obj.Name);
                            lLogs.Add(new DeviceLog(TranslateLogType(ev.Type), obj, obj.Name, ev.Name, ev.Date));
                        }                    
                    }
            }
            else
            {
                Logs.Enum.LogType logType = TranslateLogType(ev.Type);
                if (logType != Logs.Enum.LogType.none)
                {                
                    if(ev.Type != "deviceNetworkLost")
                    {
                        Utilities.Tools.Logs.DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.Communication, Utilities.Enums.LogsType.Log, "[Event] - ", logType.ToString(), ev.Name);
                        lLogs.Add(new DeviceLog(logType, this, Name, ev.Name, ev.Date));
                    }    
                }            
            }

            return lLogs;
        }

        /// <summary>
        /// Looks for an input, output or stream child of this server with the same Path. If none is
        /// found, it builds one from devInfo.Type, adds it and announces it to clients. If one is
        /// found, a stream or output is compared and then updated; existing inputs are not
        /// compared. Returns true when an object was created or a compared field differed, and in
        /// every case where an object exists it copies devInfo.Connected onto it.
        /// </summary>
        internal bool UpdateItem(DevicesInfo devInfo)
        {
            SystemElem ob = AppObjects.Instance.GetSystemElemsOfType<SystemElem>(Id).FirstOrDefault(appOb =>
                (appOb is QUASARENInput && ((QUASARENInput)appOb).Path == devInfo.Path)
                 || (appOb is QUASARENOutput && ((QUASARENOutput)appOb).Path == devInfo.Path)
                 || (appOb is Stream && ((Stream)appOb).Path == devInfo.Path)
                 );
            bool isNew = false;
            if (ob == null)
            {
                switch (devInfo.Type)
                {
                    case DevType.input:
                        ob = new QUASARENInput(devInfo.Path, devInfo.AdditionalNb, Id, devInfo.QUASARENId, devInfo.OwnerQUASARENId, devInfo.Path);
                        break;
                    case DevType.output:
                        ob = new QUASARENOutput(devInfo.Path, devInfo.AdditionalNb, Id, devInfo.QUASARENId, devInfo.OwnerQUASARENId, devInfo.Path);
                        // A new output starts with the on state the server reports.
                        ob.SetState(State.on, Tools.BoolToInt(devInfo.OnState));
                        break;
                    case DevType.stream:
                        // Only the main stream entry, where Path equals PathMain, creates a
                        // Stream. A division entry with another Path creates nothing.
                        if (devInfo.Path == devInfo.PathMain) // don't add stream if path of division
                        {
                            ob = new Stream(devInfo.Description, Id);
                            UpdateStream((Stream)ob, devInfo);
                        }
                        break;
                }

                if (ob != null)
                {
                    isNew = true;
                    AppObjects.Instance.AddAppObject(ob);
                    CommonSystem.SendNewDeviceToClients(ob);
                }
            }
            else
            {
                if (ob is Stream)
                {
                    // The check must come before UpdateStream, which overwrites the very fields
                    // being compared.
                    isNew = CheckStream((Stream)ob, devInfo);
                    UpdateStream((Stream)ob, devInfo);

                    // After the parent is updated, each fish-eye view receives the parent's new
                    // path and ids.
                    if (((ob as Stream).IsFishEye))
                    {
                        foreach (StreamShot ss in AppObjects.Instance.Collection.OfType<StreamShot>().Where<StreamShot>(x => x.parentStreamID == ob.Id))
                            UpdateFishEyeView(ss, ob as Stream);
                    }
                }
                else if (ob is QUASARENOutput)
                {
                    isNew = CheckOutput((QUASARENOutput)ob, devInfo);
                    UpdateOutput((QUASARENOutput)ob, devInfo);
                }
            }

            if (ob != null)
            {
                Kernel.Instance.SetState(ob, State.connected, devInfo.Connected);
            }

            return isNew;
        }

        /// <summary>
        /// Only the number is compared, matching the single field UpdateOutput copies.
        /// </summary>
        private bool CheckOutput(QUASARENOutput nmsoutput, DevicesInfo devInfo)
        {
            bool needToUpdateDeviceConfig = false;
            if (nmsoutput.Nb != devInfo.AdditionalNb)
            {
                needToUpdateDeviceConfig = true;
            }

            return needToUpdateDeviceConfig;
        }

        private void UpdateOutput(QUASARENOutput nmsoutput, DevicesInfo devInfo)
        {
            nmsoutput.Nb = devInfo.AdditionalNb;
        }

        /// <summary>
        /// Copies the parent stream's Path, PathDivision and ids so that a fish-eye view addresses
        /// the same source.
        /// </summary>
        private void UpdateFishEyeView(StreamShot ss, Stream s)
        {
            ss.Path = s.Path;
            ss.PathDivision = s.PathDivision;
            ss.QUASARENId = s.QUASARENId;
            ss.OwnerQUASARENId = s.OwnerQUASARENId;
        }

        /// <summary>
        /// Name is taken from Description. Motion and recording go through Kernel state rather than
        /// fields, and CheckStream does not compare them, so they never mark the configuration as
        /// changed.
        /// </summary>
        private void UpdateStream(Stream s, DevicesInfo devInfo)
        {
            s.Name = devInfo.Description;
            s.Path = devInfo.Path;
            s.PathDivision = devInfo.PathDivision;
            s.VideoEnable = devInfo.VideoEnable;
            s.AudioEnable = devInfo.AudioEnable;
            s.OtherEnable = devInfo.OtherEnable;
            s.QUASARENId = devInfo.QUASARENId;
            s.OwnerQUASARENId = devInfo.OwnerQUASARENId;
            s.IsFishEye = devInfo.IsFishEye;
            Kernel.Instance.SetState(s, State.motion, devInfo.IsMotion);
            Kernel.Instance.SetState(s, State.recording, devInfo.IsRecording);
        }

        /// <summary>
        /// Returns true if any field that UpdateStream copies differs, with Name compared to
        /// devInfo.Description.
        /// </summary>
        public bool CheckStream(Stream s, DevicesInfo devInfo)
        {
            bool needToUpdateDeviceConfig = false;
            if (s.Name != devInfo.Description
                || s.Path != devInfo.Path
                || s.PathDivision != devInfo.PathDivision
                || s.VideoEnable != devInfo.VideoEnable
                || s.AudioEnable != devInfo.AudioEnable
                || s.OtherEnable != devInfo.OtherEnable
                || s.OtherEnable != devInfo.OtherEnable
                || s.QUASARENId != devInfo.QUASARENId
                || s.OwnerQUASARENId != devInfo.OwnerQUASARENId
                || s.IsFishEye != devInfo.IsFishEye)
            {
                needToUpdateDeviceConfig = true;
            }

            return needToUpdateDeviceConfig;
        }

        /// <summary>
        /// The change check compares this object with the incoming one before base copies the
        /// values over. Proxy ports count only when the incoming object has the proxy enabled. The
        /// IP and the RTSP and playback ports are compared as well.
        /// </summary>
        internal override void CopyPropFromObject(AppObject ob)
        {
            bool changedCredentials = false;
            if (ob is QUASAREN)
            {
                if (this.Port != ((QUASAREN)ob).Port)
                {
                    changedCredentials = true;
                }
                else if (!Equals(this.IP, ((QUASAREN)ob).IP))
                {
                    changedCredentials = true;
                }
                else if (this.PortRtsp != ((QUASAREN)ob).PortRtsp || this.PortPlay != ((QUASAREN)ob).PortPlay)
                {
                    changedCredentials = true;
                }
                else if (this.Login != ((QUASAREN)ob).Login)
                {
                    changedCredentials = true;
                }
                else if (this.DecryptedPassword != ((QUASAREN)ob).DecryptedPassword)
                {
                    changedCredentials = true;
                }
                else if (this.EnableProxy != ((QUASAREN)ob).EnableProxy)
                {
                    changedCredentials = true;
                }
                else if (((QUASAREN)ob).EnableProxy)
                {
                    if (this.QUASARENProxy != ((QUASAREN)ob).QUASARENProxy)
                    {
                        changedCredentials = true;
                    }
                    else if (this.PlayProxy != ((QUASAREN)ob).PlayProxy)
                    {
                        changedCredentials = true;
                    }
                    else if (this.RtspProxy != ((QUASAREN)ob).RtspProxy)
                    {
                        changedCredentials = true;
                    }
                }
            }

            // The comparison above must run before base copies the new values in, or both sides
            // would be equal. ResetConnection comes after the copy, so the reconnect uses the new
            // settings.
            base.CopyPropFromObject(ob);

            if (changedCredentials)
            {
                ResetConnection();
            }
        }

        /// <summary>
        /// A null order is ignored. The value is rounded with Math.Round's default to-even rule, so
        /// 2.5 is sent as 2 and 3.5 as 4, as the only element of the parameter array.
        /// </summary>
        internal void SetPTZCommand(Stream stream, NumericOrder numericOrder, PTZcameraFunction function)
        {
            if (numericOrder != null)
            {
                clientQUASAREN.SendPTZCommand(stream.Path, 0, 0, 0, PTZfunctionMain.notDefined, function, new int[] { (int)Math.Round(numericOrder.Value) });
            }
        }

        /// <summary>
        /// clientQUASAREN is used without a null check here, unlike in TriggerAlarm and RequestPanic.
        /// </summary>
        internal void TurnOnPort(int nb)
        {
            clientQUASAREN.SetOutput(nb, true);
        }

        /// <summary>
        /// Same as TurnOnPort, but sends false for output nb.
        /// </summary>
        internal void TurnOffPort(int nb)
        {
            clientQUASAREN.SetOutput(nb, false);
        }

        /// <summary>
        /// The alarm targets the stream by its Path. It does nothing before the first Connect has
        /// created the client.
        /// </summary>
        internal void TriggerAlarm(Stream stream)
        {
            if (clientQUASAREN != null)
            {
                clientQUASAREN.AlarmOnStream(stream.Path);
            }
        }

        /// <summary>
        /// The server-specific log types are listed before those of the base class.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public override IEnumerable<Logs.Enum.LogType> PossibleLogTypes
        {
            get
            {
                List<Logs.Enum.LogType> list = new List<Logs.Enum.LogType>() { Logs.Enum.LogType.applicationStop,
                    Logs.Enum.LogType.AuthorizationFalure,
                    Logs.Enum.LogType.ConfigUpdated,
                    Logs.Enum.LogType.Panic,
                    Logs.Enum.LogType.userLogin,
                    Logs.Enum.LogType.userLogOut,
                    Logs.Enum.LogType.panicOn,
                };

                list.AddRange(base.PossibleLogTypes);

                return list;
            }
        }

        /// <summary>
        /// Panic is the only order offered, and it is the only kind DoCommand acts on.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                return new List<Order>() { 
                    new Order(OrderKind.Panic),
                };
            }
        }

        /// <summary>
        /// Any order kind other than Panic is ignored.
        /// </summary>
        internal override void DoCommand(Order order)
        {
            if (order.Kind == OrderKind.Panic)
            {
                RequestPanic();
            }
        }

        /// <summary>
        /// Does nothing before the first Connect has created the client.
        /// </summary>
        internal void RequestPanic()
        {
            if (clientQUASAREN != null)
            {
                clientQUASAREN.PanicRequest();
            }
        }
    }
}
