/*
 * Connects to a Kantech server through the SmartLink wrapper and mirrors its doors, partitions,
 * detectors, relays, controllers and cards into the shared object and person stores. ForceConnect
 * copies the version-specific DLL on first start, logs in, loads or refreshes the configuration,
 * then starts two background threads. One thread polls child devices round-robin for status; the
 * other polls event strings, which are split on '|' and routed by numeric code into logs and
 * device state changes. Disconnect clears the flags both loops test. The card methods parse
 * character-28-delimited key=value replies into CardParameters and write a timestamp into card
 * photos.
 */
using Logs.Enum;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Text;
using System.Threading;
using Translation;
using Utilities;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Server-side model of one Kantech installation. It is both a connectable IP system and the
    /// parent of its Kantech child devices, which are looked up by this object's Id. It also owns
    /// the SmartLink session that every command and query below goes through, so the public door,
    /// relay, input and partition commands only act while ForceConnect has logged in.
    /// </summary>
    [Serializable]
    public class KantechServer : SystemIP, IAlarmSystem, IAccessControl, IPermission, IUndeletableElement
    {
        public string Login { get; set; }
        /// <summary>
        /// Plain-text password that exists only during an active session. ForceConnect moves any
        /// non-empty value into PasswordEncrypted through the DecryptedPassword setter, and that
        /// setter empties Pass again, so the plain value does not stay around to be stored.
        /// </summary>
        public string Pass { get; set; }

        /// <summary>
        /// Encrypted password stored in database. Used for decryption when needed.
        /// </summary>
        public string PasswordEncrypted { get; set; }

        /// <summary>
        /// Gets or sets the decrypted password. Automatically decrypts PasswordEncrypted when accessed if Pass is not set.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string DecryptedPassword
        {
            // A non-empty Pass always wins over PasswordEncrypted. An empty stored value, or a
            // decryption that throws, both come back as an empty string, so callers cannot tell a
            // missing password from one that failed to decrypt.
            get
            {
                // If Pass is set (during active session), use it
                if (!string.IsNullOrEmpty(Pass))
                {
                    return Pass;
                }

                // Otherwise, decrypt from PasswordEncrypted
                if (string.IsNullOrEmpty(PasswordEncrypted))
                {
                    return "";
                }

                try
                {
                    return Seldelor.Utilities.SimpleEncryptor.DecryptFromString(PasswordEncrypted);
                }
                catch
                {
                    return "";
                }
            }
            // Both null and empty input store an empty PasswordEncrypted. An exception from
            // EncryptToString is swallowed and also leaves it empty. Pass is cleared in every
            // branch, so after any assignment the getter has to decrypt.
            set
            {
                // Store encrypted version and clear plain text Pass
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
                
                // Clear plain text Pass to avoid it being serialized
                Pass = "";
            }
        }

        /// <summary>
        /// Sleep times in milliseconds between iterations of the state-polling and event-polling
        /// threads. Both are set to 50 by the named constructor.
        /// </summary>
        public int AskPeriod { get; set; }
        public int AskEventPeriod { get; set; }

        /// <summary>
        /// Public field set to true after the first full configuration load in ForceConnect. Later
        /// reconnects then only rebuild the child id list instead of re-reading every device and
        /// card. Setting it back to false forces a full reload on the next connect.
        /// </summary>
        public bool NoActualisation;

        /// <summary>
        /// Czy aktualica byla zrobiana po raz drugi?
        /// </summary>
        private bool secondNoConnection = false;

        /// <summary>
        /// Czy pierwsze polaczenie ustanowione??
        /// </summary>
        private bool firstStart = false;

        /// <summary>
        /// Czy aktualizowac typy kart dla istniejacych persoonow
        /// </summary>
        private bool actualiseUsersCardType = false;

        /// <summary>
        /// Loop flag for the event thread. AskForEvents sets it to true on entry, and only
        /// Disconnect clears it.
        /// </summary>
        private bool eventAsk = true;

        // Tag used by kantech server for user management
        public int Tag { get; set; }

        /// <summary>
        /// Dane do biblioteki dll - sciezka
        /// </summary>
        private string dllDirectory;

        /// <summary>
        /// Polling threads are recreated on each successful connect and excluded from
        /// serialization, because a running thread cannot be serialized.
        /// </summary>
        [NonSerialized]
        private Thread askEvThread;
        [NonSerialized]
        private Thread askThread;

        /// <summary>
        /// Set to false after the first event whose timestamp fails to parse, so the "time from
        /// TORLAREN server" warning is logged once per run of bad timestamps. A timestamp that
        /// parses sets it back to true.
        /// </summary>
        private bool firstDateTimeFormatTime = true;
        /// <summary>
        /// Loop flag for the state-polling thread. AskForStates sets it to true and Disconnect
        /// clears it.
        /// </summary>
        private bool ask = true;
        /// <summary>
        /// Position of the last id returned by GetNextId within myChildrenIds. It advances by one
        /// per poll and wraps to 0.
        /// </summary>
        private int devIdx;

        /// <summary>
        /// Static, so one list is shared by every KantechServer instance in the process. It is
        /// filled in ForceConnect or GetAllKantechElements from the children of whichever server
        /// ran last, and GetNextId reads it.
        /// </summary>
        [NonSerialized]
        private static List<long> myChildrenIds;
        /// <summary>
        /// Numbers reported by the server for the device kind being synchronised. Each CheckAndAdd*
        /// method appends to it, and the matching DeleteOld* method reads it and then clears it for
        /// the next kind.
        /// </summary>
        [NonSerialized]
        private List<long> newDeviceNumbers;


        /// <summary>
        /// Parameterless constructor kept for serialization. Properties are then filled from stored
        /// data rather than through the named constructor.
        /// </summary>
        public KantechServer() { }

        /// <summary>
        /// IP port is passed as 0 to the base. The password goes through DecryptedPassword, so only
        /// its encrypted form is kept, and Pass ends up empty.
        /// </summary>
        public KantechServer(string name, int tag, string ip, string login, string pass)
            : base(name, ip, 0)
        {
            Login = login;
            DecryptedPassword = pass; // Use setter to encrypt
            AskPeriod = 50;
            AskEventPeriod = 50;
            Tag = tag;
        }

        /// <summary>
        /// Finalizer. It closes the SmartLink session only when this process is the server and the
        /// Torlaren server is receiving or stopping, so clients and idle servers leave the session
        /// alone. The finalizer runs on the finalizer thread at an unpredictable time after the
        /// object becomes unreachable.
        /// </summary>
        ~KantechServer()
        {
            // Only disconnect SmartLink if we're the server
            if (ApplicationType.AmIServer && 
                Kernel.Instance.Torlaren != null && 
                (Kernel.Instance.Torlaren.ServerState == TorlarenServerState.Receiving || 
                 Kernel.Instance.Torlaren.ServerState == TorlarenServerState.Stopping))
            {
                DisconnectSmartlink();
            }
        }

        /// <summary>
        /// Connection sequence. It encrypts any pending plain password, prepares the DLL once, and
        /// logs in with Tag, IP, Login and the decrypted password. On success it loads the
        /// configuration the first time and only refreshes child ids later, then starts both
        /// polling threads and updates group card types if that is still pending. Any exception is
        /// logged and reported as a failed connect (false), so parsing errors during the
        /// configuration load also end up here.
        /// </summary>
        protected override bool ForceConnect()
        {
            try
            {
                // Move a plain text password into its encrypted form
                if (!string.IsNullOrEmpty(Pass))
                {
                    DecryptedPassword = Pass;
                }

                // firstStart is per instance and never reset, so the DLL copy and the request to
                // update group card types happen only on the first connect attempt of this object,
                // even if that attempt fails.
                if (!firstStart)
                {
                    firstStart = true;
                    SetPathForSmartDLL();
                    actualiseUsersCardType = true;
                }

                int connected = SmartLink.ConnectAndLogin(Tag, IP, Login, DecryptedPassword);

                // ConnectAndLogin returns an ErrorDescriptionSmartLink code, and only noError
                // counts as success. A success also re-arms the one-time failure log by clearing
                // secondNoConnection.
                if (connected == (int)ErrorDescriptionSmartLink.noError)
                {
                    secondNoConnection = false;
                    AddLogAndSetDeviceState(LogType.connection);
                    
                    // The first successful connect reads every device and card from the server.
                    // Later ones only rebuild the static child id list that GetNextId walks, which
                    // is enough for polling to resume.
                    if (!NoActualisation)
                    {
                        NoActualisation = true;
                        GetAllKantechElements(false);
                        LogsTools.AddLogToFile("Getting configuration Kantech: OK");
                    }
                    else
                    {
                        // Optimization: Only extract IDs, not the entire AppObject
                        myChildrenIds = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(Id)
                            .Cast<AppObject>()
                            .Select(appOb => appOb.Id)
                            .ToList();
                    }
                    
                    // Each successful connect starts two new threads. The loop flags are reset to
                    // true inside the thread bodies, so a previous Disconnect does not keep the
                    // new loops from running.
                    StartAskingProcedure();
                    StartAskingForEventsProcedure();
                    
                    if (actualiseUsersCardType)
                    {
                        ActualiseCardTypeForUsers();
                    }
                    return true;
                }
                else
                {
                    // Only the first failure after a success is logged, with the enum name of the
                    // returned code. Repeated failed retries stay silent until a connect succeeds
                    // again.
                    if (!secondNoConnection)
                    {
                        var errorDescription = ((ErrorDescriptionSmartLink)connected).ToString();
                        Kernel.Instance.AddLog(new DeviceLog(LogType.failure, this, Name, dictionary.Instance["Can't connect to smartlink"] + "(" + errorDescription + ")", DateTime.Now));
                        LogsTools.AddLogToFile("Kantech error connect: " + errorDescription);
                        secondNoConnection = true;
                    }
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogsTools.AddLogToFile("Kantech.ForceConnect :" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Selects the smartdll.dll build that matches the concrete server type and copies it over
        /// smartdll.dll in the application base directory, overwriting any existing copy. The last
        /// branch tests the class itself, which every instance satisfies, so derived types must be
        /// tested above it or they would all get the Kantech5243 build. If the chosen file does not
        /// exist, nothing is copied and the current DLL stays in place.
        /// </summary>
        private void SetPathForSmartDLL()
        {
            dllDirectory = "";

            if (this is KantechServer6034)
            {
                dllDirectory = AppDomain.CurrentDomain.BaseDirectory + @"Kantech\dlls\Kantech6034\smartdll.dll";
            }
            else if (this is KantechServer6)
            {
                dllDirectory = AppDomain.CurrentDomain.BaseDirectory + @"Kantech\dlls\Kantech6151\smartdll.dll";
            }
            else if (this is KantechServer6153)
            {
                dllDirectory = AppDomain.CurrentDomain.BaseDirectory + @"Kantech\dlls\Kantech6153\smartdll.dll";
            }
            else if (this is KantechServer6163)
            {
                dllDirectory = AppDomain.CurrentDomain.BaseDirectory + @"Kantech\dlls\Kantech6163\smartdll.dll";
            }
            else if (this is KantechServer6342)
            {
                dllDirectory = AppDomain.CurrentDomain.BaseDirectory + @"Kantech\dlls\Kantech6342\smartdll.dll";
            }
            else if (this is KantechServer6354)
            {
                dllDirectory = AppDomain.CurrentDomain.BaseDirectory + @"Kantech\dlls\Kantech6354\smartdll.dll";
            }
            else if (this is KantechServer7102)
            {
                dllDirectory = AppDomain.CurrentDomain.BaseDirectory + @"Kantech\dlls\Kantech7102\smartdll.dll";
            }
            else if (this is KantechServer7106)
            {
                dllDirectory = AppDomain.CurrentDomain.BaseDirectory + @"Kantech\dlls\Kantech7106\smartdll.dll";
            }
            else if (this is KantechServer7111)
            {
                dllDirectory = AppDomain.CurrentDomain.BaseDirectory + @"Kantech\dlls\Kantech7111\smartdll.dll";
            }
            else if (this is KantechServer7130)
            {
                dllDirectory = AppDomain.CurrentDomain.BaseDirectory + @"Kantech\dlls\Kantech7130\smartdll.dll";
            }
            else if (this is KantechServer)
            {
                dllDirectory = AppDomain.CurrentDomain.BaseDirectory + @"Kantech\dlls\Kantech5243\smartdll.dll";
            }

            if (dllDirectory != "" && File.Exists(dllDirectory))
            {
                File.Copy(dllDirectory, AppDomain.CurrentDomain.BaseDirectory + "smartdll.dll", true);
            }
        }

        /// <summary>
        /// Gives every Manager group that has no card types a copy of the server's current card
        /// types, then saves the groups. GetCardTypesAccessGroups has already pruned stale types
        /// from all groups. The flag is cleared only inside the non-null branch, so a failed read
        /// leaves the update pending for the next connect. Each group receives its own deep clone,
        /// so editing one group's list does not change another's.
        /// </summary>
        private void ActualiseCardTypeForUsers()
        {
            List<CardSettings> cardTypes = new List<CardSettings>();
            List<CardSettings> cardAccessGroups = new List<CardSettings>();
            GetCardTypesAccessGroups(ref cardTypes, ref cardAccessGroups);
            if (cardTypes != null)
            {
                actualiseUsersCardType = false;
                List<CardSettings> cardTypesSave = Cloner.CloneObject<List<CardSettings>>(cardTypes);
                if (cardTypesSave != null)
                {
                    foreach (DorsaTor.Essential.GroupWithUsers group in DorsaTor.Essential.GroupsWithUsers.Instance.LGroupsWithUsersList)
                    {
                        if (group.Type == UserType.Manager && group.CardTypes.Count == 0)
                        {
                            group.CardTypes = Cloner.CloneObject<List<CardSettings>>(cardTypesSave);
                        }
                    }
                    DorsaTor.Essential.GroupsWithUsers.Instance.Save();
                }
            }
        }
    

        /// <summary>
        /// Background thread, so it does not keep the process alive on shutdown.
        /// </summary>
        private void StartAskingForEventsProcedure()
        {
            askEvThread = new Thread(AskForEvents);
            askEvThread.IsBackground = true;
            askEvThread.Start();
        }

        /// <summary>
        /// While the shared connections object reports an update in progress, both polling loops
        /// skip their SmartLink calls and only sleep.
        /// </summary>
        private bool CheckIfActualisation()
        {
            return Kernel.Instance.Connections.CheckIfActualisation();
        }

        /// <summary>
        /// Runs until Disconnect clears eventAsk. One event string is fetched per iteration, so at
        /// most one event per AskEventPeriod milliseconds is drained; with the default 50 ms that
        /// is about 20 events per second.
        /// </summary>
        private void AskForEvents()
        {
            eventAsk = true;
            while (eventAsk)
            {
                if (!CheckIfActualisation())
                {
                    TryToGetEvent();
                }
                Thread.Sleep(AskEventPeriod);
            }
        }

        /// <summary>
        /// An event is processed only when SmartLink reports error 0 and returns non-blank text.
        /// Any other result is dropped without logging.
        /// </summary>
        private void TryToGetEvent()
        {
            int err = 0;
            string result = SmartLink.GetKantechEventString(ref err);
            if (err == 0 && !String.IsNullOrWhiteSpace(result))
            {
                AddEvent(result);
            }
        }

        private void SetDisconnected()
        {
            Disconnect();
        }

        /// <summary>
        /// Each helper resolves the target device from field 4 of the split event and silently does
        /// nothing when no child matches. Otherwise it passes the state and value to
        /// Kernel.SetState.
        /// </summary>
        private void CancelAlarm(string[] p)
        {
            AppObject appOb = GetMyDevString(p);
            if (appOb != null)
                Kernel.Instance.SetState(appOb, State.alarm, false);
        }

        private void CancelDamage(string[] p)
        {
            AppObject appOb = GetMyDevString(p);
            if (appOb != null)
                Kernel.Instance.SetState(appOb, State.damage, false);
        }
        private void SetDamage(string[] p)
        {
            AppObject appOb = GetMyDevString(p);
            if (appOb != null)
                Kernel.Instance.SetState(appOb, State.damage, true);
        }

        private void SetStateRelay(string[] p, bool val)
        {
            AppObject appOb = GetMyDevString(p);
            if (appOb != null)
                Kernel.Instance.SetState(appOb, State.on, val);
        }

        private void SetStateDoor(string[] p, State newState, bool val)
        {
            AppObject appOb = GetMyDevString(p);
            if (appOb != null)
                Kernel.Instance.SetState(appOb, newState, val);
        }
        private void SetStateInput(string[] p, State newState, bool val)
        {
            AppObject appOb = GetMyDevString(p);
            if (appOb != null)
                Kernel.Instance.SetState(appOb, newState, val);
        }

        /// <summary>
        /// Maps a Kantech event code to translated display text. Unknown codes fall back to the
        /// translated word "Event" followed by a space; AddDevEvent then appends the code, so an
        /// unknown code of 999 becomes "Event  (999)". Codes 230 and 246 share one text, as do 231
        /// and 248.
        /// </summary>
        private string GetEventDescription(int idx)
        {
            switch (idx)
            {
                case 30:  // Controller communication failed
                    return dictionary.Instance["Controller communication failed"];
                case 31:   // Controller communication restored
                    return dictionary.Instance["Controller communication restored"];
                case 32:   // Controller AC power failed
                    return dictionary.Instance["Controller AC power failed"];
                case 33:   // Controller AC power restored
                    return dictionary.Instance["Controller AC power restored"];
                case 80:   // Door forced open restored
                    return dictionary.Instance["Door forced open restored"];
                case 81:   // Door closed
                    return dictionary.Instance["Door closed/normal condition"];
                case 82:   // Door forced open
                    return dictionary.Instance["Door forced open"];
                case 84:   // Door open too long
                    return dictionary.Instance["Door open too long"];
                case 85:  // Door alarm on re-lock
                    return dictionary.Instance["Door alarm on re-lock"];
                case 92:  // Invalid keypad code -Bad code on keypad
                    return dictionary.Instance["Bad code on keypad"];
                case 120:  // Input restored
                    return dictionary.Instance["Input restored or in normal condition"];
                case 123:  // Input in alarm
                    return dictionary.Instance["Input in alarm"];
                case 150:  // Relay activated by schedule
                    return dictionary.Instance["Relay activated by schedule"];
                case 151:   // Relay deactivated by schedule
                    return dictionary.Instance["Relay deactivated by schedule"];
                case 152:  // Relay activated by input
                    return dictionary.Instance["Relay activated by input"];
                case 153:   // Relay deactivated by input
                    return dictionary.Instance["Relay deactivated by input"];
                case 160:  // Relay activated by event
                    return dictionary.Instance["Relay activated by an event"];
                case 162:   // Relay deactivated by event
                    return dictionary.Instance["Relay deactivated by an event"];

                case 199: // Card unknown
                    return dictionary.Instance["Access denied - Card not loaded in controller"];
                case 200:  // Time out on access granted
                    return dictionary.Instance["Time-out on access granted"];
                case 201:   // Access - Second entrance
                    return dictionary.Instance["Access - Second entrance"];
                case 202:   // Access - Door unlocked
                    return dictionary.Instance["Access - Door unlocked"];
                case 203:  // Access granted
                    return dictionary.Instance["Access granted"];
                case 204:  // Access denied - Card unknown
                    return dictionary.Instance["Access denied - Card unknown"];
                case 205:  // Access denied - Bad card status
                    return dictionary.Instance["Access denied - Bad card status"];
                case 206:  // Access denied - Card lost or stolen
                    return dictionary.Instance["Access denied - Card lost or stolen"];
                case 207:  // Access denied - Card expired
                    return dictionary.Instance["Access denied - Card expired"];
                case 208:  // Access denied - Card pending
                    return dictionary.Instance["Access denied - Card pending"];
                case 213:  // Access denied - Bad access level
                    return dictionary.Instance["Access denied - Bad access level"];
                case 215:  // Access denied - Passback bad location
                    return dictionary.Instance["Access denied - Passback bad location"];
                case 220:  // Access denied - Interlock active
                    return dictionary.Instance["Access denied - Interlock active"];
                case 221: // Access denied - Door manually disabled
                    return dictionary.Instance["Access denied - Door manually disabled"];
                case 225:  // Access granted - Passback bad location
                    return dictionary.Instance["Access granted - Passback bad location"];
                case 230:  // Access denied - Waiting second card
                    return dictionary.Instance["Access denied - Waiting second card"];
                case 231:   // Access denied - Door armed - alarm interface
                    return dictionary.Instance["Access denied - Door armed - alarm interface"];
                case 234:  // Card traced
                    return dictionary.Instance["Card traced"];

                case 242:  // Invalid keypad code
                    return dictionary.Instance["Invalid keypad code"];
                case 246:   // Access denied - Waiting second card
                    return dictionary.Instance["Access denied - Waiting second card"];
                case 247:   // Access denied Access denied - Reader or keypad locked
                    return dictionary.Instance["Access denied - Reader or keypad locked"];
                case 248:   // Access denied Access denied - Door armed - alarm interface
                    return dictionary.Instance["Access denied - Door armed - alarm interface"];

                case 258:  // Access denied
                    return dictionary.Instance["Access denied"];

                case 271:  // Card expired
                    return dictionary.Instance["Card expired"];

                case 280:  // Alarm system activated
                    return dictionary.Instance["Alarm system activated"];
                case 281:   // Alarm system deactivated
                    return dictionary.Instance["Alarm system deactivated"];
                case 282:  // Alarm system armed
                    return dictionary.Instance["Alarm system armed"];
                case 283:   // Alarm system disarmed
                    return dictionary.Instance["Alarm system disarmed"];

                case 404:   // Card modified
                    return dictionary.Instance["Card modified"];

                case 500:   // Door locked - operator
                    return dictionary.Instance["Door locked by operator"];
                case 501:   // Door unlocked - operator
                    return dictionary.Instance["Door unlocked by operator"];
                case 506:   // Reader enabled - operator
                    return dictionary.Instance["Reader enabled by operator"];
                case 507:   // Reader disabled - operator
                    return dictionary.Instance["Reader disabled by operator"];
                case 510:   // Returned to schedule - operator
                    return dictionary.Instance["Door returned to schedule by operator"];
                case 520:   // Relay deactivated - operator
                    return dictionary.Instance["Relay deactivated by operator"];
                case 521:   // Relay activated - operator
                    return dictionary.Instance["Relay activated by operator"];
                case 522:   // Temporarty relay activated - operator
                    return dictionary.Instance["Relay temporarily activated by operator"];
                case 530:   // Input returned to normal -operator
                    return dictionary.Instance["Input returned to normal by operator"];
                case 531:   // Input shunted -operator
                    return dictionary.Instance["Input shunted by operator"];
                case 566:   // Door temporary unlocked -operator
                    return dictionary.Instance["Door temporarily unlocked by operator"];
                default:
                    return dictionary.Instance["Event"] + " ";
            }
        }
        /// <summary>
        /// Expected format is '|'-separated with exactly 7 or 17 fields: 0 date, 1 time, 2 event
        /// code, 4 device or door number, 5 card number, and in the 17-field form 7 to 16 carry ten
        /// extra values. For example, "d|t|203|x|4|123|y" gives code 203, so AddACEvent logs an
        /// entry through door 4 and marks it unlocked. Strings with any other field count are
        /// ignored without a log. A parse error anywhere in the handlers is caught below and logged
        /// as a bad task format.
        /// </summary>
        private void AddEvent(string msg)
        {
            Console.WriteLine("Event: " + msg);
            string[] p = msg.Split('|');
            int eventTypeNb = 0;
            try
            {
                if (p.Length == 7 || p.Length == 17)
                {
                    eventTypeNb = Int32.Parse(p[2]);
                    // Codes 30, 82, 123 and 280 raise alarms, which also set alarmProgram on the
                    // device. Codes in the 199 to 271 range, plus 92 and 404, go to the
                    // access-control log. All other known codes become device logs, and some also
                    // update door, relay, input or controller state. Any unknown code is logged as
                    // generalEvent with its number.
                    switch (eventTypeNb)
                    {
                        case 30:  // Controller communication failed
                            AddAlarm(eventTypeNb, p, LogType.alarmIntrusion);
                            break;
                        case 31:   // Controller communication restored
                            AddDevEvent(eventTypeNb, p, LogType.connection);
                            break;
                        case 32:   // Controller AC power failed
                            AddDevEvent(eventTypeNb, p, LogType.deviceFailure);
                            SetDamage(p);
                            break;
                        case 33:   // Controller AC power restored
                            AddDevEvent(eventTypeNb, p, LogType.deviceRestore);
                            CancelDamage(p);
                            break;
                        case 80:   // Door forced open restored
                            AddDevEvent(eventTypeNb, p, LogType.alarmRestore);
                            break;
                        case 81:   // Door closed
                            AddDevEvent(eventTypeNb, p, LogType.closeDoor);
                            SetStateDoor(p, State.closed, true);
                            break;
                        case 82:   // Door forced open
                            AddAlarm(eventTypeNb, p, LogType.alarmIntrusion);
                            break;
                        case 84:   // Door open too long
                            AddDevEvent(eventTypeNb, p, LogType.openDoorTooLong);
                            break;
                        case 85:  // Door alarm on re-lock
                            AddDevEvent(eventTypeNb, p, LogType.openDoor);
                            SetStateDoor(p, State.locked, true);
                            break;
                        case 92:  // Invalid keypad code
                            AddACEvent(eventTypeNb, p, LogType.alarmAccessControl);
                            break;
                        case 120:  // Input restored
                            AddDevEvent(eventTypeNb, p, LogType.alarmRestore);
                            break;
                        case 123:  // Input in alarm
                            AddAlarm(eventTypeNb, p, LogType.alarmIntrusion);
                            break;
                        case 150:  // Relay activated by schedule
                            AddDevEvent(eventTypeNb, p, LogType.outputActivated);
                            SetStateRelay(p, true);
                            break;
                        case 151:   // Relay deactivated by schedule
                            AddDevEvent(eventTypeNb, p, LogType.outputDeactivated);
                            SetStateRelay(p, false);
                            break;
                        case 152:  // Relay activated by input
                            AddDevEvent(eventTypeNb, p, LogType.outputActivated);
                            SetStateRelay(p, true);
                            break;
                        case 153:   // Relay deactivated by input
                            AddDevEvent(eventTypeNb, p, LogType.outputDeactivated);
                            SetStateRelay(p, false);
                            break;
                        case 160:  // Relay activated by event
                            AddDevEvent(eventTypeNb, p, LogType.outputActivated);
                            SetStateRelay(p, true);
                            break;
                        case 162:   // Relay deactivated by event
                            AddDevEvent(eventTypeNb, p, LogType.outputDeactivated);
                            SetStateRelay(p, false);
                            break;

                        //********ACCESS EVENTS UP
                        case 199: // Card unknown
                            AddACEvent(eventTypeNb, p, LogType.alarmAccessControl);
                            break;
                        case 200:  // Time out on access granted
                            AddACEvent(eventTypeNb, p, LogType.alarmAccessControl);
                            break;
                        case 201:   // Access - Second entrance
                            AddACEvent(eventTypeNb, p, LogType.enterDoor);
                            break;
                        case 202:   // Access - Door unlocked
                            AddACEvent(eventTypeNb, p, LogType.enterDoor);
                            break;
                        case 203:  // Access granted
                            AddACEvent(eventTypeNb, p, LogType.enterDoor);
                            break;
                        case 204:  // Access denied - Card unknown
                            AddACEvent(eventTypeNb, p, LogType.alarmAccessControl);
                            break;
                        case 205:  // Access denied - Bad card status
                            AddACEvent(eventTypeNb, p, LogType.alarmAccessControl);
                            break;
                        case 206:  // Access denied - Card lost or stolen
                            AddACEvent(eventTypeNb, p, LogType.alarmAccessControl);
                            break;
                        case 207:  // Access denied - Card expired
                            AddACEvent(eventTypeNb, p, LogType.alarmAccessControl);
                            break;
                        case 208:  // Access denied - Card pending
                            AddACEvent(eventTypeNb, p, LogType.alarmAccessControl);
                            break;
                        case 213:  // Access denied - Bad access level
                            AddACEvent(eventTypeNb, p, LogType.alarmAccessControl);
                            break;
                        case 215:  // Access denied - Passback bad location
                            AddACEvent(eventTypeNb, p, LogType.alarmAccessControl);
                            break;
                        case 220:  // Access denied - Interlock active
                            AddACEvent(eventTypeNb, p, LogType.alarmAccessControl);
                            break;
                        case 221: // Access denied - Door manually disabled
                            AddACEvent(eventTypeNb, p, LogType.alarmAccessControl);
                            break;
                        case 225:  // Access granted - Passback bad location
                            AddACEvent(eventTypeNb, p, LogType.enterDoor);
                            break;
                        case 230:  // Access denied - Waiting second card
                            AddACEvent(eventTypeNb, p, LogType.alarmAccessControl);
                            break;
                        case 231:   // Access denied - Door armed - alarm interface
                            AddACEvent(eventTypeNb, p, LogType.alarmAccessControl);
                            break;
                        case 234:  // Card traced
                            AddACEvent(eventTypeNb, p, LogType.enterDoor);
                            break;
                        case 242:  // Invalid keypad code
                            AddACEvent(eventTypeNb, p, LogType.alarmAccessControl);
                            break;
                        case 258:  // Access denied
                            AddACEvent(eventTypeNb, p, LogType.alarmAccessControl);
                            break;
                        case 246:   // Access denied - Waiting second card
                            AddACEvent(eventTypeNb, p, LogType.alarmAccessControl);
                            break;
                        case 247:   // Access denied Access denied - Reader or keypad locked
                            AddACEvent(eventTypeNb, p, LogType.alarmAccessControl);
                            break;
                        case 248:   // Access denied Access denied - Door armed - alarm interface
                            AddACEvent(eventTypeNb, p, LogType.alarmAccessControl);
                            break;

                        //********ACCESS EVENTS DOWN

                        case 271:  // Card expired
                            AddACEvent(eventTypeNb, p, LogType.alarmAccessControl);
                            break;
                        case 280:  // Alarm system activated
                            AddAlarm(eventTypeNb, p, LogType.alarmIntrusion);
                            break;
                        case 281:   // Alarm system deactivated
                            AddDevEvent(eventTypeNb, p, LogType.alarmRestore);
                            break;
                        case 282:  // Alarm system armed
                            AddDevEvent(eventTypeNb, p, LogType.alarmActivated);
                            break;
                        case 283:   // Alarm system disarmed
                            AddDevEvent(eventTypeNb, p, LogType.alarmDeactivated);
                            break;
                        case 404:   // Card modified
                            // Card changed on server - new photo should be transferred automatically.
                            // Try delete old photo, which additionaly will initiate getting photo once more
                            AddACEvent(eventTypeNb, p, LogType.cardModified);
                            DeleteOldPhoto(p);
                            break;
                        case 500:   // Door locked - operator
                            AddDevEvent(eventTypeNb, p, LogType.doorLocked);
                            SetStateDoor(p, State.locked, true);
                            break;
                        case 501:   // Door unlocked - operator
                            AddDevEvent(eventTypeNb, p, LogType.doorUnlocked);
                            SetStateDoor(p, State.locked, false);
                            break;
                        case 506:   // Reader enabled - operator
                            AddDevEvent(eventTypeNb, p, LogType.readerEnabled);
                            SetStateDoor(p, State.readerEnabled, true);
                            break;
                        case 507:   // Reader disabled - operator
                            AddDevEvent(eventTypeNb, p, LogType.readerDisabled);
                            SetStateDoor(p, State.readerEnabled, false);
                            break;
                        case 510:   // Returned to schedule - operator
                            AddDevEvent(eventTypeNb, p, LogType.doorReturnedToSchedule);
                            break;
                        case 520:   // Relay deactivated - operator
                            AddDevEvent(eventTypeNb, p, LogType.outputDeactivated);
                            SetStateRelay(p, false);
                            break;
                        case 521:   // Relay activated - operator
                            AddDevEvent(eventTypeNb, p, LogType.outputActivated);
                            SetStateRelay(p, true);
                            break;
                        case 522:   // Temporarty relay activated - operator
                            AddDevEvent(eventTypeNb, p, LogType.outputTemporarilyActivated);
                            break;
                        case 530:   // Input returned to normal -operator
                            AddDevEvent(eventTypeNb, p, LogType.inputUnshunted);
                            SetStateInput(p, State.monitored, true);
                            break;
                        case 531:   // Input shunted -operator
                            AddDevEvent(eventTypeNb, p, LogType.inputShunted);
                            SetStateInput(p, State.monitored, false);
                            break;
                        case 566:   // Door temporary unlocked -operator
                            AddDevEvent(eventTypeNb, p, LogType.doorTemporarilyUnlocked);
                            break;
                        default:
                            AddDevEvent(eventTypeNb, p, LogType.generalEvent);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // The failure log names the server rather than a device, because the device may be
                // exactly what failed to parse. The file log keeps the raw message and the inner
                // exceptions.
                Kernel.Instance.AddLog(new DeviceLog(LogType.failure, this, Name, dictionary.Instance["Bad smartlink task format"], DateTime.Now));
                LogsTools.AddErrorToFileWithInnerExceptions("KantechServer.AddEvent, " + msg, ex);
            }
        }
        /// <summary>
        /// Builds one access-control log entry. Field 4 is parsed as a door number, and the door
        /// supplies the log's device id and name when it exists. An enterDoor event also marks that
        /// door as unlocked. The card in field 5 is matched to a person, whose LastDoorName is
        /// updated. A card with no matching person is logged with id 0, an empty name and a default
        /// update time.
        /// </summary>
        private void AddACEvent(int eventTypeNb, string[] p, LogType logType)
        {
            string ACcardNumber = p[5];
            // Int32.Parse throws on a non-numeric field. The exception propagates to AddEvent,
            // which logs a bad format and skips the entry.
            int doorNb = Int32.Parse(p[4]);
            long PersonId = 0;
            string PersonName = String.Empty;
            long devId = Id;
            string devName = Name;
            DateTime dateTimeUpdate = new DateTime();

            ACLog log = null;
            List<string> compareKantechFormat = new List<string>();

            AppObject door = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(Id)
                .Where(ob => ob is KantechDoor && (ob as KantechDoor).DoorNb == doorNb)
                .FirstOrDefault();
            if (door != null)
            {
                devId = door.Id;
                devName = door.Name;
                if (logType == LogType.enterDoor)
                {
                    Kernel.Instance.SetState(door, State.locked, false);
                }
            }
            Person person = SingletonBase<Persons, ManagerLoader<Persons>>.Instance.GetPersonByCard(Id, ACcardNumber);
            if (person != null)
            {
                PersonId = person.Id;
                PersonName = person.Name;
                person.LastDoorName = devName;
                dateTimeUpdate = SingletonBase<Persons, ManagerLoader<Persons>>.Instance.GetUpdateDateTime(person, ACcardNumber);
            }
            // The two ACLog constructors differ only in the extra list. The 17-field form copies
            // fields 7 to 16, which is exactly ten values, into compareKantechFormat. AddEvent
            // admits no other lengths, so one of these branches always assigns log.
            if (p.Count() == 7)
            {
                log = new ACLog(logType, PersonId, PersonName, ACcardNumber, dateTimeUpdate, door != null ? door : this, devName,
                    GetEventDescription(eventTypeNb), GetDateTime(p));
            }
            else if (p.Count() == 17)
            {
                for (int i = 7; i < 17; i++)
                {
                    compareKantechFormat.Add(p[i]);
                }
                log = new ACLog(logType, PersonId, PersonName, ACcardNumber, dateTimeUpdate, compareKantechFormat, door != null ? door : this, devName,
                    GetEventDescription(eventTypeNb), GetDateTime(p));
            }
            Kernel.Instance.AddLog(log);
        }

        /// <summary>
        /// Deletes the cached photo of the person who owns the card in field 5 and then requests
        /// card info together with the picture into the same path. This refreshes both the file and
        /// its update time. Nothing happens when no person owns the card.
        /// </summary>
        private void DeleteOldPhoto(string[] p)
        {
            string ACcardNumber = p[5];
            CardParameters cardParams = new CardParameters();
            Person person = SingletonBase<Persons, ManagerLoader<Persons>>.Instance.GetPersonByCard(Id, ACcardNumber);
            if (person != null)
            {
                if (File.Exists(person.PicturePath))
                {
                    File.Delete(person.PicturePath);
                }
                GetCardInfoPicture(ACcardNumber, ref cardParams, person.PicturePath);

            }
        }

        /// <summary>
        /// Joins the date and time fields with '_' and parses them exactly as yyyy-MM-dd_HH:mm:ss
        /// using the current culture. On failure the local time is used, and a timeChanged warning
        /// is logged once per run of bad timestamps. On success the parsed time goes to
        /// CheckTimeSynchronization with 30 as its second argument, and the warning is re-armed.
        /// </summary>
        private DateTime GetDateTime(string[] p)
        {
            DateTime dt;
            if (!DateTime.TryParseExact(p[0] + "_" + p[1], "yyyy-MM-dd_HH:mm:ss", null, System.Globalization.DateTimeStyles.None, out dt))
            {
                dt = DateTime.Now;
                if (firstDateTimeFormatTime)
                {
                    firstDateTimeFormatTime = false;
                    Kernel.Instance.AddLog(
                        new DeviceLog(LogType.timeChanged, this, Name, dictionary.Instance["Date and time are from TORLAREN server rather than Kantech software"], dt));
                }
            }
            else
            {
                CheckTimeSynchronization(dt, 30);
                firstDateTimeFormatTime = true;
            }
            return dt;
        }

        /// <summary>
        /// Resolves the device from field 4. When found, it sets alarmProgram on the device and
        /// uses it as the alarm source; otherwise the server itself is the source under the
        /// server's name. devId is computed here but not passed to the Alarm.
        /// </summary>
        private void AddAlarm(int eventTypeNb, string[] p, LogType logType)
        {

            long devId = Id;
            string devName = Name;
            AppObject appOb = GetMyDevString(p);
            if (appOb != null)
            {
                devId = appOb.Id;
                devName = appOb.Name;
                Kernel.Instance.SetState(appOb, State.alarmProgram, true);
            }
            Alarm log = new Alarm(logType, appOb != null ? appOb : this, devName,
                GetEventDescription(eventTypeNb), GetDateTime(p));

            Kernel.Instance.AddLog(log);
        }

        /// <summary>
        /// Unlike AddAlarm and AddACEvent, an unmatched device leaves the log's source object null
        /// while the name falls back to the server's Name. Only generalEvent entries get the
        /// numeric code appended in parentheses, so unknown codes stay identifiable in the log
        /// text.
        /// </summary>
        private void AddDevEvent(int eventTypeNb, string[] p, LogType logType)
        {
            long devId = Id;
            string devName = Name;
            AppObject appOb = GetMyDevString(p);
            if (appOb != null)
            {
                devId = appOb.Id;
                devName = appOb.Name;
            }

            DeviceLog log = new DeviceLog(logType, appOb != null ? appOb : null, devName,
                GetEventDescription(eventTypeNb) + (logType == (LogType.generalEvent) ? " (" + eventTypeNb.ToString() + ")" : string.Empty),
                GetDateTime(p));
            Kernel.Instance.AddLog(log);
        }

        /// <summary>
        /// Field 4 holds a number in the device's own numbering. TryParse leaves 0 when the field
        /// is not numeric. The first child of any of the five Kantech kinds whose number equals it
        /// wins. Numbering spaces overlap, so if door 3 and detector 3 both exist, the one earlier
        /// in the store's order is returned.
        /// </summary>
        private AppObject GetMyDevString(string[] p)
        {
            int devId;
            Int32.TryParse(p[4], out devId);

            AppObject appOb = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(Id)
            .Where(ob => (ob is KantechDoor && (ob as KantechDoor).DoorNb == devId)
                || (ob is KantechPartition && (ob as KantechPartition).PartitionNb == devId)
                || (ob is KantechDetector && (ob as KantechDetector).DetectorNb == devId)
                || (ob is KantechOutput && (ob as KantechOutput).Nb == devId)
                || (ob is KantechControler && (ob as KantechControler).ControlerNb == devId)
                )
                .FirstOrDefault();
            return appOb;
        }

        /// <summary>
        /// Clearing both loop flags first lets the polling threads exit after their current sleep.
        /// The SmartLink session is closed before every child is marked not connected, and the base
        /// disconnect runs last. This method is also what SetDisconnected calls from the polling
        /// thread on serious errors.
        /// </summary>
        public override bool Disconnect()
        {
            ask = false;
            eventAsk = false;
            DisconnectSmartlink();
            AddLogAndSetDeviceState(LogType.disconnection);
            foreach (AppObject appOb in SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(Id))
            {
                Kernel.Instance.SetState(appOb, State.connected, false);
            }
            return base.Disconnect();
        }

        public void DisconnectSmartlink()
        {
            SmartLink.Disconnect();
        }

        /// <summary>
        /// Background thread for round-robin state polling. It is started after the child id list
        /// is ready.
        /// </summary>
        private void StartAskingProcedure()
        {
            askThread = new Thread(AskForStates);
            askThread.IsBackground = true;
            askThread.Start();
        }

        /// <summary>
        /// Each iteration polls one device taken from GetNextId. An id of 0 means there are no
        /// children; the server's own connection state is checked instead, and the lookup for id 0
        /// then finds no object. With the default 50 ms period and 20 children, each device is
        /// refreshed about once a second.
        /// </summary>
        private void AskForStates()
        {
            ask = true;
            while (ask)
            {
                if (!CheckIfActualisation())
                {
                    long id = GetNextId;
                    if (id == 0) AskStateForKantech();
                    AskStateForDeviceId(id);
                }
                Thread.Sleep(AskPeriod);
            }
        }

        /// <summary>
        /// The three SmartLink state getters are summed, and only a total of exactly 3 marks the
        /// server connected. For example, 1+1+1 gives 3, while 1+1+0 gives 2 and sets connected to
        /// false.
        /// </summary>
        private void AskStateForKantech()
        {
            if ((SmartLink.GetServerState() + SmartLink.GetSmartLinkState() + SmartLink.GetLoginState()) == 3)
            {
                Kernel.Instance.SetState(this, State.connected, true);
            }
            else
            {
                Kernel.Instance.SetState(this, State.connected, false);
            }
        }

        /// <summary>
        /// Dispatches one status query by the runtime type of the device. The result code is local
        /// and dropped, so unlike AskStateForDeviceId this overload never triggers a disconnect.
        /// </summary>
        private void AskStateByEvent(AppObject appOb)
        {
            int result = 0;
            if (appOb != null)
            {
                if (appOb is KantechDoor)
                {
                    AskForDoorState(appOb as KantechDoor, ref result);
                }
                else if (appOb is KantechPartition)
                {
                    AskForPartitionState(appOb as KantechPartition, ref result);
                }
                else if (appOb is KantechDetector)
                {
                    AskForInputState(appOb as KantechDetector, ref result);
                }
                else if (appOb is KantechControler)
                {
                    AskForControlerState(appOb as KantechControler, ref result);
                }
                else if (appOb is KantechOutput)
                {
                    AskForRelayState(appOb as KantechOutput, ref result);
                }
            }
        }

        /// <summary>
        /// Same dispatch as the overload above, but the device is first resolved from field 4 of a
        /// split event string. Unmatched devices are skipped and the result code is discarded.
        /// </summary>
        private void AskStateByEvent(string[] p)
        {
            int result = 0;
            AppObject appOb = GetMyDevString(p);
            if (appOb != null)
            {
                if (appOb is KantechDoor)
                {
                    AskForDoorState(appOb as KantechDoor, ref result);
                }
                else if (appOb is KantechPartition)
                {
                    AskForPartitionState(appOb as KantechPartition, ref result);
                }
                else if (appOb is KantechDetector)
                {
                    AskForInputState(appOb as KantechDetector, ref result);
                }
                else if (appOb is KantechControler)
                {
                    AskForControlerState(appOb as KantechControler, ref result);
                }
                else if (appOb is KantechOutput)
                {
                    AskForRelayState(appOb as KantechOutput, ref result);
                }
            }
        }

        /// <summary>
        /// Polls one child by id. The query writes the SmartLink result code into result, and
        /// either seriousConnectionError or notServerConnected triggers a full Disconnect from this
        /// polling thread. Unknown ids and unsupported types leave result at 0.
        /// </summary>
        private void AskStateForDeviceId(long id)
        {
            int result = 0;
            AppObject appOb = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(id);
            if (appOb != null)
            {
                if (appOb is KantechDoor)
                {
                    AskForDoorState(appOb as KantechDoor, ref result);
                }
                else if (appOb is KantechPartition)
                {
                    AskForPartitionState(appOb as KantechPartition, ref result);
                }
                else if (appOb is KantechDetector)
                {
                    AskForInputState(appOb as KantechDetector, ref result);
                }
                else if (appOb is KantechControler)
                {
                    AskForControlerState(appOb as KantechControler, ref result);
                }
                else if (appOb is KantechOutput)
                {
                    AskForRelayState(appOb as KantechOutput, ref result);
                }
            }
            if (result == (int)ErrorDescriptionSmartLink.seriousConnectionError)
            {
                SetDisconnected();
            }
            if (result == (int)ErrorDescriptionSmartLink.notServerConnected)
            {
                SetDisconnected();
            }
        }

        /// <summary>
        /// Status text is matched case-insensitively by substring, accepting both the Yes/No and
        /// 1/0 spellings. The relay counts as present if either the controller or the relay is
        /// reported to exist. Its on state is true unless "State=Deactivate" appears, so a reply
        /// with no State field reads as on. A blank reply changes nothing.
        /// </summary>
        private void AskForRelayState(KantechOutput kantechOutput, ref int result)
        {
            string st = SmartLink.GetRelayStatus(kantechOutput.Nb, ref result);
            if (!String.IsNullOrWhiteSpace(st))
            {
                if ((st.ToUpper().IndexOf("ControllerExist=Yes".ToUpper()) > -1
                    || st.ToUpper().IndexOf("RelayExist=Yes".ToUpper()) > -1
                    || st.ToUpper().IndexOf("ControllerExist=1".ToUpper()) > -1
                    || st.ToUpper().IndexOf("RelayExist=1".ToUpper()) > -1))
                {
                    if (st.ToUpper().IndexOf("ControllerFailure=No".ToUpper()) > -1
                    || st.ToUpper().IndexOf("ControllerFailure=0".ToUpper()) > -1)
                    {
                        Kernel.Instance.SetState(kantechOutput, State.connected, true);
                        Kernel.Instance.SetState(kantechOutput, State.on, st.ToUpper().IndexOf("State=Deactivate".ToUpper()) == -1); // szukamy dezaktywować bo jak nie znajdzie -1
                    }
                    else
                    {
                        Kernel.Instance.SetState(kantechOutput, State.connected, false);
                    }
                }
                else
                {
                    Kernel.Instance.SetState(kantechOutput, State.connected, false);
                }
            }
        }

        /// <summary>
        /// The existence test relies on &amp;&amp; binding tighter than ||. It means:
        /// ControllerExist=Yes and DoorExist=Yes, or ControllerExist=1 and DoorExist=1. Mixed
        /// spellings such as ControllerExist=Yes with DoorExist=1 do not pass and mark the door not
        /// connected.
        /// </summary>
        private void AskForDoorState(KantechDoor door, ref int result)
        {
            string st = SmartLink.GetDoorStatus(door.DoorNb, ref result);
            if (!String.IsNullOrWhiteSpace(st))
            {
                if ((st.ToUpper().IndexOf("ControllerExist=Yes".ToUpper()) > -1
                    && st.ToUpper().IndexOf("DoorExist=Yes".ToUpper()) > -1
                    || st.ToUpper().IndexOf("ControllerExist=1".ToUpper()) > -1
                    && st.ToUpper().IndexOf("DoorExist=1".ToUpper()) > -1))
                {

                    Kernel.Instance.SetState(door, State.connected, Tools.BoolToInt(st.ToUpper().IndexOf("ControllerFailure=No".ToUpper()) > -1
                    || st.ToUpper().IndexOf("ControllerFailure=0".ToUpper()) > -1));

                    if (st.ToUpper().IndexOf("ReaderDisable=Yes".ToUpper()) > -1
                        || st.ToUpper().IndexOf("ReaderDisable=1".ToUpper()) > -1)
                    {
                        Kernel.Instance.SetState(door, State.readerEnabled, false);
                    }
                    else
                    {
                        Kernel.Instance.SetState(door, State.readerEnabled, true);
                    }

                    // Order matters because matching is by substring. "OpenState=Open" is also a
                    // prefix of "OpenState=OpenTooLong", so the too-long case must be tested first
                    // or it would be reported as merely open. Forced sets alarm, but only the
                    // Close branch clears it. The lock state is read for every existing door
                    // whatever its open state.
                    if (st.ToUpper().IndexOf("OpenState=Close".ToUpper()) > -1)
                    {
                        Kernel.Instance.SetState(door, State.closed, Tools.BoolToInt(true));
                        Kernel.Instance.SetState(door, State.openToLong, Tools.BoolToInt(false));
                        Kernel.Instance.SetState(door, State.alarm, Tools.BoolToInt(false));
                    }
                    else if (st.ToUpper().IndexOf("OpenState=OpenTooLong".ToUpper()) > -1
                        || st.ToUpper().IndexOf("PreAlarmOpenTooLong=OpenTooLong".ToUpper()) > -1)
                    {
                        Kernel.Instance.SetState(door, State.openToLong, Tools.BoolToInt(true));
                        Kernel.Instance.SetState(door, State.closed, Tools.BoolToInt(false));
                    }

                    else if ((st.ToUpper().IndexOf("OpenState=Open".ToUpper()) > -1)
                                || (st.ToUpper().IndexOf("OpenState=StillOpen".ToUpper()) > -1))
                    {
                        Kernel.Instance.SetState(door, State.closed, Tools.BoolToInt(false));
                        Kernel.Instance.SetState(door, State.openToLong, Tools.BoolToInt(false));
                    }

                    else if ((st.ToUpper().IndexOf("OpenState=Forced".ToUpper()) > -1))
                    {
                        Kernel.Instance.SetState(door, State.closed, Tools.BoolToInt(false));
                        Kernel.Instance.SetState(door, State.alarm, Tools.BoolToInt(true));
                    }
                    Kernel.Instance.SetState(door, State.locked, Tools.BoolToInt(st.ToUpper().IndexOf("LockState=Lock".ToUpper()) > -1));
                }
                else
                {
                    Kernel.Instance.SetState(door, State.connected, Tools.BoolToInt(false));
                }
            }
        }

        /// <summary>
        /// A partition counts as connected only when its alarm system exists. Armed, entry delay
        /// and exit delay are each read as Yes or 1 flags, and an active "Arming" also counts as
        /// exit delay. Either alarm flag, 1 or 2, puts the partition in alarm.
        /// </summary>
        private void AskForPartitionState(KantechPartition partition, ref int result)
        {
            string st = SmartLink.GetAlarmSystemStatus(partition.PartitionNb, ref result);
            if (!String.IsNullOrWhiteSpace(st))
            {
                if ((st.ToUpper().IndexOf("ALARMSYSTEMEXIST=Yes".ToUpper()) > -1
                    || st.ToUpper().IndexOf("ALARMSYSTEMEXIST=1".ToUpper()) > -1))
                {
                    Kernel.Instance.SetState(partition, State.connected, Tools.BoolToInt(true));
                    Kernel.Instance.SetState(partition, State.armed, Tools.BoolToInt(st.ToUpper().IndexOf("Armed=Yes".ToUpper()) > -1
                        || st.ToUpper().IndexOf("Armed=1".ToUpper()) > -1));
                    Kernel.Instance.SetState(partition, State.entryDelay, Tools.BoolToInt(st.ToUpper().IndexOf("Entry=Yes".ToUpper()) > -1
                        || st.ToUpper().IndexOf("Entry=1".ToUpper()) > -1));
                    Kernel.Instance.SetState(partition, State.exitDelay, Tools.BoolToInt(st.ToUpper().IndexOf("Exit=Yes".ToUpper()) > -1 || st.ToUpper().IndexOf("Arming=Yes".ToUpper()) > -1
                        || st.ToUpper().IndexOf("Exit=1".ToUpper()) > -1 || st.ToUpper().IndexOf("Arming=1".ToUpper()) > -1));

                    if (st.ToUpper().IndexOf("Alarm1=Yes".ToUpper()) > -1 || st.ToUpper().IndexOf("Alarm2=Yes".ToUpper()) > -1
                        || st.ToUpper().IndexOf("Alarm1=1".ToUpper()) > -1 || st.ToUpper().IndexOf("Alarm2=1".ToUpper()) > -1)
                    {
                        Kernel.Instance.SetState(partition, State.alarm, Tools.BoolToInt(true));
                    }
                    else
                    {
                        Kernel.Instance.SetState(partition, State.alarm, Tools.BoolToInt(false));
                    }
                }
                else
                {
                    Kernel.Instance.SetState(partition, State.connected, Tools.BoolToInt(false));
                }
            }
        }
        /// <summary>
        /// Branches run from most to least specific because "State=Alarm" is a prefix of
        /// "State=AlarmNotSupervised" and "State=Normal" a prefix of "State=NormalNotSupervised".
        /// The AlarmNotSupervised branch only clears monitored and leaves the alarm flag as it was.
        /// A state that matches none of the four changes only connected.
        /// </summary>
        private void AskForInputState(KantechDetector detector, ref int result)
        {
            string st = SmartLink.GetInputStatus(detector.DetectorNb, ref result);
            if (!String.IsNullOrWhiteSpace(st))
            {
                if (st.ToUpper().IndexOf("ControllerExist=Yes".ToUpper()) > -1
                    || st.ToUpper().IndexOf("InputExist=Yes".ToUpper()) > -1
                    || st.ToUpper().IndexOf("ControllerExist=1".ToUpper()) > -1
                    || st.ToUpper().IndexOf("InputExist=1".ToUpper()) > -1)
                {
                    Kernel.Instance.SetState(detector, State.connected, Tools.BoolToInt(st.ToUpper().IndexOf("ControllerFailure=No".ToUpper()) > -1
                        || st.ToUpper().IndexOf("ControllerFailure=0".ToUpper()) > -1));

                    if (st.ToUpper().IndexOf("State=AlarmNotSupervised".ToUpper()) > -1)
                    {
                        Kernel.Instance.SetState(detector, State.monitored, Tools.BoolToInt(false));
                    }
                    else if (st.ToUpper().IndexOf("State=Alarm".ToUpper()) > -1)
                    {
                        Kernel.Instance.SetState(detector, State.alarm, Tools.BoolToInt(true));
                        Kernel.Instance.SetState(detector, State.monitored, Tools.BoolToInt(true));
                    }
                    else if (st.ToUpper().IndexOf("State=NormalNotSupervised".ToUpper()) > -1)
                    {
                        Kernel.Instance.SetState(detector, State.alarm, Tools.BoolToInt(false));
                        Kernel.Instance.SetState(detector, State.monitored, Tools.BoolToInt(false));
                    }
                    else if (st.ToUpper().IndexOf("State=Normal".ToUpper()) > -1)
                    {
                        Kernel.Instance.SetState(detector, State.alarm, Tools.BoolToInt(false));
                        Kernel.Instance.SetState(detector, State.monitored, Tools.BoolToInt(true));
                    }
                }
                else
                {
                    Kernel.Instance.SetState(detector, State.connected, Tools.BoolToInt(false));
                }
            }
        }

        /// <summary>
        /// Keys are matched as bare substrings, so "Exist=Yes" and "Failure=No" also match inside
        /// longer keys such as "ControllerExist=Yes". Failure sets connected false and alarm true
        /// together, and an AC alarm flag maps to damage.
        /// </summary>
        private void AskForControlerState(KantechControler controler, ref int result)
        {
            string st = SmartLink.GetControlerStatus(controler.ControlerNb, ref result);
            if (!String.IsNullOrWhiteSpace(st))
            {
                if (st.ToUpper().IndexOf("Exist=Yes".ToUpper()) > -1
                    || st.ToUpper().IndexOf("Exist=1".ToUpper()) > -1)
                {
                    Kernel.Instance.SetState(controler, State.connected, Tools.BoolToInt(st.ToUpper().IndexOf("Failure=No".ToUpper()) > -1
                        || st.ToUpper().IndexOf("Failure=0".ToUpper()) > -1));

                    Kernel.Instance.SetState(controler, State.alarm, Tools.BoolToInt(st.ToUpper().IndexOf("Failure=Yes".ToUpper()) > -1
                        || st.ToUpper().IndexOf("Failure=1".ToUpper()) > -1));

                    Kernel.Instance.SetState(controler, State.damage, Tools.BoolToInt(st.ToUpper().IndexOf("AcAlarm=Yes".ToUpper()) > -1
                        || st.ToUpper().IndexOf("AcAlarm=1".ToUpper()) > -1));
                }
                else
                {
                    Kernel.Instance.SetState(controler, State.connected, Tools.BoolToInt(false));
                }
            }
        }

        private void AskForOutputState(Output output, ref int result)
        {
            // sterownik nie obsługuje chyba binarnych wyjść.
        }        

        /// <summary>
        /// Adds the card, time-change and access event types to the base list, then removes
        /// disconnection from what this server offers.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                List<LogType> types = new List<LogType>() { LogType.cardAdded, LogType.cardRemoved, LogType.cardModified, LogType.timeChanged, LogType.accessEvent};
                types.AddRange(base.PossibleLogTypes);
                types.Remove(LogType.disconnection);
                return types;
            }
        }

        /// <summary>
        /// Round-robin cursor over the static child id list. The index is advanced before reading,
        /// so with ids [a, b, c] and devIdx at 0 the calls return b, c, a, b and so on. With one
        /// child it always returns that id, and with none it returns 0, which AskForStates treats
        /// as a request to check the server's own state.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        private long GetNextId
        {
            get
            {
                try
                {
                    if (myChildrenIds.Count > 0)
                    {
                        devIdx++;
                        if (devIdx >= myChildrenIds.Count) devIdx = 0;
                        return myChildrenIds[devIdx];
                    }
                    else
                        return 0;
                }
                catch
                {
                    devIdx = 0;
                    return myChildrenIds[devIdx];
                }
            }
        }
        /// <summary>
        /// Full synchronisation under a lock on this object. Each device kind is read from the
        /// server, and the order matters because each Actualise* fills newDeviceNumbers and its
        /// DeleteOld* clears it before the next kind runs. The object store is saved and the child
        /// id list rebuilt before cards are processed. The update argument forces every card photo
        /// to be fetched again rather than only missing ones. The elapsed-time log joins the
        /// seconds and milliseconds components, so 2.5 s reads "2 500".
        /// </summary>
        public void GetAllKantechElements(bool update)
        {
            lock (this)
            {
                newDeviceNumbers = new List<long>();
                ActualiseDoors();
                ActualiseAlarmSystems();
                ActualiseInputs();
                ActualiseOutputs();
                ActualiseRelays();
                ActualiseControllers();
                SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.Save();                
                // Aktualizacja listy potomstwa
                // Optimization: Only extract IDs, not the entire AppObject
                myChildrenIds = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(Id)
                    .Cast<AppObject>()
                    .Select(appOb => appOb.Id)
                    .ToList();


                // Cards no longer on the server are deleted before the remaining cards are read,
                // after all devices exist.
                CheckAndDeleteCards();//przed odczytem kart bo wpp nie ma jeszcze wtedy wszystkich urządzeń

                DateTime dt1 = DateTime.Now;
                List<string[]> cards = SmartLink.GetCards();
                foreach (string[] s in cards)
                {
                    CheckAndCard(s, update);
                }
                DateTime dt2 = DateTime.Now;
                LogsTools.AddLogToFile(" Sekundy odczyt kart są, ms" + (dt2 - dt1).Seconds.ToString() + " " + (dt2 - dt1).Milliseconds.ToString());

                Persons.Instance.Save();
            }
        }

        private void GetOldDoors(ref List<KantechDoor> oldDoors)
        {
            List<AppObject> myChildren = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(Id);
            oldDoors = myChildren.Cast<AppObject>().Where(d => d is KantechDoor).Select(d => (d as KantechDoor)).ToList();
        }

        /// <summary>
        /// Removes every old door whose DoorNb the server did not report in this pass. For example,
        /// stored doors 1, 2 and 3 with a server list of 1 and 3 remove door 2. The number list is
        /// then cleared for the next device kind. The same pattern repeats below for inputs,
        /// relays, controllers and alarm systems, each compared on its own number field.
        /// </summary>
        private void DeleteOldDoors(List<KantechDoor> oldDoors)
        {
            List<AppObject> toDelete = new List<AppObject>();
            bool toDel;
            for (int i = 0; i < oldDoors.Count; i++)
            {
                toDel = true;
                for (int j = 0; j < newDeviceNumbers.Count; j++)
                {
                    if (oldDoors[i].DoorNb == newDeviceNumbers[j])
                    {
                        toDel = false;
                        break;
                    }
                }
                if (toDel)
                    toDelete.Add(oldDoors[i]);
            }
            SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.RemoveAppObjects(toDelete);
            newDeviceNumbers.Clear();
        }
        /// <summary>
        /// Old doors are captured before the server list is applied, so doors created during this
        /// pass are never candidates for deletion.
        /// </summary>
        private void ActualiseDoors()
        {
            List<KantechDoor> oldDoors = new List<KantechDoor>();
            GetOldDoors(ref oldDoors);
            List<string[]> lst = SmartLink.GetDoors();
            foreach (string[] s in lst)
                CheckAndAddDoor(s);
            DeleteOldDoors(oldDoors);
        }
        private void GetOldInputs(ref List<KantechDetector> oldInputs)
        {
            List<AppObject> myChildren = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(Id);
            oldInputs = myChildren.Cast<AppObject>().Where(d => d is KantechDetector).Select(d => (d as KantechDetector)).ToList();
        }
        private void DeleteOldInputs(List<KantechDetector> oldInputs)
        {
            List<AppObject> toDelete = new List<AppObject>();
            bool toDel;
            for (int i = 0; i < oldInputs.Count; i++)
            {
                toDel = true;
                for (int j = 0; j < newDeviceNumbers.Count; j++)
                {
                    if (oldInputs[i].DetectorNb == newDeviceNumbers[j])
                    {
                        toDel = false;
                        break;
                    }
                }
                if (toDel)
                    toDelete.Add(oldInputs[i]);
            }
            SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.RemoveAppObjects(toDelete);
            newDeviceNumbers.Clear();
        }
        private void ActualiseInputs()
        {
            List<KantechDetector> oldInputs = new List<KantechDetector>();
            GetOldInputs(ref oldInputs);
            List<string[]> lst = SmartLink.GetInputs();
            foreach (string[] s in lst)
                CheckAndAddInput(s);
            DeleteOldInputs(oldInputs);
        }

        private void GetOldRelays(ref List<KantechOutput> oldRelays)
        {
            List<AppObject> myChildren = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(Id);
            oldRelays = myChildren.Cast<AppObject>().Where(d => d is KantechOutput).Select(d => (d as KantechOutput)).ToList();
        }
        private void DeleteOldRelays(List<KantechOutput> oldRelays)
        {
            List<AppObject> toDelete = new List<AppObject>();
            bool toDel;
            for (int i = 0; i < oldRelays.Count; i++)
            {
                toDel = true;
                for (int j = 0; j < newDeviceNumbers.Count; j++)
                {
                    if (oldRelays[i].Nb == newDeviceNumbers[j])
                    {
                        toDel = false;
                        break;
                    }
                }
                if (toDel)
                    toDelete.Add(oldRelays[i]);
            }
            SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.RemoveAppObjects(toDelete);
            newDeviceNumbers.Clear();
        }
        private void ActualiseRelays()
        {
            List<KantechOutput> oldRelays = new List<KantechOutput>();
            GetOldRelays(ref oldRelays);
            List<string[]> lst = SmartLink.GetRelays();
            foreach (string[] s in lst)
                CheckAndAddRelay(s);
            DeleteOldRelays(oldRelays);
        }

        private void GetOldControllers(ref List<KantechControler> oldControllers)
        {
            List<AppObject> myChildren = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(Id);
            oldControllers = myChildren.Cast<AppObject>().Where(d => d is KantechControler).Select(d => (d as KantechControler)).ToList();
        }
        private void DeleteOldControllers(List<KantechControler> oldControllers)
        {
            List<AppObject> toDelete = new List<AppObject>();
            bool toDel;
            for (int i = 0; i < oldControllers.Count; i++)
            {
                toDel = true;
                for (int j = 0; j < newDeviceNumbers.Count; j++)
                {
                    if (oldControllers[i].ControlerNb == newDeviceNumbers[j])
                    {
                        toDel = false;
                        break;
                    }
                }
                if (toDel)
                    toDelete.Add(oldControllers[i]);
            }
            SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.RemoveAppObjects(toDelete);
            newDeviceNumbers.Clear();
        }
        private void ActualiseControllers()
        {
            List<KantechControler> oldControllers = new List<KantechControler>();
            GetOldControllers(ref oldControllers);
            List<string[]> lst = SmartLink.GetControlers();
            foreach (string[] s in lst)
                CheckAndAddControler(s);
            DeleteOldControllers(oldControllers);
        }

        private void GetOldAlarmSystems(ref List<KantechPartition> oldAlarmSystems)
        {
            List<AppObject> myChildren = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(Id);
            oldAlarmSystems = myChildren.Cast<AppObject>().Where(d => d is KantechPartition).Select(d => (d as KantechPartition)).ToList();
        }
        private void DeleteOldAlarmSystems(List<KantechPartition> oldAlarmSystems)
        {
            List<AppObject> toDelete = new List<AppObject>();
            bool toDel;
            for (int i = 0; i < oldAlarmSystems.Count; i++)
            {
                toDel = true;
                for (int j = 0; j < newDeviceNumbers.Count; j++)
                {
                    if (oldAlarmSystems[i].PartitionNb == newDeviceNumbers[j])
                    {
                        toDel = false;
                        break;
                    }
                }
                if (toDel)
                    toDelete.Add(oldAlarmSystems[i]);
            }
            SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.RemoveAppObjects(toDelete);
            newDeviceNumbers.Clear();
        }
        private void ActualiseAlarmSystems()
        {
            List<KantechPartition> oldAlarmSystems = new List<KantechPartition>();
            GetOldAlarmSystems(ref oldAlarmSystems);
            List<string[]> lst = SmartLink.GetAlarmSystems();
            foreach (string[] s in lst)
                CheckAndAddAlarmSystem(s);
            DeleteOldAlarmSystems(oldAlarmSystems);
        }

        /// <summary>
        /// Outputs are only iterated. CheckAndAddOutput has an empty body, and no output numbers
        /// are recorded or deleted.
        /// </summary>
        private void ActualiseOutputs()
        {
            List<string[]> lst = SmartLink.GetOutputs();
            foreach (string[] s in lst)
                CheckAndAddOutput(s);
        }

        /// <summary>
        /// Each card row needs at least 3 fields: AC id, name and card number. Rows with fewer are
        /// ignored. The person is created or updated first, and the picture and card info are
        /// fetched only when the person has no picture or update is true. A successful fetch
        /// supplies the card type and records the photo's update time. Non-numeric id or card type
        /// values throw, and the exception ends the whole card loop in the caller.
        /// </summary>
        private void CheckAndCard(string[] s, bool update)
        {
            string cardPicture;
            CardParameters cardParams = new CardParameters();
            int errCode = 0;
            if (s.Length >= 3)
            {
                ACCard card = new ACCard();
                card.ACId = Int64.Parse(s[0]);
                card.Name = s[1];
                card.CardNb = s[2];
                card.ACParentId = Id;
                Persons.Instance.AddOrUpdateCardPerson(card);
                Person p = Persons.Instance.GetPersonByCard(card);
                // The non-short-circuit | evaluates both operands. Neither has side effects here,
                // so the result is the same as ||.
                if (!p.HasPicture | update)
                {
                    cardPicture = SmartLink.TryToGetPictureFor((int)card.ACId, ref errCode, p.PicturePath);
                    cardParams.ErrorCode = errCode;
                    if (!String.IsNullOrWhiteSpace(cardPicture) && cardParams.ErrorCode == 0)
                    {
                        SetCardParameters(cardPicture, ref cardParams);
                        card.CardType = Int32.Parse(cardParams.CardType);
                        Persons.Instance.AddOrUpdateCardPerson(card, true);
                        if (File.Exists(p.PicturePath))
                        {
                            AddUpdateDateTime(Id, card.CardNb, p.PicturePath);
                        }
                    }
                }
                // The update time of the person's first card is copied onto any extra cards. When
                // no picture was requested, cardParams was never parsed, and AddAditionalCards
                // logs the null and returns.
                AddAditionalCards(cardParams, card.ACId, p.Cards[0].UpdateDateTime);
            }
        }

        /// <summary>
        /// Adds up to four extra card numbers, taken from slots for CardNumber2 to CardNumber5, to
        /// the person found for each new card. Empty slots are skipped. Each extra card shares the
        /// main card's AC id, the parsed user name, the card type and the given update time.
        /// </summary>
        private void AddAditionalCards(CardParameters cardParams, long ACId, DateTime dt)
        {
            // CardNumber2 stays null when the card details were not read
            if (cardParams.CardNumber2 == null)
            {
                LogsTools.AddLogToFile(
                    string.Format("AddAditionalCards | CardNumber2 is null | ACId={0}", ACId)
                );
                return; 
            }
            for (int i = 0; i < 4; i++)
            {
                if (cardParams.CardNumber2[i] != "")
                {
                    ACCard card = new ACCard();
                    card.ACId = ACId;
                    card.Name = cardParams.UserName;
                    card.CardNb = cardParams.CardNumber2[i];
                    card.ACParentId = Id;
                    card.CardType = Int32.Parse(cardParams.CardType);
                    Person p = Persons.Instance.GetPersonByCard(card);
                    card.UpdateDateTime = dt;
                    p.Cards.Add(card);
                }
            }
        }

        /// <summary>
        /// Same row format as CheckAndCard, but it only refreshes the photo and its update time. It
        /// does not add or update the person record or read any card parameters.
        /// </summary>
        private void GetPhotoForCard(string[] s, bool update)
        {
            int errCode = 0;
            if (s.Length >= 3)
            {
                ACCard card = new ACCard();
                card.ACId = Int64.Parse(s[0]);
                card.Name = s[1];
                card.CardNb = s[2];
                card.ACParentId = Id;
                Person p = Persons.Instance.GetPersonByCard(card);
                if (!p.HasPicture | update)
                {
                    SmartLink.TryToGetPictureFor((int)card.ACId, ref errCode, p.PicturePath);
                    if (File.Exists(p.PicturePath))
                    {
                        AddUpdateDateTime(Id, card.CardNb, p.PicturePath);
                    }
                }
            }
        }

        /// <summary>
        /// Device rows need at least a number and a name. The number is recorded for the deletion
        /// pass before the lookup, so an existing relay is kept and renamed. A missing one is
        /// announced to clients before it is added to the store. The other CheckAndAdd* methods
        /// below follow the same steps for their kinds.
        /// </summary>
        private void CheckAndAddRelay(string[] s)
        {
            if (s.Length >= 2)
            {
                long relayNb = Int64.Parse(s[0]);
                newDeviceNumbers.Add(relayNb);
                string name = s[1];
                KantechOutput relay = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(Id)
                    .Where(o => o is KantechOutput && (o as KantechOutput).Nb == relayNb).Select(o => (o as KantechOutput)).FirstOrDefault();
                if (relay != null)
                {
                    relay.Name = name;
                }
                else
                {
                    KantechOutput newRelay = new KantechOutput(name, (int)relayNb, Id);
                    CommonSystem.SendNewDeviceToClients(newRelay);
                    SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.AddAppObject(newRelay);
                }
            }
        }

        private void CheckAndAddOutput(string[] s)
        {
        }

        private void CheckAndAddControler(string[] s)
        {
            if (s.Length >= 2)
            {
                long controlerNb = Int64.Parse(s[0]);
                newDeviceNumbers.Add(controlerNb);
                string name = s[1];
                KantechControler controler = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(Id)
                    .Where(d => d is KantechControler && (d as KantechControler).ControlerNb == controlerNb).Select(d => (d as KantechControler)).FirstOrDefault();
                if (controler != null)
                {
                    controler.Name = name;
                }
                else
                {
                    KantechControler newControler = new KantechControler(name, Id, (int)controlerNb);
                    CommonSystem.SendNewDeviceToClients(newControler);
                    SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.AddAppObject(newControler);
                }
            }
        }
        private void CheckAndAddInput(string[] s)
        {
            if (s.Length >= 2)
            {
                long detectorNb = Int64.Parse(s[0]);
                newDeviceNumbers.Add(detectorNb);
                string name = s[1];
                KantechDetector Detector = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(Id)
                    .Where(d => d is KantechDetector && (d as KantechDetector).DetectorNb == detectorNb).Select(d => (d as KantechDetector)).FirstOrDefault();
                if (Detector != null)
                {
                    Detector.Name = name;
                }
                else
                {
                    KantechDetector newDetector = new KantechDetector(name, Id, (int)detectorNb);
                    CommonSystem.SendNewDeviceToClients(newDetector);
                    SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.AddAppObject(newDetector);
                }
            }
        }

        private void CheckAndAddAlarmSystem(string[] s)
        {
            if (s.Length >= 2)
            {
                long partitionNb = Int64.Parse(s[0]);
                newDeviceNumbers.Add(partitionNb);
                string name = s[1];
                KantechPartition partition = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(Id)
                    .Where(p => p is KantechPartition && (p as KantechPartition).PartitionNb == partitionNb).Select(p => (p as KantechPartition)).FirstOrDefault();
                if (partition != null)
                {
                    partition.Name = name;
                }
                else
                {
                    KantechPartition newPartition = new KantechPartition(name, Id, (int)partitionNb);
                    CommonSystem.SendNewDeviceToClients(newPartition);
                    SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.AddAppObject(newPartition);
                }
            }
        }

        private void CheckAndAddDoor(string[] s)
        {
            if (s.Length >= 2)
            {
                long doorNb = Int64.Parse(s[0]);
                newDeviceNumbers.Add(doorNb);
                string name = s[1];
                KantechDoor door = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(Id)
                    .Where(d => d is KantechDoor && (d as KantechDoor).DoorNb == doorNb).Select(d => (d as KantechDoor)).FirstOrDefault();
                if (door != null)
                {
                    door.Name = name;
                }
                else
                {
                    KantechDoor newDoor = new KantechDoor(name, Id, (int)doorNb);
                    CommonSystem.SendNewDeviceToClients(newDoor);
                    SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.AddAppObject(newDoor);
                }
            }
        }

        /// <summary>
        /// Frames a login command with character 2 at the start, character 3 at the end and
        /// character 28 after each key=value field. This is the same separator ReadString stops at.
        /// </summary>
        private string GetLoginCommand(string login, string pass)
        {
            return (char)02 + "COMMAND=LOGIN" + (char)28 + "OPERATORLOGINNAME=" + login + (char)28 + "OPERATORPASSWORD=" + pass + (char)28 + (char)03;
        }

        /// <summary>
        /// The public and internal commands below pass the device number straight to SmartLink,
        /// with an optional delay for the temporary variants. Their results are not checked or
        /// logged here.
        /// </summary>
        public void ArmPartition(int idx)
        {
            SmartLink.ArmAlarmSystem(idx);
        }
        public void DisarmPartition(int idx)
        {
            SmartLink.DisarmAlarmSystem(idx);
        }
        public void UnlockDoor(int idx)
        {
            SmartLink.UnlockDoor(idx);
        }
        public void LockDoor(int idx)
        {
            SmartLink.LockDoor(idx);
        }
        public void UnlockDoorTemporary(int id, int delay)
        {
            SmartLink.UnlockTempDoor(id, delay);
        }
        public void DisableDoor(int idx)
        {
            SmartLink.DisableDoor(idx);
        }
        public void EnableDoor(int idx)
        {
            SmartLink.EnableDoor(idx);
        }
        public void ReturnToSchedule(int idx)
        {
            SmartLink.ReturnToSchedule(idx);
        }
        public void ShuntInput(int id)
        {
            SmartLink.ShuntInput(id);
        }
        public void UnshuntInput(int id)
        {
            SmartLink.UnshuntInput(id);
        }

        internal void TurnOnRelay(int nb)
        {
            SmartLink.TurnOnRelay(nb);
        }
        internal void TrunOffRelay(int nb)
        {
            SmartLink.TurnOffRelay(nb);
        }
        internal void TurnOnRelayTemp(int nb, int delay)
        {
            SmartLink.TurnOnTempRelay(nb, delay);
        }

        /// <summary>
        /// Forces a fresh read of every card and its picture, like the card phase of
        /// GetAllKantechElements with update set to true, but without touching devices or the lock.
        /// CheckAndDeleteCards fetches the card list once more on its own before the loop.
        /// </summary>
        public void RefreshCards(long parentId)
        {
            CheckAndDeleteCards();
            List<string[]> cards = SmartLink.GetCards();
            foreach (string[] s in cards)
                CheckAndCard(s, true);
            Persons.Instance.Save();
        }

        /// <summary>
        /// Hands the server's current card rows to Persons so that cards belonging to this server
        /// but no longer listed can be deleted there.
        /// </summary>
        private void CheckAndDeleteCards()
        {
            List<string[]> cards = SmartLink.GetCards();
            Persons.Instance.CheckAndDeleteCards(Id, cards);
        }
        /// <summary>
        /// cardTypes is always replaced by a new list, with a "Not assigned" entry numbered "0"
        /// inserted at the front. cardAccessGroups is appended to, so the caller must pass an
        /// existing list. Each server row uses field 0 as the number and field 1 as the name. Every
        /// group's card types are then pruned against the new list.
        /// </summary>
        public void GetCardTypesAccessGroups(ref List<CardSettings> cardTypes, ref List<CardSettings> cardAccessGroups)
        {
            List<string[]> cardTypesList = SmartLink.GetCardType();
            List<string[]> cardAccessGroupsList = SmartLink.GetCardAccessGroup();
            CardSettings cardSettings;
            cardTypes = new List<CardSettings>();
            foreach (string[] cts in cardTypesList)
            {
                cardSettings = new CardSettings(cts[0], cts[1]);
                cardTypes.Add(cardSettings);
            }
            cardTypes.Insert(0, new CardSettings("0", dictionary.Instance["Not assigned"]));
            foreach (string[] cts in cardAccessGroupsList)
            {
                cardSettings = new CardSettings(cts[0], cts[1]);
                cardAccessGroups.Add(cardSettings);
            }
            ActualiseCardsTypeforUsers(cardTypes);
        }

        /// <summary>
        /// Removes from each group any card type whose sNb is not in the list just read, then saves
        /// the groups. Because "0" was inserted, group entries numbered "0" survive.
        /// </summary>
        private void ActualiseCardsTypeforUsers(List<CardSettings> cardTypes)
        {
            if (cardTypes != null)
            {
                foreach (DorsaTor.Essential.GroupWithUsers group in DorsaTor.Essential.GroupsWithUsers.Instance.LGroupsWithUsersList)
                {
                    group.CardTypes.RemoveAll(c => !cardTypes.Exists(x => x.sNb == c.sNb));
                }
                DorsaTor.Essential.GroupsWithUsers.Instance.Save();
            }
        }

        /// <summary>
        /// Pobranie wszystkich typów kart
        /// </summary>
        /// <returns></returns>
        public List<CardSettings> ObtainCardTypesFromSmartlink()
        {
            {
                // Builds the same card-type list as GetCardTypesAccessGroups, with "Not assigned"
                // first, but reads no access groups and leaves user groups untouched.
                List<CardSettings> cardTypes = new List<CardSettings>();
                List<string[]> cardTypesList = SmartLink.GetCardType();
                CardSettings cardSettings;
                foreach (string[] cts in cardTypesList)
                {
                    cardSettings = new CardSettings(cts[0], cts[1]);
                    cardTypes.Add(cardSettings);
                }
                cardTypes.Insert(0, new CardSettings("0", dictionary.Instance["Not assigned"]));
                return cardTypes;
            }
        }
    

       /// <summary>
       /// The owner is looked up before the delete so the removal log can still name them. The
       /// SmartLink error code is returned as is, and only 0 produces a log entry.
       /// </summary>
       public int DeleteCard(string cardNumber)
        {
            Person p = Persons.Instance.GetPersonByCard(Id, cardNumber);
            int err = SmartLink.DeleteCard(cardNumber);
            if (err == 0)
            {
                AddCardLog(p, LogType.cardRemoved, dictionary.Instance["Card deleted"], cardNumber);
            }
            return err;
        }

        /// <summary>
        /// The owner is looked up only after a successful add, so the log names the person the new
        /// card now belongs to. A non-zero result is returned without logging.
        /// </summary>
        public virtual int AddCard(CardParameters cardParams, string path)
        {
            int res = SmartLink.AddCard(cardParams, path);
            if (res == 0)
            {
                Person p = Persons.Instance.GetPersonByCard(Id, cardParams.CardNumber);
                AddCardLog(p, LogType.cardAdded, dictionary.Instance["Card added"], cardParams.CardNumber);
            }
            return res;
        }
        /// <summary>
        /// Passes the parameters and photo path to SmartLink and returns its code. No log entry is
        /// written for modifications.
        /// </summary>
        public virtual int ModifyCard(CardParameters cardParams, string path)
        {
            int res = SmartLink.ModifyCard(cardParams, path);
            return res;
        }

        /// <summary>
        /// Pobranie wszystkich informacji oprócz zdjęcia
        /// </summary>
        /// <param name="cardNb"></param>
        /// <param name="cardParams"></param>
        /// <param name="path"></param>
        public virtual void GetCardInfo(string cardNb, ref CardParameters cardParams, string path)
        {
            // errCode starts at -1, so a call that never sets it counts as a failure. Only a zero
            // code with non-blank text is parsed, and the time stamp and save happen only if the
            // photo file exists afterwards.
            int errCode = -1;
            string s = SmartLink.GetCardInfo(cardNb, ref errCode, path);
            cardParams.ErrorCode = errCode;
            if (!String.IsNullOrWhiteSpace(s) && cardParams.ErrorCode == 0)
            {
                SetCardParameters(s, ref cardParams);
                if (File.Exists(path))
                {
                    AddUpdateDateTime(Id, cardNb, path);
                    Persons.Instance.Save();
                }
            }
        }

        /// <summary>
        /// Pobranie wszystkich informacji wraz z zdjęciem
        /// </summary>
        /// <param name="cardNb"></param>
        /// <param name="cardParams"></param>
        /// <param name="path"></param>
        public void GetCardInfoPicture(string cardNb, ref CardParameters cardParams, string path)
        {
            // Identical flow to GetCardInfo except that the picture is requested too.
            // DeleteOldPhoto relies on this to fetch a replaced photo again.
            int errCode = -1;
            string s = SmartLink.GetCardInfoPicture(cardNb, ref errCode, path);
            cardParams.ErrorCode = errCode;
            if (!String.IsNullOrWhiteSpace(s) && cardParams.ErrorCode == 0)
            {
                SetCardParameters(s, ref cardParams);
                if (File.Exists(path))
                {
                    AddUpdateDateTime(Id, cardNb, path);
                    Persons.Instance.Save();
                }
            }
        }

        /// <summary>
        /// Dodawanie daty aktualizacji do zdjęcia i upgradowanie daty na karcie
        /// </summary>
        /// <param name="id"></param>
        /// <param name="cardNb"></param>
        /// <param name="path"></param>
        protected void AddUpdateDateTime(long id, string cardNb, string path)
        {
            // If the person or card is missing, nothing changes. Otherwise the time written into
            // the photo becomes the card's UpdateDateTime. If reading the photo fails before a
            // time is produced, dt keeps its default DateTime.MinValue value.
            DateTime dt = new DateTime();
            Person p = Persons.Instance.GetPersonByCard(id, cardNb);
            if (p != null)
            {
                ACCard card = p.Cards.Where(c => c.CardNb == cardNb).FirstOrDefault();
                if (card != null)
                {
                    AddUpdateDateTimeToPhoto(path, ref dt);
                    card.UpdateDateTime = dt;
                    Persons.Instance.AddOrUpdateCardPerson(card, true);
                }
            }
        }

        /// <summary>
        /// Dodaj pseudodatę (dzisiejszą) do pola description zdjęcia, zeby inicjować zuploadowanie zdjęcia do kantecha
        /// </summary>
        /// <param name="photoFile"></param>
        /// <param name="date"></param>
        private void AddUpdateDateTimeToPhoto(string photoFile, ref DateTime date)
        {
            // Loading through a MemoryStream of the file's bytes means no file handle stays open
            // on photoFile, so Save can overwrite the same path. Any exception, including a
            // missing or non-image file, is only logged, and the photo stays as it was.
            try
            {
                string s;
                byte[] b;
                using (MemoryStream ms = new MemoryStream(File.ReadAllBytes(photoFile)))
                using (Image image = Image.FromStream(ms))
                {
                    //https://stackoverflow.com/questions/5653842/generating-a-thumbnail-from-a-jpeg-gives-us-a-bad-value
                    //https://msdn.microsoft.com/pl-pl/library/system.drawing.imaging.propertyitem.type.aspx

                    if (image.PropertyIdList.Contains(0x0132))
                    {
                        var pi = image.GetPropertyItem(0x0132);

                        // The string ends with a '\0' byte, and that terminator is stripped before
                        // parsing. The returned date therefore has whole-second precision and
                        // matches the text stored in the image.
                        s = DateTime.Now.ToString("yyyy:MM:dd HH:mm:ss" + '\0');
                        date = DateTime.ParseExact(s.Substring(0, s.Length - 1), "yyyy:MM:dd HH:mm:ss", null);

                        b = Encoding.ASCII.GetBytes(s);
                        pi.Value = b;
                        image.SetPropertyItem(pi);
                        image.Save(photoFile, System.Drawing.Imaging.ImageFormat.Jpeg);
                    }
                    else
                    {
                        s = DateTime.Now.ToString("yyyy:MM:dd HH:mm:ss" + '\0');
                        date = DateTime.ParseExact(s.Substring(0, s.Length - 1), "yyyy:MM:dd HH:mm:ss", null);
                        // PropertyItem has no public constructor in System.Drawing, so an existing
                        // item of the image is reused as a template. It is retyped as ASCII text
                        // (Type 2) and given id 0x0132 before it is set.
                        PropertyItem pi = image.PropertyItems.FirstOrDefault();
                        b = Encoding.ASCII.GetBytes(s);
                        //camera settings
                        pi.Type = 2;
                        pi.Id = 0x0132;
                        pi.Len = b.Length;
                        pi.Value = b;
                        image.SetPropertyItem(pi);
                        image.Save(photoFile, System.Drawing.Imaging.ImageFormat.Jpeg);
                    }
                }
            }
            catch (Exception ex)
            {
                LogsTools.AddLogToFile("Kantech: AddUpdateDateTimeToPhoto: " + ex.Message);
            }
        }

        /// <summary>
        /// Dodaj log o akcji na karcie
        /// </summary>
        /// <param name="person"></param>
        /// <param name="logType"></param>
        /// <param name="descr"></param>
        /// <param name="cardNumber"></param>
        protected void AddCardLog(Person person, LogType logType, string descr, string cardNumber)
        {
            // Without a person the log has id 0, an empty name and a default update time. The log
            // time is always the current local time, not a server timestamp, and the source is the
            // server itself.
            long personId = 0;
            string personName = "";
            DateTime dt = new DateTime();//brak karty ACCard, żeby miec datę usunięcia, ale chyba się przyda
            if (person != null)
            {
                personId = person.Id;
                personName = person.Name;
                dt = Persons.Instance.GetUpdateDateTime(person, cardNumber);
            }

            ACLog log = new ACLog(logType, personId, personName, cardNumber, dt, this, Name,
                descr, DateTime.Now);
            Kernel.Instance.AddLog(log);
        }

        /// <summary>
        /// Uzupełnia wszystkie dostępne dodatkowe parametry karty
        /// </summary>
        /// <param name="sState"></param>
        /// <param name="cardParams"></param>
        /// <param name="yes"></param>
        protected void SetAdditionalCardParameters(string sState, ref CardParameters cardParams, string yes)
        {
            // The four extra-card lists are reset to empty strings first. Keys numbered 2 to 5
            // fill indices 0 to 3; for example, "CardNumber3=" goes into CardNumber2[1].
            InitAdditionalCardsParameters(ref cardParams);
            for (int i = 2; i <= 5; i++)
            {
                SetAdditonalCardParametersWitoutState(sState, ref cardParams, yes, i);
                SetAdditionalCardsState(sState, ref cardParams, i);
            }
        }

        /// <summary>
        /// Inicjalizuje listy dodatkowych kart pustymi stringami
        /// </summary>
        /// <param name="cardParams"></param>
        protected void InitAdditionalCardsParameters(ref CardParameters cardParams)
        {
            cardParams.CardNumber2 = new List<string>() { "", "", "", "" };
            cardParams.UsingEndDate2 = new List<string>() { "", "", "", "" };
            cardParams.Trace2 = new List<string>() { "", "", "", "" };
            cardParams.EndDate2 = new List<string>() { "", "", "", "" };
            cardParams.CardState2 = new List<string>() { "", "", "", "" };
        }
        /// <summary>
        /// Uzupełnia listy parametrów dodatkowych kart bez statusu, 
        /// ponieważ inne funkcje Smartlinka zwracają oddzielnie status i oddzielnie dla wszystkich 4 dodatkowych kart
        /// </summary>
        /// <param name="sState"></param>
        /// <param name="cardParams"></param>
        /// <param name="yes"></param>
        /// <param name="i"></param>
        protected void SetAdditonalCardParametersWitoutState(string sState, ref CardParameters cardParams, string yes, int i)
        {
            // The value for yes is appended to each flag key, and a match stores "YES", otherwise
            // "NO". EndDate is searched with a leading character 28 so that "EndDate3=" matches
            // only at the start of a field and not inside "UsingEndDate3=".
            cardParams.CardNumber2[i - 2] = ReadString(sState, "CardNumber" + i.ToString() + "=");
            cardParams.UsingEndDate2[i - 2] = sState.ToUpper().IndexOf(("UsingEndDate" + i.ToString() + "=" + yes).ToUpper()) > -1 ? "YES" : "NO";
            cardParams.Trace2[i - 2] = sState.ToUpper().IndexOf(("Trace" + i.ToString() + "=" + yes).ToUpper()) > -1 ? "YES" : "NO";
            cardParams.EndDate2[i - 2] = ReadString(sState, (char)28 + "EndDate" + i.ToString() + "=");
        }

        /// <summary>
        /// virtual ze względu to zmiany statusu wyłapywania zmiany karty za pomocą smartlinka w zależności od wersji smartlinka 
        /// </summary>
        /// <param name="sState"></param>
        /// <param name="cardParams"></param>
        /// <param name="i"></param>
        protected virtual void SetAdditionalCardsState(string sState, ref CardParameters cardParams, int i)
        {
            // Reads the state of one extra card as raw text. The method is virtual so other server
            // versions can read it differently.
            cardParams.CardState2[i - 2] = ReadString(sState, "CardState" + i.ToString() + "=");
        }

        /// <summary>
        /// Funkcja obsługuje wszystkie wersje Smartlinka
        /// </summary>
        /// <param name="sState"></param>
        /// <param name="cardParams"></param>
        public virtual void SetCardParameters(string sState, ref CardParameters cardParams)
        {
            // Flags are found by case-insensitive substring search and normalised to "YES" or
            // "NO". Text fields go through ReadString, which returns "" for absent keys. EndDate
            // carries a leading character 28 so it does not match inside "UsingEndDate=". The main
            // card's trace flag is read from "Trace1". Ten CardInfo1 to CardInfo10 entries are
            // always added, blank when missing.
            cardParams.DeleteOnExpired = sState.ToUpper().IndexOf("DeleteOnExpired=Yes".ToUpper()) > -1 ? "YES" : "NO";
            cardParams.UsingEndDate = sState.ToUpper().IndexOf("UsingEndDate=Yes".ToUpper()) > -1 ? "YES" : "NO";
            cardParams.WaitForKeypad = sState.ToUpper().IndexOf("WaitForKeypad=Yes".ToUpper()) > -1 ? "YES" : "NO";
            cardParams.ExtendedDelay = sState.ToUpper().IndexOf("ExtendedDelay=Yes".ToUpper()) > -1 ? "YES" : "NO";
            cardParams.CardAccessGroup = ReadString(sState, "CardAccessGroup=");
            cardParams.CardNumber = ReadString(sState, "CardNumber=");
            cardParams.CardState = ReadString(sState, "CardState=");
            cardParams.CardType = ReadString(sState, "CardType=");
            cardParams.EndDate = ReadString(sState, (char)28 + "EndDate=");
            cardParams.KeypadCode = ReadString(sState, "NIP=");
            cardParams.StartDate = ReadString(sState, "StartDate=");
            cardParams.UserName = ReadString(sState, "UserName=");
            cardParams.CardInformation = new List<string>();
            for (int i = 0; i < 10; i++)
            {
                cardParams.CardInformation.Add(ReadString(sState, "CardInfo" + (i + 1).ToString() + "="));
            }
            cardParams.Trace = sState.ToUpper().IndexOf("Trace1=Yes".ToUpper()) > -1 ? "YES" : "NO";
            //zmienne dodatkowych kart
            SetAdditionalCardParameters(sState, ref cardParams, "Yes");
        }

        /// <summary>
        /// Finds the key case-insensitively and returns the text after it up to the next
        /// character-28 separator. For example, "...CardType=4" followed by character 28 yields
        /// "4". A missing key returns "". The value must be followed by a separator for the second
        /// Substring to succeed.
        /// </summary>
        protected string ReadString(string sState, string findString)
        {
            int index = sState.ToUpper().IndexOf(findString.ToUpper());
            if (index > -1)
            {
                string substr = sState.Substring(index + findString.Length);
                return substr.Substring(0, substr.IndexOf((char)28));
            }
            else
                return "";
        }
        /// <summary>
        /// Usunięcie przypisanych userów
        /// </summary>
        /// <returns></returns>
        public bool RemovePersonel()
        {
            // Removes every person for whom IsMyCard(Id) is true, then clears the card types of
            // every group in the list, not only groups tied to this server. It returns true only
            // if at least one person was removed.
            int count = Persons.Instance.LPersons.RemoveAll(x => x.IsMyCard(Id));
            // Usunięcie z group byłych typów kart
            RemoveCardTypesFromGroups();
            return count > 0;
        }

        /// <summary>
        /// Czyszczenie typów kart w grupach danego serwera kantech
        /// </summary>
        private void RemoveCardTypesFromGroups()
        {
            // Card types are cleared in every group and the groups are saved once after the loop.
            foreach (DorsaTor.Essential.GroupWithUsers group in DorsaTor.Essential.GroupsWithUsers.Instance.LGroupsWithUsersList)
            {
                    group.CardTypes.Clear();
            }
            DorsaTor.Essential.GroupsWithUsers.Instance.Save();

        }
    }
}
