/*
 * Represents a network device that talks to a server over SSH through AscomService and passes each
 * received message to an AscomNismStateManager. ForceConnect pings the host first, then builds the
 * service, attaches error and password-expiry handlers, connects, and only after a successful
 * connect subscribes to incoming messages. Connected or disconnected state is pushed to the server
 * and to every descendant location, which is found by walking AppObjects recursively by parent id.
 * SetDisconnectedState drops both the service and the message manager, so ForceConnect recreates
 * the manager on the next attempt.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using Ascom;
using Ascom.Ascom;
using Ascom.Xmls;
using Ascom.EventArgs;
using Utilities;
using Seldelor.Utilities;
using Logs.Enum;
using Translation;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class AscomNismServer : SystemIP
    {
        public string Login { get; set; }
        public string PasswordEncrypted { get; set; }
        /// <summary>
        /// Used as the number of minutes the connecting thread sleeps after a failed ping; zero is
        /// replaced in ForceConnect.
        /// </summary>
        public int Timeout { get; set; } // In minutes!
        public long UniteServerId { get; set; }
        /// <summary>
        /// Keep-alive interval in seconds, converted with TimeSpan.FromSeconds when the service is
        /// built.
        /// </summary>
        public int KeepAliveSSHConnection { get; set; }


        /// <summary>
        /// Not serialized and set to null on disconnect; ForceConnect recreates it whenever it is
        /// null.
        /// </summary>
        [NonSerialized]
        private AscomNismStateManager messageManager;
        [NonSerialized]
        [System.Xml.Serialization.XmlIgnore]
        private AscomService _service;

        public override LicenseOption getLicenseOption()
        {
            return LicenseOption.Ascom;
        }

        public AscomNismServer() : base()
        {
            messageManager = new AscomNismStateManager(this);
        }

        public AscomNismServer(string name, string ip, int port) : base(name, ip, port)
        {
            messageManager = new AscomNismStateManager(this);
        }
        /// <summary>
        /// Sends one ping with a 1000 ms timeout; any exception is swallowed and Unknown is
        /// returned, which ForceConnect treats as a failure.
        /// </summary>
        protected IPStatus CheckStatus()
        {
            IPStatus status = IPStatus.Unknown;
            try
            {
                var pingSender = new Ping();
                status = pingSender.Send(this.IP, 1000).Status;
            }
            catch (Exception)
            {

            }
            return status;
        }

        protected override bool ForceConnect()
        {


            try
            {


                if (messageManager == null)
                {
                    messageManager = new AscomNismStateManager(this);
                }
                // Zero means unset and is replaced by the minimal SSH minute span, converted to
                // int.
                if (Timeout == 0)
                {
                    Timeout = System.Convert.ToInt32(Ascom.Communication.SSHBase.MinimalMinuteTimeSpanSSHConnection);
                }
                var status = CheckStatus();
                if (status != IPStatus.Success)
                {
                    LogsTools.AddLogToFile("AscomNISMServer ForceConnect Ping status " + status + " thread paused for " + Timeout + " minutes");
                    // Blocks the calling thread for the full Timeout before reporting failure, so
                    // with Timeout 5 the caller waits five minutes and then gets false.
                    System.Threading.Thread.Sleep(TimeSpan.FromMinutes(Timeout));
                    return false;
                }
                // With KeepAliveSSHConnection 30 the keep-alive interval is 30 seconds; the
                // password comes from the decrypting property and is empty if decryption fails.
                this._service = new AscomService(IP, Port, Login, DecryptedPassword, TimeSpan.FromSeconds(Convert.ToDouble(KeepAliveSSHConnection)));
                // Error and password-expiry handlers are attached before Connect, so events raised
                // while connecting are already handled.
                this._service.ErrorReceive += new EventHandler<ExceptionEventArgs>(OnSshException);
                this._service.PasswordExpired += _service_PasswordExpired;
                var result = _service.Connect();
                if (!result.HasError)
                {
                    // Incoming messages are routed to the state manager only after a connect
                    // without error.
                    _service._queueWorker.MessageReceived += new EventHandler<MessageEventArgs>(ProcessIncommingMessage);
                    AddLogAndSetDeviceState(LogType.PROGRAM_STARTED, null);
                    this.SetAllChildren(true);
                    return true;
                }
                else
                {
                    this.SetAllChildren(false);
                    return false;
                }
            }
            catch (Exception ex)
            {
                AddLogAndSetDeviceState(LogType.ERROR_DEVICE, null);
                SetDisconnectedState();
                LogsTools.AddErrorToFileWithInnerExceptions("AscomNISMServer ForceConnect", ex);
                return false;
            }
        }

        /// <summary>
        /// If connected and not on a permanent connection, it disconnects and logs the expiry as a
        /// device error; with a permanent connection nothing happens. If not connected, it only
        /// records an ASCOM_CONNECT_ERROR log.
        /// </summary>
        void _service_PasswordExpired(object sender, Renci.SshNet.Common.AuthenticationPasswordChangeEventArgs e)
        {
            if (IsConnected)
            {
                if (!this.ifPermanentConnection)
                {
                    SetDisconnectedState();
                    AddLogAndSetDeviceState(LogType.ERROR_DEVICE, Translation.dictionary.Instance["PasswordExpired"]);
                }
            }
            else
            {
                DeviceLog unconnectedLog = new DeviceLog(LogType.ASCOM_CONNECT_ERROR, this, Name, Translation.dictionary.Instance["PasswordExpired"], DateTime.Now, true);
                Kernel.Instance.AddLog(unconnectedLog);
            }
        }

        /// <summary>
        /// Extends the base behaviour to every descendant location, skipping ids that no longer
        /// resolve to an object.
        /// </summary>
        protected override void SetAllChildren(bool condition)
        {
            base.SetAllChildren(condition);
            foreach (var location in AllLocations)
            {
                AppObject locationObject = AppObjects.Instance.GetAppObjectById(location.Value);
                if (locationObject != null)
                {
                    locationObject.SetConnectedState(condition);
                }
            }
        }
        /// <summary>
        /// Only the encrypted form is persisted; reading gives "" when the password is missing or
        /// fails to decrypt.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string DecryptedPassword
        {
            get
            {
                if (string.IsNullOrEmpty(PasswordEncrypted))
                {
                    return "";
                }
                try
                {
                    return SimpleEncryptor.DecryptFromString(this.PasswordEncrypted);
                }
                catch
                {
                    return "";
                }

            }
            set
            {
                // Empty input and a failed encryption both store "", which clears the saved
                // password.
                if (string.IsNullOrEmpty(value))
                {
                    this.PasswordEncrypted = "";
                }
                else
                {

                    try
                    {
                        this.PasswordEncrypted = SimpleEncryptor.EncryptToString(value);
                    }
                    catch
                    {
                        this.PasswordEncrypted = "";
                    }
                }

            }
        }

        /// <summary>
        /// Rebuilt on every access by a full recursive walk, so repeated calls repeat that walk.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        internal Dictionary<string, long> AllLocations
        {
            get
            {
                return MakeDictionaryLocations();
            }
        }

        /// <summary>
        /// Only AscomNismLocation descendants are keyed, by LocationName; for a duplicate name the
        /// first one found wins and later ones are ignored.
        /// </summary>
        private Dictionary<string, long> MakeDictionaryLocations()
        {
            Dictionary<string, long> res = new Dictionary<string, long>();
            foreach (var child in GetAllLocations(this.Id))
            {
                if (child is AscomNismLocation && !res.ContainsKey(((AscomNismLocation)child).LocationName))
                {
                    res.Add(((AscomNismLocation)child).LocationName, child.Id);
                }
            }
            return res;
        }

        /// <summary>
        /// Depth-first, parent before children: for server children A and B, where A has child A1,
        /// the result is A, A1, B.
        /// </summary>
        private IEnumerable<AppObject> GetAllLocations(long id)
        {
            var result = new List<AppObject>();
            foreach (var child in AppObjects.Instance.GetAppObjectsForParentId(id))
            {

                result.Add(child);
                result.AddRange(GetAllLocations(child.Id));
            }
            return result;
        }

        /// <summary>
        /// The XML is written to the console only for IAscomNisMessage messages, but every message
        /// is forwarded to the manager.
        /// </summary>
        private void ProcessIncommingMessage(object sender, MessageEventArgs e)
        {
            var src = e.Message as IAscomNisMessage;
            if (src != null) Console.WriteLine("NISM " + src.XmlData);
            this.messageManager.ProcessIncomingMessage(e.Message);
        }

        /// <summary>
        /// The server and its children are marked disconnected only when Disconnect reports no
        /// error; the service and manager are dropped in either case.
        /// </summary>
        private void SetDisconnectedState()
        {
            if (this._service != null)
            {
                var result = this._service.Disconnect();
                if (!result.HasError)
                {
                    this.SetAllChildren(false);
                    this.SetConnectedState(false);
                }
                this._service = null;
            }
            this.messageManager = null;
        }

        /// <summary>
        /// On disconnect, every state currently set to 1 is cleared except noLicense, so a missing
        /// license stays flagged.
        /// </summary>
        public override bool SetConnectedState(bool value)
        {
            if (!value && States != null)
            {
                foreach(var pair in States)
                {
                    if(pair.Key != State.noLicense && pair.Value == 1)
                        Kernel.Instance.SetState(this, pair.Key, false);
                }
            }
            return base.SetConnectedState(value);
        }

        /// <summary>
        /// When connected, it tears down the connection, adds an alarm unless the connection is
        /// permanent, and logs a device error. Otherwise the exception is logged only as an
        /// ASCOM_CONNECT_ERROR.
        /// </summary>
        private void OnSshException(object sender, ExceptionEventArgs e)
        {
            Console.WriteLine("ASCOM EXCEPTION " + e.Exception);
            if (IsConnected)
            {
                SetDisconnectedState();
                if (!this.ifPermanentConnection)
                {
                    Alarm alarm = new Alarm(LogType.CONNECTION_ERROR, this, Name, Translation.dictionary.Instance["Error connection. Device is not connected"], DateTime.Now, null);
                    Kernel.Instance.AddLog(alarm);
                }
                AddLogAndSetDeviceState(LogType.ERROR_DEVICE, e.Exception);
            }
            else
            {
                DeviceLog unconnectedLog = new DeviceLog(LogType.ASCOM_CONNECT_ERROR, this, Name, e.Exception, DateTime.Now, true);
                Kernel.Instance.AddLog(unconnectedLog);
            }
        }
        /// <summary>
        /// Looks the name up among descendant locations and returns null if it is not found.
        /// </summary>
        public AppObject GetDeviceByName(string name)
        {
            AppObject res = null;
            long id = 0;
            if (this.AllLocations.TryGetValue(name, out id))
            {
                res = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(id);
            }
            return res;
        }

        public void CheckSynchronization(DateTime deviceTime, int allowedDifferenceInSeconds)
        {
            CheckTimeSynchronization(deviceTime, allowedDifferenceInSeconds);
        }

        /// <summary>
        /// Tears down the service first, logs a connection error, then lets the base class finish
        /// disconnecting.
        /// </summary>
        public override bool Disconnect()
        {
            SetDisconnectedState();
            AddLogAndSetDeviceState(LogType.CONNECTION_ERROR, null);
            return base.Disconnect();
        }

        /// <summary>
        /// The base log types plus the device-specific types this server can produce.
        /// </summary>
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                var result = new List<LogType>();
                result.AddRange(base.PossibleLogTypes);
                result.Add(LogType.DEVICE_ADDED);
                result.Add(LogType.DEVICE_STARTED);
                result.Add(LogType.DEVICE_UPDATED);
                result.Add(LogType.DEVICE_DELETED);
                result.Add(LogType.DEVICE_CONNECTION_RESTORED);
                result.Add(LogType.UNDEFINED);
                result.Add(LogType.DEVICE_ERROR_CHECKING);
                result.Add(LogType.ASCOM_CONNECT_ERROR);
                result.Add(LogType.DEVICE_NO_LICENSE);
                result.Add(LogType.DEVICE_INITIALIZED_REMOTELY);
                result.Add(LogType.DEVICE_EXCEPTION);
                result.Add(LogType.DEVICE_SYSTEM_EVENT);
                result.Add(LogType.DEVICE_GENERAL);
                result.Add(LogType.DEVICE_FEATURE_AVAILABLE);
                result.Add(LogType.DEVICE_FEATURE_NOT_AVAILABLE);
                result.Add(LogType.DEVICE_CHECK_SYNCHRONIZATION_OUT_OF_SYNC);
                result.Add(LogType.SERVER_STATE_OK);
                result.Add(LogType.SERVER_STATE_CHANGED);
                result.Add(LogType.DEVICE_PASSWORD_EXPIRED);
                result.Add(LogType.DEVICE_CONNECTION_LOST);

                return result;
            }
        }

        /// <summary>
        /// Adds alarm and damage to the base states.
        /// </summary>
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                var result = new List<State>();
                result.AddRange(base.PossibleStates);
                result.Add(State.alarm);
                result.Add(State.damage);
                return result;
            }
        }
    }
}
