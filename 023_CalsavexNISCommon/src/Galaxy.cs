/*
 * Represents one Galaxy alarm panel in the application. It opens an RS or Ethernet link through a
 * GalaxyModuleBase, polls the panel for zone, group and output states, and turns panel events into
 * DeviceLog or Alarm entries. ForceConnect builds or reuses the module and checks the password. On
 * success it runs one full state update, imports users if none are stored for this panel, and
 * starts a polling thread: UpdateStatesThread for RS or AskingForStatesAndEventsEthernet for
 * Ethernet. Unsolicited panel messages reach processResponse through the module's EventTriggered
 * event, while polled states go through readAndChangeStateForZone and castInputStateToGroup.
 * Children are looked up by parent Id in the AppObjects singleton, states are written through the
 * Kernel singleton's SetState, and personnel live in the Persons singleton; both polling loops end
 * with Disconnect after two failed connection checks in a row.
 */
using Logs;
using Logs.Enum;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Calsavex.NIS.Common.Essential.Integrations.Galaxy;
using Calsavex.NIS.Common.Essential.Integrations.Galaxy.Communication;
using System.Net.Sockets;
using System.Collections;
using System.Speech.Synthesis;
using System.Management;
using System.Speech.Synthesis.TtsEngine;
using Utilities.StaticClasses;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// <para>The Galaxy Object that you defined in the "File/Setup" window are represented by this class. This is a kind of <b>CommonSystem</b> which is included in the preferential window. </para>
	/// <para>A Galaxy can have some Child AppObjects. AppObjects represent the Galaxy physical elements (inputs, outputs, Rios, keypads, groups).</para> 
	/// <para>The inputs classes (GalaxyDetector) are different than the other child classes because only this can get/send alarms messages.
	/// Others children classes (GalaxyGroup, GalaxyOutput, GalaxyKeypad, GalaxyRioModule) only control/show output or group states.</para>
    /// <para>This class uses a <b>GalaxyModuleBase</b> communication module (RS or Ethernet) for the communication with the Galaxy.</para>
    /// </summary>
    /// <code>
    /// public class Galaxy : CommonSystem, IAlarmSystem, IPermission, IGalaxyElement
    /// </code>
    /// <seealso cref="Calsavex.NIS.Common.CommonSystem" />
    /// <seealso cref="Calsavex.NIS.Common.IAlarmSystem" />
    /// <seealso cref="Calsavex.NIS.Common.IPermission" />
    /// <seealso cref="Calsavex.NIS.Common.IGalaxyElement" />
    [Serializable]
    public class Galaxy : CommonSystem, IAlarmSystem, IPermission,IGalaxyElement
    {
        /// <summary>
        /// Reports the Galaxy license option to the licensing layer for this system type.
        /// </summary>
        public override LicenseOption getLicenseOption()
        {
            return LicenseOption.Galaxy;
        }

        /// <summary>
        /// Filled lazily by the GalaxyInfoSystem property from Model; excluded from both
        /// serializers, so it is rebuilt on first use after loading.
        /// </summary>
        [NonSerialized]
        [XmlIgnore]
        private GalaxyInfoSystem _galaxyInfoSystem;
        /// <summary>
        /// Holds the user index that UpdateAllUser last reported progress for. It is the start
        /// index when the stored person count does not allow resuming from that count, and it is
        /// updated only when a progress reporter is given.
        /// </summary>
        [NonSerialized]
        [XmlIgnore]
        private int _lastUser = 0;

        [NonSerialized]
        private Thread updateStatesThread;
        /// <summary>
        /// Set true when the RS polling thread starts and set false after its first poll round;
        /// ManageEventAlarms queues events into incomingEvents only while it is true.
        /// </summary>
        private bool updateStateThreadIsRun;

        public bool Sw3_8IsOn { get; set; }

        /// <summary>
        /// Plain-text form of the panel password. The DecryptedPassword getter prefers it, and any
        /// assignment through DecryptedPassword empties it, so the value then lives only in
        /// PasswordEncrypted.
        /// </summary>
        public string Password { get; set; }
		public string PasswordEncrypted { get; set; }

        public bool sortByName { get; set; }

        /// <summary>
        /// Gets the password from Password if that is set, otherwise decrypts PasswordEncrypted. It
        /// returns "" when neither is set or decryption throws, so readers never see an exception
        /// from it.
        /// </summary>
        [XmlIgnore]
        public string DecryptedPassword {
            get 
            {
                if (!String.IsNullOrEmpty(this.Password))
                    return this.Password;

                if (String.IsNullOrEmpty(PasswordEncrypted))
                    return "";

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
                // An empty or null value clears the stored encrypted form instead of encrypting an
                // empty string.
                if (String.IsNullOrEmpty(value))
                    PasswordEncrypted = "";
                else
                {
                    try
                    {
                        PasswordEncrypted = Seldelor.Utilities.SimpleEncryptor.EncryptToString(value);
                    }
                    catch
                    {
                        // If encryption throws, nothing is stored, and the getter will then return
                        // "".
                        PasswordEncrypted = "";
                    }
                }
                // Clearing Password on every assignment leaves PasswordEncrypted as the only
                // stored copy; ForceConnect relies on this to move an old plain Password into
                // encrypted form.
                this.Password = "";
            }
        }

        /// <summary>
        /// BaudRate, ComNumber, DataBits, StopBit and Parity are passed to GalaxyRsModule.SetModule
        /// on each RS connect; the Ethernet module does not use them.
        /// </summary>
        public int BaudRate { get; set; }
        public int ComNumber { get; set; }
        public int DataBits { get; set; }
        /// <summary>
        /// Window in seconds during which processResponse drops an event equal to the previous one.
        /// </summary>
        public short AlarmThreshold { get; set; }
        /// <summary>
        /// Wait time in seconds that state queries pass, via ConvertToMiliseconds, to
        /// SendAndReadByMainChannel; command methods pass 0 instead.
        /// </summary>
        public short SequenceDelay { get; set; }
        /// <summary>
        /// Passed to the RS module as well; the detailed value turns on the file warnings for
        /// incomplete events in processResponse.
        /// </summary>
        public GalaxyLogType LogErrorType { get; set; }

        public StopBits StopBit { get; set; }
        public Parity Parity { get; set; }
        public GalaxyModelType Model { get; set; }

        /// <summary>
        /// Built once from Model by GalaxyInfoSystemFactory and cached. A later change of Model
        /// does not rebuild it, because the cache is only filled while it is null.
        /// </summary>
        public GalaxyInfoSystem GalaxyInfoSystem 
        { 
            get
            {
                if (_galaxyInfoSystem == null)
                    _galaxyInfoSystem = GalaxyInfoSystemFactory.GetInfoSystem(this.Model);

                return _galaxyInfoSystem;
            }
        }

        /// <summary>
        /// Created on first use in ManageEventAlarms and drained one event per call by
        /// updateExistingEvent.
        /// </summary>
        ConcurrentQueue<GalaxyEvent> incomingEvents { get; set; } 
        [NonSerialized]
        GalaxyEvent incomingResultEvents;

        /// <summary>
        /// The last event message parsed by processResponse. It is used for duplicate suppression
        /// and by GetLastLogShortCode.
        /// </summary>
        [NonSerialized]
        GalaxyEvent lastEvent;
        /// <summary>
        /// IpAddress and PortNumber are read only when CreateEthernetCommunicationModule builds a
        /// new Ethernet module.
        /// </summary>
        public string IpAddress { get; set; }
        public int PortNumber { get; set; }
        /// <summary>
        /// Chooses the link type in ForceConnect and decides whether CheckEthernetConnection does
        /// anything.
        /// </summary>
        public GalaxyModuleType Modul { get; set; }
        /// <summary>
        /// Les utilisateurs (certains sont a afficher interdit interdit)
        /// </summary>
        public List<int> UserMask { get { if (_UserMask == null) _UserMask = new List <int>(); return _UserMask; } set { _UserMask = value; } }

        List<int> _UserMask { get; set; }


        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                // This panel's own log types come first, followed by everything the base system
                // offers. The list is built anew on each read.
                List<LogType> ret = new List<LogType>() { LogType.alarmeTamper, LogType.alarmeInput, (LogType)19, LogType.alarmeInputOk, LogType.deTeDisa, (LogType)63, (LogType)20, (LogType)0, (LogType)45, LogType.masq, LogType.unmask, LogType.sabAppear, (LogType)46, LogType.gsSabOk, (LogType)56, (LogType)55, (LogType)13, LogType.gsMask };

                ret.AddRange(base.PossibleLogTypes);
                return ret;
            }
        }

        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                // Copies the base states and adds the four states this panel can raise; callers
                // get a fresh list each time.
                var ret = base.PossibleStates.ToList();
                ret.Add(State.accessDenied);
                ret.Add(State.alarm);
                ret.Add(State.damage);
                ret.Add(State.techAlarm);

                return ret;
            }
        }

        /// <summary>
        /// Takes the hundreds digit of the module number and checks it against the model. For
        /// example, 215 gives 2, which C96 and C264 accept and C48 rejects. C520 accepts any
        /// number, and models not listed accept none.
        /// </summary>
        public bool IsModuleAvaible(int moduleNb)
        {
            int typCoffret = moduleNb / 100;
            switch (this.Model)
            {
                case GalaxyModelType.C520:
                    return true;
                case GalaxyModelType.C48:
                    if ((typCoffret == 1))
                        return true;
                    return false;
                case GalaxyModelType.C96:
                case GalaxyModelType.C264:
                    if ((typCoffret == 1) || (typCoffret == 2))
                        return true;
                    return false;
                default:
                    return false;
            }
        }
        /// <summary>
        /// Takes the tens digit of the keypad number. For example, 25 gives 2, which is accepted on
        /// C96 and C264 but not on C48, while 51 gives 5, which all three accept. C520 accepts any
        /// number.
        /// </summary>
        public bool IsKeypadAvaible(int keypadNb)
        {
            int typKeypad = keypadNb / 10;
            switch (this.Model)
            {
                case GalaxyModelType.C520:
                    return true;
                case GalaxyModelType.C48:
                    if ((typKeypad == 1) || (typKeypad == 5))
                        return true;
                    return false;
                case GalaxyModelType.C96:
                case GalaxyModelType.C264:
                    if ((typKeypad == 1) || (typKeypad == 2) || (typKeypad == 5))
                        return true;
                    return false;
                default:
                    return false;
            }
        }
        /// <summary>
        /// Intervalle en secondes entre chaque mise a jour du status d'une galaxie , Galaxy delay activation 
        /// </summary>
        public int GalaxyDelay { get; set; } = 20;
        /// <summary>
        /// Rebuilt from the current detector children by readAndChangeStateForZone after each valid
        /// read; InAppChanges iterates whatever list was stored last, so it sees no detectors until
        /// a zone read has succeeded.
        /// </summary>
        List<GalaxyDetector> zoneList = new List<GalaxyDetector>();

        /// <summary>
        /// Variable that show if is the first time that the system do not connect with the System, for add a Log only the first time. 
        /// </summary>
        bool firstTimeConnectionError = true;

        /// <summary>
        /// Starts as an empty module so calls made before ForceConnect have an object to talk to.
        /// ForceConnect replaces it with an RS or Ethernet module.
        /// </summary>
        [NonSerialized]
        GalaxyModuleBase CommunicationModule = new GalaxyEmptyModule();

        bool bypassProgramAlarm = true;

        /// <summary>
        /// Filled by readMasterManagerCode and readEngineerCode during UpdateAllUser and read back
        /// through the get and set methods further down.
        /// </summary>
        private string _masterManagerCode = "";
        private string _EngineerCode = "";

        /// <summary>
        /// Flags that choose which zone states askZoneAllStateRS reads. A Galaxy built with the
        /// parameterless constructor keeps this default instance, and the full constructor enables
        /// all seven flags.
        /// </summary>
        public StateListConfiguration StateListConfiguration { get; set; } = new StateListConfiguration();

        /// <summary>
        /// Initializes a new instance of the <see cref="Galaxy"/> class.
        /// </summary>
        /// <param name="name">Galaxy Name.</param>
        /// <param name="code">Galaxy password</param>
        /// <param name="baudRate">Galaxy BaudRate</param>
        /// <param name="comNumber">Galaxy port Number</param>
        /// <param name="dataBits">Galaxy Data bits</param>
        /// <param name="stopBit">Galaxy Stops bit</param>
        /// <param name="parity">Galaxy Parity</param>
        /// <param name="model">Galaxy model</param>
        /// <param name="module">Galaxy module </param>
        /// <param name="ipAddress">Galaxy IP address</param>
        /// <param name="portNumber">Galaxy Port Number</param>
        /// <param name="sw3_8IsOn">Galaxy sw3_8IsOn</param>
        /// <param name="ExpectedGalaxyResponseTime">Galaxy Expected GalaxyResponse Time</param>
        /// <param name="lt">Galaxy Log type</param>
        /// <param name="thrs">Galaxy Threeshol</param>
        /// <param name="sequenceDelay">Galaxy Sequence Delay</param>

        public Galaxy(string name, string code, int baudRate, int comNumber, int dataBits, StopBits stopBit, Parity parity, GalaxyModelType model, GalaxyModuleType module,  string ipAddress, int portNumber, bool sw3_8IsOn, int ExpectedGalaxyResponseTime,  GalaxyLogType lt, short thrs, short sequenceDelay)
            : base(name)
        {
            // Assigning through DecryptedPassword stores the code encrypted and leaves Password
            // empty.
            this.DecryptedPassword = code;
            this.BaudRate = baudRate;
            this.ComNumber = comNumber;
            this.DataBits = dataBits;
            this.StopBit = stopBit;
            this.Parity = parity;
            this.Model = model;
            this.Modul = module;
            this.IpAddress = ipAddress;
            this.PortNumber = portNumber;
            // The expected response time becomes GalaxyDelay, the number of seconds both polling
            // loops sleep between rounds.
            this.GalaxyDelay = ExpectedGalaxyResponseTime;
            this.LogErrorType = lt;
            this.AlarmThreshold = thrs;
            this.SequenceDelay = sequenceDelay;
            // With every flag on, the RS poll reads all seven zone states until someone changes
            // this configuration.
            this.StateListConfiguration = new StateListConfiguration() { Alarm = true, Fault = true, LowHigh = true, Masked = true, OC_SC = true, Omitted = true, Open = true };

            // The switch value is kept only for C264 and C520; any other model forces it to false,
            // whatever the caller passed.
            if (this.Model == GalaxyModelType.C264 || this.Model == GalaxyModelType.C520)
            {
                this.Sw3_8IsOn = sw3_8IsOn;
            }
            else
            {
                this.Sw3_8IsOn = false;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Galaxy"/> class.
        /// </summary>
        public Galaxy() : base()
        { }


        /// <summary>
        /// Each call builds a new Ethernet module. Its Disconnect callback points back to this
        /// Galaxy's Disconnect, so a failure seen inside the module tears down the whole device.
        /// Subscribing to EventTriggered routes unsolicited panel messages to processResponse.
        /// </summary>
        GalaxyEthernetModule CreateEthernetCommunicationModule()
        {
            GalaxyEthernetModule galaxyModule = new GalaxyEthernetModule(IpAddress, PortNumber, TimeOutEvent)
            {
                Disconnect = () => 
                {
                    Disconnect();
                }
            };
                
            galaxyModule.EventTriggered += this.GalaxyModule_EventTriggered;
            return galaxyModule;
        }
        /// <summary>
        /// Same wiring as the Ethernet module; the serial settings are applied afterwards by
        /// SetModule in ForceConnect.
        /// </summary>
        GalaxyRsModule CreateRsCommunicationModule()
        {
            GalaxyRsModule galaxyModule =  new GalaxyRsModule
            {
                Disconnect = () =>
                {
                    Disconnect();
                }
            };
            galaxyModule.EventTriggered += this.GalaxyModule_EventTriggered;
            return galaxyModule;
        }
        /// <summary>
        /// Unpacks the module's event and passes the raw data and the description bytes separately,
        /// because processResponse needs both.
        /// </summary>
        private void GalaxyModule_EventTriggered(object sender, GalaxyEventArgs e)
        {
            var args = e.MyEvent;
            processResponse(args.Data, args.Description);
        }


        /// <summary>
        /// <para>Try to connect to  the Galaxy. For this it <b>must configure the communication port</b> for the galaxy connection in the contructor.</para>
        /// <para>If can not connect change the DeviceState for log a problem and change the DeviceState of each child too.</para>
        /// <para>If it can connect it <b>add a log</b> with this information and it ask for it states to the Galaxy. </para>
        /// 
        /// </summary>
        protected override bool ForceConnect()
        {
            short connectCode = 0;

            // Moves a leftover plain-text Password into PasswordEncrypted before the password is
            // used for the connection check.
            if (!String.IsNullOrEmpty(this.Password))
            {
                this.DecryptedPassword = this.Password;
            }

            // When already connected, nothing is rebuilt and the method returns false.
            if (!IsConnected)
            {
                switch (Modul)
                {
                    case GalaxyModuleType.RsModule:
                        // An existing RS module is reused, but SetModule runs on every connect, so
                        // changed serial settings and a changed password take effect. An empty
                        // module, an Ethernet module or null is replaced by a new RS module.
                        if ((CommunicationModule is GalaxyEmptyModule) || (CommunicationModule is GalaxyEthernetModule) || CommunicationModule == null)
                        {
                            this.CommunicationModule = CreateRsCommunicationModule();
                        }
                        ((GalaxyRsModule)this.CommunicationModule).SetModule(this.BaudRate, this.ComNumber, this.DataBits, this.StopBit, this.Parity, LogErrorType, this.DecryptedPassword);
                        break;
                    case GalaxyModuleType.EthmModule:
                        // The Ethernet link gets a brand-new module and event subscription on
                        // every connect.
                        this.CommunicationModule = CreateEthernetCommunicationModule();
                        break;
                    default:
                        break;
                }

                this.CommunicationModule.SetConnection();

                // The 500 ms pause separates opening the link from the first password check.
                Thread.Sleep(500);

                // The short result is compared with the GalaxyConnectionState values below.
                connectCode = this.CommunicationModule.checkConnection(DecryptedPassword);
                switch (connectCode)
                {
                    case ((short)GalaxyConnectionState.Nok):
                        // Only the first refusal is logged and marks access as not denied. Nothing
                        // in this class sets firstTimeConnectionError back to true, so later Nok
                        // results just return false without a log.
                        if (firstTimeConnectionError == true)
                        {
                            this.firstTimeConnectionError = false;
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.noConnectionPossible, this, this.Name, Translation.dictionary.Instance["Error"]+": "+Translation.dictionary.Instance["no response"], DateTime.Now));
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.accessDenied, false);
                        }
                        return false;
                    case ((short)GalaxyConnectionState.ConnectOk):
                        // On success: log and set the device state, poll every state once, import
                        // users if needed, clear accessDenied, then start child states and the
                        // polling thread.
                        AddLogAndSetDeviceState(LogType.connexionSystemeOk);
                        updateAllStates();

                        // Users are imported only when no GalaxyPersonel with this device Id
                        // exists yet; the import runs without a progress reporter.
                        if (SingletonBase<Persons, ManagerLoader<Persons>>.Instance.LPersons.Where(x => x is GalaxyPersonel && ((GalaxyPersonel)x).deviceId == this.Id).ToList().Count == 0)
                        {
                            UpdateAllUser(null);
                        }

                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.accessDenied, false);
                        // Child states and the polling thread are started only if the link is
                        // still up after the initial poll and the user import.
                        if (IsConnected)
                        {
                            SetAllChildren(true);
                            this.StartAskingForStateAndEvents();
                        }
                        return true;
                    // A wrong password still logs the error, writes the connexionSystemeOk log and
                    // state, sets accessDenied, and returns true; no polling thread is started in
                    // this case.
                    case ((short)GalaxyConnectionState.AccesDenied):
                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.noConnectionPossible, this, this.Name, Translation.dictionary.Instance["Error"]+": "+Translation.dictionary.Instance["wrong password or galaxy configuration"], DateTime.Now));
                        AddLogAndSetDeviceState(LogType.connexionSystemeOk);
                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.accessDenied, true);
                        return true;
                    default:
                        return false;
                }
            }
            return false;
        }

        private void StartAskingForStateAndEvents()
        {
            // The Ethernet poller runs as a background thread, so it does not keep the process
            // alive on exit.
            if (this.CommunicationModule is GalaxyEthernetModule)
            {
                Thread TTUpdateIOEvent = new Thread(this.AskingForStatesAndEventsEthernet);
                TTUpdateIOEvent.IsBackground = true;
                TTUpdateIOEvent.Start();
            }
            if (this.CommunicationModule is GalaxyRsModule)
            {
                // The RS poller is created with the default foreground setting. The flag is set
                // here as well as inside the thread, so events arriving before the thread runs are
                // already queued.
                Thread statesThread = new Thread(this.UpdateStatesThread);
                statesThread.Start();
                updateStateThreadIsRun = true;
            }
        }

        /// <summary>
        /// Update State for all child with the state of them in the Galaxy. <b>It call</b> the functions to make the communication with Galaxy by RS232 or TCP/IP for ask this information
        /// </summary>
        private void updateAllStates()
        {
            // Zones are read before castInputStateToGroup so groups are rebuilt from fresh
            // detector states. Outputs, groups and alarm outputs follow. It reads zones through
            // the configuration-filtered RS variant, and nothing is sent unless IsConnected is
            // true.
            if (this.IsConnected)
            {
                this.askZoneAllStateRS();
                this.castInputStateToGroup();
                this.askOutputState();
                this.askGroupState();
                this.SetAllChildren(true);
                this.askAlarmsState();
            }
        }


        private void updateExistingEvent()
        {
            // Takes at most one queued event per call. The DeviceLog returned by
            // TranslateGalaxyLogToDeviceLog is not kept, so the call only applies the element
            // states that translation sets.
            if (incomingEvents != null)
                if (incomingEvents.Count > 0)
                {
                    incomingEvents.TryDequeue(out incomingResultEvents);
                    TranslateGalaxyLogToDeviceLog(incomingResultEvents);
                }
        }
        private void UpdateStatesThread()
    {
            // Counts consecutive failed connection checks; any successful check resets it to 0.
            short nbError = 0;
            updateStateThreadIsRun = true;

            askZoneAlarm();

            while (this.IsConnected)
            {
                // Don't replace connection by a Ping, because Ping can has not a correct response in a system with bad Ethernet converter
                if (this.CommunicationModule.checkConnection(this.DecryptedPassword) == (short)GalaxyConnectionState.ConnectOk)
                {
                    nbError = 0;
                }
                else
                {
                    nbError++;
                }

                // try to get a response two time before disconnect
                if (nbError >= 2)
                {
                    // Two failures in a row end the loop. Example: with GalaxyDelay 20, the second
                    // failing check happens about 20 seconds after the first, plus the time of one
                    // update round.
                    Utilities.LogsTools.AddLogToFile("<GALAXY Error> check connection response failed " + nbError.ToString() + " times in a row");
                    nbError = 0;
                    break;
                }

                // The sleep is GalaxyDelay seconds converted to milliseconds; the default of 20
                // gives 20000 ms between rounds.
                Thread.Sleep(GalaxyDelay * 1000);
                updateAllStates();
                // Cleared after the first full round, so ManageEventAlarms queues events only
                // during that first round.
                updateStateThreadIsRun = false;
            }
            // Reached after two failures or when IsConnected became false elsewhere. Disconnect
            // then skips the log and state changes but still closes the module.
            Disconnect();
        }

        /// <summary>
        /// Disconnect the connection to the Galaxy: Close the port or socket. If the system is connected it add a log and  change the DeviceState 
        /// for log a problem and the DeviceState of each child too.
        /// </summary>
        public override bool Disconnect()
        {
            // The lost-connection log and the state changes run only while connected; permanent
            // disconnect, module closing and the base call below run in every case.
            if (IsConnected)
            {
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.connectionLost, this, this.Name, Translation.dictionary.Instance["ConnectionLost"], DateTime.Now));// it is important to add the log before the connection lost

                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.connected, false);

                SetAllChildren(false);
            }

            // With a permanent connection configured, the module is told to stop reconnecting
            // before its connection is closed.
            if (this.ifPermanentConnection)
                CommunicationModule.PermanentlyDisconnect();

            this.CommunicationModule.CloseConnection();

            return base.Disconnect();
        }

        /// <summary>
        /// /// Check if a appobject is children of the galaxy
        /// </summary>
        /// <param name="id">Id of the AppObject</param>
        public bool checkIsChildren(long id)
        {
            // A missing object gives false. A found object must implement IGalaxyElement, because
            // the direct cast throws InvalidCastException otherwise.
            AppObject ao = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(id);
            if (ao == null) return false;
            if (((IGalaxyElement)ao).GetParentId() == this.Id)
                return true;
            return false;
        }

        //- -------------------------------------
        //- --------Galaxy Communication---------
        //- -------------------------------------
        //- send Information By TCP/IP --
        private void AskingForStatesAndEventsEthernet()
        {
            // Counts consecutive failed Ethernet checks; a single success resets it to 0.
            short nbError = 0;
            while (this.IsConnected)
            {
                // Each round reopens the socket and re-checks the password before any state
                // request is sent.
                if (this.CheckEthernetConnection())
                {
                    nbError = 0;
                    // Uses the unfiltered zone read, which stops at the first failed request.
                    // IsConnected is rechecked before each later step, so a Disconnect in the
                    // middle of a round stops further requests.
                    this.askZoneAllState();
                    if (this.IsConnected) this.castInputStateToGroup();
                    if (this.IsConnected) this.askOutputState();
                    if (this.IsConnected) this.askGroupState();
                    if (this.IsConnected) this.SetAllChildren(true);
                    if (this.IsConnected) this.askAlarmsState();
                }
                else
                {
                    nbError++;
                    if (nbError >= 2)
                    {
                        Utilities.LogsTools.AddLogToFile("<GALAXY Error> check connection response failed " + nbError.ToString() + " times in a row");
                        nbError = 0;
                        break;
                    }
                }
                // The sleep follows every round, including failed ones, so two failures take at
                // least one full GalaxyDelay to detect.
                Thread.Sleep(this.GalaxyDelay * 1000);

            }
            // Si la boucle while n'est pas valide => déconnexion
            this.Disconnect();
        }

        //- -------------------------------------
        private void AskingForAlarm()
        {
            while (this.IsConnected)
            {
                askZoneAlarm();
            }
        }
        //- -------------------------------------------------------
        /// <summary>
        /// If a Galaxy Input is bypassed, this functions add a log and <b>this log is the state of the partition its in.</b> The partitions are compose with the inputs states
        /// This functions change the partition state if a input is bypassed.
        /// It is call when the state of the Galaxy is change.
        /// </summary>
        private void castInputStateToGroup()
        {

            // Groups and detectors are fetched anew from the children of this panel on every call,
            // so objects added or removed since the last call are included.
            List<GalaxyGroup> galaxyGroups = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(Id)
                    .Where(ob => ob is GalaxyGroup)
                    .Select(ob => ob as GalaxyGroup).ToList();
            List<GalaxyDetector> galaxyDetectors = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(Id)
                    .Where(ob => ob is GalaxyDetector)
                    .Select(ob => ob as GalaxyDetector).ToList();

            foreach (GalaxyGroup group1 in galaxyGroups)
            {
                Boolean isAlarm = false;
                Boolean isOpen = false;
                Boolean isSabotage = false;
                Boolean isResistance = false;
                Boolean isMasked = false;
                Boolean isTechAlarm = false;

                // For each group, a flag becomes true if any detector in the same partition holds
                // that state and is not bypassed. Example: one detector open and bypassed and
                // another open and not bypassed makes the group open; if only the bypassed one is
                // open, the group is not open.
                foreach (var detector in galaxyDetectors.Where(ob => ob.PartitionNb == group1.PartitionNb)
                    .Select(ob => ob as GalaxyDetector).ToList())
                {
                    if (detector.HasActive(State.alarm) && !detector.HasActive(State.bypass))
                        isAlarm = true;

                    if (detector.HasActive(State.open) && !detector.HasActive(State.bypass))
                        isOpen = true;

                    if (detector.HasActive(State.sabotage) && !detector.HasActive(State.bypass))
                        isSabotage = true;

                    if (detector.HasActive(State.resistance) && !detector.HasActive(State.bypass))
                        isResistance = true;

                    if (detector.HasActive(State.masked) && !detector.HasActive(State.bypass))
                        isMasked = true;

                    // A detector's damage state is rolled up into the group's damage state.
                    if (detector.HasActive(State.damage) && !detector.HasActive(State.bypass))
                        isTechAlarm = true;
                }

                // All six states are written on every call, so a group flag is also cleared once
                // no detector holds it; a group with no detectors ends with all six set to false.
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(group1, State.alarm, isAlarm);
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(group1, State.open, isOpen);
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(group1, State.sabotage, isSabotage);
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(group1, State.resistance, isResistance);
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(group1, State.masked, isMasked);
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(group1, State.damage, isTechAlarm);
            }
        }

        // functions to call for send specific order
        //

        /// <summary>
        /// <para>If the Galaxy Connection return some event this function <b>read this events</b> and change the states accordingly.</para>
        /// <para>Depending on the description of the event obtains it creates a galaxyEvent and try to create a DeviceLog and this the responsible to change the state.</para>
        /// </summary>
        private void processResponse(byte[] data, byte[] description)
        {
            // Both the data and the description must be present; otherwise the event is only
            // reported in the file log.
            if (data != null && description != null)
            {
                // The readable description is attached to the parsed event as galaxyDescription
                // and later becomes the start of the log text.
                string shortCode = GalaxyProtocol.getLongDescrptionFromEvent(description);
                // Messages that are not event messages are ignored without any log.
                if (GalaxyProtocol.checkIfDataIsEventMsg(data))
                {
                    GalaxyEvent galaxyEvent = GalaxyProtocol.getEventFromData(data);
                    galaxyEvent.galaxyDescription = shortCode;
                    GalaxyProtocol.getEventString(data);
                    bool run = true;
                    // An event equal to the previous one, by GalaxyEvent.Equals, is dropped when
                    // it is registered less than AlarmThreshold seconds later. Example: with a
                    // threshold of 5, a repeat after 3 s is dropped and a repeat after 7 s is
                    // logged.
                    if (galaxyEvent.Equals(lastEvent))
                    {
                        if ((galaxyEvent.registerDate - lastEvent.registerDate).TotalSeconds < AlarmThreshold)
                        {
                            run = false;
                        }
                    }

                    // lastEvent is updated even for dropped events, so a repeat every 3 s with a
                    // threshold of 5 keeps being dropped, because each one is compared to the one
                    // just before it.
                    lastEvent = galaxyEvent;
                    if (run)
                    {
                        DeviceLog lg = TranslateGalaxyLogToDeviceLog(galaxyEvent);
                        if (lg != null && lg != null)
                        {
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(lg);
                        }
                    }

                }
            }
            else
            {
                // Missing data or description is written to the file log only when LogErrorType is
                // detailed.
                if (LogErrorType == GalaxyLogType.detailed)
                {
                    if (data == null)
                    {
                        Utilities.LogsTools.AddLogToFile("<GALAXY WARNING> EVENT DATA EMPTY, EVENT NOT HANDLED");
                    }
                    else if (description == null)
                    {
                        Utilities.LogsTools.AddLogToFile("<GALAXY EXCEPTION> EVENT DESCRIPTION EMPTY, EVENT NOT HANDLED");
                    }
                    else
                    {
                        Utilities.LogsTools.AddLogToFile("<GALAXY EXCEPTION> EVENT NOT HANDLED");
                    }
                }
            }
        }

        private void askGroupState()
        {
            // Waits SequenceDelay seconds for the group reply. An invalid reply leaves all group
            // and detector armed states as they were.
            byte[] response = CommunicationModule.SendAndReadByMainChannel(GalaxyProtocol.groupState(), (int)ConvertToMiliseconds(SequenceDelay));
            if (GalaxyProtocol.groupResponseIsValid(response))
            {
                byte[] data = GalaxyProtocol.removeFrameForGroupData(response);
                foreach (GalaxyGroup element in SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(Id)
                    .Where(ob => ob is GalaxyGroup)
                    .Select(ob => ob as GalaxyGroup).ToList())
                {
                    Boolean newValueSet = GalaxyProtocol.checkIfGroupIsSet(data, element.PartitionNb);
                    Boolean newValuePartialSet = GalaxyProtocol.checkIfGroupIsPartSet(data, element.PartitionNb);
                    // A group that is fully set or partly set counts as armed. The same armed
                    // value is copied to every detector in that partition.
                    if (newValueSet || newValuePartialSet)
                    {
                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(element, State.armed, true);
                        SetArmToAllPartitionLines(element.PartitionNb,true);
                    }
                    else
                    {
                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(element, State.armed, false);
                        SetArmToAllPartitionLines(element.PartitionNb, false);
                    }
                }
            }
        }

        private void SetArmToAllPartitionLines(int partitionIdx, bool armed)
        {
            // Goes through all children and writes the armed state as an int to each detector
            // whose PartitionNb matches.
            foreach (var child in SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(Id))
                if ((child is GalaxyDetector)&&((GalaxyDetector)child).PartitionNb == partitionIdx)
                {
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(child, State.armed, Tools.BoolToInt(armed));
                }
        }

        /// <summary>
        /// send a force command to set a specific group. 
        /// </summary>
        public void ForceSetPartition(int idx)
        {
            // Every command method follows this pattern: re-check the Ethernet link (which does
            // nothing and returns false on RS), send with a wait of 0, and only write a file log
            // if the panel does not answer with a positive acknowledgement. The caller gets no
            // error either way.
            this.CheckEthernetConnection();
            byte[] response = CommunicationModule.SendAndReadByMainChannel(GalaxyProtocol.forceSetGroup(idx), 0);
            if (!GalaxyProtocol.checkIfResponseIsPositiveAck(response))
            {
                Utilities.LogsTools.AddLogToFile("not sure if force arming partition was correctly recognized by galaxy (most possibly it was) - galaxy");
            }
        }

        /// <summary>
        /// send a command to set a specific group.
        /// </summary>
        public void ArmPartition(int idx)
        {
            this.CheckEthernetConnection();
            // Sends the normal set command; ForceSetPartition above uses the forced variant for
            // the same partition index.
            byte[] response = CommunicationModule.SendAndReadByMainChannel(GalaxyProtocol.setGroup(idx), 0);
            if (!GalaxyProtocol.checkIfResponseIsPositiveAck(response))
            {
                Utilities.LogsTools.AddLogToFile("not sure if arming partition was correctly recognized by galaxy (most possibly it was) - galaxy");
            }
        }


        public void ClearAlarmPartition(int idx)
        {
            this.CheckEthernetConnection();
            // Resets the alarm of the single partition idx; ClearAlarm does the same for all
            // groups.
            byte[] response = CommunicationModule.SendAndReadByMainChannel(GalaxyProtocol.resetGroup(idx), 0);
            if (!GalaxyProtocol.checkIfResponseIsPositiveAck(response))
            {
                Utilities.LogsTools.AddLogToFile("not sure if resetting partition was correctly recognized by galaxy (most possibly it was) - galaxy");
            }
        }
        /// <summary>
        /// send a command to unset a specific group.
        /// </summary>
        public void DisarmPartition(int idx)
        {
            this.CheckEthernetConnection();
            byte[] response = CommunicationModule.SendAndReadByMainChannel(GalaxyProtocol.unSetGroup(idx), 0);
            if (!GalaxyProtocol.checkIfResponseIsPositiveAck(response))
            {
                Utilities.LogsTools.AddLogToFile("not sure if disarming partition was correctly recognized by galaxy (most possibly it was) - galaxy");
            }
        }
        /// <summary>
        /// send a command to omit a specific zone.
        /// </summary>
        public void ByPassDetector(int number)
        {
            this.CheckEthernetConnection();
            // The protocol builder receives this Galaxy as well as the zone number.
            byte[] response = CommunicationModule.SendAndReadByMainChannel(GalaxyProtocol.omitZone(number, this), 0);
            if (!GalaxyProtocol.checkIfResponseIsPositiveAck(response))
            {
                Utilities.LogsTools.AddLogToFile("not sure if bypassing detector was correctly recognized by galaxy (most possibly it was) - galaxy");
            }
        }
        /// <summary>
        /// send a command to unomit a specific zone.
        /// </summary>
        public void UnByPassDetector(int number)
        {
            this.CheckEthernetConnection();
            byte[] response = CommunicationModule.SendAndReadByMainChannel(GalaxyProtocol.UnOmitZone(number, this), 0);
            if (!GalaxyProtocol.checkIfResponseIsPositiveAck(response))
            {
                Utilities.LogsTools.AddLogToFile("not sure if unbypass was correctly recognized by galaxy (most possibly it was) - galaxy");
            }
        }

        public void TurnOnOutput(int number)
        {
            this.CheckEthernetConnection();
            // TurnOnOutput and TurnOffOutput only send the command; the output's on state is
            // refreshed by the next askOutputState poll, not here.
            byte[] response = CommunicationModule.SendAndReadByMainChannel(GalaxyProtocol.setOutput(number), 0);
            if (!GalaxyProtocol.checkIfResponseIsPositiveAck(response))
            {
                Utilities.LogsTools.AddLogToFile("not sure if turning output on was correctly recognized by galaxy (most possibly it was) - galaxy");
            }
        }
        public void TurnOffOutput(int number)
        {
            this.CheckEthernetConnection();
            byte[] response = CommunicationModule.SendAndReadByMainChannel(GalaxyProtocol.unSetOutput(number), 0);
            if (!GalaxyProtocol.checkIfResponseIsPositiveAck(response))
            {
                Utilities.LogsTools.AddLogToFile("not sure if turning output off was correctly recognized by galaxy (most possibly it was) - galaxy");
            }
        }

        private void ForceArmAllPartition()
        {
            this.CheckEthernetConnection();
            // Reached through DoCommand for forceArmAll, as are the other all-partition commands
            // below for their order kinds.
            byte[] response = CommunicationModule.SendAndReadByMainChannel(GalaxyProtocol.forceSetAllGroup(), 0);
            if (!GalaxyProtocol.checkIfResponseIsPositiveAck(response))
            {
                Utilities.LogsTools.AddLogToFile("not sure if setting all groups was correctly recognized by galaxy (most possibly it was) - galaxy");
            }
        }

        /// <summary>
        /// send a command to set all the possibles partitions.
        /// </summary>
        private void ArmAllPartitions()
        {
            this.CheckEthernetConnection();
            byte[] response = CommunicationModule.SendAndReadByMainChannel(GalaxyProtocol.setAllGroup(), 0);
            if (!GalaxyProtocol.checkIfResponseIsPositiveAck(response))
            {
                Utilities.LogsTools.AddLogToFile("not sure if setting all groups was correctly recognized by galaxy (most possibly it was) - galaxy");
            }
        }
        /// <summary>
        /// send a command to unset all the possibles partitions.
        /// </summary>
        private void DisarmAllPartitions()
        {
            this.CheckEthernetConnection();
            byte[] response = CommunicationModule.SendAndReadByMainChannel(GalaxyProtocol.unSetAllGroup(), 0);
            if (!GalaxyProtocol.checkIfResponseIsPositiveAck(response))
            {
                Utilities.LogsTools.AddLogToFile("not sure if unsetting all groups was correctly recognized by galaxy (most possibly it was) - galaxy");
            }
        }

        private void ClearAlarm()
        {
            this.CheckEthernetConnection();
            byte[] response = CommunicationModule.SendAndReadByMainChannel(GalaxyProtocol.resetAllGroup(), 0);
            if (!GalaxyProtocol.checkIfResponseIsPositiveAck(response))
            {
                Utilities.LogsTools.AddLogToFile("not sure if unsetting all groups was correctly recognized by galaxy (most possibly it was) - galaxy");
            }
        }
        private void SetTime()
        {
            this.CheckEthernetConnection();
            byte[] response = CommunicationModule.SendAndReadByMainChannel(GalaxyProtocol.setTime(), 0);
            // Prints the panel's reply to the console before checking the acknowledgement.
            Console.WriteLine(GalaxyTool.printPackageDetails(response));
            if (!GalaxyProtocol.checkIfResponseIsPositiveAck(response))
            {
                Utilities.LogsTools.AddLogToFile("not sure if unsetting all groups was correctly recognized by galaxy (most possibly it was) - galaxy");
            }
        }

        private void EraseAlarm()
        {
            this.CheckEthernetConnection();
            byte[] response = CommunicationModule.SendAndReadByMainChannel(GalaxyProtocol.erase(), 0);
            if (!GalaxyProtocol.checkIfResponseIsPositiveAck(response))
            {
                Utilities.LogsTools.AddLogToFile("not sure if unsetting all groups was correctly recognized by galaxy (most possibly it was) - galaxy");
            }
        }

        /// <summary>
        /// update all the personnel from the galaxy.
        /// </summary>
        public bool UpdateAllUser(progressReportDel progressReporter)
        {
            // Reads the engineer code and then the manager code before any user. If either read
            // fails, the method returns false before any person is touched.
            this.CheckEthernetConnection();
            if (!readEngineerCode())
            {
                Utilities.LogsTools.AddLogToFile("<GALAXY EXCEPTION> Engineer code could not be recognized");
                return false;
            }
            if (!readMasterManagerCode())
            {
                Utilities.LogsTools.AddLogToFile("<GALAXY EXCEPTION> Manager code could not be recognized");
                return false;
            }

            // An empty mask skips the whole import, returns true and does not save.
            if (UserMask.Count > 0)
            {
                var maxEnabledUsersNumber = UserMask.Max();

                // This count covers every person in the Persons singleton, not only this panel's
                // users.
                int prevCount = SingletonBase<Persons, ManagerLoader<Persons>>.Instance.LPersons.Count();

                int startUserIndex = 0;
                // Resumes from the stored person count when it does not exceed the highest masked
                // number and is not 49; otherwise it starts from _lastUser. Example: mask maximum
                // 120 and 30 persons stored gives a start of 30.
                if ((prevCount <= maxEnabledUsersNumber) && (prevCount != 49))
                    startUserIndex = prevCount;
                else
                    startUserIndex = _lastUser;

                // A start index of 999 is turned back into 0.
                if (startUserIndex == 999)
                    startUserIndex = 0;


                // The upper bound is inclusive, so with a UserCount of 100 numbers 0 through 100
                // are visited. Unmasked numbers only remove stored persons and send nothing to the
                // panel.
                for (int i = startUserIndex; i <= this.GalaxyInfoSystem.UserCount; i++)
                {
                    // The first failed read aborts the import without saving; persons added to the
                    // in-memory list before that stay there unsaved.
                    if (!UpdateUser(i))
                    {
                        Utilities.LogsTools.AddLogToFile("<GALAXY WARNING> Not every object's state could be updated");
                        return false;
                    }

                    if (progressReporter != null)
                    {
                        int progress = 0;
                        _lastUser = i;
                        if (UserMask.Count > 0 && UserMask.Any(x => x == i))
                        {
                            // Progress uses integer division and is reported only for masked
                            // numbers. Example: i = 25 and a maximum of 100 gives 25; since masked
                            // numbers never exceed the maximum, the value stays at or below 100.
                            progress = i * 100 / maxEnabledUsersNumber;
                            progressReporter(progress);
                        }

                        // Example: with a maximum of 50, reaching 46 sets _lastUser back to 1, so
                        // a later import that starts from _lastUser begins near the start.
                        if (_lastUser == maxEnabledUsersNumber - 4)
                            _lastUser = 1;
                    }
                }

                // Persons are saved once, after every number has been visited.
                SingletonBase<Persons, ManagerLoader<Persons>>.Instance.Save();
            }

            return true;
        }
        /// <summary>
        /// check existence of a user in the mask list
        /// </summary>
        /// <param name="i">iteration</param>
        public bool UpdateUser(int i)
        {
            // A number missing from the mask deletes this panel's person with that number and
            // counts as success without contacting the panel.
            if (!UserMask.Any(x => x == i))
            {
                SingletonBase<Persons, ManagerLoader<Persons>>.Instance.LPersons.RemoveAll(xx => xx is GalaxyPersonel && xx != null && ((GalaxyPersonel)xx).deviceId == this.Id && ((GalaxyPersonel)xx).number == i);
                return true;
            }

            Console.WriteLine("User: " + i);

            // Locking on this Galaxy keeps UpdateUser calls on the same panel from sending
            // interleaved read-user commands.
            lock (this)
            {
                byte[] command = GalaxyProtocol.readUser(i);
                byte[] response = CommunicationModule.SendAndReadByMainChannel(command, 0);
                // The same command is sent again while the reply is empty or its second byte
                // equals 64. There is no limit on attempts; the loop ends only on a null reply or
                // a different one.
                while (response != null && (response.Length > 1 && response[1] == 64 || response.Length == 0))
                    response = CommunicationModule.SendAndReadByMainChannel(command, 0);
                // A null reply means the read failed; the stored person is left unchanged.
                if (response == null)
                    return false;
                GalaxyTool.printPackageDetails(response);
                // A reply for another user number is rejected, so it cannot overwrite the wrong
                // person.
                if (i != GalaxyProtocol.readUserNumber(response))
                {
                    Utilities.LogsTools.AddLogToFile("Galaxy read user - user number is not correct" + i);
                    return false;

                }

                Galaxy gal = this;
                // Looks up an existing person for this device Id and number, or creates and adds
                // one. The panel data then overwrites its fields, but nothing is saved here;
                // callers save.
                GalaxyPersonel person = SingletonBase<Persons, ManagerLoader<Persons>>.Instance.LPersons.Where(xx => xx is GalaxyPersonel && xx != null && ((GalaxyPersonel)xx).deviceId == gal.Id && ((GalaxyPersonel)xx).number == i).Select(xx => xx as GalaxyPersonel).FirstOrDefault();
                if (person == null || person == null)
                {
                    person = new GalaxyPersonel(Id, i);
                    SingletonBase<Persons, ManagerLoader<Persons>>.Instance.LPersons.Add(person);
                }
                GalaxyProtocol.updatePerson(person, response);
            }

            return true;
        }


        public void setManagerCode(string code)
        {
            _masterManagerCode = code;
        }
        public string getManagerCode()
        {
            return _masterManagerCode;
        }
        public string getEngineerCode()
        {
            return _EngineerCode;
        }
        public void setEngineerCode(string code)
        {
            _EngineerCode = code;
        }
        private bool readMasterManagerCode()
        {
            // Reads the manager user number from the model's info system into a temporary person
            // that is never added to the list. Success requires a non-null code, and the stored
            // value is the person's Password.
            byte[] command = GalaxyProtocol.readUser(this.GalaxyInfoSystem.GetManagerUserNumber);
            byte[] response = CommunicationModule.SendAndReadByMainChannel(command, 0);
            if (response != null)
            {
                GalaxyPersonel person = new GalaxyPersonel();
                GalaxyProtocol.updatePerson(person, response);
                if (person.code == null)
                {
                    return false;
                }
                setManagerCode(person.Password);
                return true;
            }
            return false;
        }
        private bool readEngineerCode()
        {
            byte[] command = GalaxyProtocol.readUser(this.GalaxyInfoSystem.GetEngineerUserNumber);
            byte[] response = CommunicationModule.SendAndReadByMainChannel(command, 0);
            // Unlike the manager read, a zero-length reply is also treated as failure.
            if (response != null && response.Length != 0)
            {
                GalaxyPersonel person = new GalaxyPersonel();
                GalaxyProtocol.updatePerson(person, response);
                if (person.code == null)
                {
                    return false;
                }
                setEngineerCode(person.Password);
                return true;
            }
            return false;
        }

        internal override void DoCommand(Order order)
        {
            // Only these six order kinds do anything; any other kind is ignored.
            switch (order.Kind)
            {
                case OrderKind.armAll:
                    ArmAllPartitions();
                    break;
                case OrderKind.forceArmAll:
                    ForceArmAllPartition();
                    break;
                case OrderKind.disarmAll:
                    DisarmAllPartitions();
                    break;
                case OrderKind.clearAlarm:
                    ClearAlarm();
                    break;
                case OrderKind.setTime:
                    SetTime();
                    break;
                case OrderKind.erase:
                    EraseAlarm();
                    break;
            }
        }

        [XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                // The same six orders that DoCommand handles, in a new list on every read.
                return new List<Order>()
                {
                    new Order( OrderKind.armAll),
                    new Order( OrderKind.forceArmAll),
                    new Order( OrderKind.disarmAll),
                    new Order( OrderKind.clearAlarm),
                    new Order(  OrderKind.setTime),
                    new Order(OrderKind.erase)
                };
            }
        }

        public void updatePerson(GalaxyPersonel person)
        {

            // The result of UpdateUser is ignored, so persons are saved even when the read failed.
            // A number outside UserMask removes the person instead of refreshing it.
            UpdateUser(person.number);

            SingletonBase<Persons, ManagerLoader<Persons>>.Instance.Save();
        }
        /// <summary>
        /// Edit a Galaxy's Perssonel.
        /// </summary>
        /// <param name="person">
        /// Personel to be edited.
        /// </param>
        /// <returns>
        /// <para> It returns a bool variable wich is:
        /// - true  if it was edited successfully
        /// - false if it was something wrong.
        /// </para>
        /// </returns>

        public bool editPerson(GalaxyPersonel person)
        {
            // The result of the link re-check is ignored; the return value is only whether the
            // panel acknowledged the edit.
            this.CheckEthernetConnection();
            return GalaxyProtocol.checkIfResponseIsPositiveAck(CommunicationModule.SendAndReadByMainChannel((GalaxyProtocol.editPerson(person)), 0));
        }


        /// <summary>
        /// Ask if any zone of the Galaxy has some change. In this function it ask for the state of the inputs, tamper, mask, Resistance and fault.
        /// </summary>
        private void askZoneAllState()
        {
            // The reads are chained with &&, so the first failed request skips the rest of this
            // round. Bypass is read first, so the later reads see this round's bypass state when
            // deciding whether to log.
            if (readAndChangeStateForZone(GalaxyProtocol.stateOmitZone, GalaxyProtocol.OmitResponseIsValid, State.bypass)
                && readAndChangeStateForZone(GalaxyProtocol.stateOpenZone, GalaxyProtocol.OpenResponseIsValid, State.open)
                && readAndChangeStateForZone(GalaxyProtocol.stateTamperZone, GalaxyProtocol.tamperResponseIsValid, State.sabotage)
                && readAndChangeStateForZone(GalaxyProtocol.stateResistanceZone, GalaxyProtocol.ResistanceResponseIsValid, State.resistance)
                && readAndChangeStateForZone(GalaxyProtocol.stateMaskZone, GalaxyProtocol.MaskResponseIsValid, State.masked)
                && readAndChangeStateForZone(GalaxyProtocol.stateFaultZone, GalaxyProtocol.FaultResponseIsValid, State.damage)
                )
            { }
            else if (this.IsConnected)
            {
                // An incomplete round is logged only while still connected, so a round cut short
                // by Disconnect leaves no entry.
                Utilities.LogsTools.AddLogToFile("Galaxy askAllState not complete");
            }

        }

        /// <summary>
        /// Ask if any zone of the Galaxy has some change. In this function it ask for the state of the inputs, tamper, mask, Resistance and fault.
        /// </summary>
        private void askZoneAllStateRS()
        {
            // Each state is read only if its StateListConfiguration flag is on. A failed read
            // marks the round incomplete but does not stop the others, and disabled states keep
            // their last value.
            Boolean error = false;



            if (StateListConfiguration.Alarm && !readAndChangeStateForZone(GalaxyProtocol.stateAlarmZone, GalaxyProtocol.AlarmResponseIsValid, State.alarm))
            {
                error = true;
            }
            if (StateListConfiguration.Open && !readAndChangeStateForZone(GalaxyProtocol.stateOpenZone, GalaxyProtocol.OpenResponseIsValid, State.open))
            {
                error = true;
            }
            if (StateListConfiguration.OC_SC && !readAndChangeStateForZone(GalaxyProtocol.stateTamperZone, GalaxyProtocol.tamperResponseIsValid, State.sabotage))
            {
                error = true;
            }
            if (StateListConfiguration.Masked && !readAndChangeStateForZone(GalaxyProtocol.stateMaskZone, GalaxyProtocol.MaskResponseIsValid, State.masked))
            {
                error = true;
            }
            if (StateListConfiguration.Fault && !readAndChangeStateForZone(GalaxyProtocol.stateFaultZone, GalaxyProtocol.FaultResponseIsValid, State.damage))
            {
                error = true;
            }
            if (StateListConfiguration.LowHigh && !readAndChangeStateForZone(GalaxyProtocol.stateResistanceZone, GalaxyProtocol.ResistanceResponseIsValid, State.resistance))
            {
                error = true;
            }
            if (StateListConfiguration.Omitted && !readAndChangeStateForZone(GalaxyProtocol.stateOmitZone, GalaxyProtocol.OmitResponseIsValid, State.bypass))
            {
                error = true;
            } 
            
            // The non-short-circuit & evaluates both sides, so the warning needs both a live
            // connection and at least one failed read.
            if (this.IsConnected & error)
            {
                Utilities.LogsTools.AddLogToFile("<GALAXY WARNING> Not every object's state could be updated");
            }

        }

        private void askZoneAlarm()
        {
        }

        private short ConvertToMiliseconds(short time)
        {
            // The product is cast back to short, so values above 32 wrap: 20 gives 20000 ms, but
            // 33 gives 33000, which becomes -32536.
            return (short)(time * 1000);
        }

        /// <summary>
        /// Fetches the zone bits the same way as readAndChangeStateForZone, then applies them as
        /// alarm states on a thread-pool task, so it returns before any state changes.
        /// </summary>
        private void readAndChangeStateForAlarm(Func<int, byte[]> a, Func<byte[], int, bool> v)
        {
            bool founded = false;
            byte[] allData = null;
            if (GalaxyInfoSystem.NeedSendTwice)
            {
                Tuple<byte[], byte[]> tuple = CommunicationModule.SendAndReadByMainChannel(a.Invoke(1), a.Invoke(2), ConvertToMiliseconds(SequenceDelay));
                if (v.Invoke(tuple.Item1, 1) && v.Invoke(tuple.Item2, 2))
                {
                    founded = true;
                    byte[] bs1 = GalaxyProtocol.removeFrameForZoneData(tuple.Item1);
                    byte[] bs2 = GalaxyProtocol.removeFrameForZoneData(tuple.Item2);
                    allData = bs1.ConcateArray<byte>(bs2);
                }
            }
            else
            {
                byte[] response = CommunicationModule.SendAndReadByMainChannel(a.Invoke(1), 0);
                if (v.Invoke(response, 1))
                {
                    founded = true;
                    allData = GalaxyProtocol.removeFrameForZoneData(response);
                }
            }

            if (founded)
            {
                Task.Run(() =>
                {
                    InAppChanges(allData);
                });

            }




        }

        private void InAppChanges(byte[] allData)
        {
            // Uses the detector list stored by the last successful readAndChangeStateForZone; it
            // neither rebuilds the list nor logs anything.
            foreach (GalaxyDetector detector in zoneList)
            {
                int galaxyBitOrder = GalaxyProtocol.getGalaxyBitOrder(detector.DetectorNb, this);
                bool newValue = GalaxyProtocol.checkIfStateIsSet(allData, galaxyBitOrder);
                
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(detector, State.alarm, newValue);
            }
            bypassProgramAlarm = false;
        }

        /// <summary>
        /// a builds the request for part 1 or 2, v checks a reply for that part, and s is the state
        /// written to each detector. It returns false and changes nothing when the reply fails
        /// validation.
        /// </summary>
        private bool readAndChangeStateForZone(Func<int, byte[]> a, Func<byte[], int, bool> v, State s)
        {
            bool founded = false;
            byte[] allData = null;
            // Panels that split zone data need two requests; both replies must pass, and their
            // payloads are joined with part 1 first.
            if (GalaxyInfoSystem.NeedSendTwice)
            {
                Tuple<byte[], byte[]> tuple = CommunicationModule.SendAndReadByMainChannel(a.Invoke(1), a.Invoke(2), ConvertToMiliseconds(SequenceDelay));
                if (v.Invoke(tuple.Item1, 1) && v.Invoke(tuple.Item2, 2))
                {
                    founded = true;
                    byte[] bs1 = GalaxyProtocol.removeFrameForZoneData(tuple.Item1);
                    byte[] bs2 = GalaxyProtocol.removeFrameForZoneData(tuple.Item2);
                    allData = bs1.ConcateArray<byte>(bs2);
                }
            }
            else
            {
                byte[] response = CommunicationModule.SendAndReadByMainChannel(a.Invoke(1), 0);
                if (v.Invoke(response, 1))
                {
                    founded = true;
                    allData = GalaxyProtocol.removeFrameForZoneData(response);
                }
            }

            if (founded)
            {
                // The detector list is refreshed from the current children and kept in zoneList
                // for InAppChanges.
                zoneList = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(Id)
                        .Where(ob => ob is GalaxyDetector)
                        .Select(ob => ob as GalaxyDetector).ToList();


                foreach (GalaxyDetector detector in zoneList)
                {



                    // The protocol maps each detector number to a bit position in the joined
                    // payload; the state is true when that bit is set.
                    int galaxyBitOrder = GalaxyProtocol.getGalaxyBitOrder(detector.DetectorNb, this);
                    bool newValue = GalaxyProtocol.checkIfStateIsSet(allData, galaxyBitOrder);

                    // SetState reports whether the value actually changed, and only changes are
                    // considered for logging.
                    bool changed = SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(detector, s, newValue);

                    // Bypassed detectors still get the new state but never produce a log here.
                    if (!detector.HasActive(State.bypass))
                    {
                        if (changed)
                        {
                            if (newValue)
                            {
#region log ispecial pour les alarm qui ouvrent ou conditions spécifique
                                // Alarm and open rises create an Alarm only while alarmProgram is
                                // 0, and then set alarmProgram, so a detector produces one such
                                // Alarm until something clears that flag.
                                if (s == State.alarm && detector.GetStateValue(State.alarmProgram) == 0)
                                {

                                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(detector, State.alarmProgram, true);
                                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new Alarm(LogType.alarmeInput, detector, detector.Name, Translation.dictionary.Instance["Alarm"], DateTime.Now));
                                }

                                if (s == State.open && detector.GetStateValue(State.alarmProgram) == 0)
                                {

                                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(detector, State.alarmProgram, true);
                                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new Alarm(LogType.alarmeInput, detector, detector.Name, Translation.dictionary.Instance["Alarm"], DateTime.Now));
                                }

                                else if (s == State.sabotage && detector.GetStateValue(State.alarmProgram) == 0)
                                {

                                    // A new sabotage is logged as a DeviceLog rather than an
                                    // Alarm, again only while alarmProgram is 0.
                                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.sabAppear, detector, detector.Name, Translation.dictionary.Instance["Sabotage"], DateTime.Now));

                                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(detector, State.alarmProgram, true);
                                }

                                else if (s == State.damage)
                                {

                                    // A new damage state is logged as a tamper Alarm without
                                    // checking alarmProgram.
                                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new Alarm(LogType.alarmeTamper, detector, detector.Name, Translation.dictionary.Instance["Damage"], DateTime.Now));

                                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(detector, State.alarmProgram, true);
                                }
                                else if (s == State.masked)
                                {

                                    // Finds the group that owns this detector's partition, to
                                    // learn whether that partition is armed.
                                    GalaxyGroup group = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(Id)
                                        .Where(ob => ob is GalaxyGroup)
                                        .Select(ob => ob as GalaxyGroup).FirstOrDefault(ob => ob.PartitionNb == detector.PartitionNb);

                                    // In a disarmed partition, masking is only a DeviceLog. The
                                    // method then returns at once, so detectors after this one in
                                    // zoneList keep their old state for this round.
                                    if (group != null && group.GetStateValue(State.armed) == 0)
                                    {
                                       SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.gsMask, detector, detector.Name, Translation.dictionary.Instance["masked"], DateTime.Now));
                                        return true;
                                    }

                                    // When the partition is armed, or has no group, masking raises
                                    // an Alarm and sets alarmProgram.
                                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new Alarm(LogType.gsMask, detector, detector.Name, Translation.dictionary.Instance["masked"], DateTime.Now));


                                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(detector, State.alarmProgram, true);

                                }
                                else if (s == State.resistance)
                                {

                                    // Resistance rises are always logged as Alarms, regardless of
                                    // alarmProgram.
                                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new Alarm(LogType.gsResist, detector, detector.Name, Translation.dictionary.Instance["resistance"], DateTime.Now));
                            
                                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(detector, State.alarmProgram, true);
                                }
                                #endregion
                            }
                        }
                    }
                }

                // States that fall back to false are written but never logged by this method.
                return true;
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// Change the state of the partition. If a alarm is present it change the state pf the partition of the input. 
        /// </summary>
        DeviceLog ManageEventAlarms(GalaxyEvent galaxyEvent, LogType logtype, GalaxyDetector zone, string description)
        {
            DeviceLog value = null;

            // Events are queued only while the RS thread's first round is running; the queue is
            // created on first need.
            if (updateStateThreadIsRun)
            {
                if (incomingEvents == null)
                {
                    this.incomingEvents = new ConcurrentQueue<GalaxyEvent>();
                }
                incomingEvents.Enqueue(galaxyEvent);
            }

            if (logtype == (LogType.alarmeInput))
            {
                // alarmProgram is cleared and then set, so the final write is always a change from
                // false to true, even when the flag was already set.
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(zone, State.alarmProgram, false);
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(zone, State.alarmProgram, true);
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(zone, State.open, true);
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(zone, State.alarm, true);

                value = new Alarm(logtype, zone, zone.Name, description, galaxyEvent.registerDate);
            }
            // A connexionSystemeOk event marks the zone object as not connected and builds no
            // specific log.
            if (logtype == (LogType.connexionSystemeOk))
            {
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(zone, State.connected, false);
            }
            // The zone's alarmProgram and open states are cleared; the zone's alarm state is left
            // as it is.
            if (logtype == (LogType.alarmeInputOk))
            {
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(zone, State.alarmProgram, false);

                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(zone, State.open, false);
                value = new DeviceLog(logtype, zone, zone.Name, description, galaxyEvent.registerDate, true);
            }
            if (logtype == (LogType.sabAppear))
            {
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(zone, State.alarmProgram, false);
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(zone, State.alarmProgram, true);
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(zone, State.sabotage, true);

                value = new Alarm(logtype, zone, zone.Name, description, galaxyEvent.registerDate);
            }
            if (logtype == (LogType.gsSabOk))
            {
                // A sabotage end sets alarmProgram and alarm while clearing sabotage.
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(zone, State.alarmProgram, true);
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(zone, State.sabotage, false);
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(zone, State.alarm, true);
                value = new DeviceLog(logtype, zone, zone.Name, description, galaxyEvent.registerDate, true);
            }
            if (logtype == (LogType.masq) || logtype == (LogType.unmask))
            {
                // Masking events write whatever state the event carries, and fall through to the
                // generic log below.
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(zone, galaxyEvent.state, true);
            }
            // When a specific log was built, group states are recomputed from the changed detector
            // states before returning.
            if (value != null)
            {
                castInputStateToGroup();
                return value;
            }
            // Every other log type gets a generic DeviceLog for the zone with the event's own
            // timestamp.
            return new DeviceLog(logtype, zone, zone.Name, description, galaxyEvent.registerDate, true);
        }

        /// <summary>
        /// Ask for the Galaxy output state for see if something change and change the state of the output.
        /// </summary>
        private void askOutputState()
        {
            byte[] response = CommunicationModule.SendAndReadByMainChannel(GalaxyProtocol.stateOutput(), (int)ConvertToMiliseconds(SequenceDelay));
            if (GalaxyProtocol.outputResponseIsValid(response))
            {
                byte[] data = GalaxyProtocol.removeFrameForOutputData(response);
                foreach (GalaxyOutput element in SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(Id)
                    .Where(ob => ob is GalaxyOutput)
                    .Select(ob => ob as GalaxyOutput).ToList())
                {
                    // The output number is used directly as the bit index, without the zone
                    // bit-order mapping.
                    Boolean newValue = GalaxyProtocol.checkIfStateIsSet(data, element.Nb);
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(element, State.on, newValue);
                }
            }
        }

        private void askAlarmsState()
        {
            // Asks for the alarm state and writes the result to each output's on state, using the
            // same validation and frame removal as the output query.
            byte[] response = CommunicationModule.SendAndReadByMainChannel(GalaxyProtocol.getAlarms(), (int)ConvertToMiliseconds(SequenceDelay));
            if (GalaxyProtocol.outputResponseIsValid(response))
            {
                byte[] data = GalaxyProtocol.removeFrameForOutputData(response);
                foreach (GalaxyOutput element in SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(Id)
                    .Where(ob => ob is GalaxyOutput)
                    .Select(ob => ob as GalaxyOutput).ToList())
                {
                    Boolean newValue = GalaxyProtocol.checkIfStateIsSet(data, element.Nb);
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(element, State.on, newValue);
                }
            }
        }

        State ConvertLogTypeToState(LogType type)
        {
            // Maps log types to the state they concern; any type not listed maps to connected.
            if (type == LogType.alarmeInput)
                return State.alarm;
            if (type == LogType.connexionSystemeKO)
                return State.connected;
            if (type == LogType.connexionSystemeOk)
                return State.connected;
            if (type == LogType.alarmeInputOk)
                return State.alarm;
            if (type == LogType.sabAppear)
                return State.sabotage;
            if (type == LogType.alarmeTamper || type == LogType.deTeDisa)
                return State.damage;
            if (type == LogType.gsSabOk)
                return State.sabotage;
            return State.connected;
        }

        void SetElementState(GalaxyEvent galaxyEvent, AppObject element)
        {
            // Clears eight states and then sets the event's state, so among these eight the
            // element ends with only the event's state on. States outside these eight are not
            // touched.
            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(element, State.open, false);
            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(element, State.damage, false);
            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(element, State.masked, false);
            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(element, State.resistance, false);
            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(element, State.alarm, false);
            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(element, State.sabotage, false);
            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(element, State.armed, false);
            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(element, State.techAlarm, false);
            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(element, galaxyEvent.state, true);
        }

        string SetElementDescription(GalaxyEvent galaxyEvent)
        {
            // Builds a suffix in which every part starts with a space, and a part is added only
            // when its number in the event is not 0.
            string description = "";
            if (galaxyEvent.group != 0)
            {
                GalaxyGroup group = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(Id)
                    .Where(ob => ob is GalaxyGroup)
                    .Select(ob => ob as GalaxyGroup).ToList()
                    .FirstOrDefault(x => x.PartitionNb == galaxyEvent.group);
                // The group's own text is appended; if no group matches, concatenating null adds
                // nothing after the label.
                description = description + " " + Translation.dictionary.Instance["Group"] + ": " + group;
            }
            if (galaxyEvent.zone != 0)
            {
                description = description + " " + Translation.dictionary.Instance["Line"] + ": " + galaxyEvent.zone.ToString();
            }
            if (galaxyEvent.peripheralNumber != 0)
            {
                // The digit count picks the label. Example: 15 is labelled as a keypad and 101 as
                // a RIO; any other length adds nothing.
                if (galaxyEvent.peripheralNumber.ToString().Length == 2)
                {
                    description = description + " " + Translation.dictionary.Instance["keypad"] + ": " + galaxyEvent.peripheralNumber.ToString();
                }
            }
            if (galaxyEvent.peripheralNumber != 0)
            {
                if (galaxyEvent.peripheralNumber.ToString().Length == 3)
                {
                    description = description + " " + Translation.dictionary.Instance["RIO"] + ": " + galaxyEvent.peripheralNumber.ToString();
                }
            }
            if (galaxyEvent.user != 0)
            {
                description = description + " " + Translation.dictionary.Instance["User"] + ": " + galaxyEvent.user.ToString();
            }
            return description;
        }

        /// <summary>
        /// Tranlate a galaxyLog to a DeviceLog. It find the correspond logType for the galaxy logtype and return a log or a alarm according to it.
        /// </summary>
        /// <param name="galaxyEvent">Galaxy Event that we want translate to a log</param>
        private DeviceLog TranslateGalaxyLogToDeviceLog(GalaxyEvent galaxyEvent)
        {
            // Events with short code BO produce no log at all.
            if (galaxyEvent.shortCode == "BO")
            {
                return null;
            }
            if (galaxyEvent.shortCode == "LB")
            {
                // For LB events, the panel's own states are reset to the event's state before
                // anything else.
                SetElementState(galaxyEvent, this);
            }
            string description = SetElementDescription(galaxyEvent);

            LogType logtype = galaxyEvent.getLogtype();
            GalaxyPersonel user = getPerson(galaxyEvent.user);
            // Example: long text "X", short code "AB" and zone 5 give "X (SIA: AB Line: 5)", with
            // "SIA" and "Line" replaced by their translations.
            string descriptionLonguer = galaxyEvent.galaxyDescription + " (" + Translation.dictionary.Instance["SIA"] + ": " + galaxyEvent.shortCode + description + ")" ;


            List<GalaxyGroup> galaxyGroups = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(Id)
                .Where(ob => ob is GalaxyGroup)
                .Select(ob => ob as GalaxyGroup).ToList();

            var elements = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(Id);

            AppObject group = new AppObject();
            List<GalaxyDetector> detectorList = new List<GalaxyDetector>();
            // An event with no group, zone or peripheral changes no child state and is logged
            // against the panel.
            if (galaxyEvent.group == 0 && galaxyEvent.zone == 0 && galaxyEvent.peripheralNumber == 0)
            {
                return GetDeviceLog(galaxyEvent, galaxyEvent.logType, descriptionLonguer);
            }

            // The element states are updated first; the log returned is built from the event's
            // logType field, not from the value returned by getLogtype.
            FindAllElements(galaxyEvent, galaxyGroups, ref group, ref detectorList);
            return GetDeviceLog(galaxyEvent, galaxyEvent.logType, descriptionLonguer);
        }

        void FindAllElements(GalaxyEvent galaxyEvent, List<GalaxyGroup> galaxyGroups, ref AppObject group, ref List<GalaxyDetector> detectorList)
        {
            // The group value received on entry is kept before group is overwritten; the zone-0
            // branch matches detectors against this entry value, not the group found just below.
            AppObject _objectGroup = group;
            if (galaxyEvent.group != 0)
            {
                group = galaxyGroups.FirstOrDefault(x => x.PartitionNb == galaxyEvent.group);
            }
            // When the peripheral number is in the keypad table, the first keypad child gets the
            // event state; keypads are not matched by number.
            if (GalaxyTool.KeyPadArray.Any(x => x == galaxyEvent.peripheralNumber)) // find keypadNumber
            {
                GalaxyKeypad galaxyKeypad = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(Id)
                    .Where(ob => ob is GalaxyKeypad)
                    .Select(ob => ob as GalaxyKeypad).FirstOrDefault();


                SetElementState(galaxyEvent, galaxyKeypad);
            }
            if (galaxyEvent.peripheralNumber != 0)
            {
                // Any non-zero peripheral number is also looked up as a RIO by RioNumber.
                GalaxyRioModule galaxyRioModule = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(Id)
                                    .Where(ob => ob is GalaxyRioModule)
                    .Select(ob => ob as GalaxyRioModule).ToList()
                     .FindAll(c => c.RioNumber == galaxyEvent.peripheralNumber)
                     .FirstOrDefault();

                SetElementState(galaxyEvent, galaxyRioModule);
            }
            if (galaxyEvent.zone == 0)
            {
                List<GalaxyDetector> list = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(Id)
                    .Where(ob => ob is GalaxyDetector)
                    .Select(ob => ob as GalaxyDetector).ToList()
                    .FindAll(c => c.PartitionNb == (_objectGroup as GalaxyGroup)?.PartitionNb).ToList<GalaxyDetector>();
                detectorList = list.ToList();
            }
            else
            {
                GalaxyDetector detector = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(Id)
                                    .Where(ob => ob is GalaxyDetector)
                                    .Select(ob => ob as GalaxyDetector).ToList().FirstOrDefault(x => GalaxyProtocol.GetDetectorNumber(x.DetectorNb - 1, this) == galaxyEvent.zone);
                detectorList.Add(detector);
            }


           
            if (detectorList != null)
            {
                detectorList.ForEach(detec => SetElementState(galaxyEvent, detec));
            }
            // When a group was found, both the group and the panel itself take the event's state.
            if (group != null)
            {
                SetElementState(galaxyEvent, group);
                SetElementState(galaxyEvent, this);
            }
        }

        DeviceLog GetDeviceLog(GalaxyEvent galaxyEvent, LogType logtype, string description)
        {
            // The listed types become plain DeviceLogs and every other type becomes an Alarm. The
            // source is always the panel, never the child that caused the event.
            switch ((int)logtype)
            {
                case 185:
                case ((int)LogType.connexionSystemeKO):
                case ((int)LogType.alarmeInputOk):
                case ((int)LogType.gsSabOk):
                case ((int)LogType.masq):
                case ((int)LogType.unmask):
                case ((int)LogType.alarmeTamper):
                case ((int)LogType.deTeDisa):
                case 63:
                    {
                        return new DeviceLog(logtype, this, this.Name, description, galaxyEvent.registerDate);
                    }
                default:
                    return new Alarm(logtype, this, Name, description, galaxyEvent.registerDate);
            }
        }

        GalaxyPersonel getPerson(int number)
        {
                    // Returns this panel's person with that number, or null when none is stored.
                    return SingletonBase<Persons, ManagerLoader<Persons>>.Instance.LPersons.Where(xx => xx is GalaxyPersonel && xx != null && ((GalaxyPersonel) xx).deviceId == this.Id && ((GalaxyPersonel) xx).number == number).Select(xx => xx as GalaxyPersonel).FirstOrDefault();
        }

        public bool RemovePersonel()
        {
            // Returns true when at least one of this panel's persons was removed; the removal is
            // not saved here.
            return SingletonBase<Persons, ManagerLoader<Persons>>.Instance.LPersons.RemoveAll(x => x is GalaxyPersonel && ((GalaxyPersonel)x).deviceId == this.Id) > 0;
        }



        public void UpdateUserIfIsNormal(GalaxyPersonel user)
        {
            // Numbers above NormalUserCount are not normal users. Example: with a NormalUserCount
            // of 100, user 100 is normal and user 101 is not.
            if (user.number >= GalaxyInfoSystem.NormalUserCount + 1)
            {
                user.IsNormalUser = false;
            }
            else
            {
                user.IsNormalUser = true;
            }
        }
        public int TimeOutEvent { get; set; }

        public bool CheckEthernetConnection()
        {
            // On RS this always returns false without touching the link. On Ethernet both branches
            // reopen the connection and return whether the password check gives ConnectOk.
            if (this.Modul == GalaxyModuleType.EthmModule)
            {
                if (this.IsConnected)
                {
                    this.CommunicationModule.SetConnection();
                    if (CommunicationModule.checkConnection(this.DecryptedPassword) != (short)GalaxyConnectionState.ConnectOk)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    this.CommunicationModule.SetConnection();
                    if (CommunicationModule.checkConnection(this.DecryptedPassword) != (short)GalaxyConnectionState.ConnectOk)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
            }
            else
            {
                return false;
            }
        }

        public string GetLastLogShortCode()
        {
            // lastEvent is set only when processResponse parses an event message, so calling this
            // before any event throws a NullReferenceException.
            return lastEvent.shortCode;
        }

        public List<AppObject> SortListByNumberOfElements(List<AppObject> appObjectsGetFromServer)
        {
            // Sorting is handed to GalaxySortElementsOtherThanDefault over the given list.
            GalaxySortElementsOtherThanDefault sortPartition = new GalaxySortElementsOtherThanDefault(appObjectsGetFromServer);

            return sortPartition.SortListForGalaxyElemnts();
        }

        public long GetParentId()
        {
            // For IGalaxyElement, the panel reports its own Id as parent, the Id its children
            // carry.
            return Id;
        }
    }
}
