/*
 * Connects the application to a REST server whose events describe key cabinets, lockers and
 * deposits. It keeps that server's devices and keys in step with it, turns its events into
 * application logs, and syncs employees, key permissions, timezones and groups in both directions.
 * ForceConnect logs in, stores the login response whose token the API methods pass, sets the
 * device clock, and loads event types and personnel. It then starts two background threads: one
 * polls events into AddEvent, the other polls device and key states. Both loops run while
 * activeThreads is true; DisconnectCentral and Disconnect clear it and drop the login. Local
 * objects are found by walking the AppObjects tree under this server's Id, and employees live in
 * the shared Persons list.
 */
using IntegrationsCommunication.REST.Saik;
using Logs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using Logs.Enum;
using Obvaria;
using Utilities;
using Seldelor.Utilities;
using IntegrationsCommunication.REST.Saik.JsonDto;
using Translation;

namespace Calsavex.NIS.Common.Saik
{
    /// <summary>
    /// Serializable server object. Login, PasswordEncrypted, Protocol and Timeout are the settings
    /// kept in XML. The REST client, the threads, LastEventDate and the cached lists are excluded
    /// from XML, and so is loginResp, the login response holding the token. A null loginResp is the
    /// shared "not logged in" signal: each API-calling method checks it before using the token, and
    /// Disconnect sets it back to null.
    /// </summary>
    [Serializable]
    public class SaikServer : SystemIP, IUpdateConfiguration, IPermission
    {
        // Communication
        [XmlIgnore]
        public SaikJsonLoginResponse loginResp;

        /// <summary>
        /// Rebuilt by InitializeCommunication on each ForceConnect, so settings changed since the
        /// last connect take effect. Many methods check it for null before calling the server; the
        /// polling helpers check only loginResp.
        /// </summary>
        [NonSerialized]
        [XmlIgnore]
        public SaikRestCommunication Communication;

        /// <summary>
        /// Runs AskForStates; StartThreads starts it one second after the event thread.
        /// </summary>
        [NonSerialized]
        private Thread StateThread;
        /// <summary>
        /// Runs AskForEvents; StartThreads starts it first.
        /// </summary>
        [NonSerialized]
        private Thread EventThread;

        /// <summary>
        /// Start of the next event query window. It is NonSerialized, so after loading it holds the
        /// default DateTime and ForceConnect sets it to the connect time. On later reconnects of
        /// the same object it keeps its value, so event polling resumes from the last window
        /// instead of from the reconnect time.
        /// </summary>
        [NonSerialized]
        DateTime LastEventDate;

        /// <summary>
        /// Loop flag for both polling threads, also checked inside the state and event loops
        /// between items. StartThreads sets it and Disconnect clears it. Each thread exits only
        /// once its current request, processing or sleep has ended.
        /// </summary>
        private bool activeThreads;

        /// <summary>
        /// True from the start of ForceConnect until a non-empty token arrives. DisconnectCentral
        /// reads it to log LoginError for a failed first login and ConnectionLoss for a later drop.
        /// </summary>
        private bool firstConn;

        /// <summary>
        /// User name passed to Communication.Login in ForceConnect and copied into the
        /// communication parameters.
        /// </summary>
        public string Login { get; set; }

        /// <summary>
        /// Stored form of the password; DecryptedPassword reads and writes it.
        /// </summary>
        public string PasswordEncrypted { get; set; }

        public string Protocol { get; set; }

        /// <summary>
        /// Copied into SaikBaseRestParam; InitializeCommunication replaces a value of 0 with 2.
        /// </summary>
        public int Timeout { get; set; }

        /// <summary>
        /// Plain-text view of PasswordEncrypted, excluded from XML so only the encrypted form is
        /// stored. In both directions an empty input and any exception from SimpleEncryptor map to
        /// an empty string. A stored value that cannot be decrypted therefore yields an empty
        /// password instead of throwing.
        /// </summary>
        [XmlIgnore]
        public string DecryptedPassword
        {
            get
            {
                // No decryption is tried for an empty stored value.
                if (string.IsNullOrEmpty(PasswordEncrypted)) { return ""; }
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
                // Setting null or empty clears the stored password instead of encrypting an empty
                // string.
                if (string.IsNullOrEmpty(value))
                {
                    PasswordEncrypted = "";
                    return;
                }
                try
                {
                    PasswordEncrypted = SimpleEncryptor.EncryptToString(value);
                }
                catch
                {
                    // An encryption failure also clears the stored password, so the old encrypted
                    // value is not kept.
                    PasswordEncrypted = "";
                }
            }
        }

        /// <summary>
        /// Backing list for Timezones. It starts empty, so code reading Timezones before the first
        /// load sees no entries instead of null.
        /// </summary>
        private List<SaikTimeZone> timezones = new List<SaikTimeZone>();
        

        /// <summary>
        /// Backing list for EventTypes. AddEvent looks up each event's code here, and the result
        /// decides which logging branch runs.
        /// </summary>
        private List<SaikEventType> eventTypes = new List<SaikEventType>();

        /// <summary>
        /// Backing list for EmployeeGroups. GetGroups fills it, and SaveEmployeeGroups checks
        /// incoming ids against it to choose between modify and add.
        /// </summary>
        private List<SaikEmployeeGroup> employeeGroups = new List<SaikEmployeeGroup>();

        /// <summary>
        /// Used by deserialization. Communication stays null until ForceConnect calls
        /// InitializeCommunication.
        /// </summary>
        public SaikServer()
        {
            
        }

        /// <summary>
        /// Copies the connection settings from param and builds the REST client at once. It does
        /// not log in; ForceConnect does that.
        /// </summary>
        public SaikServer(string name, SaikBaseRestParam param) : base(name, param.IpAddress, param.Port)
        {
            Login = param.Login;
            // Goes through the DecryptedPassword setter, so only the encrypted form is kept on
            // this object.
            DecryptedPassword = param.Password;
            Protocol = param.Protocol;
            Timeout = param.Timeout;
            // Builds the client from the properties just set, so Timeout is normalised here as
            // well.
            InitializeCommunication();
        }

        /// <summary>
        /// Builds a fresh SaikRestCommunication from the stored IP, Port, Protocol, Timeout, Login
        /// and decrypted password. The old client object is simply replaced.
        /// </summary>
        private void InitializeCommunication()
        {
            // A zero Timeout is replaced by 2 and written back to the property, so the stored
            // setting changes too.
            if (Timeout == 0) { Timeout = 2; }
            SaikBaseRestParam par = new SaikBaseRestParam(IP, Port, Protocol);
            par.Timeout = Timeout;
            par.Login = Login;
            // Decrypted on each build; a stored value that cannot be decrypted gives the client an
            // empty password.
            par.Password = DecryptedPassword;
            Communication = new SaikRestCommunication(par);
        }


        /// <summary>
        /// Starts the event poller, waits one second, then starts the state poller. The Sleep runs
        /// on the calling thread, so ForceConnect blocks for that second. Both are background
        /// threads and do not keep the process alive on exit.
        /// </summary>
        private void StartThreads()
        {
            // Must be set before either thread starts, or their while loops would exit at once.
            activeThreads = true;

            EventThread = new Thread(AskForEvents);
            EventThread.IsBackground = true;
            EventThread.Start();

            Thread.Sleep(1000);

            StateThread = new Thread(AskForStates);
            StateThread.IsBackground = true;
            // From here on both threads share loginResp, EventTypes and activeThreads with the
            // rest of this object.
            StateThread.Start();
        }

        /// <summary>
        /// Searches all descendants of this server for a SaikDevice with the given DeviceId. It
        /// returns the first match in tree order, or null. Each call walks the whole tree again.
        /// </summary>
        private SaikDevice FindSaikDevice(int nb)
        {
            return
                GetCurrentSaikElements(Id)
                .OfType<SaikDevice>()
                .Where(x => x.DeviceId == nb)
                .FirstOrDefault();
        }

        /// <summary>
        /// Finds a device child whose DeviceId and KeyId both match; null when none does.
        /// </summary>
        private ISaikDeviceChild FindSaikDeviceChild(int nb, int keynb)
        {
            return
                GetCurrentSaikElements(Id)
                .OfType<ISaikDeviceChild>()
                .Where(x => x.DeviceId == nb && x.KeyId == keynb)
                .FirstOrDefault();
        }

        /// <summary>
        /// Matches on KeyId alone and returns the first child in tree order when several share that
        /// KeyId. UpdateAssignedKey uses it because only the key id is known there.
        /// </summary>
        private ISaikDeviceChild FindSaikDeviceChildByKeyId(int keynb)
        {
            return
                GetCurrentSaikElements(Id)
                .OfType<ISaikDeviceChild>()
                .Where(x => x.KeyId == keynb)
                .FirstOrDefault();
        }

        /// <summary>
        /// Pushes the local key permissions of every device child under this server in one
        /// AssignEmployessToKeys call. It returns true only when a response without error came
        /// back. A missing client or login adds a NetworkError device log; an exception goes to the
        /// file log and gives false.
        /// </summary>
        private bool ActualiseKeysOnSave()
        {
            bool done = false;

            try
            {
                List<SaikJsonKeyItem> list = new List<SaikJsonKeyItem>();
                // The child list is materialised with ToList before the loop, so the tree is
                // walked once here.
                foreach (ISaikDeviceChild child in GetCurrentSaikElements(Id).OfType<ISaikDeviceChild>().ToList())
                {
                    var key = child.MakeJsonKeyElement();
                    // Children that produce no JSON key element are left out of the request.
                    if (key != null)
                    {
                        // Dates go out as "yyyy-MM-dd HH:mm:ss", and missing or default dates as
                        // empty strings, through the two Make helpers.
                        key.AssignedTimezones = MakeJsonAssignedTimezoneToKey(child.AssignedTimezones);
                        key.AssignedEmployees = MakeJsonAssignedEmployeeToKey(child.AssignedEmployess);
                        list.Add(key);
                    }
                }
                if (Communication != null)
                {
                    if (loginResp != null)
                    {
                        var resp = Communication.AssignEmployessToKeys(loginResp.Token, list);
                        // A null response leaves done false and writes no log.
                        if (resp != null)
                        {
                            if (resp.HasError)
                            {
                                LogsTools.AddLogToFile("Actualise keys on save error " + resp.ErrorMessage, Name, false);
                                // An error response is written to the file log and also raised as
                                // a NetworkError device log.
                                Kernel.Instance.AddLog(new DeviceLog(LogType.NetworkError, this, Name, resp.ErrorMessage, DateTime.Now, true));
                            }
                            else
                            {
                                LogsTools.AddLogToFile("Actualise keys on save", Name, false);
                                done = true;
                            }
                        }
                    }
                    else
                    {
                        // A missing login is reported with the LoginError description, logged as
                        // the NetworkError type.
                        Kernel.Instance.AddLog(new DeviceLog(LogType.NetworkError, this, Name, Log.GetTypeDescription(Logs.Enum.LogType.LoginError), DateTime.Now, true));
                    }
                }
                else
                {
                    Kernel.Instance.AddLog(new DeviceLog(LogType.NetworkError, this, Name, Log.GetTypeDescription(Logs.Enum.LogType.LoginError), DateTime.Now, true));
                }
            }
            catch(Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("SAIK ActualiseKeysOnSave error:", ex);
            }

            return done;

        }

        /// <summary>
        /// Acts on configuration saves only when connected, not in permanent-connection mode, and
        /// for the Changed change type. Keys are pushed first; ActualiseConf then re-reads keys and
        /// devices from the server only if the push succeeded, so local objects show what the
        /// server holds.
        /// </summary>
        protected override void OnConfigurationHasChangedEvent(object sender, ConfigurationHasChangedEventArgs e)
        {
            if (IsConnected && !ifPermanentConnection && e.ChangesType == ConfigurationChangeTypeFlag.Changed)
            {                
                if (ActualiseKeysOnSave())
                {
                    ActualiseConf();
                }
            }
        }

        /// <summary>
        /// Polls device states once and applies them to local SaikDevice objects matched by
        /// DeviceId; server devices with no local match are ignored. On an error response it
        /// returns false with err set. It returns false with err empty on a null response or when
        /// not logged in, and AskForStates disconnects on any false.
        /// </summary>
        private bool AskDevicesState(ref string err)
        {
            bool done = false;
            err = "";
            if (loginResp == null) { return false; }
            
            // Communication is not null-checked here; AskForStates checks it before calling.
            var dres = Communication.GetDevices(loginResp.Token);
            if (dres != null)
            {
                if (dres.HasError)
                {
                    done = false;
                    err = dres.ErrorMessage;
                }
                else
                {
                    if (dres.ResultData != null)
                    {
                        foreach (var item in dres.ResultData)
                        {
                            // Lets Disconnect cut a long update short; the method still sleeps and
                            // returns true afterwards.
                            if (!activeThreads) { break; }                            
                            var device = FindSaikDevice(item.DeviceId);
                            if (device != null)
                            {                                
                                // A device that does not accept the reported state is marked
                                // disconnected.
                                if (!device.SetElementState(item))
                                {                                   
                                    device.SetConnectedState(false);
                                }
                            }
                        }
                    }
                    // This 3000 ms pause and the one in AskKeysState are the only delays in the
                    // AskForStates loop after a successful pass.
                    Thread.Sleep(3000);
                    done = true;
                }
            }

            return done;
        }

        /// <summary>
        /// Sends an order and returns true when it failed. No login, a null response or an error
        /// response all give true, and only a response without error gives false. SetTimeOnDevice
        /// reads the result with this meaning.
        /// </summary>
        public bool SendOrderCommand(SaikJsonOrderRequest req)
        {
            if (loginResp == null) { return true; }
            var res = Communication.ExecuteOrder(loginResp.Token, req);
            if (res != null)
            {
                if (res.HasError)
                {
                    // Error responses are written to the general file log and to this server's
                    // log, the latter with the request text.
                    LogsTools.AddLogToFile("Saik Error " + res.ErrorMessage);
                    LogsTools.AddLogToFile("Saik Error " + res.ErrorMessage + " " + req.ToString(), Name, false);
                }
                else
                {
                    LogsTools.AddLogToFile("Saik command " + req.ToString(), Name, false);
                }
                // Returns HasError, so a successful order returns false.
                return res.HasError;
            }
            return true;
        }

        /// <summary>
        /// Fetches all keys from the server into list and reports success. list is reset to a new
        /// empty list first, so a failed call hands back an empty list. A missing client or login
        /// sets the login-error text. An empty token or a null response gives false with errorMsg
        /// still empty.
        /// </summary>
        public bool GetKeysFromApi(ref List<SaikJsonKeyItem> list, out string errorMsg)
        {
            list = new List<SaikJsonKeyItem>();
            bool done = false;
            errorMsg = "";
            if (Communication != null)
            {
                if (loginResp != null)
                {
                    // An empty token skips the request without setting errorMsg.
                    if (!string.IsNullOrEmpty(loginResp.Token))
                    {
                        var resp = Communication.GetKeys(loginResp.Token);
                        if (resp != null)
                        {
                            if (!resp.HasError)
                            {
                                done = true;
                                // On success list is replaced by the response data.
                                list = resp.ResultData;
                            }
                            else
                            {
                                errorMsg = resp.ErrorMessage;
                            }
                        }
                    }
                }
                else
                {
                    done = false;
                    errorMsg = Log.GetTypeDescription(Logs.Enum.LogType.LoginError);
                }

            }
            else
            {
                done = false;
                errorMsg = Log.GetTypeDescription(Logs.Enum.LogType.LoginError);
            }
            // Every call leaves a file-log line for success or failure.
            if (!done)
            {                
                LogsTools.AddLogToFile("get keys error " + errorMsg, Name, false);
            }
            else
            {
                LogsTools.AddLogToFile("keys ok", Name, false);
            }
            return done;
        }

        /// <summary>
        /// Polls key states and applies them by device. When the key's device is connected, the key
        /// takes the reported state; when it is not, a connected key is marked disconnected. Keys
        /// whose device is not found locally are skipped. The return convention is the same as in
        /// AskDevicesState.
        /// </summary>
        private bool AskKeysState(ref string err)
        {
            bool done = false;
            err = "";
            if (loginResp == null) { return false; }

            // A response without error sets done before the loop, so an early break still returns
            // true.
            var resp = Communication.GetKeys(loginResp.Token);
            if (resp != null)
            {
                if (!resp.HasError)
                {
                    done = true;

                    foreach (SaikJsonKeyItem jsonKey in resp.ResultData)
                    {
                        if (!activeThreads) { break; }                  
                        var device = FindSaikDevice(jsonKey.DeviceId);
                        // Looked up before the device check so both branches can use it; together
                        // with the device lookup this walks the tree twice for each key.
                        var key = FindSaikDeviceChild(jsonKey.DeviceId, jsonKey.KeyId);
                        if (device != null)
                        {
                            if (device.IsConnected)
                            {
                                if (key != null)
                                {                                    
                                    if (!key.SetElementState(jsonKey))
                                    {                                       
                                        // A key that does not accept the reported state is marked
                                        // disconnected, the same rule devices follow.
                                        key.SetConnectedState(false);
                                    }
                                }
                            }
                            else
                            {
                                // A key under a disconnected device is forced to disconnected even
                                // though the server reported a state for it.
                                if (key != null && key.IsConnected)
                                {
                                    key.SetConnectedState(false);
                                }

                            }
                        }
                    }
                    // Second half of the loop pacing: with both polls succeeding, a full pass
                    // takes about 3000 + 3000 = 6000 ms plus request time.
                    Thread.Sleep(3000);
                }
                else
                {
                    err = resp.ErrorMessage;
                    done = false;
                }
            }
            return done;
        }

        /// <summary>
        /// State polling loop. Devices are polled first, and keys only after a successful device
        /// poll. Any failure calls DisconnectCentral, which clears activeThreads, ends this loop
        /// and, at its next check, the event loop. While Communication is null the loop neither
        /// polls nor sleeps.
        /// </summary>
        private void AskForStates()
        {
            while (activeThreads)
            {
                if (Communication != null)
                {
                    string err = "";                    
                    if (AskDevicesState(ref err))
                    {
                        if (!AskKeysState(ref err))
                        {
                            // A key poll failure after a good device poll disconnects with the key
                            // error text.
                            DisconnectCentral(err);
                        }
                        
                    }
                    else
                    {
                        // err may be empty here, for example on a null device response;
                        // DisconnectCentral then logs no reason text.
                        DisconnectCentral(err);
                    }                    
                }
            }
        }

        /// <summary>
        /// Returns every descendant of the object with the given id, depth first: each child is
        /// followed directly by its own descendants. Example: children A (with child A1) and B give
        /// [A, A1, B]. Called with this server's Id to reach devices and their keys.
        /// </summary>
        public List<AppObject> GetCurrentSaikElements(long id)
        {
            List<AppObject> app = new List<AppObject>();
            List<AppObject> elements = AppObjects.Instance.GetAppObjectsForParentId(id);
            foreach (var item in elements)
            {
                app.Add(item);
                // Recursion on each child's Id collects grandchildren and deeper levels.
                List<AppObject> obj = GetCurrentSaikElements(item.Id);
                if (obj.Any())
                {
                    app.AddRange(obj);
                }
            }
            return app;
        }

        /// <summary>
        /// Event codes listed here take the alarm branch in AddEvent whenever a matching
        /// SaikEventType exists, even when that type's AlarmType is not 5 and the log type is not
        /// an alarm.
        /// </summary>
        private bool IsCriticalAlarm(SaikJsonEventItem item)
        {
            if (item.EventType == 1024
                                || item.EventType == 1025
                                || item.EventType == 1026
                                || item.EventType == 11011
                                || item.EventType == 114
                                || item.EventType == 1001
                                || item.EventType == 1002
                                || item.EventType == 1007
                                || item.EventType == 1010
                                || item.EventType == 1019
                                || item.EventType == 114
                                || item.EventType == 1003
                                || item.EventType == 1000
                                || item.EventType == 1013
                                || item.EventType == 1005
                                || item.EventType == 1009
                                || item.EventType == 11007
                                || item.EventType == 237
                                || item.EventType == 1004
                                || item.EventType == 1013
                                || item.EventType == 1012
                                || item.EventType == 1018
                                || item.EventType == 1017
                                || item.EventType == 1016
                                || item.EventType == 1023
                                || item.EventType == 1021
                                || item.EventType == 1020)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Maps a server event code to an application log type. Listed codes are fixed in the
        /// switch. Other codes use the event type's AlarmType: 5 gives Alarm, 4 gives AlarmSoft,
        /// and anything else stays None, which AddEvent treats as no application log. Example: code
        /// 1016 gives DeviceStateChanged whatever eventType holds, while an unlisted code whose
        /// type has AlarmType 4 gives AlarmSoft.
        /// </summary>
        private Logs.Enum.LogType GetLogType(SaikJsonEventItem eventitem, SaikEventType eventType = null)
        {
            Logs.Enum.LogType logType = Logs.Enum.LogType.None;

            switch (eventitem.EventType)
            {
                case 1016: // Activation of fire alarm input
                    logType = Logs.Enum.LogType.DeviceStateChanged; // 2
                    break;
                case 1017: //Deactivation of the fire alarm input
                    logType = Logs.Enum.LogType.DeviceStateRestored; // 1
                    break;
                


                case 40: // All keys returned
                case 320: //Tare weight storage
                case 321: // Exceeding the weight of the deposit
                case 323: // Disinfection
                case 324: // The clipboard is unlock by administrator
                    logType = Logs.Enum.LogType.PerformedAction; // 185
                    break;


                case 2: // Correct key collecting
                case 35: // Retrieve a valid key
                case 39: //Collecting handing over the key
                case 211: //Key collecting after given period of time
                case 1001:
                    logType = Logs.Enum.LogType.KeyCollectionCorrect; // 118
                    break;

                case 3: // Correct key return
                case 36: // Return of important key
                case 37: //Keychain key return
                case 38: //Return of passed key
                case 207: // Key return by other authorized user
                case 235: // Key return shortly after collection
                    logType = Logs.Enum.LogType.KeyReturnCorrect; //119
                    break;

                case 200: //Key return to improper cabinet
                case 202: // Exceeded time of key return
                case 203: //Attempt of key return by different person
                case 204: //Return of unknown key
                case 206: // Attempt of key return to different cabinet
                case 223: //Key return to improper slot
                case 1002: // Key return without identification
                case 1007: // Non-admitted key return
                case 1009: // Attempt of non-admitted key return
                case 1010: // No key return under admitted access time
                case 1025: // Holding of the retrieved key
                    logType = Logs.Enum.LogType.KeyReturnIncorrect; // 120
                    break;
                case 103:
                    logType = Logs.Enum.LogType.AlarmLockBreak; // 14
                    break;
                case 114: //Locker opened for too long
                    logType = Logs.Enum.LogType.AlarmMoreThanTimeOpen; // 297
                    break;
                case 102:
                    logType = Logs.Enum.LogType.AlarmOpenTime; // 13
                    break;
                case 8:  // Locker opening
                case 1013: //Locker opening without identification
                    logType = Logs.Enum.LogType.WorkespaceOpen; // 295
                    break;
                case 1:
                case 15: // Door opening
                case 104: // Opening beyond given period of time
                    logType = Logs.Enum.LogType.Door; // 103
                    break;
                case 1006: // Wrong pin entered too many times
                    logType = Logs.Enum.LogType.Authorization; // 121
                    break;
                case 1015: // The end of work under compulsion
                    logType = Logs.Enum.LogType.EndAction; // 287
                    break;
                case 1014: // Work under compulsion transition
                    logType = Logs.Enum.LogType.StartAction; // 25
                    break;
                case 5: // Putting card to reader
                case 7: // Authorization in cabinet
                case 18:  // Correct input
                case 19: // Correct output
                case 25: // Entrance
                case 26: // Exit
                case 11009: //Card reading
                    logType = Logs.Enum.LogType.AccessCardRecognized; // 56
                    break;
                case 9: //Locker closure
                case 1012: //Locker closure without identification
                    logType = Logs.Enum.LogType.WorkespaceClose; // 296
                    break;
                case 4: //Cabinet closure
                case 16: // Door closure
                case 107: //Closure after wrong opening
                case 1011: //Side door closure
                    logType = Logs.Enum.LogType.Closure; // 18
                    break;
                case 17: //Bolt release
                    logType = Logs.Enum.LogType.Lock; // 104
                    break;
                case 220: // Remotely released key collecting
                case 4002: // Remote key release allowed
                case 5001: //Remote key issue
                case 5003: // Cancel key release
                    logType = Logs.Enum.LogType.EventReaderBlocked; //292
                    break;
                case 4003: // Remote voice message
                    logType = Logs.Enum.LogType.DeviceState; // 198
                    break;
                case 4001: //Remote cabinet opening
                    logType = Logs.Enum.LogType.RequestOpen; // 293
                    break;
                case 222: // Remotely unlocked locker opening
                    logType = Logs.Enum.LogType.RemoteOpened; // 288
                    break;
                case 1008: // Emergency keys collecting
                    logType = Logs.Enum.LogType.EmergencyOpen; // 289
                    break;
                case 237: //Return of an incomplete locker
                case 1019: // Return of an unknown deposit without identification
                case 1024: // Return of item without identification
                    logType = Logs.Enum.LogType.WorkspaceEmployeeNotReturned; // 294
                    break;
                case 33: //Correct placement of the item
                    logType = Logs.Enum.LogType.CorrectDepositReturn; // 290
                    break;
                case 30: // Deposit collected
                case 34: // Correctly collecting the item
                    logType = Logs.Enum.LogType.CorrectDepositTake; // 291
                    break;
                case 11008:
                    logType = Logs.Enum.LogType.DeviceError; // 28
                    break;
                case 307: // Test
                    logType = Logs.Enum.LogType.Unknown; // 45
                    break;
                case 234: // Connected 
                case 308: // Connected
                    logType = Logs.Enum.LogType.ConnectionEstablished; // 3
                    break;
                case 233: //Device restarted or does not answer
                case 310: // DeviceDisconnected connection lost
                    logType = Logs.Enum.LogType.ConnectionLost; // 4
                    break;
                case 312: // UserPasswordChange
                case 313: // PIN Change
                case 318: // CardModified
                    logType = Logs.Enum.LogType.PinChanged; // 62
                    break;
                case 314: // unblocked
                case 322: // unlocked
                    logType = Logs.Enum.LogType.CardUnblocked; // 184
                    break;
                case 100: // Attempt to open using wrong card
                case 101: //Attempt to open beyond certain period of time
                case 106: // Attempt to open without admitted keys
                case 109: // Attempt to open having account blocked
                case 110: // Attempt to open after given period of time
                case 111: // Attempt of booked key collecting
                case 212: // Attempt of authorization without admitted lockers
                case 213: // Lack of door opening
                case 224: // Incorrect internal lock input attempt
                case 225: // Incorrect external lock output attempt
                case 226: // Attempt to exit without returned keys
                case 11011:
                    logType = Logs.Enum.LogType.AccessCardIncorrectNotRecognized; // 55
                    break;
                case 209: // Beginning of short circuit in hole
                case 216: // Emergency power transition
                case 218: // Temporary key ring contact loss
                case 221: // LowBatteryLevel
                case 229: // Fault of battery
                case 231: // Fault of battery
                case 238: // Power supply temperature increased
                    logType = Logs.Enum.LogType.DeviceFail; // 29
                    break;
                case 210: // The end of short circuit in hole
                case 217: //  Mains power transition
                case 219: // Restoring key ring connection
                case 230: // Battery ok
                case 239: //The temperature of the power supply is normal
                    logType = Logs.Enum.LogType.DeviceFailRestore; //30
                    break;
                case 232:
                    logType = Logs.Enum.LogType.LowBattery; // 112
                    break;
                case 301: // Start of the equipment
                    logType = Logs.Enum.LogType.SaikDeviceOn; //69
                    break;
                case 302: // Stop of the equipment
                    logType = Logs.Enum.LogType.OnSiteAlarmClose;// 70
                    break;
                case 311:
                    logType = Logs.Enum.LogType.SettingChanged; // 152
                    break;
                case 11007:
                    logType = Logs.Enum.LogType.Alarm; // 26
                    break;
                case 1000:
                case 1003:
                case 1004:
                    logType = Logs.Enum.LogType.DeviceAlarmBurglary; // 154
                    break;


                // Reached only for codes not listed above; without an event type the result stays
                // None.
                default:

                    if (eventType != null)
                    {
                        if (eventType.AlarmType == 5)
                        {
                            logType = Logs.Enum.LogType.Alarm;
                        }
                        else
                        if (eventType.AlarmType == 4)
                        {
                            logType = Logs.Enum.LogType.AlarmSoft;
                        }
                    }
                    break;
            }                

            return logType;
        }

        /// <summary>
        /// Returns the translated text for an event code. Each case looks up a fixed English key in
        /// the translation dictionary. An unknown code gives the translated word for "Event"
        /// followed by ": " and the number, for example "Event: 9999" with the first word
        /// translated.
        /// </summary>
        private string getEventDescription(int type)
        {
            string s = "";

            switch (type)
            {
                case 1:
                    s = Translation.dictionary.Instance["Cabinet opening"];
                    break;
                case 2:
                    s = Translation.dictionary.Instance["Correct key collecting"];
                    break;
                case 3:
                    s = Translation.dictionary.Instance["Correct key return"];
                    break;
                case 1024:
                    s = Translation.dictionary.Instance["Return of item without identification"];
                    break;
                case 4:
                    s = Translation.dictionary.Instance["Cabinet closure"];
                    break;
                case 1025:
                    s = Translation.dictionary.Instance["Holding of the retrieved key"];
                    break;
                case 5:
                    s = Translation.dictionary.Instance["Putting card to reader"];
                    break;
                case 1026:
                    s = Translation.dictionary.Instance["Detachment from the wall"];
                    break;
                case 7:
                    s = Translation.dictionary.Instance["Authorization in cabinet"];
                    break;
                case 8:
                    s = Translation.dictionary.Instance["Locker opening"];
                    break;
                case 9:
                    s = Translation.dictionary.Instance["Locker closure"];
                    break;
                case 10:
                    s = Translation.dictionary.Instance["Vehicle refueling"];
                    break;
                case 11:
                    s = Translation.dictionary.Instance["Business entrance"];
                    break;
                case 12:
                    s = Translation.dictionary.Instance["Private entrance"];
                    break;
                case 13:
                    s = Translation.dictionary.Instance["Staff exit"];
                    break;
                case 14:
                    s = Translation.dictionary.Instance["Private exit"];
                    break;
                case 15:
                    s = Translation.dictionary.Instance["Door opening"];
                    break;
                case 16:
                    s = Translation.dictionary.Instance["Door closure"];
                    break;
                case 17:
                    s = Translation.dictionary.Instance["Bolt release"];
                    break;
                case 18:
                    s = Translation.dictionary.Instance["Correct input"];
                    break;
                case 19:
                    s = Translation.dictionary.Instance["Correct output"];
                    break;
                case 20:
                    s = Translation.dictionary.Instance["The end of operation"];
                    break;
                case 23:
                    s = Translation.dictionary.Instance["Start of work"];
                    break;
                case 24:
                    s = Translation.dictionary.Instance["End of work"];
                    break;
                case 25:
                    s = Translation.dictionary.Instance["Entrance"];
                    break;
                case 26:
                    s = Translation.dictionary.Instance["Exit"];
                    break;
                case 27:
                    s = Translation.dictionary.Instance["Read before return"];
                    break;
                case 28:
                    s = Translation.dictionary.Instance["Read after collect"];
                    break;
                case 29:
                    s = Translation.dictionary.Instance["Correct deposit weight"];
                    break;
                case 30:
                    s = Translation.dictionary.Instance["Deposit collected"];
                    break;
                case 31:
                    s = Translation.dictionary.Instance["Start washing"];
                    break;
                case 32:
                    s = Translation.dictionary.Instance["Stop washing"];
                    break;
                case 33:
                    s = Translation.dictionary.Instance["Correct placement of the item"];
                    break;
                case 34:
                    s = Translation.dictionary.Instance["Correctly collecting the item"];
                    break;
                case 35:
                    s = Translation.dictionary.Instance["Retrieve a valid key"];
                    break;
                case 36:
                    s = Translation.dictionary.Instance["Return of important key"];
                    break;
                case 37:
                    s = Translation.dictionary.Instance["Keychain key return"];
                    break;
                case 38:
                    s = Translation.dictionary.Instance["Return of passed key"];
                    break;
                case 39:
                    s = Translation.dictionary.Instance["Collecting handing over the key"];
                    break;
                case 40:
                    s = Translation.dictionary.Instance["All keys returned"];
                    break;
                case 11011:
                    s = Translation.dictionary.Instance["No authorization"];

                    break;
                case 41:
                    s = Translation.dictionary.Instance["Exit for a break"];
                    break;
                case 11009:
                    s = Translation.dictionary.Instance["Card reading"];

                    break;
                case 42:
                    s = Translation.dictionary.Instance["Return from a break"];
                    break;
                case 11008:
                    s = Translation.dictionary.Instance["Turn off alarm in bathroom"];
                    break;
                case 43:
                    s = Translation.dictionary.Instance["Output"];
                    break;
                case 301:
                    s = Translation.dictionary.Instance["Start of the equipment"];
                    break;
                case 44:
                    s = Translation.dictionary.Instance["Input"];

                    break;
                case 303:
                    s = Translation.dictionary.Instance["Logging"];

                    break;
                case 11013:
                    s = Translation.dictionary.Instance["Not disturb"];
                    break;
                case 302:
                    s = Translation.dictionary.Instance["Stop of the equipment"];
                    break;
                case 304:
                    s = Translation.dictionary.Instance["Logout"];
                    break;
                case 307:
                    s = Translation.dictionary.Instance["Test"];
                    break;
                case 308:
                    s = Translation.dictionary.Instance["Connected"];
                    break;
                case 311:
                    s = Translation.dictionary.Instance["ConfigurationChanged"];
                    break;
                case 310:
                    s = Translation.dictionary.Instance["DeviceDisconnected"];
                    break;
                case 313:
                    s = Translation.dictionary.Instance["PIN Change"];
                    break;
                case 312:
                    s = Translation.dictionary.Instance["UserPasswordChange"];
                    break;
                case 315:
                    s = Translation.dictionary.Instance["Connected"];
                    break;
                case 314:
                    s = Translation.dictionary.Instance["unblocked"];
                    break;
                case 317:
                    s = Translation.dictionary.Instance["BackupCreating"];
                    break;
                case 316:
                    s = Translation.dictionary.Instance["ConnectionLost"];
                    break;
                case 319:
                    s = Translation.dictionary.Instance["BackupCreatedError"];
                    break;
                case 318:
                    s = Translation.dictionary.Instance["CardModified"];
                    break;
                case 321:
                    s = Translation.dictionary.Instance["Exceeding the weight of the deposit"];
                    break;
                case 320:
                    s = Translation.dictionary.Instance["Tare weight storage"];
                    break;
                case 323:
                    s = Translation.dictionary.Instance["Disinfection"];
                    break;
                case 322:
                    s = Translation.dictionary.Instance["unblocked"];
                    break;
                case 324:
                    s = Translation.dictionary.Instance["The clipboard is unlock by administrator"];
                    break;
                case 100:
                    s = Translation.dictionary.Instance["Attempt to open using wrong card"];
                    break;
                case 101:
                    s = Translation.dictionary.Instance["Attempt to open beyond certain period of time"];
                    break;
                case 102:
                    s = Translation.dictionary.Instance["Too long opening"];
                    break;
                case 103:
                    s = Translation.dictionary.Instance["Closure after too long opening"];
                    break;
                case 104:
                    s = Translation.dictionary.Instance["Opening beyond given period of time"];
                    break;
                case 106:
                    s = Translation.dictionary.Instance["Attempt to open without admitted keys"];
                    break;
                case 107:
                    s = Translation.dictionary.Instance["Closure after wrong opening"];
                    break;
                case 109:
                    s = Translation.dictionary.Instance["Attempt to open having account blocked"];
                    break;
                case 110:
                    s = Translation.dictionary.Instance["Attempt to open after given period of time"];
                    break;
                case 111:
                    s = Translation.dictionary.Instance["Attempt of booked key collecting"];
                    break;
                case 112:
                    s = Translation.dictionary.Instance["No places"];
                    break;
                case 113:
                    s = Translation.dictionary.Instance["Pressing normal button"];
                    break;
                case 114:
                    s = Translation.dictionary.Instance["Locker opened for too long"];
                    break;
                case 5003:
                    s = Translation.dictionary.Instance["Cancel key release"];
                    break;
                case 5001:
                    s = Translation.dictionary.Instance["Remote key issue"];
                    break;
                case 4003:
                    s = Translation.dictionary.Instance["Remote voice message"];
                    break;
                case 4002:
                    s = Translation.dictionary.Instance["Remote key release allowed"];
                    break;
                case 4001:
                    s = Translation.dictionary.Instance["Remote cabinet opening"];
                    break;
                case 200:
                    s = Translation.dictionary.Instance["Key return to improper cabinet"];
                    break;
                case 201:
                    s = Translation.dictionary.Instance["Key collecting from wrong cabinet"];
                    break;
                case 202:
                    s = Translation.dictionary.Instance["Exceeded time of key return"];
                    break;
                case 203:
                    s = Translation.dictionary.Instance["Attempt of key return by different person"];
                    break;
                case 12002:
                    s = Translation.dictionary.Instance["The result from the breathalyzer-intoxicated"];
                    break;
                case 204:
                    s = Translation.dictionary.Instance["Return of unknown key"];
                    break;
                case 205:
                    s = Translation.dictionary.Instance["Unknown key collecting"];
                    break;
                case 12003:
                    s = Translation.dictionary.Instance["Please start blowing into the breathalyzer"];
                    break;
                case 206:
                    s = Translation.dictionary.Instance["Attempt of key return to different cabinet"];
                    break;
                case 12000:
                    s = Translation.dictionary.Instance["The result from  the breathalyzer-sober"];
                    break;
                case 12001:
                    s = Translation.dictionary.Instance["The result from the breathalyzer-after consumption"];
                    break;
                case 207:
                    s = Translation.dictionary.Instance["Key return by other authorized user"];
                    break;
                case 209:
                    s = Translation.dictionary.Instance["Beginning of short circuit in hole"];
                    break;
                case 210:
                    s = Translation.dictionary.Instance["The end of short circuit in hole"];
                    break;
                case 11000:
                    s = Translation.dictionary.Instance["Card inserted"];
                    break;
                case 211:
                    s = Translation.dictionary.Instance["Key collecting after given period of time"];
                    break;
                case 11001:
                    s = Translation.dictionary.Instance["Card taken out"];
                    break;
                case 212:
                    s = Translation.dictionary.Instance["Attempt of authorization without admitted lockers"];
                    break;
                case 11006:
                    s = Translation.dictionary.Instance["Closing window"];
                    break;
                case 11007:
                    s = Translation.dictionary.Instance["Turn on alarm on bathroom"];
                    break;
                case 213:
                    s = Translation.dictionary.Instance["Lack of door opening"];
                    break;
                case 214:
                    s = Translation.dictionary.Instance["Beginning of hole reading error"];
                    break;
                case 215:
                    s = Translation.dictionary.Instance["The end of reading errors in hole"];
                    break;
                case 11005:
                    s = Translation.dictionary.Instance["Opening window"];
                    break;
                case 216:
                    s = Translation.dictionary.Instance["Emergency power transition"];
                    break;
                case 217:
                    s = Translation.dictionary.Instance["Mains power transition"];
                    break;
                case 218:
                    s = Translation.dictionary.Instance["Temporary key ring contact loss"];
                    break;
                case 219:
                    s = Translation.dictionary.Instance["Restoring key ring connection"];
                    break;
                case 220:
                    s = Translation.dictionary.Instance["Remotely released key collecting"];
                    break;
                case 221:
                    s = Translation.dictionary.Instance["LowBatteryLeve"];
                    break;
                case 222:
                    s = Translation.dictionary.Instance["Remotely unlocked locker opening"];
                    break;
                case 223:
                    s = Translation.dictionary.Instance["Key return to improper slot"];
                    break;
                case 224:
                    s = Translation.dictionary.Instance["Incorrect internal lock input attempt"];
                    break;
                case 225:
                    s = Translation.dictionary.Instance["Incorrect external lock output attempt"];
                    break;
                case 226:
                    s = Translation.dictionary.Instance["Attempt to exit without returned keys"];
                    break;
                case 227:
                    s = Translation.dictionary.Instance["Pressing emergency button"];
                    break;
                case 228:
                    s = Translation.dictionary.Instance["Disconnecting  emergency button"];
                    break;
                case 229:
                    s = Translation.dictionary.Instance["Fault of battery"];
                    break;
                case 230:
                    s = Translation.dictionary.Instance["Battery ok"];
                    break;
                case 231:
                    s = Translation.dictionary.Instance["Fault of battery"];
                    break;

                case 1003:
                    s = Translation.dictionary.Instance["Side door opening"];
                    break;

                case 232:
                    s = Translation.dictionary.Instance["Low battery level"];
                    break;
                case 1002:
                    s = Translation.dictionary.Instance["Key return without identification"];
                    break;
                case 233:
                    s = Translation.dictionary.Instance["Device restarted or does not answer"];
                    break;
                case 1001:
                    s = Translation.dictionary.Instance["Key collecting without identification"];
                    break;
                case 234:
                    s = Translation.dictionary.Instance["Device is connected"];
                    break;
                case 1000:
                    s = Translation.dictionary.Instance["Opening without authorization"];
                    break;
                case 235:
                    s = Translation.dictionary.Instance["Key return shortly after collection"];
                    break;
                case 1007:
                    s = Translation.dictionary.Instance["Non-admitted key return"];
                    break;
                case 237:
                    s = Translation.dictionary.Instance["Return of an incomplete locker"];
                    break;
                case 1006:
                    s = Translation.dictionary.Instance["Wrong pin entered too many times"];
                    break;
                case 1005:
                    s = Translation.dictionary.Instance["Non-admitted key collecting"];
                    break;
                case 238:
                    s = Translation.dictionary.Instance["Power supply temperature increased"];
                    break;
                case 1004:
                    s = Translation.dictionary.Instance["Glass break"];
                    break;
                case 239:
                    s = Translation.dictionary.Instance["The temperature of the power supply is normal"];
                    break;
                case 1011:
                    s = Translation.dictionary.Instance["Side door closure"];
                    break;
                case 1010:
                    s = Translation.dictionary.Instance["No key return under admitted access time"];
                    break;
                case 1009:
                    s = Translation.dictionary.Instance["Attempt of non-admitted key return"];
                    break;
                case 1008:
                    s = Translation.dictionary.Instance["Emergency keys collecting"];
                    break;
                case 1015:
                    s = Translation.dictionary.Instance["The end of work under compulsion"];
                    break;
                case 1014:
                    s = Translation.dictionary.Instance["Work under compulsion transition"];
                    break;
                case 1013:
                    s = Translation.dictionary.Instance["Locker opening without identification"];
                    break;
                case 1012:
                    s = Translation.dictionary.Instance["Locker closure without identification"];
                    break;
                case 1019:
                    s = Translation.dictionary.Instance["Return of an unknown deposit without identification"];
                    break;
                case 1018:
                    s = Translation.dictionary.Instance["Incorrect weight of deposit"];
                    break;
                case 1017:
                    s = Translation.dictionary.Instance["Deactivation of the fire alarm input"];
                    break;
                case 1016:
                    s = Translation.dictionary.Instance["Activation of fire alarm input"];
                    break;
                case 1023:
                    s = Translation.dictionary.Instance["Picking up the item without identification"];
                    break;
                case 1021:
                    s = Translation.dictionary.Instance["Deposit collected without identification"];
                    break;
                case 1020:
                    s = Translation.dictionary.Instance["Unidentified deposit collected"];
                    break;

                default:
                    // Unknown codes still get a readable description, so AddEvent can log them
                    // when an event type maps them to a log type.
                    s = Translation.dictionary.Instance["Event"] + ": " + type.ToString();
                    break;
            }

            return s;
        }

        /// <summary>
        /// Turns one server event into application logs. It picks the local object the event refers
        /// to, builds the description and routes by log type. Alarms add an Alarm log and set the
        /// alarmProgram state, DeviceFail adds a Damage log, card and key events add access-card
        /// logs, and the rest add device logs. An event whose log type is None only reaches the
        /// file log at the end.
        /// </summary>
        private void AddEvent(SaikJsonEventItem eventitem)
        {
            SaikEventType eventType = null;
            // Defaults are loaded only when the list is null; an empty list is left as it is, and
            // the lookup below then finds nothing.
            if (EventTypes == null)
            {
                FillDefaultEventTypes();
            }

            if (EventTypes != null)
            {
                // The first type with the same code decides the branch below; when none is found
                // the simpler branch is used.
                eventType = this.EventTypes.Where(x => x.EventType == eventitem.EventType).FirstOrDefault();
            }


            AppObject element = null;
            // A device id together with a key id selects the key child, a device id alone selects
            // the device, and neither selects this server. A lookup that finds nothing leaves
            // element null. The code below, including AddCardLog, then logs against this server.
            if (eventitem.DeviceId != 0 && eventitem.KeyId != 0)
            {
                // The child is cast to AppObject; a child type that is not an AppObject also
                // leaves element null.
                element = FindSaikDeviceChild(eventitem.DeviceId, eventitem.KeyId) as AppObject;
            }
            else if (eventitem.DeviceId != 0)
            {
                element = FindSaikDevice(eventitem.DeviceId);
            }
            else
            {
                element = this;                
            }

            // Example: code 3 with the server description "slot 4" gives the translated "Correct
            // key return" followed by ". slot 4".
            string description = getEventDescription(eventitem.EventType);

            if (!string.IsNullOrEmpty(eventitem.Description))
            {
                description = description + ". " + eventitem.Description;
            }

            if (eventType != null)
            {
                LogType logType = GetLogType(eventitem, eventType);
                if (logType != LogType.None)
                {
                    // The alarm path is taken when the code is in IsCriticalAlarm, the type has
                    // AlarmType 5, or the event maps to Alarm or DeviceAlarmBurglary. Example:
                    // code 1016 maps to DeviceStateChanged but is in IsCriticalAlarm, so it
                    // becomes an Alarm log of type DeviceStateChanged and sets alarmProgram.
                    if (IsCriticalAlarm(eventitem) || eventType.AlarmType == 5 || logType == LogType.Alarm || logType == LogType.DeviceAlarmBurglary)
                    {
                        if (eventitem.EmployeeId != 0)
                        {
                            // With an employee attached, a separate
                            // AccessCardIncorrectNotRecognized card log is added before the alarm,
                            // whatever the event's own log type is.
                            AddCardLog(eventitem.EmployeeId,  element == null ? this : element, Logs.Enum.LogType.AccessCardIncorrectNotRecognized, description, GetDateTime(eventitem));
                        }
                        Kernel.Instance.AddLog(new Alarm(logType, element == null? this : element, element == null ? Name : element.Name, description, GetDateTime(eventitem)));
                        // The alarmProgram state is set on the element the event referred to, or
                        // on this server.
                        Kernel.Instance.SetState(element == null ? this : element, State.alarmProgram, true);
                    }
                    else if (logType == LogType.DeviceFail)
                    {
                        // Non-alarm failures become Damage entries rather than device logs.
                        Kernel.Instance.AddLog(new Damage(logType, element == null ? this : element, element == null ? Name : element.Name, description, GetDateTime(eventitem)));
                    }
                    else if (logType == LogType.Lock || logType == LogType.AccessCardRecognized || logType == LogType.AccessCardIncorrectNotRecognized
                        || logType == LogType.KeyCollectionCorrect || logType == LogType.KeyReturnCorrect || logType == LogType.KeyReturnIncorrect
                        || logType == LogType.Authorization)
                    {
                        // These types always go to the card log, even when EmployeeId is 0;
                        // AddCardLog then looks up employee 0 and usually records no person.
                        AddCardLog(eventitem.EmployeeId, element, logType, description, GetDateTime(eventitem));
                    }
                    else
                    {
                        // Other types are logged against the person when one is given, otherwise
                        // as a device log.
                        if (eventitem.EmployeeId != 0)
                        {                            
                            AddCardLog(eventitem.EmployeeId, element, logType, description, GetDateTime(eventitem));
                        }
                        else
                        {
                            Kernel.Instance.AddLog(new DeviceLog(logType, element == null ? this : element, element == null ? Name : element.Name, description, GetDateTime(eventitem), true));

                        }
                    }                    
                }
            }
            else
            {
                // Without a known event type there is no IsCriticalAlarm check: only Alarm raises
                // an alarm. An employee event adds a card log in addition to, not instead of, the
                // damage, alarm or device log below.
                var logType = GetLogType(eventitem,null);
                if (logType != LogType.None)
                {
                    if (eventitem.EmployeeId != 0)
                    {
                        AddCardLog(eventitem.EmployeeId, element == null ? this : element, logType, description, GetDateTime(eventitem));
                    }
                    if (logType == LogType.DeviceFail)
                    {
                        Kernel.Instance.AddLog(new Damage(logType, element == null ? this : element, element == null ? Name : element.Name, description, GetDateTime(eventitem)));
                    }
                    else
                    if (logType == LogType.Alarm)
                    {
                                             
                        Kernel.Instance.AddLog(new Alarm(logType, element == null ? this : element, element == null ? Name : element.Name, description, GetDateTime(eventitem)));
                        Kernel.Instance.SetState(element == null ? this : element, State.alarmProgram, true);
                    }
                    else
                    {
                        Kernel.Instance.AddLog(new DeviceLog(logType, element == null ? this : element, element == null ? Name : element.Name, description, GetDateTime(eventitem), true));
                    }                    
                }
            }

            // Every fetched event reaches this server's file log, including events that produced
            // no application log.
            LogsTools.AddLogToFile("Saik event " + eventitem.ToString(), Name, false);
        }

        /// <summary>
        /// Event polling loop, one pass every 5000 ms plus request time. Each pass asks for events
        /// from LastEventDate up to now. It ends when activeThreads is cleared or no login is
        /// present. Unlike the state loop, it never disconnects on errors; it prints them and tries
        /// again.
        /// </summary>
        private void AskForEvents()
        {
            while (activeThreads)
            {
                // Local copy, so the token used for this request is not affected if Disconnect
                // clears loginResp at the same moment.
                var login = loginResp;
                // A missing login ends the thread; only a new ForceConnect starts another one.
                if (login == null) { break; }
                DateTime windowEnd = DateTime.Now;
                var resp = Communication.GetEvents(login.Token, LastEventDate, windowEnd);
                if (resp != null)
                {
                    if (!resp.HasError)
                    {
                        if (resp.ResultData != null)
                        {
                            if (resp.ResultData.Count > 0)
                            {
                                Console.WriteLine(DateTime.Now.ToString() + " events count " + resp.ResultData.Count.ToString());
                            }
                            // Checked once before the batch; a batch that has started is processed
                            // to its end.
                            if (!activeThreads) { break; }
                            foreach (SaikJsonEventItem eventitem in resp.ResultData)
                            {
                                Console.WriteLine("event " + eventitem.ToString());
                                AddEvent(eventitem);
                                // The start of the window is set to the end of the requested
                                // window after each event, not to the event's own timestamp, so
                                // events that arrive during processing are fetched by the next
                                // poll.
                                LastEventDate = windowEnd;
                            }
                        }
                    }
                    else
                    {
                        // Errors go to the console only; the window start is unchanged, so the
                        // next pass asks for the same span again.
                        Console.WriteLine(DateTime.Now.ToString() + " events error " + resp.ErrorMessage);
                    }
                }
                else
                {
                    Console.WriteLine(DateTime.Now.ToString() + " events error null");
                }
                // When a pass returns no events, LastEventDate is not moved, so the next window
                // starts at the same point and covers a longer span.
                Thread.Sleep(5000);
            }
        }

        /// <summary>
        /// Replaces EventTypes with a built-in table, used when the server's list cannot be loaded.
        /// Each entry passes alarm type, applies-to value, event code and optionally a has-photo
        /// flag, in the same order ActualiseEventTypes uses for server data. Names are then filled
        /// from getEventDescription, so they follow the current translation.
        /// </summary>
        private void FillDefaultEventTypes()
        {
            if (EventTypes == null)
            {
                EventTypes = new List<SaikEventType>();
            }
            // Clearing first means repeated calls do not pile up entries.
            EventTypes.Clear();
            
            // Entries with alarm type 5 become alarms in AddEvent, and unlisted codes with alarm
            // type 4 map to AlarmSoft through GetLogType.
            EventTypes.Add(new SaikEventType(1, 4, 1,true));
            EventTypes.Add(new SaikEventType(1, 1, 2));
            EventTypes.Add(new SaikEventType(1, 2, 3));
            EventTypes.Add(new SaikEventType(5, 2, 1024));
            EventTypes.Add(new SaikEventType(1, 5, 4));
            EventTypes.Add(new SaikEventType(5, 15, 1025));
            EventTypes.Add(new SaikEventType(1, 13, 5));
            EventTypes.Add(new SaikEventType(5, 15, 1026,true));
            EventTypes.Add(new SaikEventType(1, 13, 7,true));
            EventTypes.Add(new SaikEventType(1, 9, 8,true));
            EventTypes.Add(new SaikEventType(1, 8, 9, true));
            EventTypes.Add(new SaikEventType(1, 15, 10));
            EventTypes.Add(new SaikEventType(1, 14, 11, true));
            EventTypes.Add(new SaikEventType(1, 14, 12, true));
            EventTypes.Add(new SaikEventType(1, 14, 13, true));
            EventTypes.Add(new SaikEventType(1, 14, 14, true));

            EventTypes.Add(new SaikEventType(1, 4, 15)); 
            EventTypes.Add(new SaikEventType(1, 5, 16)); 
            EventTypes.Add(new SaikEventType(1, 13, 17));
            EventTypes.Add(new SaikEventType(1, 10, 18));
            EventTypes.Add(new SaikEventType(1, 11, 19));
            EventTypes.Add(new SaikEventType(1, 15, 20));
            EventTypes.Add(new SaikEventType(1, 14, 23, true));
            EventTypes.Add(new SaikEventType(1, 14, 24, true));
            EventTypes.Add(new SaikEventType(1, 14, 25, true));
            EventTypes.Add(new SaikEventType(1, 14, 26, true));
            EventTypes.Add(new SaikEventType(4, 2, 27));
            EventTypes.Add(new SaikEventType(4, 1, 28));
            EventTypes.Add(new SaikEventType(1, 15, 29));
            EventTypes.Add(new SaikEventType(1, 15, 30));
            EventTypes.Add(new SaikEventType(1, 15, 31));
            EventTypes.Add(new SaikEventType(1, 15, 32));
            EventTypes.Add(new SaikEventType(1, 2, 33));             
            EventTypes.Add(new SaikEventType(1, 1, 34));
            EventTypes.Add(new SaikEventType(1, 1, 35));
            EventTypes.Add(new SaikEventType(1, 2, 36));
            EventTypes.Add(new SaikEventType(1, 2, 37));
            EventTypes.Add(new SaikEventType(1, 2, 38));
            EventTypes.Add(new SaikEventType(1, 1, 39));
            EventTypes.Add(new SaikEventType(1, 15, 40));

            EventTypes.Add(new SaikEventType(5, 15, 11011,false));
            EventTypes.Add(new SaikEventType(1, 14, 41, true));
            EventTypes.Add(new SaikEventType(1, 15, 11009));
            EventTypes.Add(new SaikEventType(1, 14, 42, true));
            EventTypes.Add(new SaikEventType(4, 15, 11008));
            EventTypes.Add(new SaikEventType(1, 17, 43));
            EventTypes.Add(new SaikEventType(3, 15, 301));
            EventTypes.Add(new SaikEventType(1, 17, 44));
            EventTypes.Add(new SaikEventType(3, 15, 303));
            EventTypes.Add(new SaikEventType(1, 15, 11013));
            EventTypes.Add(new SaikEventType(3, 15, 302));
            EventTypes.Add(new SaikEventType(3, 15, 304));
            EventTypes.Add(new SaikEventType(3, 15, 307, true));
            EventTypes.Add(new SaikEventType(3, 12, 308));
            EventTypes.Add(new SaikEventType(3, 15, 311));
            EventTypes.Add(new SaikEventType(3, 12, 310));
            EventTypes.Add(new SaikEventType(3, 15, 313));
            EventTypes.Add(new SaikEventType(3, 15, 312));
            EventTypes.Add(new SaikEventType(3, 15, 315));
            EventTypes.Add(new SaikEventType(3, 2, 314));
            EventTypes.Add(new SaikEventType(3, 15, 317));
            EventTypes.Add(new SaikEventType(3, 15, 316));
            EventTypes.Add(new SaikEventType(3, 15, 319));
            EventTypes.Add(new SaikEventType(3, 15, 318));
            EventTypes.Add(new SaikEventType(3, 15, 321));
            EventTypes.Add(new SaikEventType(3, 15, 320));
            EventTypes.Add(new SaikEventType(1, 15, 323));
            EventTypes.Add(new SaikEventType(3, 8, 322));
            EventTypes.Add(new SaikEventType(3, 15, 324));
            EventTypes.Add(new SaikEventType(4, 13, 100,true));
            EventTypes.Add(new SaikEventType(4, 6, 101,true));
            EventTypes.Add(new SaikEventType(4, 4, 102)); 
            EventTypes.Add(new SaikEventType(4, 5, 103));
            EventTypes.Add(new SaikEventType(4, 4, 104,true));
            EventTypes.Add(new SaikEventType(4, 6, 106,true));
            EventTypes.Add(new SaikEventType(4, 5, 107,true));
            EventTypes.Add(new SaikEventType(4, 6, 109,true));
            EventTypes.Add(new SaikEventType(4, 6, 110,true));            
            EventTypes.Add(new SaikEventType(4, 15, 111));
            EventTypes.Add(new SaikEventType(4, 15, 112));
            EventTypes.Add(new SaikEventType(4, 15, 113));
            EventTypes.Add(new SaikEventType(5,15,114,false));
            EventTypes.Add(new SaikEventType(5, 15, 5003, false));
            EventTypes.Add(new SaikEventType(5, 15, 5001, false));
            EventTypes.Add(new SaikEventType(5, 15, 4003, false));
            EventTypes.Add(new SaikEventType(5, 3, 4002, false));
            EventTypes.Add(new SaikEventType(5, 4, 4001, false));
            EventTypes.Add(new SaikEventType(4, 2, 200));
            EventTypes.Add(new SaikEventType(4, 1, 201));
            EventTypes.Add(new SaikEventType(4, 2, 202, true));
            EventTypes.Add(new SaikEventType(4, 3, 203));
            EventTypes.Add(new SaikEventType(5, 15, 12002));
            EventTypes.Add(new SaikEventType(4, 2, 204, true));
            EventTypes.Add(new SaikEventType(4, 1, 205, true));
            EventTypes.Add(new SaikEventType(1, 15, 12003, true));
            EventTypes.Add(new SaikEventType(4, 3, 206));
            EventTypes.Add(new SaikEventType(1, 15, 12000));
            EventTypes.Add(new SaikEventType(4, 15, 12001));
            EventTypes.Add(new SaikEventType(4, 2, 207));
            EventTypes.Add(new SaikEventType(4, 3, 209));
            EventTypes.Add(new SaikEventType(4, 3, 210));
            EventTypes.Add(new SaikEventType(1, 15, 11000));
            EventTypes.Add(new SaikEventType(4, 1, 211));
            EventTypes.Add(new SaikEventType(1, 15, 11001));
            EventTypes.Add(new SaikEventType(4, 13, 212,true));
            EventTypes.Add(new SaikEventType(1, 15, 11006));
            EventTypes.Add(new SaikEventType(5, 15, 11007));
            EventTypes.Add(new SaikEventType(4, 5, 213, true));
            EventTypes.Add(new SaikEventType(4, 15, 214));
            EventTypes.Add(new SaikEventType(4, 15, 215));
            EventTypes.Add(new SaikEventType(1, 15, 11005));
            EventTypes.Add(new SaikEventType(4, 7, 216));
            EventTypes.Add(new SaikEventType(4, 7, 217));
            EventTypes.Add(new SaikEventType(4, 1, 218));
            EventTypes.Add(new SaikEventType(4, 2, 219));
            EventTypes.Add(new SaikEventType(4, 1, 220));
            EventTypes.Add(new SaikEventType(4, 7, 221));
            EventTypes.Add(new SaikEventType(4, 9, 222));           
            EventTypes.Add(new SaikEventType(4, 2, 223));
            EventTypes.Add(new SaikEventType(4, 15, 224));
            EventTypes.Add(new SaikEventType(4, 15, 225));
            EventTypes.Add(new SaikEventType(4, 15, 226));
            EventTypes.Add(new SaikEventType(4, 15, 227));
            EventTypes.Add(new SaikEventType(4, 15, 228));
            EventTypes.Add(new SaikEventType(4, 15, 229));
            EventTypes.Add(new SaikEventType(4, 15, 230));
            EventTypes.Add(new SaikEventType(4, 15, 231));
            EventTypes.Add(new SaikEventType(5, 4, 1003, false));
            EventTypes.Add(new SaikEventType(4, 15, 232));
            EventTypes.Add(new SaikEventType(5, 2, 1002,true));
            EventTypes.Add(new SaikEventType(4, 15, 233));
            EventTypes.Add(new SaikEventType(5, 1, 1001, true));
            EventTypes.Add(new SaikEventType(4, 15, 234));
            EventTypes.Add(new SaikEventType(5, 4, 1000, true));
            EventTypes.Add(new SaikEventType(4, 2, 235));
            EventTypes.Add(new SaikEventType(5, 2, 1007, true));
            EventTypes.Add(new SaikEventType(5, 15, 237));
            EventTypes.Add(new SaikEventType(5, 13, 1006, true));
            EventTypes.Add(new SaikEventType(5, 1, 1005, true));
            EventTypes.Add(new SaikEventType(4, 15, 238));
            EventTypes.Add(new SaikEventType(5, 4, 1004, true));
            EventTypes.Add(new SaikEventType(4, 15, 239));
            EventTypes.Add(new SaikEventType(5, 5, 1011, false));
            EventTypes.Add(new SaikEventType(5, 1, 1010));
            EventTypes.Add(new SaikEventType(5, 3, 1009));
            EventTypes.Add(new SaikEventType(5, 15, 1008));
            EventTypes.Add(new SaikEventType(5, 15, 1015, true));
            EventTypes.Add(new SaikEventType(5, 15, 1014, true));           
            EventTypes.Add(new SaikEventType(5, 9, 1013, true));
            EventTypes.Add(new SaikEventType(5, 8, 1012, true));
            EventTypes.Add(new SaikEventType(5, 15, 1019));
            EventTypes.Add(new SaikEventType(5, 15, 1018));
            EventTypes.Add(new SaikEventType(5, 15, 1017));
            EventTypes.Add(new SaikEventType(5, 15, 1016));
            EventTypes.Add(new SaikEventType(5, 1, 1023));
            EventTypes.Add(new SaikEventType(5, 15, 1021));
            EventTypes.Add(new SaikEventType(5, 15, 1020));

            foreach (SaikEventType ev in EventTypes)
            {
                // Names come from getEventDescription, so a code it does not list gets the generic
                // "Event: code" text.
                ev.Name = getEventDescription(ev.EventType);
            }
        }

        /// <summary>
        /// Re-reads key permissions and device properties from the server into matching local
        /// objects. Keys are matched by KeyId and updated through FillPermissions; devices are
        /// matched by DeviceId through FillProperties. Server entries with no local match are
        /// ignored, and a failed key read does not stop the device read. Exceptions go to the file
        /// log.
        /// </summary>
        private void ActualiseConf()
        {
            try
            {
                List<ISaikDeviceChild> saikChildren = new List<ISaikDeviceChild>();
                List<SaikDevice> saikDevices = new List<SaikDevice>();
                string errs = "";
                List<SaikJsonKeyItem> list = new List<SaikJsonKeyItem>();
                // Key permissions are applied only when the key read succeeded.
                if (GetKeysFromApi(ref list, out errs))
                {
                    saikChildren = GetCurrentSaikElements(Id).OfType<ISaikDeviceChild>().ToList();
                    if (saikChildren != null)
                    {
                        foreach (var jsonKey in list)
                        {
                            // First local child with the same KeyId wins when several share it.
                            var found = saikChildren.Where(x => x.KeyId == jsonKey.KeyId).FirstOrDefault();
                            if (found != null)
                            {
                                found.FillPermissions(jsonKey);
                            }
                        }
                    }
                }

                

                if (Communication != null)
                {
                    if (loginResp != null)
                    {
                        // The device read has its own client and login checks and adds a
                        // NetworkError device log when either is missing.
                        var resp = Communication.GetDevices(loginResp.Token);
                        if (resp != null)
                        {
                            if (!resp.HasError)
                            {
                                saikDevices = GetCurrentSaikElements(Id).OfType<SaikDevice>().ToList();
                                if (saikDevices != null)
                                {
                                    foreach (var deviceJson in resp.ResultData)
                                    {
                                        var found = saikDevices.Where(x => x.DeviceId == deviceJson.DeviceId).FirstOrDefault();
                                        if (found != null)
                                        {
                                            found.FillProperties(deviceJson);
                                        }
                                    }
                                }
                                LogsTools.AddLogToFile("ActualiseConf error", Name, false);
                            }
                            else
                            {
                                LogsTools.AddLogToFile("ActualiseConf error " + resp.ErrorMessage, Name, false);
                            }
                        }
                        
                    }
                    else
                    {
                        Kernel.Instance.AddLog(new DeviceLog(LogType.NetworkError, this, Name, Log.GetTypeDescription(Logs.Enum.LogType.LoginError), DateTime.Now, true));
                    }
                }
                else
                {
                    Kernel.Instance.AddLog(new DeviceLog(LogType.NetworkError, this, Name, Log.GetTypeDescription(Logs.Enum.LogType.LoginError), DateTime.Now, true));
                }




            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("SAIK ActualiseConf error:", ex);
            }           

        }

        /// <summary>
        /// Full connect sequence. It rebuilds the client and logs in. On a non-empty token it marks
        /// the connection, sets the device clock, starts the event window, loads event types and
        /// personnel, and finally starts the polling threads. Each failure goes through
        /// DisconnectCentral, which logs LoginError because firstConn is still true. Returns the
        /// base class's IsConnected.
        /// </summary>
        protected override bool ForceConnect()
        {
            try
            {                
                // Set before anything can fail, so DisconnectCentral reports a login error for
                // this attempt.
                firstConn = true;
                // A fresh client is built on every connect, picking up changed settings.
                InitializeCommunication();
              
                if (Communication != null)
                {
                    LogsTools.AddLogToFile("Communication initialized", Name, false);
                    var l_resp = Communication.Login(Login, DecryptedPassword);
                    if (l_resp != null)
                    {
                        if (!l_resp.HasError)
                        {
                            // Stored before the token check, so an empty token still leaves
                            // loginResp set until DisconnectCentral clears it.
                            loginResp = l_resp.ResultData;
                            if (loginResp != null)
                            {
                                if (!String.IsNullOrEmpty(loginResp.Token))
                                {
                                    // Cleared only after a usable token, so later disconnects are
                                    // logged as connection loss.
                                    firstConn = false;
                                    Console.WriteLine("token " + loginResp.Token);
                                    AddLogAndSetDeviceState(Logs.Enum.LogType.ConnectionEstablished, null);
                                    LogsTools.AddLogToFile("Logged", Name, false);
                                    string err = "";
                                    // Runs after loginResp is stored, since SetTimeOnDevice sends
                                    // nothing without it.
                                    SetTimeOnDevice(DateTime.Now);
                                    // True only while the window start still holds the default
                                    // value, that is on the first connect of this object; a
                                    // reconnect keeps the earlier value so events since then are
                                    // fetched.
                                    if (LastEventDate == new DateTime())
                                    {
                                        LastEventDate = DateTime.Now;
                                    }
                                    // Falls back to FillDefaultEventTypes when the server list
                                    // cannot be read; the result is not checked here.
                                    ActualiseEventTypes(ref err);
                                    SaikPersonnelInfo info = null;
                                    // Personnel sync runs before the threads start; its result and
                                    // info are not used here.
                                    ActualisePersonnel(out info);
                                    // Comes last because the threads read loginResp and
                                    // EventTypes, which are set by now.
                                    StartThreads();                                    
                                }
                                else
                                {
                                    LogsTools.AddLogToFile("token is empyt", Name, false);
                                    // An empty token counts as a login failure and is reported
                                    // with the translated LoginError text.
                                    DisconnectCentral(Translation.dictionary.Instance["LoginError"]);
                                }
                            }
                            else
                            {
                                LogsTools.AddLogToFile("login response is null", Name, false);
                                DisconnectCentral(Translation.dictionary.Instance["LoginError"]);                                
                            }
                        }
                        else
                        {
                            LogsTools.AddLogToFile("Login error " + l_resp.ErrorMessage, Name, false);
                            // The server's own error message becomes the disconnect reason.
                            DisconnectCentral(l_resp.ErrorMessage);
                        }
                    }
                    else
                    {
                        LogsTools.AddLogToFile("response null", Name, false);
                        DisconnectCentral(Translation.dictionary.Instance["Error"]);
                    }
                }
                else
                {
                    Disconnect();
                }
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("SaikServer ForceConnect error: ",ex);
                // Any exception during connect is logged and ends in a disconnect with the
                // translated "Unknown error" text.
                DisconnectCentral(Translation.dictionary.Instance["Unknown error"]);
            }
            return IsConnected;
        }

        /// <summary>
        /// Converts key-to-employee assignments to their JSON form. A missing or default EndDate
        /// and a default StartDate become empty strings; other dates use "yyyy-MM-dd HH:mm:ss".
        /// Example: a StartDate at 08:00 gives a valid_from ending in "08:00:00", and no EndDate
        /// gives an empty valid_until.
        /// </summary>
        private List<SaikJsonKeyAssignedEmployees> MakeJsonAssignedEmployeeToKey(List<SaikPermissionKeyEmployee> empPerm)
        {
            List<SaikJsonKeyAssignedEmployees> list = new List<SaikJsonKeyAssignedEmployees>();

            foreach (var permission in empPerm)
            {
                SaikJsonKeyAssignedEmployees emp = new SaikJsonKeyAssignedEmployees();
                if (permission.EndDate.HasValue)
                {
                    if (permission.EndDate.Value == new DateTime())
                    {
                        emp.valid_until = "";
                    }
                    else
                    {
                        emp.valid_until = permission.EndDate.Value.ToString("yyyy-MM-dd HH:mm:ss");
                    }
                }
                else
                {
                    emp.valid_until = "";
                }

                if (permission.StartDate == new DateTime())
                {
                    emp.valid_from = "";
                }
                else
                {
                    emp.valid_from = permission.StartDate.ToString("yyyy-MM-dd HH:mm:ss");
                }

                // Ids, priority and group fields are copied unchanged from the local permission.
                emp.assign_id = permission.Id;
                emp.EemployeeId = permission.EmployeeId;
                emp.ExternallEmployeeId = permission.EmployeeExtId;
                emp.Priority = permission.Priority;
                emp.TableId = permission.TableId;
                emp.GroupId = permission.GroupId;
                emp.ExternallGroupId = permission.ExternallGroupId;
                list.Add(emp);
            }                

            return list;

          }

        /// <summary>
        /// Same date rules as MakeJsonAssignedEmployeeToKey, for key-to-timezone assignments,
        /// copying the assignment id, timezone id and table id.
        /// </summary>
        private List<SaikJsonKeyAssignedTimezone>MakeJsonAssignedTimezoneToKey(List<SaikPermissionTimezone> empPerm)
        {
            List<SaikJsonKeyAssignedTimezone> list = new List<SaikJsonKeyAssignedTimezone>();

            foreach (var permission in empPerm)
            {
                SaikJsonKeyAssignedTimezone emp = new SaikJsonKeyAssignedTimezone();
                if (permission.EndDate.HasValue)
                {
                    if (permission.EndDate.Value == new DateTime())
                    {
                        emp.valid_until = "";
                    }
                    else
                    {
                        emp.valid_until = permission.EndDate.Value.ToString("yyyy-MM-dd HH:mm:ss");
                    }
                }
                else
                {
                    emp.valid_until = "";
                }

                if (permission.StartDate == new DateTime())
                {
                    emp.valid_from = "";
                }
                else
                {
                    emp.valid_from = permission.StartDate.ToString("yyyy-MM-dd HH:mm:ss");
                }

                emp.assign_id = permission.Id;
                emp.timezone_id = permission.TimezoneId;
                emp.TableId = permission.TableId;

                list.Add(emp);
            }              

            return list;

        }
        /// <summary>
        /// Sends key permissions edited in the UI and refreshes the local keys. Each entry is
        /// looked up by application object Id. Only objects that are device children are sent,
        /// using the entry's assignments rather than the object's current ones. After a successful
        /// send the keys are read back and applied with FillPermissions, so local state shows what
        /// the server stored. Returns an empty string on success or the error text.
        /// </summary>
        public string AssignKeyPermissions(List<SaikKeyItemTransfer> permissions)
        {
            string msg = "";
            try
            {
                List<SaikJsonKeyItem> preparedList = new List<SaikJsonKeyItem>();
                foreach (var permission in permissions)
                {
                    SaikJsonKeyItem key = null;
                    // Entries whose Id is not found or is not a device child are skipped without
                    // an error.
                    var saikElement = AppObjects.Instance.GetAppObjectById(permission.Id);
                    if (saikElement != null)
                    {
                        var dev = saikElement as ISaikDeviceChild;
                        if (dev != null)
                        {
                            key = dev.MakeJsonKeyElement();
                            key.AssignedTimezones = MakeJsonAssignedTimezoneToKey(permission.AssignedTimezones);
                            key.AssignedEmployees = MakeJsonAssignedEmployeeToKey(permission.AssignedEmployess);
                            preparedList.Add(key);
                        }
                    }
                }

                // On a failed send msg already holds the error, and no read-back happens.
                if (SendAssignedPermissions(preparedList, ref msg) == 0)
                {
                    msg = "";
                    List<SaikJsonKeyItem> list = new List<SaikJsonKeyItem>();
                    // If the read-back fails, its error text is returned even though the send
                    // succeeded.
                    if (GetKeysFromApi(ref list, out msg))
                    {
                        msg = "";

                        foreach (var permission in permissions)
                        {                            
                            var saikElement = AppObjects.Instance.GetAppObjectById(permission.Id);
                            if (saikElement != null)
                            {
                                var dev = saikElement as ISaikDeviceChild;
                                if (dev != null)
                                {
                                    // Read-back data is matched to local keys by KeyId.
                                    var jsonKey = list.Where(x => x.KeyId == dev.KeyId).FirstOrDefault();
                                    if (jsonKey != null)
                                    {
                                        dev.FillPermissions(jsonKey);
                                    }

                                }
                            }
                        }
                    }
                }
               
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("Saik assign key permissions ", ex);
                // An exception returns the translated "Unknown error" text, and the details go to
                // the file log.
                msg = Translation.dictionary.Instance["Unknown error"];
            }
            return msg;
        }

        /// <summary>
        /// Returns 0 after a response without error and -1 otherwise. msg gets the server or login
        /// error text and stays empty for a null response. Each call writes one file-log line.
        /// </summary>
        private int SendAssignedPermissions(List<SaikJsonKeyItem> preparedList, ref string msg)
        {
            int retVal = -1;
            msg = "";
            if (Communication != null)
            {
                if (loginResp != null)
                {
                    var resp = Communication.AssignEmployessToKeys(loginResp.Token, preparedList);
                    if (resp != null)
                    {
                        if (resp.HasError)
                        {
                            msg = resp.ErrorMessage;
                        }
                        else
                        {                            
                            retVal = 0;
                        }
                    }

                }
                else
                {
                    msg = Log.GetTypeDescription(Logs.Enum.LogType.LoginError);
                }
            }
            else
            {
                msg = Log.GetTypeDescription(Logs.Enum.LogType.LoginError);
            }
            if (retVal != 0)
            {
                LogsTools.AddLogToFile("save assigned permissions error " + msg, Name, false);
            }
            else
            {
                LogsTools.AddLogToFile("save assigned permisssions ok", Name, false);
            }

            return retVal;
        }

        /// <summary>
        /// Applies employee changes to the server one person at a time. A person whose Id is
        /// already in the shared Persons list is edited when marked MODIFIED or deleted when marked
        /// REMOVED; other marks are skipped. A person not yet in the list gets a new Id, is sent as
        /// an addition and is added to the list whatever the send result. The loop stops at the
        /// first failed call, the list is saved either way, and the return text is empty on
        /// success.
        /// </summary>
        public string SaveUsers(List<SaikPerson> persons)
        {
            string result = "";

            try
            {
                // This is the shared list itself, so the Add below changes Persons.Instance
                // directly.
                List<Person> oldPerons = Persons.Instance.LPersons;
                foreach (var p in persons)
                {
                    // The SaikPerson subset is rebuilt for each incoming person, and matching is
                    // by application Id, not EmployeeId.
                    if (oldPerons.OfType<SaikPerson>().ToList().Find(x => x.Id == p.Id) != null)
                    {
                        if (p.Changed == SaikPersonModified.MODIFIED)
                        {
                            if (SendToModifyPerson(p as SaikEmployeePerson, ref result) != 0)
                            {
                                break;
                            }
                        }
                        else
                        if (p.Changed == SaikPersonModified.REMOVED)
                        {
                            if (SendToDelete(p as SaikEmployeePerson, ref result) != 0)
                            {
                                break;
                            }
                        }

                    }
                    else
                    {
                        // The new Id is assigned before sending, so the person keeps it even when
                        // the server call fails.
                        p.Id = Kernel.GetNewId();
                        var sendRes = SendToAdd(p as SaikEmployeePerson, ref result);
                        oldPerons.Add(p);
                        if (sendRes != 0)
                        {
                            break;
                        }
                    }
                }
                // Also saved after a partial failure, keeping the changes made before the failing
                // call.
                Persons.Instance.Save();

            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("Saik save persons ", ex);
                result = Translation.dictionary.Instance["Unknown error"];
            }
            if (string.IsNullOrEmpty(result))
            {
                LogsTools.AddLogToFile("Persons saved", Name, false);
            }
            else
            {
                LogsTools.AddLogToFile("Save persons error " + result, Name, false);
            }

            return result;

        }

        /// <summary>
        /// Builds the JSON employee sent by SendToAdd or SendToModifyPerson. For an update it
        /// starts from the server's current record, so fields not set here keep the server's
        /// values, and it returns null when that list cannot be read. Cards become identifiers
        /// numbered 100 plus their ordinal, and identifiers numbered 200 or more carry the PIN. The
        /// PIN fields on the local person are cleared as a side effect.
        /// </summary>
        private SaikJsonPersonItem MakeJsonPerson(SaikEmployeePerson person, bool update = false)
        {
            SaikJsonPersonItem jPerson = null;
            if (update)
            {
                string respm = "";
                // Fetches all employees from the server for each update, so editing many people
                // repeats this read each time.
                List<SaikJsonPersonItem> apiPers = CardsFromApi(out respm);
                if (!string.IsNullOrEmpty(respm))
                {
                    return null;
                }
                if (apiPers != null)
                {
                    // An employee missing on the server gets an empty record, which is filled in
                    // and sent as an edit.
                    jPerson = apiPers.Where(x => x.EmployeeId == person.EmployeeId).FirstOrDefault();
                    if (jPerson == null)
                    {
                        jPerson = new SaikJsonPersonItem();
                    }
                }
                else
                {
                    jPerson = null;
                }
                
            }
            else
            {
                jPerson = new SaikJsonPersonItem();
            }
            // Reached when the server read failed, so nothing is sent for this person.
            if (jPerson == null) { return null; }


            jPerson.AccessLevel = person.AccessLevel;
            jPerson.Desc1 = person.Desc1;
            jPerson.Desc2 = person.Desc2;
            jPerson.Desc3 = person.Desc3;
            jPerson.Desc4 = person.Desc4;
            jPerson.PhoneNumber = person.Phone;
            jPerson.email = person.Email;
            // Ids are set only for updates; for an addition the new record's ids are not assigned
            // here.
            if (update)
            {
                jPerson.EmployeeId = person.EmployeeId;
                jPerson.ExternallEmployeeId = person.ExternalEmployeeId;
            }
            jPerson.FirstName = person.Name;
            jPerson.LastName = person.LastName;
            jPerson.Middlename = person.Middlename;
            jPerson.GroupId = person.GroupId;                     
            jPerson.HomaticAccessLevel = person.HomaticAccessLevel;
            jPerson.KeyCollectionLimit = person.KeyCollectionLimit;
            jPerson.Login = person.Login;
            // A default ValidUntil means no limit and is sent as an empty string; a set one is
            // sent as a date without time.
            if (person.ValidUntil != null && person.ValidUntil.HasValue && person.ValidUntil.Value != new DateTime())            
            {
                jPerson.ValidUntil = person.ValidUntil.Value.ToString("yyyy-MM-dd");
            }
            else
            {
                jPerson.ValidUntil = "";
            }
            List<SaikJsonPersonIdentifier> identifiers = new List<SaikJsonPersonIdentifier>();
            if (person.Cards.Any())
            {
                foreach (SaikPersonCard card in person.Cards)
                {
                    // Only employee identificators that are not marked REMOVED and have a number
                    // are sent; removed or blank cards are simply left out of the list.
                    if (card.IsEmployeeIdentificator && card.Changed != SaikPersonModified.REMOVED && card.CardNb != "")
                    {
                        SaikJsonPersonIdentifier ident = new SaikJsonPersonIdentifier();
                        ident.DateFrom = card.DateFrom.ToString("yyyy-MM-dd HH:mm:ss");
                        ident.DateTo = card.DateTo == null ? "" : (card.DateTo.Value == new DateTime() ? "" : card.DateTo.Value.ToString("yyyy-MM-dd HH:mm:ss"));
                        ident.Code = card.CardNb;
                        // Example: ordinal 3 gives identifier 103, and UpdateAcCard turns 103 back
                        // into ordinal 3 with CardIdentificator % 100.
                        ident.IdentificatorNb = 100 + card.AdditionalCardOrdinalNumber;
                        // STOLENLOST is sent as status "1" and every other state as "0";
                        // UpdateAcCard maps "1" back to STOLENLOST.
                        if (card.CardState == "STOLENLOST")
                        {
                            ident.Status = "1";
                        }
                        else
                        {
                            ident.Status = "0";
                        }
                        identifiers.Add(ident);
                    }                    
                }
            }

            // On an update this keeps the server's PIN identifiers (200 and up), while the
            // server's card identifiers are replaced by the local ones built above.
            if (jPerson.Identifiers != null)
            {
                if (jPerson.Identifiers.Any(x => x.IdentificatorNb >= 200 || x.IdentificatorNb < 100))
                {
                    identifiers.AddRange(jPerson.Identifiers.Where(x => x.IdentificatorNb >= 200));
                }
                
            }


            // With PinChange set, an empty PIN without ForceNewPin removes the PIN identifiers.
            // Otherwise the first PIN identifier gets the new code, or identifier 201 is added
            // when there is none. ForceNewPin sets its status to "1".
            if (person.PinChange)
            {
                if (string.IsNullOrEmpty(person.PIN) && (!person.ForceNewPin))
                {
                    identifiers.RemoveAll(x => x.IdentificatorNb >= 200);
                }
                else
                {                    
                    var pinIdentifier = identifiers.Where(x => x.IdentificatorNb >= 200).FirstOrDefault();
                    if (pinIdentifier != null)
                    {
                        pinIdentifier.Code = person.PIN;
                        pinIdentifier.Status = person.ForceNewPin ? "1" : "0";
                    }
                    else
                    {
                        // A new PIN identifier starts at the current time.
                        identifiers.Add(new SaikJsonPersonIdentifier() { Code = person.PIN, IdentificatorNb = 201, Status = person.ForceNewPin ? "1" : "0", DateFrom = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") });
                    }                 
                }
            }
            // Cleared after building, so the PIN is not kept on the local person and a later save
            // does not send it again.
            person.PIN = "";
            person.PinChange = false;
            person.ForceNewPin = false;


            jPerson.Identifiers = identifiers.ToArray();

            // Assigned keys and timezones use the same date format; a missing or default end date
            // is sent as an empty string.
            List<SaikJsonPersonAssignedKey> keys = new List<SaikJsonPersonAssignedKey>();
            if (person.AssignedKeys != null && person.AssignedKeys.Any())
            {
                foreach (var key in person.AssignedKeys)
                {
                    SaikJsonPersonAssignedKey newkey = new SaikJsonPersonAssignedKey();
                    newkey.Priority = key.Priority;
                    newkey.KeyId = key.KeyId;
                    newkey.Id = key.Id;
                    newkey.TableId = key.TableId;
                    newkey.ExternallGroupId = key.ExternallGroupId;
                    newkey.ExternallKeyId = key.ExternallKeyId;
                    newkey.GroupId = key.GroupId;
                    newkey.ValidFrom = key.StartDate.ToString("yyyy-MM-dd HH:mm:ss");
                    newkey.ValidUntil = key.EndDate == null ? "" : (key.EndDate.Value == new DateTime() ? "" : key.EndDate.Value.ToString("yyyy-MM-dd HH:mm:ss"));
                    keys.Add(newkey);
                }
            }
            jPerson.AssignedKeys = keys;

            List<SaikJsonPersonAssignedTimezone> tz = new List<SaikJsonPersonAssignedTimezone>();
            if (person.AssignedTimezones != null && person.AssignedTimezones.Any())
            {
                foreach (var time in person.AssignedTimezones)
                {
                    SaikJsonPersonAssignedTimezone atime = new SaikJsonPersonAssignedTimezone();
                    atime.Priority = time.Priority;
                    atime.TimezoneId = time.TimezoneId;
                    atime.AssignId = time.Id;
                    atime.TableId = time.TableId;
                    atime.ValidFrom = time.StartDate.ToString("yyyy-MM-dd HH:mm:ss");
                    atime.ValidUntil = time.EndDate == null ? "" : (time.EndDate.Value == new DateTime() ? "" : time.EndDate.Value.ToString("yyyy-MM-dd HH:mm:ss"));
                    tz.Add(atime);
                }
            }
            jPerson.AssignedKeys = keys;
            jPerson.AssignedTimezones = tz;
            return jPerson;
        }

        /// <summary>
        /// Adds one employee and returns 0 on success or -1 otherwise. err gets the server message
        /// followed by the person's name, or a login error text. An answered call also adds a
        /// LogAccessChanged or LogAccessNotChanged card log.
        /// </summary>
        private int SendToAdd(SaikEmployeePerson p, ref string err)
        {
            int retVal = -1;
            try
            {
                var person = this.MakeJsonPerson(p);
                // A null here returns -1 without setting err.
                if (person == null) { return -1; }                

                if (Communication != null)
                {
                    if (loginResp == null) {
                        err = Log.GetTypeDescription(Logs.Enum.LogType.LoginError);
                        return -1;
                    }
                    var resp = Communication.AddEmployees(loginResp.Token, new List<SaikJsonPersonItem>() { person });
                    if (resp != null)
                    {
                        if (!resp.HasError)
                        {
                            AddCardLog(person.EmployeeId, this, Logs.Enum.LogType.LogAccessChanged, Log.GetTypeDescription(Logs.Enum.LogType.LogAccessChanged), DateTime.Now, p.FullName);
                            retVal = 0;
                            err = "";
                        }
                        else
                        {
                            AddCardLog(person.EmployeeId, this, Logs.Enum.LogType.LogAccessNotChanged, Log.GetTypeDescription(Logs.Enum.LogType.LogAccessNotChanged), DateTime.Now, p.FullName);
                            err = resp.ErrorMessage + ". " + p.FullName;
                        }
                    }

                }
                else
                {
                    err = Log.GetTypeDescription(Logs.Enum.LogType.LoginError);

                }
            }
            catch (Exception ex)
            {
                // An exception reports LogAccessNotChanged text and sends the details to the file
                // log.
                err = Log.GetTypeDescription(Logs.Enum.LogType.LogAccessNotChanged);
                LogsTools.AddErrorToFileWithInnerExceptions("Saik error on add employee ", ex);

            }
            return retVal;
        }

             

        /// <summary>
        /// Adds an access-control log for an employee id. The person's Id and full name come from
        /// GetPersonByCardId, or 0 and an empty name when no local person matches. The name written
        /// is always the looked-up one, whatever persName was passed. A null object logs against
        /// this server.
        /// </summary>
        protected void AddCardLog(long employee, AppObject ob,  LogType logType, string descr, DateTime date, string persName = "")
        {
            long personId = 0;            
            persName = "";
            SaikPerson p = GetPersonByCardId(employee);
            if (p != null)
            {
                personId = p.Id;
                persName = p.FullName;
            }
            
            if (ob != null)
            {
                
                // The event date is passed both as the log date and as the card-event date.
                ACLog log = new ACLog(logType, personId, persName, "", date, ob, ob.Name, descr, date);
                Kernel.Instance.AddLog(log);
            }
            else
            {
                ACLog log = new ACLog(logType, personId, persName, "", date, this, Name, descr, date);
                Kernel.Instance.AddLog(log);
            }
        }

        /// <summary>
        /// Deletes one employee by EmployeeId, following the same return and logging pattern as
        /// SendToAdd with LogAccessRemoved or LogAccessNotRemoved. Without a login it returns -1
        /// and leaves err unchanged.
        /// </summary>
        private int SendToDelete(SaikEmployeePerson p, ref string err)
        {
            int retVal = -1;
            try
            {
                if (Communication != null)
                {
                    if (loginResp == null) { return -1; }
                    var resp = Communication.DeleteEmployee(loginResp.Token, p.EmployeeId);
                    if (resp != null)
                    {
                        if (!resp.HasError)
                        {
                            retVal = 0;
                            err = "";
                            AddCardLog(p.EmployeeId, this, Logs.Enum.LogType.LogAccessRemoved, Log.GetTypeDescription(Logs.Enum.LogType.LogAccessRemoved), DateTime.Now, p.FullName);
                        }
                        else
                        {
                            err = resp.ErrorMessage + ". " + p.FullName;
                            AddCardLog(p.EmployeeId, this, Logs.Enum.LogType.LogAccessNotRemoved, Log.GetTypeDescription(Logs.Enum.LogType.LogAccessNotRemoved), DateTime.Now, p.FullName);
                        }

                    }

                }
                else
                {
                    err = Log.GetTypeDescription(Logs.Enum.LogType.LoginError);
                }
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("Saik error on delete employee ", ex);
                // An exception reports LogAccessChangingError text.
                err = Log.GetTypeDescription(Logs.Enum.LogType.LogAccessChangingError);

            }
            return retVal;
        }

        /// <summary>
        /// Edits one employee using the server's current record as a base. A null from
        /// MakeJsonPerson, which also covers a failed server read, returns -1 without setting err.
        /// A successful edit is logged as PinChanged.
        /// </summary>
        private int SendToModifyPerson(SaikEmployeePerson p, ref string err)
        {
            int retVal = -1;
            try
            {
                var person = this.MakeJsonPerson(p, true);
                if (person == null) { return -1; }

                if (Communication != null)
                {
                    if (loginResp == null) { return -1; }                    
                    var resp = Communication.EditEmployees(loginResp.Token, new List<SaikJsonPersonItem>() { person });
                    if (resp != null)
                    {
                        if (!resp.HasError)
                        {
                            retVal = 0;
                            err = "";
                            AddCardLog(person.EmployeeId, this, Logs.Enum.LogType.PinChanged, Log.GetTypeDescription(Logs.Enum.LogType.PinChanged), DateTime.Now, p.FullName);
                        }
                        else
                        {
                            AddCardLog(person.EmployeeId, this, Logs.Enum.LogType.LogAccessNotModified, Log.GetTypeDescription(Logs.Enum.LogType.LogAccessNotModified), DateTime.Now, p.FullName);

                            err = resp.ErrorMessage + ". " + p.FullName;
                        }

                    }
                    
                }
                else
                {
                    err = Log.GetTypeDescription(Logs.Enum.LogType.LoginError);
                }
            }
            catch (Exception ex)
            {
                err = Log.GetTypeDescription(Logs.Enum.LogType.LogAccessNotModified);
                LogsTools.AddErrorToFileWithInnerExceptions("Saik error on modify employee ", ex);

            }
            return retVal;
        }

        /// <summary>
        /// Loads event types from the server into EventTypes and returns true on success. On any
        /// failure, including an exception, EventTypes is replaced by FillDefaultEventTypes so
        /// AddEvent still has a table. A null response gives false with errorMsg empty.
        /// </summary>
        public bool ActualiseEventTypes(ref string errorMsg)
        {
            errorMsg = "";
            bool done = false;

            try
            {

                if (Communication != null)
                {
                    if (loginResp != null)
                    {
                        if (!String.IsNullOrEmpty(loginResp.Token))
                        {
                            var resp = Communication.GetEventsTypes(loginResp.Token);
                            if (resp != null)
                            {
                                // Ensures a list exists before server entries are added.
                                if (EventTypes == null)
                                {
                                    EventTypes = new List<SaikEventType>();
                                }
                                if (!resp.HasError)
                                {
                                    done = true;
                                    foreach (var item in resp.ResultData)
                                    {
                                        // The constructor's argument order here is the one
                                        // FillDefaultEventTypes follows for its built-in entries.
                                        EventTypes.Add(new SaikEventType(item.AlarmType, item.AppliesTo, item.EventType, item.HasPhoto, item.Name));                                        
                                    }
                                }
                                else
                                {
                                    errorMsg = resp.ErrorMessage;
                                }
                            }
                            
                        }
                        else
                        {
                            done = false;
                            errorMsg = Log.GetTypeDescription(Logs.Enum.LogType.LoginError);
                        }

                    }
                    else
                    {
                        done = false;
                        errorMsg = Log.GetTypeDescription(Logs.Enum.LogType.LoginError);
                    }
                }
                else
                {
                    done = false;
                    errorMsg = Log.GetTypeDescription(Logs.Enum.LogType.LoginError);
                }
                if (!done)
                {                    
                    // Defaults are loaded on every failure path, including a null response.
                    FillDefaultEventTypes();
                }
            }
            catch (Exception ex)
            {
                FillDefaultEventTypes();                
                LogsTools.AddErrorToFileWithInnerExceptions("Error on actualise event types ", ex);
            }
            if (!done)
            {
                LogsTools.AddLogToFile("get event types error " + errorMsg, Name, false);
            }
            else
            {
                LogsTools.AddLogToFile("get event types ok", Name, false);
            }
            return done;
        }

        /// <summary>
        /// Loads timezones into Timezones and returns true on success. An error response, a missing
        /// client, login or token, or an exception makes Timezones GetDefaultTimezones. Any
        /// non-null response clears the list before its result is checked. A null response keeps
        /// done true and leaves the current list unchanged.
        /// </summary>
        public bool ActualiseTimezones(ref string errorMsg)
        {
            errorMsg = "";           
            bool done = true;
            try
            {
                if (Timezones == null)
                {
                    Timezones = new List<SaikTimeZone>();
                }
                if (Communication != null)
                {
                    if (loginResp != null)
                    {
                        if (!String.IsNullOrEmpty(loginResp.Token))
                        {
                            var resp = Communication.GetTimezones(loginResp.Token);
                            if (resp != null)
                            {
                                if (Timezones == null)
                                {
                                    Timezones = new List<SaikTimeZone>();
                                }
                                // Cleared before the error check; on an error the defaults below
                                // take the list's place anyway.
                                Timezones.Clear();
                                if (!resp.HasError)
                                {                                    
                                    foreach (var item in resp.ResultData)
                                    {
                                        Timezones.Add(new SaikTimeZone(item.Name, item.TimezoneId, item.TimezoneType, item.ValidFrom, item.ValidUntil, item.Weekdays));                                        
                                    }
                                }
                                else
                                {
                                    done = false;
                                    errorMsg = resp.ErrorMessage;
                                }
                            }

                        }
                        else
                        {
                            done = false;
                            errorMsg = Log.GetTypeDescription(Logs.Enum.LogType.LoginError);
                        }
                    }
                    else
                    {
                        done = false;
                        errorMsg = Log.GetTypeDescription(Logs.Enum.LogType.LoginError);
                    }
                }
                else
                {
                    done = false;
                    errorMsg = Log.GetTypeDescription(Logs.Enum.LogType.LoginError);
                }

                if (!done)
                {                    
                    // A new list object is assigned here, so any list reference taken earlier
                    // keeps the old entries.
                    Timezones = GetDefaultTimezones();
                }
            }
            catch (Exception ex)
            {
                Timezones = GetDefaultTimezones();                
                LogsTools.AddErrorToFileWithInnerExceptions("Error on actualise timezones ", ex);
            }
            if (!done)
            {
                LogsTools.AddLogToFile("get timezones error " + errorMsg, Name, false);
            }
            else
            {
                LogsTools.AddLogToFile("get timezones ok", Name, false);
            }
            return done;
        }

        /// <summary>
        /// Three built-in timezones with translated names and ids 3, 4 and 5, each from "00:00" to
        /// "23:59" with a weekdays string of seven 1s. Arguments follow the order
        /// ActualiseTimezones uses: name, id, type, from, until, weekdays.
        /// </summary>
        private List<SaikTimeZone> GetDefaultTimezones()
        {
            return new List<SaikTimeZone>()
                {
                     new SaikTimeZone(Translation.dictionary.Instance["Holidays"],3,1,"00:00","23:59","1111111"),
                     new SaikTimeZone(Translation.dictionary.Instance["Excluded holidays"],4,2,"00:00","23:59","1111111"),
                     new SaikTimeZone(Translation.dictionary.Instance["always"],5,1,"00:00","23:59","1111111")
                };         
        }

        public override LicenseOption getLicenseOption()
        {
            return LicenseOption.Saik;
        }

        /// <summary>
        /// Marks every descendant device and key, not only direct children, with the given
        /// connected state; the base class then handles its own children.
        /// </summary>
        protected override void SetAllChildren(bool condition)
        {
            var list = GetCurrentSaikElements(Id);
            if (list != null)
            {
                foreach (AppObject child in list)
                {
                    child.SetConnectedState(condition);
                }
            }

            base.SetAllChildren(condition);
        }

        public override bool SetConnectedState(bool value)
        {
            return base.SetConnectedState(value);
        }

        /// <summary>
        /// Writes the reason to the file log, then adds a LoginError or ConnectionLoss state log
        /// depending on firstConn unless in permanent-connection mode, and disconnects. Example: an
        /// error response to the first Login gives LoginError; a failed state poll after a good
        /// login gives ConnectionLoss.
        /// </summary>
        private void DisconnectCentral(string err = null)
        {
            LogsTools.AddLogToFile("Disconnecting " + (string.IsNullOrEmpty(err) ? "" : err), Name, false);
            if (!ifPermanentConnection)
            {
                if (firstConn)
                {
                    AddLogAndSetDeviceState(LogType.LoginError, string.IsNullOrEmpty(err) ? null : err);
                }
                else
                {
                    AddLogAndSetDeviceState(Logs.Enum.LogType.ConnectionLoss, string.IsNullOrEmpty(err) ? null : err);
                }
                
            }
            Disconnect();
        }
        /// <summary>
        /// Stops both polling loops, forgets the login so the API methods fail at their login
        /// checks, marks all descendants disconnected and lets the base class finish. Threads are
        /// not joined; they end at their next activeThreads check. In permanent-connection mode the
        /// ConnectionLost state log is added here, since DisconnectCentral skips its own log in
        /// that mode.
        /// </summary>
        public override bool Disconnect()
        {
            LogsTools.AddLogToFile("Disconnecting", Name, false);
            activeThreads = false;            
            if (ifPermanentConnection)
            {
                AddLogAndSetDeviceState(Logs.Enum.LogType.ConnectionLost, Log.GetTypeDescription(Logs.Enum.LogType.ConnectionLost));
            }
            // From here on the API methods report login errors until ForceConnect logs in again.
            loginResp = null;

            SetAllChildren(false);
            LogsTools.AddLogToFile("Disconnected", Name, false);
            return base.Disconnect();
        }


        /// <summary>
        /// Configuration updates are delegated to SaikConfigurationUpdater with this server and the
        /// progress callback.
        /// </summary>
        public bool UpdateConfiguration(List<AppObject> newElements, progressReportDel progressReporter, ref bool isActive, ref string message)
        {
            return new SaikConfigurationUpdater(newElements, progressReporter, this).Update(ref isActive, ref message);
        }


        /// <summary>
        /// Persons that belong to this server: those whose card IsMyCard reports for this Id, or a
        /// SaikPerson whose DeviceId is this Id.
        /// </summary>
        private List<Person> GetOldPersons()
        {
            return Persons.Instance.LPersons
                        .Where(x => x.IsMyCard(Id) || (x is SaikPerson && ((SaikPerson)x).DeviceId == Id)).ToList();
        }
        /// <summary>
        /// Removes this server's persons from the shared list by the same rule as GetOldPersons and
        /// returns true when any were removed; it does not save the list.
        /// </summary>
        public bool RemovePersonel()
        {
            var i = Persons.Instance.LPersons
                        .RemoveAll(x => x.IsMyCard(Id) || (x is SaikPerson && ((SaikPerson)x).DeviceId == Id));
            return i > 0;
        }
        /// <summary>
        /// Runs a full personnel sync and returns its info, or null on failure.
        /// </summary>
        public SaikPersonnelInfo GetSaikPersonnel()
        {
            SaikPersonnelInfo info = new SaikPersonnelInfo();
            info.ServerId = Id;
            if (!ActualisePersonnel(out info))
            {
                return null;
            }
            return info;
        }

        /// <summary>
        /// Refreshes permissions of every local key from the server and returns one transfer object
        /// per key. Keys with no server entry are still returned with their existing assignments.
        /// On an API error it returns false with msg from GetKeysFromApi and an empty keys list; on
        /// an exception keys is null.
        /// </summary>
        public bool GetKeys(ref string msg,out List<SaikKeyItemTransfer> keys)
        {
            bool done = false;
            try
            {
                msg = string.Empty;
                keys = new List<SaikKeyItemTransfer>();

                List<SaikJsonKeyItem> list = new List<SaikJsonKeyItem>();
                if (!GetKeysFromApi(ref list, out msg))
                {
                    return false;
                }
                

                foreach (ISaikDeviceChild dev in GetCurrentSaikElements(Id).OfType<ISaikDeviceChild>())
                {
                    SaikJsonKeyItem item = list.Where(x => x.KeyId == dev.KeyId).FirstOrDefault();
                    if (item != null)
                    {
                        dev.FillPermissions(item);
                    }
                    // The transfer object shares the key's assignment lists instead of copying
                    // them.
                    keys.Add(new SaikKeyItemTransfer(Id, dev.Id, dev.KeyId, dev.Name, dev.KeyType, dev.ExternalKeyId) { AssignedEmployess = dev.AssignedEmployess, AssignedTimezones = dev.AssignedTimezones });
                }

                done = true;

            }
            catch (Exception ex)
            {
                msg = Translation.dictionary.Instance["Error"];
                LogsTools.AddErrorToFileWithInnerExceptions("SaikServer get keys ", ex);
                keys = null;
            }
            return done;
        }

        /// <summary>
        /// Reads employee groups from the server into EmployeeGroups and returns them. A non-empty
        /// msg means failure; on an error the cache still receives the empty list
        /// PersonGroupsFromApi returns.
        /// </summary>
        public bool GetGroups(ref string msg, out List<SaikEmployeeGroup> groups)
        {
            bool done = false;
            try
            {
                // The cache is overwritten before the error check, so a failed read empties
                // EmployeeGroups.
                EmployeeGroups = PersonGroupsFromApi(ref msg);

                groups = EmployeeGroups;
                if (!string.IsNullOrEmpty(msg))
                {
                    LogsTools.AddLogToFile("get event types error " + msg, Name, false);
                }
                else
                {
                    LogsTools.AddLogToFile("get event types ok", Name, false);
                }
                if (!string.IsNullOrEmpty(msg))
                {
                    return false;
                }                
                
                done = true;

            }
            catch (Exception ex)
            {
                msg = Translation.dictionary.Instance["Error"];
                LogsTools.AddErrorToFileWithInnerExceptions("SaikServer get groups ", ex);
                groups = null;
            }
            return done;
        }

        /// <summary>
        /// Full personnel sync with the server. Local persons of this server whose employee id is
        /// not in the server list are removed along with their pictures, server employees are added
        /// or updated, and the shared list is saved. Timezones, access types and groups are then
        /// loaded into info. Returns false when the person, timezone or group read fails, and
        /// persons may already be saved by then. On an exception info gets empty or default lists.
        /// </summary>
        public bool ActualisePersonnel(out SaikPersonnelInfo info)
        {
            bool done = false;
            info = new SaikPersonnelInfo();
            info.ServerId = Id;
            try
            {
                // Taken before the server read, so the removal check below sees the local state as
                // it was at the start.
                List<Person> loadedPersons = GetOldPersons();
                string respmsg = "";
                List<SaikJsonPersonItem> apiPersons = CardsFromApi(out respmsg);
                if (string.IsNullOrEmpty(respmsg))
                {                    
                    List<Person> toRemove = new List<Person>();
                    foreach (Person torem in loadedPersons)
                    {
                        // The server list is already filtered by CardsFromApi, so local persons
                        // outside that filter are removed as well.
                        if (!apiPersons.Any(x => torem.IsMyCard(Id, x.EmployeeId)))
                        {
                            toRemove.Add(torem);
                        }
                    }
                    foreach (Person urem in toRemove)
                    {
                        this.RemovePerson(urem);
                    }
                    if (apiPersons != null)
                    {
                        foreach (SaikJsonPersonItem person in apiPersons)
                        {
                            // Repeats the access-level filter already applied in CardsFromApi.
                            if (person.AccessLevel != 100 && person.AccessLevel != 1000)
                            {
                                CheckAndAddEmployee(person);
                            }
                        }
                    }
                    // Saved before timezones and groups load, so a later failure does not undo the
                    // person changes.
                    Persons.Instance.Save();
                    info.Persons = GetOldPersons().OfType<SaikPerson>().ToList();

                    string errmsg = "";
                    // Timezones load after the persons, so UpdateAssignedTimezone during this pass
                    // takes timezone names from the previously loaded list.
                    ActualiseTimezones(ref errmsg);
                    if (!string.IsNullOrEmpty(errmsg))
                    {
                        return false;
                    }
                    info.Timezones = Timezones;
                    info.Types = PersonAccessTypes();
                    List<SaikEmployeeGroup> groups = new List<SaikEmployeeGroup>();
                    string getg = "";
                    GetGroups(ref getg, out groups);
                    if (!string.IsNullOrEmpty(getg))
                    {
                        return false;
                    }
                    info.Groups = groups;
                    done = true;
                }
                else
                {
                    done = false;
                }
                
            }
            catch (Exception ex)
            {

                // Fills any list still null so callers of the info can read it without null
                // checks.
                if (info.Persons == null) { info.Persons = new List<SaikPerson>(); }
                if (info.Types == null) { info.Types = PersonAccessTypes(); }
                if (info.Groups == null) { info.Groups = new List<SaikEmployeeGroup>(); }
                if (info.Timezones == null)
                {
                    info.Timezones = GetDefaultTimezones();
                }
                LogsTools.AddErrorToFileWithInnerExceptions("SaikServer ActualisePersonnel ", ex);
            }


            return done;
        }


        /// <summary>
        /// Finds this server's SaikEmployeePerson whose EmployeeId equals the argument; null when
        /// there is none.
        /// </summary>
        public SaikEmployeePerson GetPersonByCardId(long cardId)
        {
            return Persons.Instance.LPersons
                    .Where(person => (person is SaikEmployeePerson) && person != null && (person as SaikEmployeePerson).DeviceId == Id && (person as SaikEmployeePerson).EmployeeId == cardId)
                    .Select(person => person as SaikEmployeePerson).FirstOrDefault();
        }

        /// <summary>
        /// Copies a server key assignment into a local permission. An unparseable ValidFrom or
        /// ValidUntil becomes the default DateTime, which MakeJsonPerson later sends as an empty
        /// string. Code, Name and Membership come from the local key child found by KeyId and its
        /// parent object; with no local child they keep their previous values.
        /// </summary>
        private void UpdateAssignedKey(SaikPermissionKey found, SaikJsonPersonAssignedKey key)
        {
            found.ExternallKeyId = key.ExternallKeyId;
            DateTime end;
            if (!DateTime.TryParse(key.ValidUntil, out end))
            {
                end = new DateTime();
            }
            found.EndDate = end;
            DateTime start;
            if (!DateTime.TryParse(key.ValidFrom, out start))
            {
                start = new DateTime();
            }
            found.StartDate = start;

            found.KeyId = key.KeyId;
            found.Id = key.Id;
            found.GroupId = key.GroupId;
            found.ExternallGroupId = key.ExternallGroupId;
            found.Priority = key.Priority;
            found.TableId = key.TableId;

            var devChild = FindSaikDeviceChildByKeyId(found.KeyId);
            if (devChild != null)
            {
                found.Code = devChild.Pin;
                found.Name = devChild.Name;
                var apobject = AppObjects.Instance.GetAppObjectById(devChild.ParentId);
                if (apobject != null && found != null)
                {
                    // Membership takes the name of the key's parent object.
                    found.Membership = apobject.Name;
                }
            }
        }

        /// <summary>
        /// Copies a server timezone assignment into a local permission with the same date rules.
        /// Name and TimezoneType come from the cached Timezones and keep their old values when the
        /// id is not cached.
        /// </summary>
        private void UpdateAssignedTimezone(SaikPermissionTimezone found, SaikJsonPersonAssignedTimezone key)
        {
            DateTime end;
            if (!DateTime.TryParse(key.ValidUntil, out end))
            {
                end = new DateTime();
            }
            found.EndDate = end;
            DateTime start;
            if (!DateTime.TryParse(key.ValidFrom, out start))
            {
                start = new DateTime();
            }
            found.StartDate = start;

            found.TimezoneId = key.TimezoneId;
            found.Id = key.AssignId;
            found.TableId = key.TableId;
            found.Priority = key.Priority;
            var timezone = Timezones
                .Where(x => x.TimezoneId == found.TimezoneId)
                .FirstOrDefault();
            if (timezone != null)
            {
                found.Name = timezone.Name;
                found.TimezoneType = timezone.TimezoneType;
            }
            
        }

        /// <summary>
        /// Copies a server identifier into a local card and derives CardState. Status "1" gives
        /// STOLENLOST. Otherwise a default from gives INVALID. With both dates set, a period wholly
        /// past gives EXPIRED, a started one VALID, and one wholly in the future PENDING. With only
        /// from set, it is VALID once started and PENDING before. Example: from two days ago to
        /// yesterday gives EXPIRED; from yesterday to next week gives VALID.
        /// </summary>
        private void UpdateAcCard(SaikPersonCard found, SaikJsonPersonIdentifier card)
        {
            DateTime from;
            if (!DateTime.TryParse(card.DateFrom, out from))
            {
                from = new DateTime();
            }
            found.DateFrom = from;
            DateTime to;
            if (!DateTime.TryParse(card.DateTo, out to))
            {
                to = new DateTime();
            }                        
            found.DateTo = to;

            found.CardIdentificator = card.IdentificatorNb;
            found.CardNb = card.Code;
            if (card.Status == "1")
            {
                found.CardState = "STOLENLOST";
            }
            else
            {
                DateTime now = DateTime.Now;
                if (from != new DateTime())
                {
                    if (to != new DateTime())
                    {
                        // A period is treated as past only when both its start and end dates lie
                        // before now.
                        if(from.Date < now && to.Date < now)
                        {
                            found.CardState = "EXPIRED";
                        }
                        else
                        if (from <= now)
                        {
                            found.CardState = "VALID";
                        }
                        else 
                        if (from.Date > now && to.Date > now)
                        {
                            found.CardState = "PENDING";
                        }
                        else
                        {
                            found.CardState = "VALID";
                        }
                    }
                    else if (from.Date <= now)
                    {
                        found.CardState = "VALID";
                    }
                    else if (from.Date > now)
                    {
                        found.CardState = "PENDING";
                    }
                }
                else
                {
                    found.CardState = "INVALID";
                }
            }
            // Example: CardIdentificator 102 gives ordinal 2, which MakeJsonPerson turns back into
            // 100 + 2.
            found.AdditionalCardOrdinalNumber = found.CardIdentificator % 100;
        }

        /// <summary>
        /// Overwrites a local employee with the server record and merges its lists. Assigned keys
        /// and timezones are matched by assignment id, then updated or added, and local entries
        /// missing from the server are removed. A null or empty server list clears the local one.
        /// Cards are built from identifiers below 200 with a non-blank code, matched by identifier
        /// number; other identifiers, PINs included, never become cards, and unmatched cards are
        /// removed.
        /// </summary>
        private void ActualisePersonData(SaikEmployeePerson p, SaikJsonPersonItem jsonItem)
        {
            p.AccessLevel = jsonItem.AccessLevel;
            p.Name = jsonItem.FirstName;
            p.LastName = jsonItem.LastName;
            p.Desc1 = jsonItem.Desc1;
            p.Desc2 = jsonItem.Desc2;
            p.Desc3 = jsonItem.Desc3;
            p.Desc4 = jsonItem.Desc4;
            p.ExternalEmployeeId = jsonItem.ExternallEmployeeId;
            p.Email = jsonItem.email;
            p.Phone = jsonItem.PhoneNumber;
            p.HomaticAccessLevel = jsonItem.HomaticAccessLevel;
            p.GroupId = jsonItem.GroupId;
            p.EmployeeId = jsonItem.EmployeeId;
            p.KeyCollectionLimit = jsonItem.KeyCollectionLimit;
            p.Login = jsonItem.Login;
            p.Middlename = jsonItem.Middlename;
            DateTime validUntil;
            // An unparseable or empty ValidUntil becomes the default DateTime, which
            // MakeJsonPerson sends back as an empty string.
            if (!DateTime.TryParse(jsonItem.ValidUntil, out validUntil))
            {
                validUntil = new DateTime();
            }
            p.ValidUntil = validUntil;
            if (p.AssignedKeys == null)
            {
                p.AssignedKeys = new List<SaikPermissionKey>();
            }
            List<int> addedOrModifiedKeys = new List<int>();
            List<int> addedOrModifiedTimezones = new List<int>();
            if (jsonItem.AssignedKeys != null)
            {
                if (jsonItem.AssignedKeys.Count > 0)
                {
                    foreach (var key in jsonItem.AssignedKeys)
                    {
                        // Matched on the assignment id, so the same key assigned twice under two
                        // ids gives two local entries.
                        var found = p.AssignedKeys.Where(x => x.Id == key.Id).FirstOrDefault();
                        if (found != null)
                        {                            
                            this.UpdateAssignedKey(found, key);
                            if (!addedOrModifiedKeys.Contains(found.Id))
                            {
                                addedOrModifiedKeys.Add(found.Id);
                            }
                        }
                        else
                        {
                            SaikPermissionKey p1 = new SaikPermissionKey();
                            UpdateAssignedKey(p1, key);
                            if (!addedOrModifiedKeys.Contains(p1.Id))
                            {
                                addedOrModifiedKeys.Add(key.Id);
                            }
                            p.AssignedKeys.Add(p1);
                        }
                    }
                    // Drops local key assignments the server no longer lists.
                    p.AssignedKeys.RemoveAll(x => !addedOrModifiedKeys.Contains(x.Id));
                }
                else
                {
                    p.AssignedKeys.Clear();
                }
            }
            else
            {
                p.AssignedKeys.Clear();
            }

            if (p.AssignedTimezones == null)
            {
                p.AssignedTimezones = new List<SaikPermissionTimezone>();
            }
            if (jsonItem.AssignedTimezones != null)
            {
                if (jsonItem.AssignedTimezones.Count > 0)
                {
                    foreach (var timezone in jsonItem.AssignedTimezones)
                    {
                        var found = p.AssignedTimezones.Where(x => x.Id == timezone.AssignId).FirstOrDefault();
                        if (found != null)
                        {
                            UpdateAssignedTimezone(found, timezone);
                            if (!addedOrModifiedTimezones.Contains(found.Id))
                            {
                                addedOrModifiedTimezones.Add(timezone.AssignId);
                            }

                        }
                        else
                        {
                            SaikPermissionTimezone newp = new SaikPermissionTimezone();
                            UpdateAssignedTimezone(newp, timezone);

                            if (!addedOrModifiedTimezones.Contains(timezone.AssignId))
                            {
                                addedOrModifiedTimezones.Add(timezone.AssignId);
                            }
                            p.AssignedTimezones.Add(newp);
                        }
                    }
                    // Drops local timezone assignments the server no longer lists.
                    p.AssignedTimezones.RemoveAll(x => !addedOrModifiedTimezones.Contains(x.Id));
                }
                else
                {
                    p.AssignedTimezones.Clear();
                }
            }
            else
            {
                p.AssignedTimezones.Clear();
            }

            List<long> cardsAddedOrModified = new List<long>();

            if (jsonItem.Identifiers != null)
            {
                if (jsonItem.Identifiers.Length > 0)
                {
                    foreach (var card in jsonItem.Identifiers)
                    {
                        // Identifiers 200 and above hold PINs and are handled only in
                        // MakeJsonPerson.
                        if (card.IdentificatorNb < 200)
                        {
                            if (!string.IsNullOrEmpty(card.Code) && !string.IsNullOrWhiteSpace(card.Code))
                            {
                                // Matched by identifier number, not by code, so a changed code on
                                // the same identifier updates the existing card.
                                var found = p.Cards.Where(x => (x as SaikPersonCard) != null && (x as SaikPersonCard).CardIdentificator == card.IdentificatorNb).FirstOrDefault();
                                if (found != null)
                                {
                                    UpdateAcCard(found as SaikPersonCard, card);
                                    if (!cardsAddedOrModified.Any(x => x == found.Id))
                                    {
                                        cardsAddedOrModified.Add(found.Id);
                                    }
                                }
                                else
                                {
                                    SaikPersonCard newcard = new SaikPersonCard();
                                    // A new card gets a fresh application Id and is linked to this
                                    // employee and server through ACId and ACParentId.
                                    newcard.Id = Kernel.GetNewId();
                                    newcard.ACId = p.EmployeeId;
                                    newcard.ACParentId = p.DeviceId;
                                    newcard.Name = p.Name;

                                    UpdateAcCard(newcard, card);
                                    p.Cards.Add(newcard);
                                    if (!cardsAddedOrModified.Any(x => x == newcard.Id))
                                    {
                                        cardsAddedOrModified.Add(newcard.Id);
                                    }

                                }
                            }

                        }
                    }
                    // Removes every card not seen above, including those whose server identifier
                    // had a blank code or a number of 200 or more.
                    p.Cards.RemoveAll(x => !cardsAddedOrModified.Contains(x.Id));
                }
                else
                {
                    p.Cards.Clear();
                }
            }
            else
            {
                p.Cards.Clear();
            }


        }

        /// <summary>
        /// Adds a new SaikEmployeePerson for this server when no local person has the server's
        /// EmployeeId; otherwise updates the existing one in place.
        /// </summary>
        private void CheckAndAddEmployee(SaikJsonPersonItem item)
        {
            var found = GetPersonByCardId(item.EmployeeId);
            if (found == null)
            {                
              SaikEmployeePerson p = new SaikEmployeePerson();
                // DeviceId ties the new person to this server, which GetOldPersons and
                // GetPersonByCardId rely on.
                p.DeviceId = Id;
                p.EmployeeId = item.EmployeeId;
                p.Id = Kernel.GetNewId();
                ActualisePersonData(p, item);
                Persons.Instance.AddPerson(p);
            }
            else
            {                
                ActualisePersonData(found, item);
            }
            
        }

        /// <summary>
        /// Removes a person from the shared list and deletes their picture file when there is one;
        /// a failed delete is only logged.
        /// </summary>
        private void RemovePerson(Person person)
        {
            Persons.Instance.RemovePerson(person);

            if (person.HasPicture)
            {
                try
                {
                    System.IO.File.Delete(person.PicturePath);
                }
                catch (Exception ex)
                {
                    LogsTools.AddLogToFile("KantechRestServer RemovePerson: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Reads employees from the server, keeping those with GroupId above 1 and an AccessLevel
        /// other than 100 or 1000. Success returns the filtered list with msg empty. An error
        /// response returns null with msg set; a missing client, missing login or null response
        /// returns an empty list with msg set. Callers must check msg, not the list, to detect
        /// failure.
        /// </summary>
        private List<SaikJsonPersonItem> CardsFromApi(out string msg)
        {
            msg = "";
            List<SaikJsonPersonItem> result = new List<SaikJsonPersonItem>();
            try
            {
                if (Communication != null)
                {

                    if (loginResp != null)
                    {
                        var res = Communication.GetPersons(loginResp.Token);
                        if (res != null)
                        {
                            if (!res.HasError)
                            {
                                LogsTools.AddLogToFile("Get cards ok", Name, false);

                                result = res.ResultData.Where(x => x.GroupId > 1 && (x.AccessLevel != 100 && x.AccessLevel != 1000)).ToList();
                            }
                            else
                            {
                                msg = res.ErrorMessage;
                                LogsTools.AddLogToFile("Get cards error " + res.ErrorMessage, Name, false);
                                result = null;
                            }
                        }
                        else
                        {
                            msg = Translation.dictionary.Instance["Error"];
                        }
                        
                    }
                    else
                    {
                        msg = Log.GetTypeDescription(Logs.Enum.LogType.LoginError);
                    }
                }
                else
                {
                    msg = Log.GetTypeDescription(Logs.Enum.LogType.LoginError);
                }
            }
            catch (Exception ex)
            {
                // An exception sets msg, so callers do not read the empty list as the server
                // having no employees.
                msg = Translation.dictionary.Instance["Error"];
                LogsTools.AddErrorToFileWithInnerExceptions("SaikServer CardsFromAPI: " + ex.Message + " " + (ex.StackTrace != null ? ex.StackTrace : ""), ex);                
            }
            return result;
        }
          /// <summary>
          /// Fixed list of access types offered for employees, as value and translated label pairs.
          /// </summary>
          public List<CardSettings> PersonAccessTypes()
        {
            return new List<CardSettings>()
            {
                new CardSettings("0",Translation.dictionary.Instance["None"]),
                new CardSettings("1",Translation.dictionary.Instance["Alarms"]),
                new CardSettings("2",Translation.dictionary.Instance["Reports"]),
                new CardSettings("3",Translation.dictionary.Instance["Reservations"]),
                new CardSettings("6",Translation.dictionary.Instance["Access group admin"]),
                new CardSettings("7",Translation.dictionary.Instance["Group admin"]),
                new CardSettings("10",Translation.dictionary.Instance["RCP admin"]),
                new CardSettings("13",Translation.dictionary.Instance["Access admin"]),
                new CardSettings("14",Translation.dictionary.Instance["Admin of employees"])
            };
        }

        /// <summary>
        /// Converts a group for sending. A group marked ADDED is sent with GroupId 0 instead of its
        /// local id; other groups are sent with their own id.
        /// </summary>
        private SaikJsonPersonGroup MakeJsonGroup(SaikEmployeeGroup gr)
        {
            SaikJsonPersonGroup json = new SaikJsonPersonGroup();
            json.ParentGroupId = gr.ParentGroupId;
            json.Name = gr.Name;
            json.ExternallGroupParent = gr.ExternallGroupParent;
            json.ExternallGroupId = gr.ExternallGroupId;
            if (gr.Changed == SaikPersonModified.ADDED)
            {
                json.GroupId = 0;
            }
            else
            {
                json.GroupId = gr.GroupId;
            }
            json.TableId = gr.TableId;

            return json;
        }

        /// <summary>
        /// Converts a timezone for sending. An entry marked ADDED is sent with TimezoneId 0; the
        /// others keep their id.
        /// </summary>
        private SaikJsonTimezoneItem MakeJsonTimezone(SaikTimeZone gr)
        {
            SaikJsonTimezoneItem json = new SaikJsonTimezoneItem();
            json.Name = gr.Name;
            json.Weekdays = gr.Weekdays;
            json.ValidFrom = gr.ValidFrom;
            if (gr.Changed == SaikPersonModified.ADDED)
            {
                json.TimezoneId = 0;
            }
            else
            {
                json.TimezoneId = gr.TimezoneId;
            }
            json.TimezoneType = gr.TimezoneType;
            json.ValidUntil = gr.ValidUntil;

            return json;
        }

        /// <summary>
        /// Sends timezone changes one at a time and then reloads the list. An entry whose id is in
        /// the cached Timezones is deleted when marked REMOVED and otherwise sent as a
        /// modification; an unknown id is sent as an addition. The loop stops at the first call
        /// that returns false. Outside exceptions result holds the reloaded list, and success needs
        /// both an empty reload error and an empty msg.
        /// </summary>
        public bool SaveTimezones(ref string msg, List<SaikTimeZone> timezones, out List<SaikTimeZone> result)
        {
            bool retVal = false;
            
            result = new List<SaikTimeZone>();
            try
            {
                foreach (var gr in timezones)
                {
                    // The cached list decides between modify and add, so it must reflect the
                    // server's current ids.
                    if (Timezones.Find(x => x.TimezoneId == gr.TimezoneId) != null)
                    {
                        if (gr.Changed != SaikPersonModified.REMOVED)
                        {
                            if (!SendToModifyOrAddTimezone(ref msg, MakeJsonTimezone(gr)))
                            {
                                break;
                            }
                        }
                        else
                        if (gr.Changed == SaikPersonModified.REMOVED)
                        {
                            if (!SendToDeleteTimezone(ref msg, MakeJsonTimezone(gr)))
                            {
                                break;
                            }
                        }



                    }
                    else
                    {
                        // it is a new timezone

                        if (!SendToModifyOrAddTimezone(ref msg, MakeJsonTimezone(gr)))
                        {
                            break;
                        }
                    }
                }
                // msg holds the last answered call's ErrorMessage, so a failing call sets it
                // before the loop breaks.
                if (!string.IsNullOrEmpty(msg))
                {
                    LogsTools.AddLogToFile("save timezones error " + msg, Name, false);
                }
                else
                {
                    LogsTools.AddLogToFile("save timezones", Name, false);
                }
                string err = "";
                // Reloaded even after a failure, so the caller sees the server's actual list.
                ActualiseTimezones(ref err);
                result = Timezones;
                if (!string.IsNullOrEmpty(err))
                {
                    msg = err;
                    return false;
                }
                if (!string.IsNullOrEmpty(msg))
                {
                    return false;
                }

                return true;
            }
            catch (Exception)
            {
                // An exception returns false, leaving result empty and msg as it was.
                retVal = false;
            }
            return retVal;
        }

        /// <summary>
        /// Same flow as SaveTimezones for employee groups. Ids known in EmployeeGroups are modified
        /// or deleted, and unknown ids are added. The loop stops at the first failure, and groups
        /// are reloaded through GetGroups into result and the cache.
        /// </summary>
        public bool SaveEmployeeGroups(ref string msg, List<SaikEmployeeGroup> groups, out List<SaikEmployeeGroup> result)
        {
            bool retVal = false;
            result = new List<SaikEmployeeGroup>();
            try
            {
                foreach (var gr in groups)
                {
                    if (EmployeeGroups.Find(x => x.GroupId == gr.GroupId) != null)
                    {
                        if (gr.Changed != SaikPersonModified.REMOVED)
                        {
                            if (!SendToModifyOrAddEmployeeGroup(ref msg, MakeJsonGroup(gr)))
                            {
                                break;
                            }
                        }
                        else
                        if (gr.Changed == SaikPersonModified.REMOVED)
                        {
                            if (!SendToDeleteEmployeeGroup(ref msg, MakeJsonGroup(gr)))
                            {
                                break;
                            }
                        }



                    }
                    else
                    {
                        // it is a new group

                        if (!SendToModifyOrAddEmployeeGroup(ref msg, MakeJsonGroup(gr)))
                        {
                            break;
                        }
                    }
                }
                if (!string.IsNullOrEmpty(msg))
                {
                    LogsTools.AddLogToFile("save employee groups error " + msg, Name, false);
                }
                else
                {
                    LogsTools.AddLogToFile("save employee groups", Name, false);
                }
                string err = "";
                // Replaces EmployeeGroups and result with the server's current groups.
                GetGroups(ref err, out result);
                if (!string.IsNullOrEmpty(err))
                {
                    msg = err;
                    return false;
                }
                if (!string.IsNullOrEmpty(msg))
                {
                    return false;
                }

                return true;
            }
            catch (Exception)
            {
                retVal = false;
            }
            return retVal;
        }

        /// <summary>
        /// Sends one timezone with SetTimezones and returns whether the response had no error. Its
        /// ErrorMessage is copied into msg, so each answered call overwrites msg. Without a login
        /// it returns false and leaves msg as it was; exceptions are logged and give false.
        /// </summary>
        private bool SendToModifyOrAddTimezone(ref string msg, SaikJsonTimezoneItem gr)
        {
            
            bool retVal = false;
            try
            {
                if (Communication != null)
                {
                    if (loginResp == null)
                    {
                        return false;
                    }
                    var resp = Communication.SetTimezones(loginResp.Token, gr);
                    if (resp != null)
                    {
                        retVal = !resp.HasError;
                        msg = resp.ErrorMessage;
                    }

                }
                else
                {
                    msg = Log.GetTypeDescription(Logs.Enum.LogType.LoginError);
                }
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("SaikServer SetTimezones ", ex);
            }
            return retVal;
        }

        /// <summary>
        /// Sends one group in a one-item list with SetPersonGroups, with the same result and msg
        /// rules as SendToModifyOrAddTimezone.
        /// </summary>
        private bool SendToModifyOrAddEmployeeGroup(ref string msg, SaikJsonPersonGroup gr)
        {

            bool retVal = false;
            try
            {
                if (Communication != null)
                {
                    if (loginResp == null)
                    {
                        return false;
                    }
                    var resp = Communication.SetPersonGroups(loginResp.Token, new List<SaikJsonPersonGroup>() { gr });
                    if (resp != null)
                    {
                        retVal = !resp.HasError;
                        msg = resp.ErrorMessage;
                    }

                }
                else
                {
                    msg = Log.GetTypeDescription(Logs.Enum.LogType.LoginError);
                }
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("SaikServer SetGroups ", ex);
            }
            return retVal;
        }

        /// <summary>
        /// Deletes a group by its GroupId, with the same result and msg rules as
        /// SendToModifyOrAddTimezone.
        /// </summary>
        private bool SendToDeleteEmployeeGroup(ref string msg,SaikJsonPersonGroup gr)
        {
            bool retVal = false;
            try
            {
                if (Communication != null)
                {
                    if (loginResp == null)
                    {
                        return false;
                    }
                    var resp = Communication.DelPersonGroup(loginResp.Token, gr.GroupId);
                    if (resp != null)
                    {
                        retVal = !resp.HasError;
                        msg = resp.ErrorMessage;
                    }

                }
                else
                {
                    msg = Log.GetTypeDescription(Logs.Enum.LogType.LoginError);
                }
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("SaikServer SetGroups ", ex);
            }
            return retVal;
        }

        /// <summary>
        /// Deletes a timezone by its TimezoneId, with the same result and msg rules as
        /// SendToModifyOrAddTimezone.
        /// </summary>
        private bool SendToDeleteTimezone(ref string msg, SaikJsonTimezoneItem gr)
        {
            bool retVal = false;
            try
            {
                if (Communication != null)
                {
                    if (loginResp == null)
                    {
                        return false;
                    }
                    var resp = Communication.DelTimezone(loginResp.Token, gr.TimezoneId);
                    if (resp != null)
                    {
                        retVal = !resp.HasError;
                        msg = resp.ErrorMessage;
                    }

                }
                else
                {
                    msg = Log.GetTypeDescription(Logs.Enum.LogType.LoginError);
                }
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("SaikServer SetGroups ", ex);
            }
            return retVal;
        }

        /// <summary>
        /// Reads employee groups from the server. On failure it returns an empty list with errMsg
        /// set to the server, login or generic error text. errMsg is cleared only by a successful
        /// response with data; otherwise it keeps the caller's value.
        /// </summary>
        public List<SaikEmployeeGroup> PersonGroupsFromApi(ref string errMsg)
        {
            List<SaikEmployeeGroup> result = new List<SaikEmployeeGroup>();
            try
            {
                if (Communication != null)
                {

                    if (loginResp != null)
                    {
                        var response = Communication.GetPersonGroups(loginResp.Token);
                        if (response != null)
                        {
                            if (!response.HasError)
                            {
                                result = new List<SaikEmployeeGroup>();

                                if (response.ResultData != null)
                                {
                                    errMsg = "";
                                    foreach (SaikJsonPersonGroup p in response.ResultData)
                                    {
                                        // Constructor arguments: external id, external parent,
                                        // group id, parent group id, name and table id.
                                        result.Add(new SaikEmployeeGroup(p.ExternallGroupId, p.ExternallGroupParent, p.GroupId, p.ParentGroupId, p.Name, p.TableId));
                                    }
                                    LogsTools.AddLogToFile("get person groups ok", Name, false);
                                }
                            }
                            else
                            {
                                LogsTools.AddLogToFile("get person groups error " + response.ErrorMessage, Name, false);
                                errMsg = response.ErrorMessage;

                            }
                        }
                       
                    }
                    else
                    {
                        errMsg = Log.GetTypeDescription(Logs.Enum.LogType.LoginError);
                    }
                }
                else
                {
                    errMsg = Log.GetTypeDescription(Logs.Enum.LogType.LoginError);
                }
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("SaikServer GroupsFromAPI: " + ex.Message + " " + (ex.StackTrace != null ? ex.StackTrace : ""), ex);
                errMsg = Translation.dictionary.Instance["Error"];                
            }
            return result;
        }

        /// <summary>
        /// Runtime cache excluded from XML. ActualiseTimezones replaces or refills it, including
        /// through SaveTimezones' reload, and it falls back to GetDefaultTimezones on failure.
        /// </summary>
        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public List<SaikTimeZone> Timezones { get { return timezones; } set { timezones = value; } }        

        /// <summary>
        /// Event type table read by AddEvent, excluded from XML and rebuilt on each connect.
        /// </summary>
        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public List<SaikEventType> EventTypes { get { return eventTypes; } set { eventTypes = value; } }

        /// <summary>
        /// Group cache excluded from XML, replaced by each GetGroups call.
        /// </summary>
        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public List<SaikEmployeeGroup> EmployeeGroups { get { return employeeGroups; } set { employeeGroups = value; } }

        /// <summary>
        /// Log types this server can produce: the base class's types plus the connection, time,
        /// access and network types used in this class.
        /// </summary>
        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<Logs.Enum.LogType> PossibleLogTypes
        {
            get
            {
                List<Logs.Enum.LogType> types = new List<LogType>();

                types.AddRange(base.PossibleLogTypes);
                types.Add(LogType.ConnectionLost);
                types.Add(LogType.TimeChanged);
                types.Add(LogType.Alarm);
                types.Add(LogType.DeviceError);
                types.Add(LogType.TimeNotChanged);
                types.Add(LogType.ReportError);
                types.Add(LogType.PinChanged);
                types.Add(LogType.LogAccessChanged);
                types.Add(LogType.LogAccessRemoved);
                types.Add(LogType.LogAccessNotModified);
                types.Add(LogType.LogAccessNotChanged);
                types.Add(LogType.LogAccessChangingError);
                types.Add(LogType.LogAccessNotRemoved);
                types.Add(LogType.AccessCardIncorrectNotRecognized);
                types.Add(LogType.AccessCardRecognized);
                types.Add(LogType.NetworkError);

                return types;
            }
        }

        /// <summary>
        /// Adds the alarm state to the base class's states.
        /// </summary>
        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                List<State> states = new List<State>();

                states.AddRange(base.PossibleStates);

                states.Add(State.alarm);

                return states;
            }
        }

        /// <summary>
        /// The only order offered is setting the time, which DoCommand handles.
        /// </summary>
        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                return new List<Order>()
                    {
                    new TimeSetOrder(OrderKind.setTime),                    
                };
            }
        }

        

        /// <summary>
        /// Parses an event timestamp in "yyyy-MM-dd HH:mm:ss.FFF"; FFF makes the fraction optional,
        /// so "12:30:05" and "12:30:05.25" both parse. A parsed time goes to
        /// CheckTimeSynchronization with 3 and re-arms the format warning. An unparseable time is
        /// replaced by now and logs ReportError only on the first failure since the last success.
        /// </summary>
        private DateTime GetDateTime(SaikJsonEventItem item)
        {
            DateTime date;
            if (!DateTime.TryParseExact(item.EventDate, "yyyy-MM-dd HH:mm:ss.FFF", null, System.Globalization.DateTimeStyles.None, out date))
            {
                // error format check device time
                date = DateTime.Now;
                if (firstDateTimeFormatTime)
                {
                    firstDateTimeFormatTime = false;
                    Kernel.Instance.AddLog(new DeviceLog(LogType.ReportError, this, this.Name, Log.GetTypeDescription(LogType.ReportError), date, true));
                }

            }
            else
            {
                CheckTimeSynchronization(date, 3);
                firstDateTimeFormatTime = true;
            }
            return date;
        }

        /// <summary>
        /// True until a format error has been logged. GetDateTime resets it after each valid
        /// timestamp, so each run of bad timestamps is reported once.
        /// </summary>
        private bool firstDateTimeFormatTime = true;

        /// <summary>
        /// Sends the time as an order with KeyId and DeviceId 0, OrderType 5, and the formatted
        /// time in Description. A false from SendOrderCommand means success and logs TimeChanged;
        /// true logs TimeNotChanged. Without a client or login nothing is sent or logged.
        /// </summary>
        protected override void SetTimeOnDevice(DateTime time)
        {
            if (Communication != null && loginResp != null)
            {
                SaikJsonOrderRequest req = new SaikJsonOrderRequest();
                req.KeyId = 0;
                req.DeviceId = 0;
                req.OrderType = 5;
                req.Description = time.ToString("yyyy-MM-dd HH:mm:ss");
                LogsTools.AddLogToFile("send time to device", Name, false);
                if (!SendOrderCommand(req))
                {
                    Kernel.Instance.AddLog(new DeviceLog(LogType.TimeChanged, this, this.Name, Translation.dictionary.Instance["Time changed"], DateTime.Now, true));
                } 
                else
                {
                    Kernel.Instance.AddLog(new DeviceLog(LogType.TimeNotChanged, this, this.Name, Translation.dictionary.Instance["Time server error"], DateTime.Now, true));
                }
            }
        }

        /// <summary>
        /// Only setTime orders are handled; SetTime receives the order with true, and other kinds
        /// are ignored.
        /// </summary>
        internal override void DoCommand(Order order)
        {
            if (order != null)
            {
                if (order.Kind == OrderKind.setTime)
                {
                    SetTime(order, true);
                }
            }
        }
    }
}
