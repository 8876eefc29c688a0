/*
 * Makes a remote video server behave as a local device. It opens a TCP session to the server's
 * control port, logs in, and then copies the server's streams, digital inputs and outputs, disk
 * status, POS data and action counters into local objects. DoConnect stops any old worker, creates
 * the session and starts the Work thread, which sends the login questions and then polls once per
 * second. DoConnect waits up to 5 seconds for ReciveLoginInfo to set bLoginReceived before it
 * sends its initial questions. Incoming commands handed to NewMessage are routed to IsQuestion or
 * IsAnswer. IsAnswer converts JSON payloads to typed objects, dispatches them, then stores the
 * command in lastResponse and pulses SyncRequest so that a blocked SendRequest can return it.
 */
using System.Net;
using System;
using System.Linq;
using System.Net.Sockets;
using System.Threading;

using Quasaren.Common;
using Quasaren.Common.Base.LogSystem;
using Quasaren.Net.QuasarenServer.QuasarenServer_Engine;
using DorteZa.Command;
using DorteZa.Interface;
using Quasaren.Common.Net;
using Quasaren.Common.Crypt;

using System.Xml.Serialization;

using Quasaren.Common.Enums.LogSystem;

using System.Collections.Generic;
using Quasaren.Common.Enums;
using Quasaren.Device.DeviceIP.DradeRa.QuasarenSatellite;
using Quasaren.Common.Enums.Devices;
using Quasaren.Common.Structs;
using Seldelor.Utilities.Serializers;
using Quasaren.Common.Base.Devices;
using Quasaren.Common.Base;
using Quasaren.Common.Base.Events.Device;
using Quasaren.Common.Interfaces.Devices;
using Quasaren.Common.Interfaces.Devices.IP;
using Quasaren.Common.Interfaces;
using Quasaren.Common.Interfaces.InputOutput;
using Quasaren.Common.Interfaces.PTZ;
using Quasaren.Common.Enums.PTZ;


using Newtonsoft.Json.Linq;

namespace Quasaren.Devices.DradeRa
{
    /// <summary>
    /// Fields marked NonSerialized hold runtime state (session, worker thread, timers, sync
    /// objects) and are left out of serialization. Settings that persist go through varDradeRa and
    /// the properties built on it.
    /// </summary>
    [Serializable]
    public class DradeRa :DeviceIP, IDeviceVideo , IDradeRa , IRemoteQuasarenObject , IReciveElement , IDeviceWeb , IRtspDevice , IBandwidthInfo , IGetDeviceName
    {
        #region variables
        
        /// <summary>
        /// CloseSession sets this to null. It is filled again from ServerInfo.QuasarenVersion or
        /// from the version fields of a received device list.
        /// </summary>
        [System.NonSerialized]
        private System.Version serverVersion;
        /// <summary>
        /// Cache behind CommunicationSerializationMethod. While it equals
        /// SerializationMethod.Nothing, the getter picks Binary or Xml from Root.Setup and stores
        /// the result here.
        /// </summary>
        [System.NonSerialized]
        private SerializationMethod _communicationSerializationMethod; // cached CommunicationSerializationMethod

        /// <summary>
        /// Stamped each time SendReqServerVersion, SendAskChannellList or the typed SendCommand
        /// sends something. No code here reads it.
        /// </summary>
        [System.NonSerialized]
        private System.DateTime timeVerReq;
        /// <summary>
        /// Worker created by RunWork and stopped by CleanWork. Only one reference is kept, so
        /// CleanWork must run before RunWork starts a new thread.
        /// </summary>
        [System.NonSerialized]
        private Thread thrWork;
        /// <summary>
        /// Set at the end of UpdateStreams. OnWork asks for a new device list only after 2 seconds
        /// have passed since this time and since timeLastPtzCommand.
        /// </summary>
        [System.NonSerialized]
        protected System.DateTime timeStreamsUpdate;
        private ServerInfo info = null;
        /// <summary>
        /// Poslední čas příkazu na PTZ.
        /// Do toho času nedojde k automatickému updatu streamů využíváno kvůli dlouhým odpovědím na PTZ.
        /// </summary>
        [System.NonSerialized]
        private System.DateTime timeLastPtzCommand;

        /// <summary>
        /// Setting a value also drives the startup input. The stored object is replaced on every
        /// set, whether or not the input fires.
        /// </summary>
        public ServerInfo Info
        {
            get { return info; }
            set
            {
                // The input fires for the first ServerInfo, or for one with a later StartupTime.
                // For example, a stored 08:00 followed by a new 09:15 fires it, while a second
                // 08:00 does not.
                if (info == null || info.StartupTime < value.StartupTime)
                    nvmsStartUp.SetOnChangesState();
                info = value;                
            }
        }

        /// <summary>
        /// Last disk report accepted by ReceiveQuasarenHddStatus. HddStatus reads its AppStatus,
        /// and each new report is compared against it before it is replaced.
        /// </summary>
        [NonSerialized]
        public QuasarenHddStatus CurrentQuasarenHddStatus = new QuasarenHddStatus();

        /// <summary>
        /// Marks the last change to the stream list. It is copied from ConfigStamp after a device
        /// list or an added stream, and set to now when RemoveStream removes a camera.
        /// </summary>
        [NonSerialized]
        protected System.DateTime stampChannelListModified = System.DateTime.MinValue;

        /// <summary>
        /// Holds the persisted settings (credentials, ports, received stream list) together with
        /// the live session. Most properties below are thin wrappers over its fields.
        /// </summary>
        protected VariablesDradeRa varDradeRa = new VariablesDradeRa();
        /// <summary>
        /// Display name registered for this device type. ReceiveServerInfo also uses it to tell
        /// whether the user has left the name unchanged.
        /// </summary>
        protected string DefaultName => Common.Base.Devices.DeviceTypeSupported.Dictionary[Type];

        /// <summary>
        /// Backing field for Address. The getter replaces a null value with a new address on port
        /// 555.
        /// </summary>
        private AddressIP address = new AddressIP();

        //stejne jako DeviceServer
        protected List<IChannel> channels;

        /// <summary>
        /// Monitor object shared by SendRequest and IsAnswer to pass an answer from the receive
        /// path to a waiting caller. It is reached through SyncRequest, which creates it on first
        /// use.
        /// </summary>
        [NonSerialized]
        private object syncRequest;
        /// <summary>
        /// Answer stored by IsAnswer under the SyncRequest lock. SendRequest returns it only when
        /// its Parameter matches the request, and always clears it on exit.
        /// </summary>
        [NonSerialized]
        private Command lastResponse;
        /// <summary>
        /// Raw POS payload stored through RecivedServerPosInfo. Its setter forwards each value to
        /// Root.PosssEngine.
        /// </summary>
        [NonSerialized]
        private object recivedServerPosInfo;
        [NonSerialized]
        private object recivedServerPosText;
        [NonSerialized]
        private object recivedServerActionCounterValue;

        /// <summary>
        /// Set by ReciveLoginInfo for any Login answer, success or failure. DoConnect and
        /// DoDisconnect clear it, and DoConnect polls it every 20 ms.
        /// </summary>
        private bool bLoginReceived = false;

        #endregion

        #region creator

        /// <summary>
        /// Parameterless constructor used when no owner is known. It creates a device of type
        /// DeviceType.DradeRa.
        /// </summary>
        public DradeRa()
            : this(null, DeviceType.DradeRa)
        {
        }
        public DradeRa(QuasarenObject ownerect, DeviceType model)
            : base(ownerect)
        {
            // Type has to be assigned before Name, because DefaultName looks the name up by Type
            // in DeviceTypeSupported.Dictionary.
            Type = model;
            Name = DefaultName;
        }

        /// <summary>
        ///  return AppStatus from from CurrentQuasarenHddStatus otherwise ParamUninitialized state
        /// </summary>
        /// <see cref="CurrentQuasarenHddStatus"/>
        public ParamStatus HddStatus => CurrentQuasarenHddStatus != null && CurrentQuasarenHddStatus.AppStatus != null ? CurrentQuasarenHddStatus.AppStatus.Status : ParamStatus.ParamUninitialized;
        
        /// <summary>
        /// Tells the base class that this device raises HDD error events. ReceiveQuasarenHddStatus
        /// raises them through TriggerHddError.
        /// </summary>
        [XmlIgnore]
        public override bool HddErrorEventSupported => true;

        #region version

        //@! Verze programu k porovnani
        [XmlIgnore]
        public virtual System.Version ServerVersion
        {
            get 
            {
                return serverVersion;
            }
            protected set 
            {
                serverVersion = value;
            }
        }
				
        /// <summary>
        /// Text sent in the HelloMessage question after login. Work fills it with
        /// Root.AppNameWithVersion when it is empty and Root.IsQuasarenApplication() is true.
        /// </summary>
        private string helloMessage;
        [XmlIgnore]
        public string HelloMessage
        {
            get => helloMessage;
				    set => helloMessage = value; }

        #endregion

        #region login and password

        private string remoteDesktopLogin = "";
        private string remoteDesktopPassword = "";

        /// <summary>
        /// Kept in varDradeRa. Work sends it as the UserName question, and GetServerDeviceList puts
        /// it in the URL query.
        /// </summary>
        public override string Login
        {
            get
            {
                return varDradeRa.Login;
            }
            set
            {
                varDradeRa.Login = value;
            }
        }
        /// <summary>
        /// Kept in varDradeRa and skipped by XML serialization. It is sent only after
        /// N_MD5.EncodePassword, both on the session and in GetServerDeviceList.
        /// </summary>
        [XmlIgnore]
        public override string Password
        {
            get
            {              
                return varDradeRa.Password;
            }
            set
            {
                varDradeRa.Password = value;
                
            }
        }

        #endregion

        #region connect

        /// <summary>
        /// True only when State is Connected and a session exists whose IsDead is false. For
        /// example, State Connected with a dead session gives false.
        /// </summary>
        public override bool IsConnected
        {
            get
            {
                if (State != DeviceIPState.Connected)
                    return false;

                // The session is read once into a local, so a concurrent CloseSession that nulls
                // varDradeRa.session cannot change the object between the null check and the
                // IsDead read.
                DradeRaSession s = varDradeRa.session;
                if (s is null)
                    return false;
                else if (!s.IsDead)
                    return true;

                return false;
                
            }
        }

        /// <summary>
        /// The first read with no address creates one on port 555, so QuasarenPort always has an
        /// address to read and write.
        /// </summary>
        public override AddressIP Address
        {
            get
            {
                if (address == null)
                {
                    address = new AddressIP();
                    address.Port = 555;
                }

                return address;
            }
            set
            {
                // A new address gets its TypeUrl cleared. A positive port is written back through
                // QuasarenPort onto that same address; a port of 0 or less is left as it is.
                address = value;
                if (this.address != null)
                {
                    this.address.TypeUrl = "";
                    if (address.Port > 0)
                        this.QuasarenPort = this.address.Port;
                }

            }
        }

        public override ConnectionType ConnectionType
        {
            get
            {
                // Always reports ConnectionType.DradeRa. A value set through the setter reaches
                // the base class but never changes this getter's result.
                return ConnectionType.DradeRa;
            }
            set
            {
                base.ConnectionType = value;
            }
        }

        //WWW(HTTP) port (v tomto pripade pouze pro HTTP Setup a PTZ)
        public override int WWWPort
        {
            // HTTP port stored in varDradeRa. GetServerDeviceList builds its streams.html URL from
            // the address and this port.
            get
            {
                return varDradeRa.WWWPort;
            }
            set
            {
                varDradeRa.WWWPort = value;
            }
        }

        public override string WWWSetupPath
        {
            // No setup path is offered, so any consumer gets an empty string.
            get { return ""; }
        }

        //QuasarenPort
        /// <summary>
        /// Je spečiální port pro rady kamer
        /// Na tomto portu se dělá autentifikace celého serveru k vysílání 
        /// a nečekejte že Vám poběží jednoduché HTTP požadavky jAko je WWW setup  a ptz 
        /// </summary>
        public int QuasarenPort
        {
            get
            {
                // The getter corrects the address in place: if the control port equals RtspPort,
                // it becomes 555. For example, Port 554 with RtspPort 554 returns 555 and leaves
                // Address.Port at 555.
                if (Address.Port == RtspPort) Address.Port = 555;
                return Address.Port;
            }
            set
            {
                // Writes straight into Address.Port. Through the Address getter, this creates an
                // address when none exists.
                Address.Port = value;
            }
        }

        public int QuasarenPlaybackPort
        {
            get
            {
                // Playback port kept in varDradeRa. ConvertToServer and ConvertToClient copy it.
                return (varDradeRa.QuasarenPlaybackPort);
            }
            set
            {
                varDradeRa.QuasarenPlaybackPort = value;
            }
        }

        //RTSP port streamu
        public int RtspPort
        {
            get
            {
                return varDradeRa.RtspPort;
            }
            set
            {
                // Values of 0 or less fall back to 554. For example, 0 or -1 stores 554, and 8554
                // is stored unchanged.
                if (value > 0)
                    varDradeRa.RtspPort = value;
                else
                    varDradeRa.RtspPort = 554;
            }
        }
        #endregion

        #endregion

        /// <summary>
        /// Chosen from Root.Setup.UseBinaryCommunication on first read, then cached. DoConnect
        /// copies it to each new session, so a change applies from the next connection on.
        /// </summary>
        protected Seldelor.Utilities.Serializers.SerializationMethod CommunicationSerializationMethod
        {
            get
            {
                if (_communicationSerializationMethod == Seldelor.Utilities.Serializers.SerializationMethod.Nothing)
                {
                    _communicationSerializationMethod = Root.Setup.UseBinaryCommunication ?
                        Seldelor.Utilities.Serializers.SerializationMethod.Binary : Seldelor.Utilities.Serializers.SerializationMethod.Xml;
                }
                return _communicationSerializationMethod;
            }

            set
            {
                _communicationSerializationMethod = value;
            }
        }

        /// <summary>
        /// Returns OK only when the TCP connect succeeds, a login answer arrives within 5 seconds,
        /// and that answer did not set LoginFailed. Every other outcome returns GeneralError, and
        /// the finally block closes the session.
        /// </summary>
        protected override ReturnCode DoConnect()
        {
            ReturnCode rc = ReturnCode.GeneralError;

            try
            {
                // The old worker is stopped before a new session exists. Its closing CloseSession
                // therefore acts on the old session instead of nulling the new one.
                CleanWork();

				TcpClient c;
                try
                {
                    // The TcpClient constructor connects at once. An unreachable host throws, and
                    // the catch returns GeneralError without touching the current session.
                    c = new System.Net.Sockets.TcpClient(this.address.GetAddress(), this.QuasarenPort);
                    
                }
                catch( System.Exception )
                {
                    return rc;
                }
                
                // The previous session is closed only after the new socket is open. CloseSession
                // also clears ServerVersion and sets work to false.
                CloseSession();

                this.bLoginReceived = false;

                DateTime timeStart = DateTime.Now;
                // The new session is created, given the serialization method and run before
                // RunWork, because Work sends the login questions through it as soon as the thread
                // starts.
                varDradeRa.session = new DradeRaSession(c, this);
                varDradeRa.session.SerializationType = CommunicationSerializationMethod;
                varDradeRa.session.Run();

                RunWork();

                // Polls every 20 ms until the login answer arrives or 5000 ms pass. For example,
                // an answer after 300 ms ends the wait after about 15 polls.
                do
                {
                    if ((DateTime.Now - timeStart).TotalMilliseconds > 5000)
                    {
                        break;
                    }
                    Thread.Sleep(20);
                }while (this.bLoginReceived== false );

                if (this.bLoginReceived == true)
                {
                    // A false login answer sets LoginFailed but still sets bLoginReceived. The
                    // state is therefore checked here before the connection is treated as good.
                    if (this.State == DeviceIPState.LoginFailed)
                    {
                        return rc;
                    }
                    // Initial questions for server info, I/O states, POS list, action counter list
                    // and disk status. Their answers arrive later through IsAnswer, and
                    // ReciveLoginInfo has already asked for the device list.
                    SendAskServerInfo();

                    SendAskIOState();
					
					SendPosListUpdate();

					this.SendActionCountersListUpdateRequest();

                    this.SendQuasarenHddStatus();

                    rc = ReturnCode.OK;
                    return rc;
                }


            }
            catch (System.Exception z)
            {
                Root.LogException("DradeRa.DoConnect: " + z.ToString());
            }
            finally
            {
                // Any exit without OK, including a timed-out login or an exception, closes the
                // session. This also clears work, so the worker leaves its loop.
                if (rc != ReturnCode.OK)
                    CloseSession();
            }

            return rc;
        }

        /// <summary>
        /// Blocking call that waits up to 5 seconds and only prints the reported drive. The same
        /// answer also passes through IsAnswer, which stores it via ReceiveQuasarenHddStatus.
        /// </summary>
        public void GetQuasarenHddStatus()
        {
            Command cmd = SendRequest(Command.CreateQuestion(CommandParameters.QuasarenHddStatus));
            QuasarenHddStatus result = cmd?.ParameterValue as QuasarenHddStatus;
            if (result?.AppStatus != null)
                Console.WriteLine(result.AppStatus.Drive);
        }

        protected override ReturnCode DoDisconnect()
        {
            // The flags are cleared and the session closed before the base disconnect runs. The
            // worker then stops at its next one-second check.
            this.bLoginReceived = false;
            work = false;
            CloseSession();
            return base.DoDisconnect();
        }

				void SendAskServerInfo() => SendCommand(Command.CreateQuestion(CommandParameters.ServerInfo));

		    /// <summary>
		    /// OnWork sends the disk status question again once this time is more than 15 seconds
		    /// old, then resets it to now.
		    /// </summary>
		    [NonSerialized]
		    private DateTime timestampHddStatusUpdate = DateTime.Now;

        public void SendQuasarenHddStatus()
		    {
		        SendCommand(Command.CreateQuestion(CommandParameters.QuasarenHddStatus));
		    }

		    /// <summary>
		    /// Sends only on a live session and returns false otherwise. IsAnswer does nothing for
		    /// a ServerVersion answer except hand it to SendRequest.
		    /// </summary>
		    protected bool SendReqServerVersion()
        {
            Command cmd = Command.CreateQuestion(CommandParameters.ServerVersion);
            
            if (this.varDradeRa.session != null && !this.varDradeRa.session.IsDead)
            {
                this.varDradeRa.session.SendCommand(cmd, null);
                this.timeVerReq = System.DateTime.Now;
                return true;
            }
            return false;
        }
        
        private void SendPosListUpdate()
        {
            this.SendCommand( Command.CreateQuestion( CommandParameters.PosListUpdate) );
        }

        /// <summary>
        /// Sends directly on the session. It is called from DoConnect after a session has been
        /// created.
        /// </summary>
        private void SendActionCountersListUpdateRequest()
        {
			this.varDradeRa.session.SendCommand(Command.CreateQuestion(CommandParameters.ActionCountersListUpdate), null);
        }

        /// <summary>
        /// Returns the session's send result, or false when there is no session. IsDead is not
        /// checked here.
        /// </summary>
        public bool SendCommand(Command cmd)
        {
            if (this.varDradeRa.session != null)
            {
                return this.varDradeRa.session.SendCommand(cmd, null);
            }
            return false;
        }

        /// <summary>
        /// Wraps parameter as the payload of a new question and sends it without waiting for an
        /// answer.
        /// </summary>
        public bool SendQuestion(CommandParameters cmd , Object parameter )
        {
            Command cmdToSend = Command.CreateQuestion(cmd);
            cmdToSend.ParameterValue = parameter;
            return SendCommand(cmdToSend);
        }

        /// <summary>
        /// Only ICamera channels are accepted; anything else is ignored. The list is changed under
        /// LockObject, then the parent is set and ConfigStamp refreshed so views pick up the
        /// change.
        /// </summary>
        public override void ChannelAdd(IChannel chn)
        {
            //kontrola zda se jedna o QuasarenCamera

            if (chn is ICamera)
            {
                lock (LockObject)
                {
                    Channels.Add(chn);
                }
                ((QuasarenObject)chn).Parent = this;
                ConfigStamp = DateTime.Now;
            }


        }

        /// <summary>
        /// Removes and disposes the camera under LockObject. It returns false for non-camera
        /// channels or for cameras not in the list.
        /// </summary>
        public override bool ChannelRemove(IChannel chn)
        {
            if (chn is ICamera cam)
            {
                lock (LockObject)
                {
                    if (Channels.Count > 0)
                        if (Channels.Remove(cam))
                        {
                            (chn as IDisposable)?.Dispose();
                            ConfigStamp = DateTime.Now;
                            return true;
                        }
                }
            }
            return false;
        }

        [XmlIgnore]
        public override List<IChannel> Channels
        {
            get
            {
                // The list is created on first access. Channels therefore never returns null, even
                // for a freshly deserialized device.
                if (channels is null)
                    channels = new List<IChannel>();

                return channels;
            }
        }

        public override int ChannelsCount => Channels.Count;


        public override void SetOutput(int ch, bool state)
        {
            try
            {

                // The index is checked against DIO.Outputs, and an out-of-range index does
                // nothing. The output must be a RemoteDO, because SendOutputState needs its remote
                // path and owner id; any exception is swallowed.
                if (this.DIO.Outputs.Count > ch)
                {
                    SendOutputState(this.DIO.Outputs[ch] as Quasaren.Common.Base.DIO.RemoteDO, state);
                }
            }
            catch
            {

            }

        }

        public override bool IsOnBoardPTZ
        {
            get
            {
                return false;
            }
        }

        public override bool IsOnBoardSerial
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Connects first if needed. It then enables each camera, initializes those still NotInit
        /// and starts live play, returning CameraPlayError at the first PlayLive below 0.
        /// </summary>
        public override ReturnCode RunAllCameras()
        {
            ReturnCode ret = ReturnCode.OK;
            if (IsConnected == false)
                ret = base.Connect();

            if (ret == ReturnCode.OK)
            {

                lock (this)
                {

                    foreach (ICamera cam in Cameras)
                    {
                        cam.Enabled = true;

                        if (cam.State == ECameraState.NotInit)
                        {
                            cam.InitCamera();
                        }

                        if (cam.PlayLive() < 0)
                            return ReturnCode.CameraPlayError;
                    }
                }
            }
            return ret;
        }

        public DateTime lastDateSuccesedConnection
        {
            get;
            set;
        }

        public bool lastTryConnectStateRaport
        {
            get;
            set;
        }

        /// <summary>
        /// After the base handling, drops the POS list kept for this address in Root.PosssEngine
        /// and closes the session.
        /// </summary>
        protected override void OnConnectionLost(DeviceIPEventArgs e)
        {
            base.OnConnectionLost(e);

            if (Root.PosssEngine != null)
                Root.PosssEngine.ClearPosList(this.Address.GetAddress());
            this.CloseSession();
        }

        /// <summary>
        /// The override has an empty body, so the base behavior does not run for this device.
        /// </summary>
        public override void SetConnectionLostIfNoStreams()
        {
        }

        /// <summary>
        /// Connects only when the device is enabled. Exceptions from the connect are swallowed.
        /// </summary>
        private void TryConnect()
        {
            try
            {
                if (this.Enabled)
                    base.Connect();

            }
            catch
            {
            }
        }

        

        private void CheckDeviceConnection()
        {
            try
            {
                // The count is taken before the loop. If PlayLive changes Channels, the loop stops
                // as soon as the count differs, before the enumerator goes on over a modified
                // list.
                int cnt = Channels.Count;
                foreach (IChannel c in Channels)
                {
                    RtspCamera chn = c as RtspCamera;

                    // While connected, restarts live play on each enabled RtspCamera that is not
                    // in the Run state.
                    if (IsConnected)
                        if (chn.State != ECameraState.Run)
                            if (chn.Enabled)
                                chn.PlayLive();

                    if (cnt != Channels.Count)
                        return;
                }
            }
            catch
            {
            }
        }

        public override ReturnCode InitDevice()
        {
            // Nothing is initialized here; the call always reports Unknown.
            return ReturnCode.Unknown;

        }

        /// <summary>
        /// Default configuration of the device's type: its name.
        /// </summary>
        public virtual void InitConfiguration()
        {
            // Resets the name to the default registered for the current Type.
            Name = DefaultName;
        }

        #region camera functions
        /// <summary>
        /// vrací odkazy na všechny kamery 
        /// </summary>
        [XmlIgnore]
        public List<ICamera> Cameras
        {
            get
            {
                // Builds a new filtered list on every read. Callers can iterate it while Channels
                // changes, but edits to the returned list do not reach Channels.
                if (this.Channels == null)
                    return new List<ICamera>();
                else
                    return this.Channels.Where(c => c is ICamera).Cast<ICamera>().ToList();
            }
        }
        #region get index of camera
        /// <summary>
        /// vrátí index z poloy Channels (vrací -1 pokud není v dané konfiguraci obsažena)
        /// </summary>
        /// <param name="cam">hledaná kamera</param>
        /// <returns></returns>
        public int GetCameraIndex(ICamera cam)
        {
            // The returned index is the position in Channels, which counts non-camera channels
            // too. Matching uses reference equality, and -1 means not found.
            if (this.Channels == null)
                return -1;

            for (int i = 0; i < this.Channels.Count; i++)
            {
                ICamera c = this.Channels[i] as ICamera;
                if (c != null)
                {
                    if (cam == c)
                        return i;
                }
            }

            return -1;
        }
        #endregion

        #endregion

        #region work

        /// <summary>
        /// Loop flag for Work. Work sets it at start; CleanWork, CloseSession and DoDisconnect
        /// clear it, so the loop ends at its next one-second check.
        /// </summary>
        [NonSerialized]
        private bool work = false;
        private void CleanWork()
        {
            // The flag is cleared first so the thread can leave on its own. It then gets one
            // second before Abort; errors from Join or Abort are swallowed, and the reference is
            // dropped either way.
            work = false;

            if (thrWork != null)
            {
                try
                {
                    if (thrWork.IsAlive)
                        if (!thrWork.Join(1000))
                        {
                            thrWork.Abort();
                        }
                }
                catch
                {
                }

                thrWork = null;
            }

        }

        private void RunWork()
        {
            // The background thread does not keep the process alive. Its name carries the address
            // so it can be told apart from other devices' workers.
            ThreadStart thrStart = new ThreadStart(Work);
            thrWork = new Thread(thrStart);
            thrWork.IsBackground = true;
            thrWork.Name = "DradeRa: " + address.ToString() + " ->Work()";
            thrWork.Start();
        }

        private void Work()
        {
            try
            {
                work = true;

                if (varDradeRa.session != null)
                {

                    // Sends the user name, the N_MD5-encoded password and the hello message, in
                    // that order. The server's Login answer then reaches ReciveLoginInfo and sets
                    // bLoginReceived.
                    Command cmdLogin = Command.CreateQuestion(CommandParameters.UserName);
                    cmdLogin.ParameterValue = varDradeRa.Login;

                    Command cmdPass = Command.CreateQuestion(CommandParameters.Password);
                    cmdPass.ParameterValue = N_MD5.EncodePassword(varDradeRa.Password);
                    
                    varDradeRa.session.SendCommand(cmdLogin, null);
                    varDradeRa.session.SendCommand(cmdPass, null);

                    if (string.IsNullOrEmpty(HelloMessage) && Root.IsQuasarenApplication())
                        HelloMessage = Root.AppNameWithVersion;

                    varDradeRa.session.SendCommand(Command.CreateQuestion(CommandParameters.HelloMessage, HelloMessage), null);
                }

                // Each second, a live session leads to OnWork if IsConnected is true. A dead
                // session sets ConnectionLost and ends the loop, and a null session simply waits
                // until work is cleared.
                while (work)
                {
                    if (varDradeRa.session != null)
                    {
                        if (!varDradeRa.session.IsDead)
                        {
                            if (IsConnected)
                            {
                                OnWork();
                            }
                        }
                        else
                        {
                            State = DeviceIPState.ConnectionLost;
                            break;
                        }
                    }

                    Thread.Sleep(1000);
                }
            }
            catch (System.Exception z)
            {
                // An exception in the loop is treated as a lost connection. The finally block
                // still closes the session.
                State = DeviceIPState.ConnectionLost;
                Root.LogException("DradeRa.Work: " + z.ToString());
            }
            finally
            {
                CloseSession();
            }
        }

        /// <summary>
        /// Auto-property that no code here writes.
        /// </summary>
        public System.DateTime lastMessageReceived
        {
            get;
            set;
        }

        /// <summary>
        /// Runs once per second. It asks for the server time, asks for the device list when both
        /// the last stream update and the last PTZ command are over 2 seconds old, and asks for
        /// disk status every 15 seconds.
        /// </summary>
        protected virtual void OnWork()
        {
            Command cmd = Command.CreateQuestion(CommandParameters.TimeServer);

            this.varDradeRa.session.SendCommand(cmd, null);

            // stream list request

            if (Quasaren.Common.Static.Time.IsTimeout(2.0, timeStreamsUpdate) && Quasaren.Common.Static.Time.IsTimeout(2.0, timeLastPtzCommand))
                SendAskChannellList();
            // For example, a check at 12:00:20 after an update at 12:00:04 sends the question and
            // moves the timestamp to 12:00:20.
            if (timestampHddStatusUpdate.AddSeconds(15) < DateTime.Now)
            {
                timestampHddStatusUpdate = DateTime.Now;
                SendQuasarenHddStatus();
            }
        }
        
        protected void CloseSession()
        {
            // work is cleared before closing so the worker stops. ServerVersion is reset, and the
            // session reference is nulled even if CloseSession throws, since that exception is
            // swallowed.
            work = false;
            try
            {
                ServerVersion = null;

                if (varDradeRa.session != null)
                    varDradeRa.session.CloseSession();
            }
            catch
            {
            }

            varDradeRa.session = null;
        }

        #endregion

        /// <summary>
        /// Sends only on a live session and returns false otherwise. The answer arrives as
        /// DeviceList and is handled by ReciveDeviceList.
        /// </summary>
        public bool SendAskChannellList()
        {
            Command cmd = Command.CreateQuestion(CommandParameters.DeviceList);

            if (this.varDradeRa.session!=null && !this.varDradeRa.session.IsDead)
            {
                this.varDradeRa.session.SendCommand(cmd, null);
                this.timeVerReq = System.DateTime.Now;
                return true;
            }
            return false;
        }

        protected void SendReqPanic(bool on)
        {
            // The bool travels as the payload of a Panic question. PanicRequest always sends true.
            SendCommand(CommandType.Question, CommandParameters.Panic, on);
        }

        public void PanicRequest()
        {
            SendReqPanic(true);
        }

		internal void SendAlarmActivate(QuasarenStream stream)
		{
			// The alarm is triggered on the path of the stream's main stream, not on the stream
			// passed in.
			AlarmOnStream(((QuasarenStream)stream.StreamMain).Path);
		}

		public void AlarmOnStream(string path)
		{
			this.SendCommand(CommandType.Question, CommandParameters.AlarmTrigger, path);
		}

		public void SendPTZCommand( string path, int X, int Y, int Z, PTZfunctionMain functionMain, PTZcameraFunction function, params int[] param)
		{
			// Recording the time holds back the periodic device list request in OnWork for 2
			// seconds after each PTZ command.
			this.timeLastPtzCommand = DateTime.Now;
			
			SendCommand(CommandType.Question, CommandParameters.PtzCommand, new Common.Base.Net.PTZPackage(path, X, Y, Z, functionMain, function, param));
		}

		public void SendLogReqCommand(object logReqPackage)
		{
			this.SendCommand(CommandType.Question, CommandParameters.LogReqList, logReqPackage);
		}

		public void SendOutputState(Common.Base.DIO.RemoteDO remoteDO, bool on)
		{
            // The output is addressed by its remote path and owner id, not by its local index.
            this.SendCommand(CommandType.Question, CommandParameters.IOStateUpdate , new Common.Base.Net.IOStateChangePackage(remoteDO.RemotePath , on ,remoteDO.RemoteOwnerId)  );
		}

        /// <summary>
        /// Builds a command of the given type with value as its payload. It returns false without a
        /// session and stamps timeVerReq after every send.
        /// </summary>
        public bool SendCommand(CommandType type, CommandParameters parameter, object value)
        {
            if (this.varDradeRa.session != null)
            {
                Command cmd = new Command(type, parameter);
                cmd.ParameterValue = value;

                bool ret = this.varDradeRa.session.SendCommand(cmd, null);

                this.timeVerReq = System.DateTime.Now;

                return ret;
            }
            return false;
        }

		/// <summary>
		/// Created on first use, so a deserialized instance without the field still gets a lock
		/// object.
		/// </summary>
		protected object SyncRequest => syncRequest ?? (syncRequest = new object());
		
        /// <summary>
        /// Requests are serialized: TryEnter waits up to timeout for another caller. Monitor.Wait
        /// releases the lock until IsAnswer pulses. A non-matching answer makes it wait again while
        /// less than timeout ms have passed since timeStart; null means lock timeout, failed send
        /// or no matching answer.
        /// </summary>
        public Command SendRequest(Command req, int timeout = 5000)
        {
            DateTime timeStart = DateTime.Now;

            if (Monitor.TryEnter(SyncRequest, timeout))
            {
                try
                {
                    if (SendCommand(req))
                    {
                        do
                        {
                            Monitor.Wait(SyncRequest, timeout);

                            // Only the Parameter is compared. For example, a TimeServer answer
                            // arriving while a ServerInfo request waits is skipped, and the loop
                            // waits again.
                            if (lastResponse != null && lastResponse.Parameter == req.Parameter)
                                return lastResponse;
                        }
                        while (!Quasaren.Common.Static.Time.IsTimeout(timeout / 1000.0, timeStart));
                    }
                }
                finally
                {
                    // Clearing on every exit keeps a stale answer from satisfying the next
                    // request.
                    lastResponse = null;
                    Monitor.Exit(SyncRequest);
                }

            }

            return null;
        }
        /// <summary>
        /// Convenience overload with a shorter default timeout of 3000 ms.
        /// </summary>
        public Command SendRequest(CommandParameters parameter, object value, int timeout = 3000)
        {
            Command cmd = Command.CreateQuestion(parameter);
            cmd.ParameterValue = value;
            return SendRequest(cmd, timeout);
        }

        /// <summary>
        /// A payload that arrived as a JSON container (JObject or JArray) is replaced by a T built
        /// with ToObject. Payloads of any other type, and a null result, leave the command
        /// unchanged.
        /// </summary>
        void ConvertJSONObject<T>(Command cmd)
        {
            if (cmd.ParameterValue is JContainer)
            {
                Object json = ((JContainer)cmd.ParameterValue).ToObject<T>();
                if (json != null)
                    cmd.ParameterValue = json;
            }
        }

        /// <summary>
        /// Conversion is done by AnalysisPacketDeserializer, and T is not used. The payload is
        /// replaced only when a packet comes back.
        /// </summary>
        void AnalysisSSSSS<T>(Command cmd)
        {
            Quasaren.Common.Net.AnalysisPacket pack = AnalysisPacketDeserializer.ConvertComandToAnalysisPackage(cmd);
            if (pack != null)
                cmd.ParameterValue = pack;
        }


        /// <summary>
        /// Empty; this device does not handle the UserName command.
        /// </summary>
        public void SetUserName(Command cmd)
        {
        }

        public void SetUserPassword(Command cmd)
        {
        }

        /// <summary>
        /// A null command is ignored. Only Question and Answer types are dispatched; anything else
        /// is dropped.
        /// </summary>
        public void NewMessage(Command cmd)
        {
            if (cmd == null)
                return;

                if (cmd.CommandType == CommandType.Question)
                    IsQuestion(cmd);
                else if (cmd.CommandType == CommandType.Answer)
                    IsAnswer(cmd);
        }

        /// <summary>
        /// The server pushes only log events and I/O state changes as questions. Other questions
        /// are ignored and never reach lastResponse.
        /// </summary>
        void IsQuestion(Command cmd)
        {
            switch (cmd.Parameter)
            {
			case CommandParameters.LogEvent:
				ConvertJSONObject<Common.Structs.TransportLog>(cmd);
				ReceiveEvent(cmd);
				break;
			case CommandParameters.IOStateChange:
                ConvertJSONObject<Common.Base.DIO.DIO>(cmd);
                ReceiveIOStatusChange(cmd);
                break;
			}
        }

        void ReceiveIOStatusChange(Command cmd)
        {
            // The payload must already be converted to DIO by ConvertJSONObject, otherwise nothing
            // happens.
            if (cmd.ParameterValue is Common.Base.DIO.DIO ioState)
					if (ioState != null)
                GotRemoteInputStateChange(ioState);
        }

        /// <summary>
        /// Finds the local RemoteDI or RemoteDO whose RemotePath equals the path, case-sensitively.
        /// Only when the value differs does it update and log the change; for example, an input
        /// already true receiving true logs nothing.
        /// </summary>
        protected virtual void GotRemoteInputStateChange(Common.Base.DIO.DIO io)
        {
            Common.Base.DIO.DIO temp = null;
            string message = "";

            if (io.IOType == Common.Base.DIO.DIOType.Input)
            {
                temp = this.DIO.Inputs.Cast<Common.Base.DIO.RemoteDI>().Where(remoteDI => string.Compare(remoteDI.RemotePath, io.Path, false) == 0).FirstOrDefault();

                if (temp != null && temp.Value != io.Value)
                {
                    temp.Value = io.Value;

                    if (io.Value)
                        message = Quasaren.Common.Static.StaticTexts.text_InputOn;
                    else
                        message = Quasaren.Common.Static.StaticTexts.text_InputOff;

                    // The log text is the on or off text followed by the remote path in
                    // parentheses.
                    message = message + " (" + (temp as Common.Base.DIO.RemoteDI).RemotePath + ")";

                    Root.LogDevice(LogType.InputChanged, Priority.Low, Confirm.NoMessage, this, null, message);
                }
            }
            else
            {
                temp = this.DIO.Outputs.Cast<Common.Base.DIO.RemoteDO>().Where(remoteDO => string.Compare(remoteDO.RemotePath, io.Path, false) == 0).FirstOrDefault();

                if (temp != null && temp.Value != io.Value)
                {
                    temp.Value = io.Value;

                    if (io.Value)
                        message = Quasaren.Common.Static.StaticTexts.text_OutputOn;
                    else
                        message = Quasaren.Common.Static.StaticTexts.text_OutputOff;

                    message = message + " (" + (temp as Common.Base.DIO.RemoteDO).RemotePath + ")";

                    Root.LogDevice(LogType.OutputChanged, Priority.Low, Confirm.NoMessage, this, null, message);
                }
            }
        }
		
        /// <summary>
        /// Converts each known answer to its typed payload and passes it to its receiver; unknown
        /// parameters fall through. Conversion runs before publishing, so a waiting SendRequest
        /// sees the typed value.
        /// </summary>
        protected virtual void IsAnswer(Command cmd)
        {
            switch (cmd.Parameter)
            {
			case CommandParameters.ExportDataList:
				ConvertJSONObject<ExportDataListResponse>(cmd);
				break;
			case CommandParameters.ExportDataDownload:
				ConvertJSONObject<ExportDataDownloadResponse>(cmd);
				break;
			case CommandParameters.ExportDataRemove:
				ConvertJSONObject<ExportDataRemoveResponse>(cmd);
				break;
            case CommandParameters.ServerInfo:
                ConvertJSONObject<ServerInfo>(cmd);
                ReceiveServerInfo(cmd);
                break;
							case CommandParameters.QuasarenHddStatus:
                ConvertJSONObject<Common.Net.QuasarenHddStatus>(cmd);
                ReceiveQuasarenHddStatus(cmd);
                break;
            // Hello and ServerVersion answers need no handling here. They are still published to
            // waiting requests below.
            case CommandParameters.Hello:
            case CommandParameters.ServerVersion:
				break;
			case CommandParameters.TimeServer:
				ReciveTimeServer(cmd);
				break;
			case CommandParameters.Login:
				ReciveLoginInfo(cmd);
				break;
			case CommandParameters.DeviceList:
                ConvertJSONObject<Common.Net.ServerDeviceList>(cmd);
                ReciveDeviceList(cmd);
                break;
				case CommandParameters.IOList:
					ConvertJSONObject<ServerIOList>(cmd);
					ReciveIOList(cmd);
					break;

		    case CommandParameters.Pos:
                ConvertJSONObject<Pos.PosAnswerPackage>(cmd);
				RecivePosInfo(cmd);
                break;
				case CommandParameters.ActionCountersListUpdate:
                    ConvertJSONObject<Quasaren.InputOutputCommon.Counters.ActionCountersListPackage>(cmd);
			        this.ReciveActionCountersList(cmd);
			        break;
			case CommandParameters.ActionCountersValueUpdate:
                    ConvertJSONObject<Quasaren.InputOutputCommon.Counters.ActionCounterValuePackage>(cmd);
			        this.ReciveActionCountersValue(cmd);
			        break;

		    case CommandParameters.PosTextStream:
                ConvertJSONObject<Pos.PosTextStream>(cmd);
				this.RecivePosTextStream(cmd);
			    break;
			case CommandParameters.LogDataTable:
				ConvertJSONObject<Common.Base.LogSystem.RecordsPackage>(cmd);
				ReceiveLogDataTable(cmd);
				break;

			case CommandParameters.IOStateUpdateList:
				ConvertJSONObject<List<Common.Base.DIO.DIO>>(cmd);
				ReceiveIOStateList(cmd);
				break;
			case CommandParameters.SnlPtzCgi:
				ReceiveSnlPtzCgi(cmd);
				break;	
				case CommandParameters.ExportDataRequest:
					ConvertJSONObject<ExportDataResponse>(cmd);
					ReceiveExportState(cmd);
				break;
				case CommandParameters.PtzStatus:
				ReceivePtzStatus(cmd);
				break;
				case CommandParameters.StreamDescribe:
					ConvertJSONObject<DorteZa.Command.StreamDescribe>(cmd);
					ReceiveStreamDescribe(cmd);
					break;
                case CommandParameters.Analytics:
                    AnalysisSSSSS<Quasaren.Common.Net.AnalysisPacket>(cmd);
                    this.ReceiveAnalytics(cmd);
                    break;
				case CommandParameters.Thermal:
					ConvertJSONObject<ThermalPacket>(cmd);
					this.ReceiveThermal(cmd);
					break;	
				case CommandParameters.PlaybackClose:
					ConvertJSONObject<PlaybackResponse>(cmd);
					ReceivePlaybackClose(cmd);
					break;
				case CommandParameters.PlaybackExists:
					ConvertJSONObject<PlaybackResponse>(cmd);
					ReceivePlaybackExists(cmd);
					break;
				case CommandParameters.PlaybackDaysList:
					ConvertJSONObject<PlaybackDaysListResponse>(cmd);
					ReceivePlaybackDaysList(cmd);
					break;
				case CommandParameters.PlaybackRecordsList:
					ConvertJSONObject<PlaybackRecordsListResponse>(cmd);
					ReceivePlaybackRecordsList(cmd);
					break;
			}

		    // Every answer, known or not, is stored and all waiters are woken. Each waiter checks
		    // the Parameter against its own request.
		    lock (SyncRequest)
		    {
				lastResponse = cmd;
                Monitor.PulseAll(SyncRequest);
            }
        }

		/// <summary>
		/// Only checks the payload type. The answer itself is consumed by a waiting SendRequest
		/// through lastResponse.
		/// </summary>
		void ReceivePlaybackDaysList(Command cmd)
		{
			if (cmd.ParameterValue is PlaybackDaysListResponse)
			{
				
			}
		}
		void ReceivePlaybackRecordsList(Command cmd)
		{
			if (cmd.ParameterValue is PlaybackRecordsListResponse)
			{
				
			}
		}

		/// <summary>
		/// RecordExists reads this answer through SendRequest and lastResponse, not here.
		/// </summary>
		void ReceivePlaybackExists(Command cmd)
		{
			if (cmd.ParameterValue is PlaybackResponse)
			{
				
			}
		}

		/// <summary>
		/// Guarded by the parameter check, so calling it with another command does nothing.
		/// </summary>
		protected virtual void ReceiveServerInfo(Command cmd)
        {
            if (cmd.Parameter != CommandParameters.ServerInfo)
                return;

            Object val = cmd.ParameterValue;
            if (val is ServerInfo)
            {
                Info = (ServerInfo)val;
				// Only an empty name or the type's default is replaced by the server's name. A
				// name the user chose survives reconnects.
				if (string.IsNullOrEmpty(Name) || Name == DefaultName)
					Name = Info.Name;

                ServerVersion = Info.QuasarenVersion;
            }
        }

        /// <summary>
        /// Raises an HDD error when a status newly becomes UnderAverage or Bad, then stores the
        /// report. If either report lacks the part being compared, it is simply stored.
        /// </summary>
        protected virtual void ReceiveQuasarenHddStatus(Command cmd)
        {
            if (cmd.Parameter != CommandParameters.QuasarenHddStatus)
                return;

            Object val = cmd.ParameterValue;
            if (val is Common.Net.QuasarenHddStatus)
            {
                var newQuasarenHddStatus = val as Common.Net.QuasarenHddStatus;
                if (newQuasarenHddStatus != null && CurrentQuasarenHddStatus != null)
                {
                    if (newQuasarenHddStatus.AppStatus != null  && CurrentQuasarenHddStatus.AppStatus != null)
                    {
                        // The application status is checked first. For example, Good to Bad fires
                        // and returns, Bad to Bad does not fire, and Bad to Good is just stored.
                        if ((newQuasarenHddStatus.AppStatus.Status == ParamStatus.UnderAverage || newQuasarenHddStatus.AppStatus.Status == ParamStatus.Bad)
                               && newQuasarenHddStatus.AppStatus.Status != CurrentQuasarenHddStatus.AppStatus.Status)
                        {
                            TriggerHddError();

                            this.CurrentQuasarenHddStatus = newQuasarenHddStatus;

                            return;
                        }
                    }
                    if (newQuasarenHddStatus.RecordingsStatus != null && CurrentQuasarenHddStatus.RecordingsStatus != null)
                    {
                        // Each recording path that changed into UnderAverage or Bad triggers its
                        // own error. Paths missing from the stored report are skipped, so a new
                        // path cannot fire.
                        newQuasarenHddStatus.RecordingsStatus.ForEach(x =>
                        {
                            var result = CurrentQuasarenHddStatus.RecordingsStatus
                                  .Where(s => s.Path == x.Path)
                                  .FirstOrDefault();
                            if (result != null)
                            {
                                if (result.Status != x.Status)
                                {
                                    if (x.Status == ParamStatus.UnderAverage || x.Status == ParamStatus.Bad)
                                    {
                                        TriggerHddError();

                                        this.CurrentQuasarenHddStatus = newQuasarenHddStatus;
                                    }
                                }
                            }
                        });
                    }
                }
                // Reached on every path except the early return, so the newest report always
                // becomes current.
                this.CurrentQuasarenHddStatus = newQuasarenHddStatus;
            }
        }

        /// <summary>
        /// Cameras are matched by RemoteNMSid against the packet's StreamId, and each camera is
        /// cast to QuasarenStream. A face event's image is stored and its path set on the event,
        /// and the division stream gets the same analytics state.
        /// </summary>
        void ReceiveAnalytics(Command cmd)
        {
            Quasaren.Common.Net.AnalysisPacket pack = cmd.ParameterValue as Quasaren.Common.Net.AnalysisPacket;
            if (pack != null && pack.Frame != null)
            {
                foreach (ICamera j in Cameras)
                {
                    if (((QuasarenStream)j).RemoteNMSid == pack.StreamId)
                    {
                        Quasaren.Common.Net.AnalysisPacketStatic.SetAnalyticsState(j, pack.Frame);
                        if (pack.Frame is Quasaren.Common.VssCommon.VideoEvents.Enums.VideoAnalyticDetectionEventWithData dfevent)
                        {
                            if (dfevent.Data is Quasaren.Common.VssCommon.VideoEvents.Data.FaceEventData data)
                            {
                                dfevent.ImagePath = Common.Root.EventsImagesModule.Add(dfevent.LogMessage, data.ImageString, data.TemperatureRanges);
                            }
                        }
                        if (j.HasDivisionStream)
                            Quasaren.Common.Net.AnalysisPacketStatic.SetAnalyticsState(j.StreamDivision, pack.Frame);
                    }
                }
            }
            else if (cmd.ParameterValue is Quasaren.Common.Net.AnalyticsPacket)
            {
            }
        }

        void ReceiveThermal(Command cmd)
        {
            ThermalPacket p = cmd.ParameterValue as ThermalPacket; 
            // Matches cameras the same way as ReceiveAnalytics. The thermal state is applied to
            // the camera and, if present, to its division stream.
            foreach (ICamera j in Cameras)
            {
                if (((QuasarenStream)j).RemoteNMSid == p.StreamId)
                {
                    ThermalPacket.SetThermal(p.isStartedFrame, j, p.Type, p.Area, p.msg, j.Device, false);
                    if (j.HasDivisionStream)
                        ThermalPacket.SetThermal(p.isStartedFrame, j.StreamDivision, p.Type, p.Area, p.msg, j.Device, false);
                }
            }
        }
				
		void ReceivePlaybackClose(Command cmd)
		{
			if (cmd.ParameterValue is PlaybackResponse)
			{
				
			}
		}

		void ReceivePtzStatus(Command cmd)
		{
			// The payload list holds the status at index 0 and the camera path at index 1.
			var cam = Cameras.Find(c => ((RtspCamera)c).Path == ((List<string>)cmd.ParameterValue)[1]) as RtspCamera;
			if (cam != null)
			{
				string status = ((List<string>)cmd.ParameterValue)[0];
				var mainStreamPtz = (ICameraPTZ)cam.StreamMain;
				mainStreamPtz.StatusPTZ = status;
				// The timestamp is refreshed only when it is older than PtzIdleTime seconds. For
				// example, with PtzIdleTime 5, a stamp 7 seconds old becomes now and one 3 seconds
				// old is kept.
				if (mainStreamPtz.PtzLastTimeStamp < DateTime.Now.AddSeconds((-Quasaren.Common.Static.Version.PtzIdleTime)))
					mainStreamPtz.PtzLastTimeStamp = DateTime.Now;
				var divisionStreamPtz = (ICameraPTZ)cam.StreamDivision;
				divisionStreamPtz.StatusPTZ = status;
				if (divisionStreamPtz.PtzLastTimeStamp < DateTime.Now.AddSeconds((-Quasaren.Common.Static.Version.PtzIdleTime)))
					divisionStreamPtz.PtzLastTimeStamp = DateTime.Now;
			}
		}

		void ReceiveExportState(Command cmd)
		{
			if (cmd.ParameterValue is ExportDataResponse)
			{
				ExportDataResponse resp = (ExportDataResponse)cmd.ParameterValue;
                // Tags the response with this device before a waiting SendRequest picks it up.
                resp.Owner = this;
			}
		}

		/// <summary>
		/// Only writes an empty console line. SendSnlPtzRequest reads the answer's value through
		/// lastResponse.
		/// </summary>
		void ReceiveSnlPtzCgi(Command cmd)
		{
			Console.WriteLine("");
        }

		void ReceiveIOStateList(Command cmd)
		{
			if (cmd.Parameter != CommandParameters.IOStateUpdateList)
				return;

			// Each entry is applied as a single change, so only differing values are updated and
			// logged.
			var signalList = cmd.ParameterValue as List<Common.Base.DIO.DIO>;

            foreach (var sig in signalList)
                GotRemoteInputStateChange(sig);
              
        }
			
        private void ReciveIOList(Command cmd)
        {
            if (cmd.Parameter != CommandParameters.IOList)
                return;

			Object val = cmd.ParameterValue;
			// Assigning through the property runs UpdateIOList.
			if (val is ServerIOList)
				RecivedServerIOList = (ServerIOList)val;
		}
        
        private void RecivePosInfo(Command cmd)
        {
            if (cmd.Parameter != CommandParameters.Pos)
                return;

            Object val = cmd.ParameterValue;
            // The payload is stored unchecked. The property setter forwards it to Root.PosssEngine
            // with this device's address.
            RecivedServerPosInfo = val;
        }

		/// <summary>
		/// přijatí příkazu získaní konfigurace čítačů akcí
		/// </summary>
		/// <param name="cmd"></param>
		protected virtual void ReciveActionCountersList(Command cmd)
		{
			try
			{
                if (cmd.Parameter != CommandParameters.ActionCountersListUpdate)
                    return;

			    // The list is not kept on the device. It goes straight to the counters engine
			    // keyed by address, and any exception there is swallowed.
			    if (Root.CountersEngine != null)
					((Quasaren.Common.Base.Counters.IServerClientCommunication)Root.CountersEngine).ResiveListFromServer(cmd.ParameterValue, this.Address.GetAddress());
			}
			catch (System.Exception)
			{
			}
		}
		protected virtual void RecivePosTextStream(Command cmd)
		{
			if (cmd.Parameter != CommandParameters.PosTextStream)
				return;

			Object val = cmd.ParameterValue;
			// The setter forwards the value to Root.IPosText with this device's address.
			RecivedServerPosText = val;
		}
		/// <summary>
		/// přijatí hodnot čítačů akcí
		/// </summary>
		/// <param name="cmd"></param>
		protected virtual void ReciveActionCountersValue(Command cmd)
		{
			if (cmd.Parameter != CommandParameters.ActionCountersValueUpdate)
				return;

			Object val = cmd.ParameterValue;
			// The setter forwards the value to the counters engine with this device's address.
			RecivedServerActionCounterValue = val;
		}
        void ReceiveEvent(Command cmd)
        {
            // Anything other than a TransportLog payload is ignored.
            TransportLog tl = cmd.ParameterValue as TransportLog;
            if (tl != null)
                this.OnEventReceived(tl);
        }

        protected virtual void OnEventReceived(TransportLog tl)
        {
            string desc = tl.Log.Name;
            if (desc != null)
            {
                // Names under 256 characters get this device's name appended; longer ones are cut
                // to 256 characters and marked, so relayed events cannot grow without end. For
                // example, a 300-character name keeps its first 256 characters plus the marker.
                if (desc.Length < 256)
                    desc = desc + " (" + this.Name + ")";
                else
                    desc = desc.Substring(0, 256) + "...(circular recursion detected)...";
            }

            // Application events are added to the local log only when they came from another
            // server. This avoids logging our own events twice.
            if (tl.Log.Category == LogCategory.Application)
            {
                if (tl.ServerId != Common.Static.ServerId.UnicId) // we are not our event source, event came from remote device
                    Root.LogSystemObject.AddLogApplication(desc, tl.Log.Priority, tl.Log.Type, Common.Root.CurrentLogin, this);
            }
            else
            {
                QuasarenStream stream = FindLocalCam(tl.Log.ChannelId);
                // Device events are processed only for ChannelId 0 or a channel that maps to a
                // local stream. All others are dropped.
                if (tl.Log.ChannelId == 0 || stream != null)
                {
                    OnEventToStream(stream, tl);

                    if (tl.ServerId != Common.Static.ServerId.UnicId)   // we are not our event source, event came from remote device
                        Root.LogSystemObject.AddLogDevice(tl.Log.Type, tl.Log.Priority, DevTypes.CameraNetwork, Confirm.NoMessage,
                                                                         Common.Root.CurrentLogin, this, stream, desc);
                }
            }
        }

        protected virtual void OnEventToStream(QuasarenStream stream, TransportLog tl)
        {
            // A CameraConnectionLost whose name is the motion detection text marks last motion. A
            // CameraFrame event marks last communication.
            switch (tl.Log.Type)
            {
                case LogType.CameraConnectionLost:
                    if (tl.Log.Name == Common.Static.StaticTexts.text_motionDetection)
                        ((Quasaren.Devices.Camera.CameraStats)stream.Stats).TimeStampLastMotion = DateTime.Now;
                    break;
                case LogType.CameraFrame:
                    ((Quasaren.Devices.Camera.CameraStats)stream.Stats).TimeStampLastComunicate = DateTime.Now;
                    break;
            }
        }

        private QuasarenStream FindLocalCam(int remoteId)
        {
            // Linear search over Channels by RemoteNMSid, skipping channels that are not
            // QuasarenStream. Null means no match.
            foreach (IChannel chn in Channels)
            {
                QuasarenStream stream = chn as QuasarenStream;
                if (stream != null)
                    if (stream.RemoteNMSid == remoteId)
                        return stream;
            }

            return null;
        }

        public IChannel GetStreamByPath(string path)
        {
            // The foreach casts each channel to RtspCamera and returns the first whose Path
            // matches exactly.
            foreach (RtspCamera channel in Channels)
            {
                if (channel.Path == path)
                    return channel;
            }

            return null;
        }

        public bool IsStreamExist(string streamName)
        {
            
            // Same path comparison as GetStreamByPath, reduced to a yes or no.
            foreach( RtspCamera chn in Channels)
            {
                if (chn.Path == streamName)
                    return true;
            }
            return false;
        }

		public bool IsIOExist(string path)
		{
			// Inputs are searched before outputs, by RemotePath equality, so a path shared by an
			// input and an output reports true from the input.
			for (int i = 0; i < this.DIO.Inputs.Count; i++)
			{
				Common.Base.DIO.RemoteDI inp = DIO.Inputs[i] as Common.Base.DIO.RemoteDI;
				if (inp.RemotePath == path)
					return true;
			}

			for (int i = 0; i < this.DIO.Outputs.Count; i++)
			{
				Common.Base.DIO.RemoteDO inp = DIO.Outputs[i] as Common.Base.DIO.RemoteDO;
				if (inp.RemotePath == path)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Always returns true. Any type other than Input is added as an output.
		/// </summary>
		public bool AddIO(ServerIOInfo io)
		{
			ServerIOInfo io_new  = io;
			if (io_new.Type == Common.Base.DIO.DIOType.Input)
			{
				
                // The new element's index is the current count of its list. For example, with
                // three inputs the new one gets index 3.
                Common.Base.DIO.RemoteDI netDI = new Common.Base.DIO.RemoteDI(this, DIO.Inputs.Count);
				netDI.RemotePath = io_new.Path;
                netDI.RemoteOwnerId = io_new.OwnerQUASARENId;
                netDI.RtspDescription = io_new.Description;
                netDI.Value = io_new.Value;
                DIO.Inputs.Add(netDI);
                return true;
			}
			else
			{
				
                Common.Base.DIO.RemoteDO netDO = new Common.Base.DIO.RemoteDO(this, DIO.Outputs.Count);
				netDO.RemotePath = io_new.Path;
                netDO.RemoteOwnerId = io_new.OwnerQUASARENId;
                netDO.RtspDescription = io_new.Description;
                netDO.Value = io_new.Value;
                DIO.Outputs.Add(netDO);				
				return true;
			}
		}

		/// <summary>
		/// Only the first element with the path is removed, inputs before outputs. Indexes of later
		/// elements are not renumbered.
		/// </summary>
		public bool RemoveIO(string path)
		{
			for (int i = 0; i < this.DIO.Inputs.Count; i++)
			{
				Common.Base.DIO.RemoteDI inp = DIO.Inputs[i] as Common.Base.DIO.RemoteDI;
				if (inp.RemotePath == path)
				{
					this.DIO.Inputs.RemoveAt(i);					
					return true;
				}
			}

			for (int i = 0; i < this.DIO.Outputs.Count; i++)
			{
				Common.Base.DIO.RemoteDO inp = DIO.Outputs[i] as Common.Base.DIO.RemoteDO;
				if (inp.RemotePath == path)
				{
					this.DIO.Outputs.RemoveAt(i);					
					return true;
				}
			}
			return false;
		}
        #region StreamListFromServer
        /// <summary>
        /// Přijatý objekt konfigurace QUASAREN serveru
        /// </summary>
        [XmlIgnore]
        public ServerDeviceList StreamListFromServer
        {
            get
            {
                return varDradeRa.reciveStreamList;
            }
            // Every assignment calls OnStreamListChanged, a virtual hook that does nothing here.
            protected set
            {
                varDradeRa.reciveStreamList = value;
                OnStreamListChanged();
            }
        }

        protected virtual void OnStreamListChanged()
        {
        }

        /// <summary>
        /// False until a device list has been received.
        /// </summary>
        public virtual bool IsPanic
        {
            get
            {
                if (StreamListFromServer != null)
                    return StreamListFromServer.IsPanic;
                return false;
            }
        }
        #endregion

        #region RecivedServerPosList
        /// <summary>
        /// Zde jsou obsaženy POS věci z servru
        /// </summary>
        [XmlIgnore]
        public virtual object RecivedServerPosInfo
        {
            get
            {
                return recivedServerPosInfo;
            }
            // The stored value is forwarded to Root.PosssEngine, keyed by this device's address,
            // whenever that engine exists.
            set
            {
                recivedServerPosInfo = value;
                if (Root.PosssEngine != null)
                    Root.PosssEngine.UpdatePosPackage(this.RecivedServerPosInfo, this.Address.GetAddress());
            }
        }

        public object RecivedServerPosText
        {
            get
            {
                return recivedServerPosText;
            }
            set
            {
                recivedServerPosText = value;
                if (Root.IPosText != null)
                    Root.IPosText.UpdatePosTextStream(this.RecivedServerPosText, this.Address.GetAddress());
            }
        }
		/// <summary>
		/// Zde jsou obsaženy data čítačů akcí
		/// </summary>
		[XmlIgnore]
		public object RecivedServerActionCounterValue
		{
			get
			{
				return recivedServerActionCounterValue;
			}
			// The stored value is forwarded to the counters engine, keyed by address, whenever
			// that engine exists.
			set
			{
				recivedServerActionCounterValue = value;
				

				if (Root.CountersEngine != null)
					((Quasaren.Common.Base.Counters.IServerClientCommunication)Root.CountersEngine).ResiveValueFromServer(recivedServerActionCounterValue, this.Address.GetAddress()); ;
			}
		}

		private ServerIOList recivedServerIOList;

		/// <summary>
		/// Setting the list runs UpdateIOList, which fills the local DIO only when it is empty.
		/// </summary>
		public ServerIOList RecivedServerIOList
		{
			get { return recivedServerIOList; }
			set { recivedServerIOList = value; UpdateIOList(); }
		}
		

        #endregion

        #region ReciveDeviceList
        /// <summary>
        /// přijetí konfigurace QUASAREN serveru
        /// </summary>
        /// <param name="cmd"></param>
        private void ReciveDeviceList(Command cmd)
        {
            // Stores the list, adopts its id, updates local streams and the server version, then
            // always asks for the I/O list.
            if (cmd.Parameter != CommandParameters.DeviceList)
                return;

            Object val = cmd.ParameterValue;
            if (val is ServerDeviceList )
            {
                StreamListFromServer = (ServerDeviceList)val;
                // A positive NMSid overwrites RemoteNMSid. UpdateStream later falls back to a
                // stream's owner id only while it is still below 1.
                if(StreamListFromServer.NMSid > 0)
                    this.RemoteNMSid = StreamListFromServer.NMSid;
                
                try
                {
                    // Exceptions from UpdateStreams are swallowed, so the version and the change
                    // stamp below are still updated.
                    UpdateStreams();
                }
                catch( System.Exception )
                {
                }
                // Built from the list's major, sub and revision numbers. For example, 3, 7 and 120
                // give version 3.7.120.
                this.ServerVersion = new Version(varDradeRa.reciveStreamList.QuasarenVersion, varDradeRa.reciveStreamList.QuasarenSubVersion, varDradeRa.reciveStreamList.RevisionNr);
				
                stampChannelListModified = ConfigStamp;
            }
			// Sent for every DeviceList answer, even one whose payload is not a ServerDeviceList.
			this.SendAskIOList();
        }

        /// <summary>
        /// Links a camera's StreamMain and StreamDivision to the local cameras at the given paths.
        /// It returns true when a found target differs from the current link; a missing target sets
        /// the link to null without counting as a change.
        /// </summary>
        protected virtual bool SetCamerasReferences(Common.Net.ServerStreamInfo stream, ServerDeviceList streamList)
        {
            bool isReferenceChanged = false;
            if (stream.Path != null)
            {
                RtspCamera cam = Cameras.Find( c => ((RtspCamera)c).Path == stream.Path) as RtspCamera;

                if (stream.PathMain != null)
                {
                    RtspCamera streamMain = Cameras.Find(c => ((RtspCamera)c).Path == stream.PathMain) as RtspCamera;
                    if (cam != null)
                    {
                        if (streamMain != null)
                            isReferenceChanged |= !(cam.StreamMain == streamMain);
                        cam.StreamMain = streamMain;
                    }
                }

                if (stream.PathDivision != null)
                {
                    RtspCamera streamDivision = Cameras.Find(c => ((RtspCamera)c).Path == stream.PathDivision) as RtspCamera;
                    if (cam != null)
                    {
                        if (streamDivision != null)
                            isReferenceChanged |= !(cam.StreamDivision == streamDivision);
                        cam.StreamDivision = streamDivision;
                    }
                }
            }

            return isReferenceChanged;
        }

        /// <summary>
        /// Znova vytvoření klientskyh streamu
        /// </summary>
        protected virtual void UpdateStreams()
        {

            // Streams are created from the list only when there are no channels at all. Later
            // lists update only streams already present by path, so new server streams are not
            // added here.
            if (Channels.Count == 0)
            {
                foreach(var info in StreamListFromServer.StreamsInfo)
                {
                    this.AddNewStream(info);
                }
            }            

            foreach (var sInfo in StreamListFromServer.StreamsInfo)
            {
                RtspCamera cam = Cameras.Find(c => ((RtspCamera)c).Path == sInfo.Path) as RtspCamera;
                if (cam != null)
                {
                    UpdateStream((QuasarenStream) cam, sInfo);
                }
            }
            timeStreamsUpdate = System.DateTime.Now;
        }

        protected virtual void UpdateStream(QuasarenStream stream, Common.Net.ServerStreamInfo info)
        {
            // The name is taken from the description only when it is not blank and differs from
            // the path. Analytics and thermal arrays are replaced only when their lengths differ.
            if (info.Description != info.Path && !string.IsNullOrWhiteSpace(info.Description))
            {
                stream.Name = info.Description;
                try
                {
                    if (((CameraChannel)stream).Analytics != null && info.Analytics != null)
                        if (((CameraChannel)stream).Analytics.Length != info.Analytics.Length)
                            ((CameraChannel)stream).Analytics = info.Analytics;

                    if (((CameraChannel)stream).Thermal != null && info.Thermal != null)
                        if (((CameraChannel)stream).Thermal.Length != info.Thermal.Length)
                            ((CameraChannel)stream).Thermal = info.Thermal;
                }
                catch
                {

                }
            }

            // Falls back to the stream's owner id only while no positive id has been set.
            if( this.RemoteNMSid < 1 )
              this.RemoteNMSid = info.OwnerQUASARENId;

            stream.RemoteRecordInfo = info.RecordInf;
            stream.IsSnl = info.IsSnlPTZ;
            // Fisheye parameters are taken when the server reports fisheye; otherwise the flag is
            // cleared.
            if (info.IsFisheye)
                stream.Params = info.FisheyeParams;
            else
                stream.IsFisheye = false;

            SetCamerasReferences(info, StreamListFromServer);
            ((CameraChannel)stream).IsRecording = info.IsRecording;
            stream.EnabledPtz = info.IsPtzOn;

            // Motion and communication flags set the timestamps one second into the future. For
            // example, a list processed at 12:00:00 marks both at 12:00:01.
            if (info.IsMotion)
                ((Quasaren.Devices.Camera.CameraStats)stream.Stats).TimeStampLastMotion = DateTime.Now.AddSeconds(1);
            if (info.IsComunicate)
                ((Quasaren.Devices.Camera.CameraStats)stream.Stats).TimeStampLastComunicate = DateTime.Now.AddSeconds(1);

        }

		/// <summary>
		/// Populates local inputs and outputs only when none exist yet. After that, server changes
		/// have to go through AddIO and RemoveIO.
		/// </summary>
		protected virtual void UpdateIOList()
		{
			if (RecivedServerIOList != null)
			{
				if (RecivedServerIOList.ListIOInfo != null)
				{
					int count = DIO.Inputs.Count + DIO.Outputs.Count;

					if (count == 0 && RecivedServerIOList.ListIOInfo.Count > 0)
					{
						foreach (ServerIOInfo io_tempServer in RecivedServerIOList.ListIOInfo)
						{
							if (!IsIOExist(io_tempServer.Path))
								AddIO(io_tempServer);
						}
						// ConfigStamp changes only when the list was actually applied.
						ConfigStamp = DateTime.Now;
					}
				}
			}
		}

		private void SendAskIOList()
		{
			// A question with a null payload; the answer comes back as IOList to ReciveIOList.
			SendCommand(CommandType.Question, CommandParameters.IOList, null);
		}
		private void SendAskIOState()
		{         
            // The answer comes back as IOStateUpdateList and is applied entry by entry in
            // ReceiveIOStateList.
            SendCommand(CommandType.Question, CommandParameters.IOStateUpdateList, null);
		}
        #endregion

        #region LogReceive

        RecordsPackage recordsPack;
        /// <summary>
        /// Read-once: the getter hands out the package and clears it, so a second read returns null
        /// until a new LogDataTable answer arrives.
        /// </summary>
        public RecordsPackage RecordsPack
        {
            get
            {
                if (recordsPack != null)
                {
                    var LogData = recordsPack;
                    recordsPack = null;
                    return LogData;
                }
                else
                    return null;
            }
        }

        private void ReceiveLogDataTable(Command cmd)
        {
			if (cmd.ParameterValue is RecordsPackage)
                recordsPack = cmd.ParameterValue as RecordsPackage;
        }
        #endregion

        #region login

        private void ReciveTimeServer(Command cmd)
        {
            if (cmd.Parameter != CommandParameters.TimeServer)
                return;

            Object val = cmd.ParameterValue;
            // A DateTime payload also becomes the status message. Other payload types are ignored.
            if (val is DateTime)
            {
                TimeServer = (DateTime)val;
                Message = TimeServer.ToString();
            }

        }
        private void ReciveLoginInfo(Command cmd)
        {
            if (cmd.Parameter != CommandParameters.Login)
                return;

            Object val = cmd.ParameterValue;
            // A string answer becomes the status message without changing State. A false bool sets
            // LoginFailed, while a true bool leaves State unchanged.
            if (val is string)
            {
                string str = (string)val;
                Message = str;
            }
            else if (val is bool)
            {
                //autorizední odpověď serveru
                if (!(bool)val)
					State = DeviceIPState.LoginFailed;
            }
			// Any Login answer ends DoConnect's wait. Unless the login failed, the device list is
			// requested right away.
			bLoginReceived = true;
			
            if (State != DeviceIPState.LoginFailed)
                SendAskChannellList();
        }


        #region variables ( time, message)
        [XmlIgnore]
        public DateTime TimeServer
        {
            get
            {
                // Last time reported by the server through the TimeServer answer.
                return varDradeRa.timeServer;
            }
            protected set
            {
                varDradeRa.timeServer = value;
            }
        }
        [XmlIgnore]
        public string Message
        {
            get
            {
                return varDradeRa.message;
            }
            protected set
            {
                varDradeRa.message = value;
            }
        }

        #endregion
        #endregion

        #region StreamDescribe

        private void ReceiveStreamDescribe(Command cmd)
        {
            // The description is applied only to a stream at that path that is a
            // QuasarenStreamOnClient.
            if (cmd.ParameterValue is DorteZa.Command.StreamDescribe)
            {
                var describe = (DorteZa.Command.StreamDescribe)cmd.ParameterValue;
                QuasarenStreamOnClient stream = GetStreamByPath(describe.Path) as QuasarenStreamOnClient;
                if (stream != null)
                    stream.StreamParams = describe;
            }
        }

        /// <summary>
        /// The path travels as the payload. The answer is handled by ReceiveStreamDescribe.
        /// </summary>
        internal void SendAskStreamDescribe(string path)
        {
            Command cmd = Command.CreateQuestion(CommandParameters.StreamDescribe);
            cmd.ParameterValue = path;
            SendCommand(cmd);
        }

        #endregion

        #region Pos

        /// <summary>
        /// Empty; this side sends no POS updates.
        /// </summary>
        public void SendPosUpdate()
        {
        }

        public void SendPosTextUpdate(object o)
        {
        }

        public bool SendPosCommand(object pos)
        {
            return SendCommand(CommandType.Question, CommandParameters.Pos, pos);
        }

        /// <summary>
        /// Waits up to timeout ms. It returns the payload only for an Answer with the Pos
        /// parameter, and null otherwise.
        /// </summary>
        public object SendPosRequest(object pos, int timeout)
        {
            Command resp = SendRequest(CommandParameters.Pos, pos, timeout);
            if (resp != null)
            {
                if (resp.CommandType == CommandType.Answer && resp.Parameter == CommandParameters.Pos)
                    return resp.ParameterValue;
            }
            return null;
        }

        #endregion

        #region IReciveElement

        // The device is the client end of the link: the session pushes these updates only to
        // an authorized server end, so here they do nothing (as SendPosUpdate above).
        public void SendEvent(CurrentLog log)
        {
        }

        public void SendCountersUpdateList(object o)
        {
        }

        public void SendAnalyticsUpdate(object o)
        {
        }

        public void SendThermalUpdate(object o)
        {
        }

        public void SendActionCountersValueUpdate(object o)
        {
        }

        public void SendIOStateChange(Common.Base.DIO.DIO io)
        {
        }

        /// <summary>
        /// Field initializers supply the default credentials and ports used until configuration
        /// replaces them. The session and configStamp are not serialized.
        /// </summary>
        [Serializable]
        protected class VariablesDradeRa
        {
            public System.DateTime timeServer;
            public string message;
            public string Password = "pass";

			public DeviceIPState State;
            [System.NonSerialized]
            public DradeRaSession session;
            
            public string Login = "root";
            [System.NonSerialized]
            public DateTime configStamp;
            /// <summary>
            /// Backing store for StreamListFromServer, read directly by ReciveDeviceList for the
            /// version fields.
            /// </summary>
            public ServerDeviceList reciveStreamList;
           
			public int WWWPort = 560;

            public int QuasarenPlaybackPort = 557;
						
            public int RtspPort = 554;
        }

        #endregion

        /// <summary>
        /// Startup input shared by nvmsStartUp and AddQuasarenStartUpIfIsNotAdd, created on first
        /// use by either.
        /// </summary>
        private QuasarenStartUp quasarenStartUp;
        
        #region GetServerDeviceList
        /// <summary>
        /// Fetches streams.html over HTTP with the login and encoded password in the query and a
        /// 5-second timeout, then deserializes the XML body as ServerDeviceList. Any error gives
        /// null.
        /// </summary>
        private ServerDeviceList GetServerDeviceList()
        {
            try
            {
                String url = "http://";
                url += Address.GetAddress() + ":" + WWWPort.ToString() + "/streams.html?";
                url += "login=" + this.Login + "&";
                url += "password=" + N_MD5.EncodePassword(this.Password);
                WebRequest request = WebRequest.Create(url);
                request.Timeout = 5000;
                WebResponse response = request.GetResponse();
                System.IO.Stream dataStream = response.GetResponseStream();
                Byte[] buffer = new byte[1024];
                Byte[] dataBuffer = new byte[1024];
                Byte[] streamBuffer = new byte[0];
                // Reads in chunks of up to 1024 bytes. For example, a 2500-byte body arriving as
                // 1024, 1024 and 452 bytes has dataBuffer resized to 452 for the last copy, so
                // only the bytes actually read are appended.
                int count = dataStream.Read(buffer, 0, buffer.Length);
                while (count > 0)
                {
                    if (dataBuffer.Length != count)
                        System.Array.Resize(ref dataBuffer, count);
                    System.Array.Copy(buffer, dataBuffer, count);
                    streamBuffer = this.ArrayJoin(streamBuffer, dataBuffer);

                    count = dataStream.Read(buffer, 0, buffer.Length);
                    
                }

                System.IO.MemoryStream ms = new System.IO.MemoryStream(streamBuffer);
                ms.Seek(0, System.IO.SeekOrigin.Begin);
                System.Xml.Serialization.XmlSerializer sr = new System.Xml.Serialization.XmlSerializer(typeof( ServerDeviceList ));
                object dObj = sr.Deserialize(ms);
                if (dObj is ServerDeviceList)
                    return (ServerDeviceList)dObj;
            }
            catch
            {
            }
            return null;

        }

        private bool StreamExist(string path)
        {
            foreach( var c in Channels)
            {
                // Only RtspCamera channels are compared by Path.
                if (c is RtspCamera)
                    if (((RtspCamera)c).Path == path)
                        return true;
            }
            return false;
        }

        private byte[] ArrayJoin(byte[] b0, byte[] b1)
        {
            // Returns a new array with b1 after b0. For example, 1024 and 452 bytes give a
            // 1476-byte array with b1 starting at index 1024.
            Byte[] b = new byte[b0.Length + b1.Length];
            b0.CopyTo(b, 0);
            b1.CopyTo(b, b0.Length);
            return b;
        }
        #endregion

        /// <summary>
        /// Stops and closes the first camera with the path, optionally frees its recording space,
        /// and removes it. It returns at once after ChannelRemove, so the foreach never continues
        /// over the changed list.
        /// </summary>
        public bool RemoveStream( string path , bool removeRecordSpace)
        {
            lock (this)
            {
                foreach (IChannel chn in channels)
                {
                    IRtspCamera rtsp = chn as IRtspCamera;
                    if (rtsp != null && rtsp.Path == path)
                    {
                        ICamera cam = chn as ICamera;
                        if (cam != null)
                        {
                            cam.Enabled = false;
                            cam.StopLive();
                            cam.CloseInit(null);
                            if(removeRecordSpace)
                                cam.Record.RemoveSpace();
                            ChannelRemove(cam);
                            stampChannelListModified = DateTime.Now;
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public void RemoveStream(ICamera camera)
        {
            // Non-RTSP cameras are ignored. RTSP cameras are removed together with their recording
            // space.
            IRtspCamera rtsp = camera as IRtspCamera;
            if (rtsp != null)
                RemoveStream(rtsp.Path, true);
        }

        public void OrderToRepaint()
        {
            // Refreshing ConfigStamp is the same signal ChannelAdd uses to mark configuration
            // changes.
            ConfigStamp = DateTime.Now;
        }
        /// <summary>
        /// A null description becomes empty, and the name falls back to the path when the
        /// description is blank. The index is the current channel count, and live play is started
        /// asynchronously.
        /// </summary>
        public bool AddNewStream( Common.Net.ServerStreamInfo info )
        {
            if (info.Description == null)
                info.Description = "";
            lock (this)
            {
                QuasarenStream cmr = CreateChannel(channels.Count);
                cmr.Path = info.Path;
                
                
                cmr.Name = string.IsNullOrWhiteSpace(info.Description) ? info.Path : info.Description;
                cmr.RemoteRecordInfo = info.RecordInf;
                cmr.RemoteNMSid = info.QUASARENId;
                cmr.RemoteOwnerNMSid = info.OwnerQUASARENId;
                ChannelAdd(cmr);
                stampChannelListModified = ConfigStamp;
                AsyncCameraPlay(cmr, false);
                
                return true;
            }
        }
        /// <summary>
        /// Factory used by AddNewStream, overridable to create another channel type for index i.
        /// </summary>
        protected virtual QuasarenStream CreateChannel(int i)
        {
            return new SNMSRtspCamera(this, i);
        }

        /// <summary>
        /// HTTP-based refresh that adds a plain QuasarenStream with index 0 for each unknown path.
        /// It adds directly to Channels, so no parent or ConfigStamp is set; the result is OK only
        /// if something was added.
        /// </summary>
        private ReturnCode UpdateBase()
        {
            bool added = false;
            ServerDeviceList list = GetServerDeviceList();
            if (list != null)
            {
                foreach (Common.Net.ServerStreamInfo info in list.StreamsInfo)
                {
                    if (!StreamExist(info.Path))
                    {
                        QuasarenStream stream = new QuasarenStream(this, 0);
                        stream.Path = info.Path;
                        Channels.Add(stream);
                        added = true;
                    }
                }
            }
            if (added)
                return ReturnCode.OK;
            return ReturnCode.Unknown;
        }

        /// <summary>
        /// Only sends the device list question and returns OK at once. Streams change later in
        /// ReciveDeviceList.
        /// </summary>
        public ReturnCode Update()
        {
            SendAskChannellList();
            return ReturnCode.OK;
        }
        #region ConvertToServer
        /// <summary>
        /// Copies the identity, address, login, ports and parent into a new DradeRaServer built
        /// from this device's Channels. The password is not copied.
        /// </summary>
        public virtual IDradeRa ConvertToServer()
        {
            DradeRaServer ret = new DradeRaServer(Channels);
            ret.Name = this.Name;
            ret.Description = this.Description;
            ret.QuasarenId = this.QuasarenId;
            ret.Address = this.Address;
            ret.Login = this.Login;
            ret.QuasarenPlaybackPort = QuasarenPlaybackPort;
            ret.QuasarenPort = this.QuasarenPort;
            ret.RtspPort = this.RtspPort;
            ret.WWWPort = this.WWWPort;
            ret.Parent = this.Parent;

            return ret;
        }
        #endregion

        /// <summary>
        /// Same copy as ConvertToServer, but into a DradeRaClient with no channels. The password is
        /// not copied.
        /// </summary>
        public virtual IDradeRa ConvertToClient()
        {
            DradeRaClient ret = new DradeRaClient();
            ret.Name = this.Name;
            ret.Description = this.Description;
            ret.QuasarenId = this.QuasarenId;
            ret.Address = this.Address;
            ret.Login = this.Login;
            ret.QuasarenPlaybackPort = QuasarenPlaybackPort;
            ret.QuasarenPort = this.QuasarenPort;
            ret.RtspPort = this.RtspPort;
            ret.WWWPort = this.WWWPort;
            ret.Parent = this.Parent;
            
            return ret;
        }

        public int RemoteNMSid { get; set; }
        /// <summary>
        /// Always -1 for the device itself; streams carry their own owner id.
        /// </summary>
        public int RemoteOwnerNMSid => -1;
        
        public string RemoteDesktopLogin
        {
            get
            {
                return remoteDesktopLogin;
            }
            set
            {
                remoteDesktopLogin = value;
            }
        }
        public string RemoteDesktopPassword
        {
            get
            {
                return remoteDesktopPassword;
            }
            set
            {
                remoteDesktopPassword = value;
            }
        }
        /// <summary>
        /// Waits up to 5 seconds for the SnlPtzCgi answer and returns its Function field. It
        /// returns an empty string when no answer arrives.
        /// </summary>
        internal string SendSnlPtzRequest(bool p, string function,string CameraId)
        {
            Quasaren.Common.SnlPtzParam snl = new Common.SnlPtzParam();
            snl.CameraId = CameraId;
            snl.Function = function;
            snl.PtzCgi = p;
            Command cmd = Command.CreateQuestion(CommandParameters.SnlPtzCgi);
            cmd.ParameterValue = snl;
            Command result = SendRequest(cmd,5000);
            if (result != null)
                return ((Quasaren.Common.SnlPtzParam)result.ParameterValue).Function;
            return "";
        }
        
        public ExportDataResponse AviExportStart(QuasarenStream stream, DateTime timeStart, int totalSeconds, bool video, bool audio, bool pos, int maxFileSize)
		{
			// Wraps the single stream in a list so both formats share ExportDataStart.
			return ExportDataStart(DataFormat.Avi, new List<QuasarenStream>() { stream }, timeStart, totalSeconds, video, audio, pos, maxFileSize);
		}
		
		public ExportDataResponse PakExportStart(List<QuasarenStream> streams, DateTime timeStart, int totalSeconds)
        {
            // PAK exports always include video, audio and POS, with maxFileSize 0.
            return ExportDataStart(DataFormat.Pak, streams, timeStart, totalSeconds, true, true, true, 0);
        }

        /// <summary>
        /// Paths are joined with a vertical bar. For example, streams at cam1 and cam2 give
        /// cam1|cam2. The request has state New and waits up to 10 seconds for the response.
        /// </summary>
        private ExportDataResponse ExportDataStart(DataFormat format, List<QuasarenStream> streams, DateTime timeStart, int totalSeconds, bool video, bool audio, bool pos, int maxFileSize)
        {
            var exportData = new ExportDataRequest(null) { Path = "" };
            foreach (var stream in streams)
            {
                if (string.IsNullOrEmpty(exportData.Path))
                    exportData.Path = stream.Path;
                else
                    exportData.Path += "|" + stream.Path;
            }
            exportData.TimeStart = timeStart;
            exportData.TotalSeconds = totalSeconds;
            exportData.State = ExportDataState.New;
            exportData.Video = video;
            exportData.Audio = audio;
            exportData.POS = pos;
            if(Root.PosssEngine != null)
            {
                exportData.ExportIsPosnet = Root.PosssEngine.ExportIsPosnet();
            }
            exportData.MaxFileSize = maxFileSize;
            exportData.Format = format;
            
            Command respCmd = SendRequest(CommandParameters.ExportDataRequest, exportData, 10000);
            if (respCmd != null)
				return respCmd.ParameterValue as ExportDataResponse;
			else
				return null;
        }

		public ExportDataResponse AviExportCancel(QuasarenStream stream, DateTime timeStart, int totalSeconds)
		{
			return ExportDataCancel(DataFormat.Avi, new List<QuasarenStream>() { stream }, timeStart, totalSeconds);
		}
		
		public ExportDataResponse PakExportCancel(List<QuasarenStream> streams, DateTime timeStart, int totalSeconds)
		{
			return ExportDataCancel(DataFormat.Pak, streams, timeStart, totalSeconds);
		}

		/// <summary>
		/// Builds the same joined path as ExportDataStart but with state Cancel. Video, audio, POS
		/// and size are left at the request's defaults.
		/// </summary>
		private ExportDataResponse ExportDataCancel(DataFormat format, List<QuasarenStream> streams, DateTime timeStart, int totalSeconds)
		{
			var exportData = new ExportDataRequest(null) { Path = "" };
			foreach (var stream in streams)
			{
				if (string.IsNullOrEmpty(exportData.Path))
					exportData.Path = stream.Path;
				else
					exportData.Path += "|" + stream.Path;
			}
            exportData.TimeStart = timeStart;
            exportData.TotalSeconds = totalSeconds;
            exportData.State = ExportDataState.Cancel;
            exportData.Format = format;


            Command respCmd = SendRequest(CommandParameters.ExportDataRequest, exportData, 10000);
			if (respCmd != null)
			{
                return respCmd.ParameterValue as ExportDataResponse;
			}

            return null;
		}

		public ExportDataResponse ExportDataProgress(ExportDataRequest req)
		{
			// Changes the caller's request state to Requested before sending, so the same object
			// shows that state afterwards.
			req.State = ExportDataState.Requested;
			Command cmd = SendRequest(CommandParameters.ExportDataRequest, req, 3000);
            if (cmd != null)
                return cmd.ParameterValue as ExportDataResponse;
            else
                return null;
        }

        public bool RemoveExportData(string name)
        {
            // Returns the response's Success flag, and false on timeout or a payload of another
            // type.
            Command cmd = SendRequest(CommandParameters.ExportDataRemove, new ExportDataRemoveRequest(name, null), 3000);
            if (cmd != null)
            {
                var resp = cmd.ParameterValue as ExportDataRemoveResponse;
                if (resp != null)
                    return resp.Success;
            }

            return false;
		}
		
		/// <summary>
		/// Returns null when no answer arrives within 3 seconds.
		/// </summary>
		public ExportDataDownloadResponse DownloadData(ExportDataDownloadRequest req)
		{
			Command cmd = SendRequest(CommandParameters.ExportDataDownload, req, 3000);
			if (cmd != null)
                return cmd.ParameterValue as ExportDataDownloadResponse;
            else
                return null;
		}
		
		public ExportDataListResponse GetAviList(ExportDataListRequest req = null)
		{
			// A null request is replaced by an empty list request.
			if (req == null)
				req = new ExportDataListRequest(null);
			Command cmd = SendRequest(CommandParameters.ExportDataList, req, 3000);
			if(cmd != null)
                return cmd.ParameterValue as ExportDataListResponse;
            else
                return null;
		}

		public Quasaren.Common.Base.Bandwidth SendingStats
		{
			get
			{
				// Without a session, reports Bandwidth.Empty instead of the last session's
				// figures.
				if (this.varDradeRa.session != null)
					return varDradeRa.session.SendingStats;
				else
					return Quasaren.Common.Base.Bandwidth.Empty;
			}
		}

		public Quasaren.Common.Base.Bandwidth ReceivingStats
		{
			get
			{
				if (this.varDradeRa.session != null)
					return varDradeRa.session.ReceivingStats;
				else
					return Quasaren.Common.Base.Bandwidth.Empty;
			}
		}

		/// <summary>
		/// Asks the server with a 5-second timeout. Only a PlaybackResponse with code OK counts as
		/// an existing record.
		/// </summary>
		public bool RecordExists(string path, DateTime time)
		{
			var request = new DorteZa.Command.PlaybackRecordExistsRequest(path, time);
			var resp = SendRequest(CommandParameters.PlaybackExists, request, 5000);
			if (resp == null || !(resp.ParameterValue is PlaybackResponse))
				return false;
			return ((PlaybackResponse)resp.ParameterValue).Code == PlaybackResponseCode.OK;
		}

        #region QuasarenStartUp

        /// <summary>
        /// The inputs collection that the base builds (see GetInputsCollection).
        /// </summary>
        private Dictionary<int, IInputBaseElement> keyList => Inputs;

        /// <summary>
        /// Lets the base build the collection when it is missing, then makes sure the startup input
        /// is in it.
        /// </summary>
        public override Dictionary<int, IInputBaseElement> GetInputsCollection()
        {
            if (this.keyList == null)
                base.GetInputsCollection();

            AddQuasarenStartUpIfIsNotAdd();

            return this.keyList;
        }

        private void AddQuasarenStartUpIfIsNotAdd()
        {
            if (this.keyList == null)
                base.GetInputsCollection();
            if (this.quasarenStartUp == null)
                this.quasarenStartUp = new QuasarenStartUp();

            // Added under a key equal to the current count. For example, with keys 0 to 2 it gets
            // key 3, and ContainsValue keeps it from being added twice.
            if (!this.keyList.ContainsValue(this.quasarenStartUp))
                this.keyList.Add(this.keyList.Count, this.quasarenStartUp);
        }

        /// <summary>
        /// The Info setter signals through this property. The instance it creates is the same one
        /// GetInputsCollection later registers.
        /// </summary>
        private QuasarenStartUp nvmsStartUp
        {
            get
            {
                if (this.quasarenStartUp == null)
                    this.quasarenStartUp = new QuasarenStartUp();
                return this.quasarenStartUp;
            }
            set
            {
                this.quasarenStartUp = value;
            }
        }


        /// <summary>
        /// CheckCondition always returns false and externalConditionMode is true. In this class,
        /// the signal is raised only by the Info setter calling SetOnChangesState.
        /// </summary>
        [Serializable]
		public sealed class QuasarenStartUp : Quasaren.InputOutputModule.InputOutputEngine.Input_BoolClass, Common.Interfaces.InputOutput.Common.IInputSignal_QuasarenStartUp, Common.Interfaces.InputOutput.Common.IInput_Device
        {
            public QuasarenStartUp()
            {
            }
            protected override bool externalConditionMode
            {
                get
                {
                    return true;
                }
            }
            protected override bool CheckCondition()
            {
                return false;
            }
            #region IInputRelayElement Members

            public override string NameElement
            {
                get
                {
                    return Common.Static.StaticTexts.text_quasarenStartUp;
                }
            }


            #endregion
        }
        #endregion

        #region IGetDeviceName
        /// <summary>
        /// Waits up to 5 seconds for ServerInfo and overwrites Name with any non-empty result, even
        /// a name the user set. The same answer also reaches ReceiveServerInfo through IsAnswer.
        /// </summary>
        public void GetDeviceNameFromConfiguration()
        {
            var cmd = SendRequest(Command.CreateQuestion(CommandParameters.ServerInfo));                
            ServerInfo result = cmd?.ParameterValue as ServerInfo;
            string name = result?.Name;
            if (!string.IsNullOrEmpty(name))
                Name = name;
        }
        #endregion

        #region IVod
        /// <summary>
        /// Reports video on demand as supported. VideoOnDemand is a plain flag that nothing here
        /// reads.
        /// </summary>
        public virtual bool IsVODsupported => true;
        public virtual bool VideoOnDemand { get; set; }
        #endregion
    }
}
