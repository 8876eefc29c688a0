/*
 * Runs one card, door and detector system whose devices, persons and schedules come from a KaDe
 * database. On connect, it loads the database, matches the controller objects in the shared
 * AppObjects store against the database's TCP/IP and converter-attached controllers, and opens
 * connections to them. Two timers then run: a static 10-second timer that calls Connect on every
 * controller, and a 3-second timer that sets each detector's armed state from its week schedule.
 * Card add, modify and delete requests are sent under SyncRoot to direct controllers and to per-IP
 * converter askers, with the reconnect timer paused during the send. Disconnect stops both timers
 * and marks the system, askers and controllers disconnected before deferring to the base class.
 */
using Logs.Enum;
using Calsavex.NIS.Common.Essential.Integrations.KaDe;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System;
using System.Net;
using System.Net.Sockets;
using System.Timers;
using System.IO;
using Seldelor.Utilities;
using Utilities;
using static Calsavex.NIS.Common.Essential.Integrations.KaDe.StaticToolsProtocol;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class KaDe : CommonSystem, IPermission, IUndeletableElement
    {
        /// <summary>
        /// Excluded from both serializers, so after deserialization this is null until ForceConnect
        /// creates it. The card and query methods below use it without a null check, so they rely
        /// on a connect having run first.
        /// </summary>
        [NonSerialized]
        [XmlIgnore]
        private KaDeDatabase kadeDatabase;

        /// <summary>
        /// Byte codes for card operations: delete, add and modify.
        /// </summary>
        public const byte DELETECARD = 0;
        public const byte ADDCARD = 1;
        public const byte MODIFYCARD = 2;

        public const string YES = "1";

        /// <summary>
        /// Also controls whether stale controllers are removed: when it is null or empty,
        /// reconciliation only adds and updates controllers.
        /// </summary>
        public string DatabasePath { get; set; }

        /// <summary>
        /// Plain-text form of the password. When set, DecryptedPassword returns it first, and
        /// ForceConnect moves it into PasswordEncrypted and clears it.
        /// </summary>
        public string Password { get; set; }

        public string PasswordEncrypted { get; set; }

        /// <summary>
        /// Not written to XML, so only Password and PasswordEncrypted are persisted; this property
        /// converts between the stored encrypted form and the usable value.
        /// </summary>
        [XmlIgnore]
        public string DecryptedPassword
        {
            get
            {
                // A plain password takes precedence over the encrypted one, so a hand-edited
                // Password works before it has been migrated.
                if (!string.IsNullOrEmpty(Password))
                    return Password;

                //Ako je password enkriptovan
                if (string.IsNullOrEmpty(PasswordEncrypted))
                    return "";
                // A decryption failure returns an empty string instead of throwing, so callers
                // cannot tell bad ciphertext from no password.
                try
                {
                    return SimpleEncryptor.DecryptFromString(PasswordEncrypted);
                }
                catch
                {
                    return "";
                }                                
            }
            set
            {
                // An empty value clears the encrypted form. A failed encryption also leaves it
                // empty, so the password is lost, not stored in plain text.
                if (string.IsNullOrEmpty(value))
                {
                    PasswordEncrypted = "";
                }
                else
                {                    
                    try
                    {
                        PasswordEncrypted = SimpleEncryptor.EncryptToString(value);
                    }
                    catch
                    {
                        PasswordEncrypted = "";
                    }
                }
                // Always cleared, so after any assignment only the encrypted form remains;
                // ForceConnect relies on this to migrate a plain Password.
                Password = "";
            }
        }

        public KaDe()
        {            
        }

        public KaDe(string name, string pass, string databasePath)
            : base(name)
        {
            // Goes through the DecryptedPassword setter, so the given password is stored only in
            // encrypted form.
            DecryptedPassword = pass;
            DatabasePath = databasePath;
        }

        /// <summary>
        /// Disconnects and then forces a connect through the helper obtained for this Id, holding
        /// SyncRoot so this object's timer handlers and card sends, which take the same lock,
        /// cannot interleave with the restart.
        /// </summary>
        public void ReConnect()
        {
            lock (SyncRoot)
            {
                KaDeHelper.GetInstance(Id).Disconnect();
                KaDeHelper.GetInstance(Id).ForceConnect();
            }
        }
        
        /// <summary>
        /// One asker per converter IP, filled by GetConvertersTCPIPAskers during ForceConnect. It
        /// is null until a converter controller exists, is not serialized, and is not cleared on
        /// reconnect.
        /// </summary>
        [NonSerialized]
        [XmlIgnore]
        public List<KaDeConverterTCPIPAsker> KadeConverterTCPIPAskerList;

        #region Provera RMS

        /// <summary>
        /// Created anew on every ForceConnect; Disconnect disables it and drops the reference.
        /// </summary>
        [NonSerialized]
        [XmlIgnore]
        protected System.Timers.Timer timerArmSchedule;

        /// <summary>
        /// Metoda kreira i startuje tajmer koji se poziva na svakih 3 sec radi provere RMS-a
        /// </summary>
        private void StartTimerForCheckingArmFromDatabase()
        {
            // A System.Timers.Timer repeats by default, firing every 3000 ms on a thread-pool
            // thread until stopped.
            timerArmSchedule = new System.Timers.Timer(3000);
            timerArmSchedule.Elapsed += new ElapsedEventHandler(timerArmSchedule_Elapsed);
            timerArmSchedule.Enabled = true;
        }

        /// <summary>
        /// Dogadjaj koji se poziva na svakih 3 sec sa tajmera
        /// </summary>
        /// <param name="ob"></param>
        /// <param name="ea"></param>
        protected void timerArmSchedule_Elapsed(Object ob, ElapsedEventArgs ea)
        {
            // Takes SyncRoot so arming cannot run during a card send or a disconnect. Stopping the
            // timer prevents further ticks from queuing while this pass runs.
            lock (SyncRoot)
            {               
                timerArmSchedule.Stop();

                bool isScheduleActive = false;
                IEnumerable<AppObject> children = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(Id);
                // Keeps only detectors whose ParentId is this system; the base lookup is filtered
                // again by type.
                IEnumerable<AppObject> detectors = children.Where(d => d is KaDeDetectorBase && ((KaDeDetectorBase)d).ParentId == this.Id);

                foreach (KaDeDetectorBase kadeDetectorBase in detectors)
                {
                    foreach (var dbWeekSchedule in kadeDatabase.LDbWeekSchedules)
                    {
                        if (kadeDetectorBase.WeekScheduleDBId == dbWeekSchedule.Id)
                        {
                            // DayOfWeek counts Sunday as 0 through Saturday as 6, so on a
                            // Wednesday the schedule is checked for day 3.
                            int dayOfWeek = (int)DateTime.Now.DayOfWeek;
                            // A detector counts as armed only if its schedule is active today and
                            // its own IsArmed flag is set. For example, an active schedule with
                            // IsArmed false gives false.
                            isScheduleActive = dbWeekSchedule.IsActive(dayOfWeek) && kadeDetectorBase.IsArmed;
                            // The kernel is told only when the state actually changes, so an
                            // unchanged detector produces no state event every 3 seconds.
                            if (kadeDetectorBase.HasActive(State.armed) != isScheduleActive)
                            {
                                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(kadeDetectorBase, State.armed, isScheduleActive);
                            }                            
                        }
                    }
                }

                // Restarted only after all detectors have been processed, so the next tick comes 3
                // seconds after this pass ends.
                timerArmSchedule.Start();
            }
        }
        #endregion
        
        /// <summary>
        /// Static, so one reconnect timer is shared by every KaDe instance. Enabling, disabling or
        /// nulling it in one instance affects the others.
        /// </summary>
        [NonSerialized]
        protected static System.Timers.Timer connectTimer;

        /// <summary>
        /// The order matters. The database is read first, then the controller objects are
        /// reconciled against it, then the system is marked connected and cards are reloaded.
        /// Converter askers are grouped, every controller is connected, and finally the two timers
        /// start. It returns true whenever no exception is thrown.
        /// </summary>
        protected override bool ForceConnect()
        {
            // Moves a plain-text password into encrypted storage and clears Password, through the
            // DecryptedPassword setter.
            if (!string.IsNullOrEmpty(Password))
                DecryptedPassword = Password;

            if (kadeDatabase == null)
            {
                // Created only once per object and reused on reconnects; the reads below refresh
                // its contents.
                kadeDatabase = new KaDeDatabase(DatabasePath, Id);                
            }

            kadeDatabase.ReadDevicesFromDatabase();
            kadeDatabase.ReadPersonsFromDatabase(false);                                                               

            // Both reconciliation passes walk kadeDatabase.LDbControllers, so they must follow the
            // reads above. Each pass saves AppObjects if it changed anything.
            ActualiseControllers();
            ActualiseControllersConverterTCPIP();

            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.connected, true);
            
            // Deletes cached photos and rereads persons with the flag set, after the plain read
            // above.
            ActualiseKaDeCards();
            // Taken after reconciliation, so the list includes controllers added just now and
            // omits those removed.
            List<KaDeControlerBase> controllers = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetSystemElemsOfType<KaDeControlerBase>(Id).ToList();

            #region Converters TCPIP

            foreach (var c in controllers)
            {
                // Converter-attached controllers are grouped by IP into askers; several
                // controllers on one converter share one asker.
                if (c is KaDeControllerConverterTCPIP)
                {
                    GetConvertersTCPIPAskers(((KaDeControllerConverterTCPIP)c).IP, ((KaDeControllerConverterTCPIP)c).Address, ((KaDeControllerConverterTCPIP)c).Password);
                }
            }

            #endregion

            foreach (var c in controllers)
            {
                // Each controller gets its version from its database type and builds its devices
                // before Connect is called.
                c.GetVersionFromDB(c.ControllerTypeDB);
                c.ActualiseDevices();
                //Komande Connecta u CommonController
                c.Connect();
            }
            
            //Slanje paketa ConverteriTCPIP
            if (KadeConverterTCPIPAskerList != null)
            {
                // Askers start polling only after all controllers have been asked to connect.
                for (var i = 0; i < KadeConverterTCPIPAskerList.Count; i++)
                {
                    KadeConverterTCPIPAskerList[i].StartAsking();
                }
            }
           

            // The timer is created once and each instance binds its handler once, so reconnects do
            // not add a second Elapsed handler.
            if (connectTimer == null)
            {
                // Created only when missing, for example on the first connect or after Disconnect
                // nulled it. Its 10000 ms interval drives OnTimedEvent.
                connectTimer = new Timer();
                connectTimer.Interval = 10000;
            }
            connectTimer.Elapsed -= OnTimedEvent;
            connectTimer.Elapsed += OnTimedEvent;
            connectTimer.Enabled = true;

            // Starts the 3-second arming check. Each connect creates a fresh timer, relying on
            // Disconnect having stopped the previous one.
            StartTimerForCheckingArmFromDatabase();

            return true;
        }

        /// <summary>
        /// IPs seen in the database during the current reconciliation pass. They are filled by
        /// CheckAndAddControlers, read by DeleteOldControllers, and cleared at the end of
        /// ActualiseControllers.
        /// </summary>
        private List<string> newControllersIP;
        /// <summary>
        /// Set by either reconciliation pass when controllers were added, renamed or removed, so
        /// AppObjects is saved once and then the flag is reset.
        /// </summary>
        private bool controllersChanged;
        /// <summary>
        /// IP and address pairs of converter controllers seen in the database during the current
        /// pass. They are cleared at the end of ActualiseControllersConverterTCPIP.
        /// </summary>
        private List<ControllerConverterTCPIP> newControllersConverterTCPIP;
        private const int TCPIP = 1;

        /// <summary>
        /// Brings the direct TCP/IP controller objects in line with the database, matching them by
        /// IP. Unknown IPs become new objects that are stored and announced to clients. Known ones
        /// get the database name and fresh copies of their door, detector and I/O lists.
        /// </summary>
        private void CheckAndAddControlers()
        {
            var c = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(Id)
                .Where(ob => ob is KaDeControlerBase && !(ob is KaDeControllerConverterTCPIP)).Cast<KaDeControlerBase>();

            foreach (DbController controllerDB in kadeDatabase.LDbControllers)
            {
                // Only controllers in CommMode 1 whose type is a member of KaDeContTypeIP are
                // handled here; converter types are handled by
                // CheckAndAddControllersConverterTCPIP.
                if (controllerDB.CommMode == TCPIP && Enum.IsDefined(typeof(KaDeContTypeIP), controllerDB.ContType))
                {
                    newControllersIP.Add(controllerDB.IP);

                    // IP is the identity key. Two database rows with the same IP map to one
                    // object, and the later row's data overwrites the earlier.
                    KaDeControlerBase kac = c.FirstOrDefault(c1 => c1.IP == controllerDB.IP);
                    if (kac == null)
                    {//nije ni bilo
                        controllersChanged = true;

                        // Types that are also members of KaDeContTypeIPSeriesD get the
                        // KaDeControlerD class; all other IP types get KaDeControler.
                        if (Enum.IsDefined(typeof(KaDeContTypeIPSeriesD), controllerDB.ContType))
                        {//ako je D
                            kac = new KaDeControlerD(controllerDB, this.Id, controllerDB.ContType);
                        }
                        else
                        {//nije seires D
                            kac = new KaDeControler(controllerDB, this.Id, controllerDB.ContType);
                        }

                        // The object is stored before clients are notified, so the announced
                        // device already exists in AppObjects.
                        SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.AddAppObject(kac);
                        SendNewDeviceToClients(kac);
                    }
                    else
                    {
                        //bilo je, promenio se naziv ili ne
                        if (kac.Name != controllerDB.Name)
                        {
                            controllersChanged = true;
                        }

                        kac.Name = controllerDB.Name;
                        // New lists are built, so later changes to the database lists do not alter
                        // the controller's lists, or the reverse.
                        kac.LDbDoors = new List<DbDoor>(controllerDB.LDbDoors);
                        kac.LDbDetectors = new List<DbDetector>(controllerDB.LDbDetectors);
                        kac.LDbOutputs = new List<DbOutput>(controllerDB.LDbOutptus);
                        kac.LDbExInputs = new List<DbExInput>(controllerDB.LDbExInputs);
                        kac.LDbExOutptus = new List<DbExOutput>(controllerDB.LDbExOutputs);
                        kac.ControllerTypeDB = controllerDB.ContType;
                    }
                }
            }
        }

        /// <summary>
        /// Deletes every cached panel photo and then reloads persons with the flag set, unlike
        /// ReadCardsFromDatabase.
        /// </summary>
        public void ActualiseKaDeCards()
        {
            DeleteAllOldPhotos();
            kadeDatabase.ReadPersonsFromDatabase(true);
        }

        public void ReadCardsFromDatabase()
        {
            kadeDatabase.ReadPersonsFromDatabase(false);            
        }

        /// <summary>
        /// Reconciles direct controllers in three steps: snapshot the existing objects, add or
        /// update from the database, then remove objects whose IP the database no longer lists.
        /// </summary>
        private void ActualiseControllers()
        {           
            if (newControllersIP == null)
            {
                newControllersIP = new List<string>();
            }

            List<KaDeControlerBase> oldControllers = new List<KaDeControlerBase>();
            // The snapshot is taken before additions, so controllers created in this pass are
            // never candidates for removal.
            GetOldControllers(ref oldControllers);
                        
            CheckAndAddControlers();

            // Removal is skipped without a database path. Objects already in AppObjects then
            // survive even though no database IPs were collected.
            if (DatabasePath != null && DatabasePath != "")
            {
                DeleteOldControllers(oldControllers);
            }

            if (controllersChanged)
            {
                SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.Save();
                controllersChanged = false;
            }

            // Cleared so the next pass starts without this pass's IPs.
            newControllersIP.Clear();
        }

        /// <summary>
        /// Replaces the caller's list through ref with the non-converter controllers now under this
        /// system.
        /// </summary>
        private void GetOldControllers(ref List<KaDeControlerBase> oldControllers)
        {
            List<AppObject> appObjects = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(Id);
            oldControllers = appObjects.Cast<AppObject>().Where(c => c is KaDeControlerBase && !(c is KaDeControllerConverterTCPIP)).Select(c => c as KaDeControlerBase).ToList();
        }

        /// <summary>
        /// For example, with old IPs {A, B} and database IPs {A, C}, C was added by
        /// CheckAndAddControlers, A is kept, and B is removed here with its doors and detectors.
        /// </summary>
        private void DeleteOldControllers(List<KaDeControlerBase> oldControllers)
        {
            for (int i = 0; i < oldControllers.Count; i++)
            {
                bool isToRemove = true;
                for (int j = 0; j < newControllersIP.Count; j++)
                {
                    if (oldControllers[i].IP == newControllersIP[j])
                    {
                        isToRemove = false;
                        break;
                    }
                }
               
                if (isToRemove)
                {
                    controllersChanged = true;
                    // The doors and detectors whose ContId is the removed controller's Id are
                    // removed together with it, so no device objects refer to a missing
                    // controller.
                    List<AppObject> doorDetectorCommands = new List<AppObject>(SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(this.Id).Cast<AppObject>()
                                                            .Where(d => ((d is KaDeDoorBase && (d as KaDeDoorBase).ContId == oldControllers[i].Id) || 
                                                           (d is KaDeDetectorBase && (d as KaDeDetectorBase).ContId == oldControllers[i].Id))));

                    doorDetectorCommands.Add(oldControllers[i]);

                    SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.RemoveAppObjects(doorDetectorCommands);
                }
            }
        }

        /// <summary>
        /// Returns -2 if there are no direct controllers or if any of them is disconnected.
        /// Otherwise it sends the delete to each one and returns 1.
        /// </summary>
        private int SendDeleteCardToControllers(int employeeCode, string cardNumber)
        {
            IEnumerable<KaDeControlerBase> controllers = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(Id)
                .Where(ob => ob is KaDeControlerBase && !(ob is KaDeControllerConverterTCPIP)).Cast<KaDeControlerBase>();

            if (controllers != null && controllers.Count() > 0)
            {
                foreach (KaDeControlerBase k in controllers)
                {
                    // The connection check covers every controller before any send, so the delete
                    // reaches all direct controllers or none.
                    if (!k.IsConnected)
                        return -2;
                }

                foreach (KaDeControlerBase k in controllers)
                {
                    k.SendingDeleteCard(employeeCode, cardNumber);
                }

                return 1;
            }

            return -2;
        }

        #region Dodavanje i modifikovanje kartice

        /// <summary>
        /// Sends to every direct controller, without checking whether it is connected, and always
        /// returns 0.
        /// </summary>
        private int SendAddModifyCardToControllers(CardParameters cardParams, byte operation)
        {
            IEnumerable<KaDeControlerBase> controllers = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAllChildrenForParentId(Id)
                .Where(ob => ob is KaDeControlerBase && !(ob is KaDeControllerConverterTCPIP)).Cast<KaDeControlerBase>();

            if (controllers != null)
            {
                foreach (KaDeControlerBase k in controllers)
                {
                    k.SendingAddModifyCard(cardParams, operation);
                }
            }
            return 0;
        }
        #endregion

        #region Converter TCPIP
        /// <summary>
        /// Returns -2 if there are no askers or if any asker's ask flag is false, before sending
        /// anything. Otherwise it sends to each asker, passing its list index, and returns 1.
        /// </summary>
        private int SendDeleteCardToControllersConverterTCPIP(int employeeCode, string cardNumber)
        {
            if (KadeConverterTCPIPAskerList != null && KadeConverterTCPIPAskerList.Count() > 0)
            {
                for (int i = 0; i < KadeConverterTCPIPAskerList.Count(); i++)
                {
                    // Disconnect sets ask to false on every asker, so after a disconnect this path
                    // refuses deletes.
                    if (!KadeConverterTCPIPAskerList[i].ask)
                        return -2;
                }

                for (int i = 0; i < KadeConverterTCPIPAskerList.Count(); i++)
                {
                    KadeConverterTCPIPAskerList[i].SendingDeleteCard(employeeCode, cardNumber, i);                    
                }

                return 1;
            }

            return -2;
        }

        /// <summary>
        /// Sends to every asker, passing its list index, and returns 0 whether or not the list
        /// exists.
        /// </summary>
        private int SendAddModifyCardToControllersConverterTCPIP(CardParameters cardParams, byte operation)
        {            
            if (KadeConverterTCPIPAskerList != null)
            {
                for (int i = 0; i < KadeConverterTCPIPAskerList.Count(); i++)
                {
                    KadeConverterTCPIPAskerList[i].SendingAddModifyCard(cardParams, operation, i);
                }
            }
            return 0;
        }

        #endregion
        
        /// <summary>
        /// Succeeds if either path delivered. For example, connected direct controllers (1) and no
        /// askers (-2) give 1, while a disconnected direct controller (-2) and an inactive asker
        /// (-2) give -2.
        /// </summary>
        public int SendDeleteCardToAllControllers(int employeeCode, string cardNumber)
        {
            lock (SyncRoot)
            {
                int retValKadeControlers = -1;
                // Pausing the shared reconnect timer stops controller Connect calls for every KaDe
                // instance while the delete is sent. The timer is re-enabled afterwards even if it
                // was not running before.
                if (connectTimer != null)
                    connectTimer.Enabled = false;

                var retValControllers = SendDeleteCardToControllers(employeeCode, cardNumber);
                retValKadeControlers = SendDeleteCardToControllersConverterTCPIP(employeeCode, cardNumber);

                if (connectTimer != null)
                    connectTimer.Enabled = true;

                return retValControllers == 1 || retValKadeControlers == 1 ? 1 : -2;
            }
        }

        /// <summary>
        /// If the card's access group has no allowed readers, nothing is sent and -2 is returned.
        /// Otherwise both send paths run and their result is returned.
        /// </summary>
        public int SendAddModifyCardToAllControllers(CardParameters cardParams, byte operation)
        {
            lock (SyncRoot)
            {
                int retVal = -2;
                if (connectTimer != null)
                    connectTimer.Enabled = false;

                if (kadeDatabase.GetReadersAllowedInAccessGroups(cardParams.CardAccessGroupId))
                {
                    retVal = SendAddModifyCardToControllers(cardParams, operation);
                    retVal = SendAddModifyCardToControllersConverterTCPIP(cardParams, operation);
                }

                if (connectTimer != null)
                    connectTimer.Enabled = true;

                return retVal;
            }
        }

        #region Disconnect

        /// <summary>
        /// Order of teardown: stop both timers, mark the system disconnected, stop the askers, mark
        /// every controller disconnected, then run the base disconnect, all under SyncRoot.
        /// </summary>
        public override bool Disconnect()
        {
            lock (SyncRoot)
            {             
                if (connectTimer != null)
                {
                    connectTimer.Enabled = false;
                    // Nulling the static timer means the next ForceConnect creates a fresh one,
                    // and it also stops reconnect ticks for other KaDe instances.
                    connectTimer = null;
                }

                if ((timerArmSchedule != null))
                {
                    timerArmSchedule.Enabled = false;
                    timerArmSchedule = null;
                }

                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.connected, false);

                #region Converter TCPIP

                if (KadeConverterTCPIPAskerList != null)
                {
                    for (int i = 0; i < KadeConverterTCPIPAskerList.Count(); i++)
                    {
                        // Clearing ask makes SendDeleteCardToControllersConverterTCPIP return -2
                        // until the askers are started again.
                        KadeConverterTCPIPAskerList[i].ask = false;
                    }
                }

                #endregion


                List<KaDeControlerBase> controllers = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetSystemElemsOfType<KaDeControlerBase>(Id).ToList();
                if (controllers != null && controllers.Count > 0)
                {
                    foreach (KaDeControlerBase controller in controllers)
                    {
                        controller.SetDisconnectedState();
                    }
                }
                return base.Disconnect();
            }
        }

        #endregion

        /// <summary>
        /// Every 10 seconds, calls Connect on each controller of this system, with the shared timer
        /// disabled meanwhile. If the timer is null at the end, a new 10-second timer is created
        /// with this handler and enabled.
        /// </summary>
        private void OnTimedEvent(object source, ElapsedEventArgs e)
        {
            lock (SyncRoot)
            {
                if (connectTimer != null)
                    connectTimer.Enabled = false;

                foreach (KaDeControlerBase controller in SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetSystemElemsOfType<KaDeControlerBase>(Id))
                {
                    controller.Connect();
                }

                if (connectTimer == null)
                {
                    connectTimer = new Timer();
                    connectTimer.Interval = 10000;
                    connectTimer.Elapsed += OnTimedEvent;
                }
                connectTimer.Enabled = true;
            }
        }

        /// <summary>
        /// Broadcasts a device-search packet to UDP port 5050 and collects the IPs from the replies
        /// until a receive times out.
        /// </summary>
        private List<string> ReadControlerList()
        {
            List<string> lIP = new List<string>();

            UdpClient client = new UdpClient();
            client.Client.ReceiveTimeout = 3000;
            byte[] data = StaticToolsProtocol.GetSearchDevicePacket();
            client.Send(data, data.Length, new IPEndPoint(IPAddress.Broadcast, 5050));

            IPEndPoint remoteEP = new IPEndPoint(IPAddress.Any, 0);
            bool isToRead = false;
            // Each Receive returns one datagram. When none arrives within the 3000 ms timeout,
            // Receive throws a SocketException, which ends the loop; any other exception
            // propagates.
            while (!isToRead)
            {
                byte[] receive = null;
                try
                {
                    receive = client.Receive(ref remoteEP);
                }
                catch (SocketException)
                {
                    isToRead = true;
                }

                // Only replies longer than 12 bytes with the expected first two bytes are
                // accepted; all others are skipped.
                if (receive != null && receive.Length > 12 && receive[0] == 0x53 && receive[1] == 0x0D)
                {
                    string ip = (receive[9]).ToString() + "." + (receive[10]).ToString() + "." + (receive[11]).ToString() + "." + (receive[12]).ToString();
                    lIP.Add(ip);
                }
            }
            return lIP;
        }

        /// <summary>
        /// The methods below forward directly to kadeDatabase and need a prior ForceConnect.
        /// </summary>
        public List<CardSettings> GetCardAccessGroup()
        {
            return kadeDatabase.GetCardAccessGroup();
        }

        public List<CardSettings> GetDepartments()
        {
            return kadeDatabase.GetDepartments();
        }        

        public int AddCard(CardParameters cardParams, string filePath)
        {
            return kadeDatabase.AddCard(cardParams, filePath);
        }        

        public bool ModifyCard(CardParameters cardParams, string filePath)
        {
            return kadeDatabase.ModifyCard(cardParams, filePath);
        }        

        public bool DeleteCard(Person person, string employeeId)
        {
            return kadeDatabase.DeleteCard(person, employeeId);
        }

        public void GetCardInfoPicture(string cardNumber, ref CardParameters cardParams, long personId)
        {
            kadeDatabase.GetCardInfoPicture(cardNumber, ref cardParams, personId);
        }

        public void SetAllReadersNotAllowed()
        {
            kadeDatabase.SetAllReadersNotAllowed();
        }

        /// <summary>
        /// Clears the card-send flags on every controller under this system, including
        /// converter-attached ones.
        /// </summary>
        public void ResetSendFlags()
        {
            foreach (AppObject controler in SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(Id).Where(c => c is KaDeControlerBase).ToList())
            {
                (controler as KaDeControlerBase).TryToSendCard = false;
                (controler as KaDeControlerBase).SendCardOK = false;
            }
        }

        /// <summary>
        /// Deletes every .jpg in the Panels folder under the application directory. The first
        /// failure is logged and ends the loop, so later files remain.
        /// </summary>
        private void DeleteAllOldPhotos()
        {
            try
            {
                string[] files = Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory + "Panels\\", "*.jpg");
                foreach (string file in files)
                {
                    System.IO.File.Delete(file);
                }
            }
            catch (Exception e)
            {
                LogsTools.AddLogToFile("DeleteAllOldPhotos: ", e.Message);
            }
        }

        #region ConverterTCPIP

        /// <summary>
        /// Same broadcast-and-collect loop as ReadControlerList, but with the converter search
        /// packet. A reply is accepted only if it is exactly 512 bytes with bytes 16 to 19 equal to
        /// 1, 0, 0, 0; the IP comes from bytes 84 to 87.
        /// </summary>
        private List<string> ReadConverterList()
        {
            List<string> lIP = new List<string>();

            UdpClient client = new UdpClient();
            client.Client.ReceiveTimeout = 3000;
            byte[] data = KaDeProtocol.GetSearchConverterPacket();
            client.Send(data, data.Length, new IPEndPoint(IPAddress.Broadcast, 5050));

            IPEndPoint remoteEP = new IPEndPoint(IPAddress.Any, 0);
            bool isToRead = false;
            while (!isToRead)
            {
                byte[] receive = null;
                try
                {
                    receive = client.Receive(ref remoteEP);
                }
                catch (SocketException)
                {
                    isToRead = true;
                }

                if (receive != null && receive.Length == 512 && receive[16] == 1 && receive[17] == 0 && receive[18] == 0 && receive[19] == 0)
                {
                    string ip = (receive[84]).ToString() + "." + (receive[85]).ToString() + "." + (receive[86]).ToString() + "." + (receive[87]).ToString();
                    lIP.Add(ip);
                }
            }
            return lIP;
        }

        /// <summary>
        /// Same three-step reconciliation as ActualiseControllers, for converter-attached
        /// controllers keyed by IP and address. It shares the controllersChanged flag, which the
        /// direct pass has already reset.
        /// </summary>
        private void ActualiseControllersConverterTCPIP()
        {
            if (newControllersConverterTCPIP == null)
            {
                newControllersConverterTCPIP = new List<ControllerConverterTCPIP>();
            }

            List<KaDeControllerConverterTCPIP> oldControllersConverterTCPIP = new List<KaDeControllerConverterTCPIP>();
            GetOldControllersConverterTCPIP(ref oldControllersConverterTCPIP);

            CheckAndAddControllersConverterTCPIP();

            if (DatabasePath != null && DatabasePath != "")
            {
                DeleteOldControllersConverterTCPIP(oldControllersConverterTCPIP);
            }

            if (controllersChanged)
            {
                SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.Save();
                controllersChanged = false;
            }

            newControllersConverterTCPIP.Clear();
        }

        /// <summary>
        /// Keeps one asker per IP and adds each new address with its password at matching
        /// positions. For example, controllers (X, 1), (X, 2) and (Y, 1) give an asker for X with
        /// addresses [1, 2] and an asker for Y with [1].
        /// </summary>
        private void GetConvertersTCPIPAskers(string ip, int address, int password)
        {
            if (KadeConverterTCPIPAskerList == null)
                KadeConverterTCPIPAskerList = new List<KaDeConverterTCPIPAsker>();

            bool found = false;
            for (int i = 0; i < KadeConverterTCPIPAskerList.Count(); i++)
            {
                if (KadeConverterTCPIPAskerList[i].IP == ip)
                {
                    found = true;
                    // A repeated address on the same IP is ignored, so AddressesList and
                    // PasswordsList stay aligned and contain no duplicates.
                    if (!KadeConverterTCPIPAskerList[i].AddressesList.Contains(address))
                    {
                        KadeConverterTCPIPAskerList[i].AddressesList.Add(address);
                        KadeConverterTCPIPAskerList[i].PasswordsList.Add(password);
                    }
                }
            }

            if (!found)                                   
                KadeConverterTCPIPAskerList.Add(new KaDeConverterTCPIPAsker(Id, ip, address, password));
        }

        /// <summary>
        /// Replaces the caller's list through ref with the converter controllers now under this
        /// system.
        /// </summary>
        private void GetOldControllersConverterTCPIP(ref List<KaDeControllerConverterTCPIP> oldControllersConverterTCPIP)
        {
            List<AppObject> appObjects = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(Id);
            oldControllersConverterTCPIP = appObjects.Cast<AppObject>().Where(cwc => cwc is KaDeControllerConverterTCPIP).Select(cwc => cwc as KaDeControllerConverterTCPIP).ToList();
        }

        /// <summary>
        /// A converter controller is kept only if the database has the same IP and address pair.
        /// Otherwise it is removed with the doors and detectors whose ContId matches it.
        /// </summary>
        private void DeleteOldControllersConverterTCPIP(List<KaDeControllerConverterTCPIP> oldControllersConverterTCPIP)
        {
            for (int i = 0; i < oldControllersConverterTCPIP.Count; i++)
            {
                bool isToRemove = true;
                for (int j = 0; j < newControllersConverterTCPIP.Count; j++)
                {
                    if (oldControllersConverterTCPIP[i].IP == newControllersConverterTCPIP[j].IP && oldControllersConverterTCPIP[i].Address == newControllersConverterTCPIP[j].Address)
                    {
                        isToRemove = false;
                        break;
                    }
                }

                if (isToRemove)
                {
                    controllersChanged = true;
                    List<AppObject> doorDetectorCommands = new List<AppObject>(SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(this.Id).Cast<AppObject>()
                                                            .Where(d => ((d is KaDeDoorBase && (d as KaDeDoorBase).ContId == oldControllersConverterTCPIP[i].Id) ||
                                                           (d is KaDeDetectorBase && (d as KaDeDetectorBase).ContId == oldControllersConverterTCPIP[i].Id))));

                    doorDetectorCommands.Add(oldControllersConverterTCPIP[i]);
                    SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.RemoveAppObjects(doorDetectorCommands);
                }
            }
        }

        /// <summary>
        /// Adds or updates converter controllers from the database rows in CommMode 1 whose type is
        /// a member of KaDeContTypeRS, matching existing objects on both IP and address.
        /// </summary>
        private IEnumerable<KaDeControllerConverterTCPIP> CheckAndAddControllersConverterTCPIP()
        {
            var kca = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAllChildrenForParentId(Id)
                .Where(ob => ob is KaDeControllerConverterTCPIP).Cast<KaDeControllerConverterTCPIP>();

            foreach (DbController kc in kadeDatabase.LDbControllers)
            {
                if (kc.CommMode == TCPIP && Enum.IsDefined(typeof(KaDeContTypeRS), kc.ContType))
                {
                    newControllersConverterTCPIP.Add(new ControllerConverterTCPIP(kc.IP, kc.Address));

                    // The key is the IP and address pair, because several controllers can share
                    // one converter IP.
                    KaDeControllerConverterTCPIP kcwc = kca.FirstOrDefault(c1 => c1.IP == kc.IP && c1.Address == kc.Address);
                    if (kcwc == null)
                    {//nije ni bilo
                        controllersChanged = true;
                        kcwc = new KaDeControllerConverterTCPIP(kc, this.Id, kc.ContType);

                        SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.AddAppObject(kcwc);
                        SendNewDeviceToClients(kcwc);
                    }
                    else
                    {
                        //bilo je, promenio se naziv ili ne
                        if (kcwc.Name != kc.Name)
                        {
                            controllersChanged = true;
                        }

                        // Unlike direct controllers, only the name, door list, detector list and
                        // type are refreshed here.
                        kcwc.Name = kc.Name;
                        kcwc.LDbDoors = new List<DbDoor>(kc.LDbDoors);
                        kcwc.LDbDetectors = new List<DbDetector>(kc.LDbDetectors);
                        kcwc.ControllerTypeDB = kc.ContType;
                    }
                }
            }
            return kca;
        }
        #endregion

        #region Logs --> PossibleLogTypes
        /// <summary>
        /// Adds eight client and detector log types to the base set, then removes three types. Each
        /// removal drops the first occurrence in the combined list.
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                List<LogType> lt = new List<LogType>();
                lt.Add(LogType.AccessGrantRightClickFilter);
                lt.Add(LogType.AccessGrantedClient);//za dvocitace
                lt.Add(LogType.AccessGrantedForcedClient);//za k izlaz
                lt.Add(LogType.ReaderArmingClient);//kad se ukljuci
                lt.Add(LogType.ReaderDisarmingClient);//kad se iskljuci
                lt.Add(LogType.ReaderAutomationClient);//kad se togluje automation
                lt.Add(LogType.DetectorSensorAlarmPanic);//kad se pritisne tast panic
                lt.Add(LogType.DetectorArmedTemporarily);//arm temporaily DETECTOR
                lt.AddRange(base.PossibleLogTypes);
                lt.Remove(LogType.ControllerClient);
                lt.Remove(LogType.Empty);
                lt.Remove(LogType.AccessGrantedLogical);
                return lt;
            }
        }
        #endregion

        /// <summary>
        /// Uklanja sve iz obj Person cija je od ovog KaDe kao Owner
        /// </summary>
        public bool RemovePersonel()
        {
            // Removes every person for whom IsMyCard returns true for this system's Id, and
            // returns true only if at least one was removed.
            return SingletonBase<Persons, ManagerLoader<Persons>>.Instance.LPersons.RemoveAll(x => x.IsMyCard(this.Id)) > 0;
        }
    }    
}
