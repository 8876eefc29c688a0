/*
 * Connects this controller object to a remote access-control service over REST, logs an operator
 * in, mirrors the service's cardholders into the local Persons store, and turns service events and
 * component states into kernel logs and states. ForceConnect rebuilds Communication, checks the
 * service, logs in, syncs personnel while NoActualisation is false, then starts two background
 * loops: AskForStates polls component states in batches and AskForEvents pulls events into
 * AddEvent. Both loops share Operator, Communication and their run flags with Disconnect, which
 * clears the flags, logs out and marks children disconnected. Client edits go back through
 * SaveUsers to AddCardNEW, ModifyCardNEW and DeleteCardById.
 */
using IntegrationsCommunication.REST;
using IntegrationsCommunication.REST.KantechCommunication;
using IntegrationsCommunication.REST.KantechCommunication.Components;
using IntegrationsCommunication.REST.KantechCommunication.XmlElements;
using Kantech.Enumeration;
using Kantech.SmartLinkSDK;
using Kantech.SmartLinkSDK.DataComponent;
using Logs;
using Logs.Enum;
using Calsavex.NIS.Common.Essential.AccessControl;
using Calsavex.NIS.Common.Essential.AccessControl.Helpers;
using Calsavex.NIS.Common.Essential.Integrations.KantechRest;
using Calsavex.NIS.Common.Essential.Integrations.KantechRest.RESTItems;
using Calsavex.NIS.Common.Essential.Integrations.KantechRest.RESTItems.Cards;
using Calsavex.NIS.Common.Helpers;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Serialization;
using Utilities;
using Utilities.Enums;
using DorsaTor.Essential;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class KantechRestServer : SystemIP, IAlarmSystem, IAccessControl, IPermission, IUndeletableElement, IUpdateConfiguration
    {
        #region Fields

        /// <summary>
        /// Operator returned by the last login. Its SessionKey is passed to every Communication
        /// call made by the pollers, commands and card methods. ForceConnect saves it through
        /// Loader so LogoutFromKantech can reload it when this field is null, for example after
        /// deserialization, since it is neither binary- nor XML-serialized.
        /// </summary>
        [NonSerialized]
        [XmlIgnore]
        public IntegrationsCommunication.REST.KantechCommunication.XmlElements.KantechXmlOperator Operator;

        /// <summary>
        /// Guards the personnel sync in ForceConnect: while false, the next successful login sets
        /// it to true and runs GetAllKantechElements, so later reconnects of the same instance skip
        /// that sync. It is excluded from XML.
        /// </summary>
        [XmlIgnore]
        public bool NoActualisation = false;

        /// <summary>
        /// REST client. InitializeCommunication replaces it on every ForceConnect, and
        /// LogoutFromKantech builds one if it is missing; polling threads and commands read it
        /// without their own null check.
        /// </summary>
        [NonSerialized]
        [XmlIgnore]
        public KantechRestCommunication Communication;

        /// <summary>
        /// Service status from the last successful check; its SmartlinkVersion is handed to Login.
        /// </summary>
        [NonSerialized]
        SmartServiceRestState serviceState;

        [NonSerialized]
        TcpClient Client;
        /// <summary>
        /// Makes WriteLogError write its file entry only for the first failure in a row; a
        /// successful login sets it back to false.
        /// </summary>
        bool secondNoConnection = false;
        /// <summary>
        /// Set on the first ForceConnect of this instance; together with actualiseUsersCardType it
        /// makes that first login push card types to manager groups. ActualiseCardTypeForUsers
        /// clears actualiseUsersCardType after its fetch.
        /// </summary>
        bool firstStart = false;
        bool actualiseUsersCardType = false;

        [NonSerialized]
        private static readonly string logDirectory = AppDomain.CurrentDomain.BaseDirectory + "Log\\";

        /// <summary>
        /// Event-polling thread. AskForEvents keeps looping only while eventAsk is true and this
        /// field still refers to the running thread, so starting a new thread makes the previous
        /// one leave after its current pass.
        /// </summary>
        [NonSerialized]
        Thread askEvThread = null;
        bool eventAsk = false;

        /// <summary>
        /// State-polling thread with the same retirement rule as askEvThread, driven by the ask
        /// flag.
        /// </summary>
        [NonSerialized]
        Thread askThread = null;
        bool ask = false;

        /// <summary>
        /// Ids of every descendant of this server, refreshed at the start of each state-polling
        /// pass. Being static, it is shared by all instances of the class.
        /// </summary>
        [NonSerialized]
        static List<long> myChildrenIds;

        /// <summary>
        /// Device numbers derived from myChildrenIds by CreateStringIds; static, so shared across
        /// instances like myChildrenIds.
        /// </summary>
        [NonSerialized]
        static List<long> DeviceNumbers;

        /// <summary>
        /// Reset to an empty list at each GetAllKantechElements call.
        /// </summary>
        [NonSerialized]
        private List<long> newDeviceNumbers;

        /// <summary>
        /// Comma-joined batches of device numbers, each holding at most maxStatesCount numbers;
        /// AskForStates sends one status request per batch.
        /// </summary>
        List<string> CommaSeparatedIdsList = new List<string>();

        /// <summary>
        /// The date, separator and time patterns are given to the communication parameters and
        /// combined by GetDateTime into yyyy-MM-dd HH:mm:ss to parse event timestamps.
        /// </summary>
        [NonSerialized]
        string timeFormat = "HH:mm:ss";
        [NonSerialized]
        string dtSeparator = " ";
        [NonSerialized]
        string dateFormat = "yyyy-MM-dd";
        /// <summary>
        /// Largest number of device numbers in one status request: 1200 devices are sent as batches
        /// of 512, 512 and 176.
        /// </summary>
        int maxStatesCount = 512;
        /// <summary>
        /// Holds the batch currently being requested by AskForStates.
        /// </summary>
        string CommaSeparatedIDs = "";
        /// <summary>
        /// True means the next unparsable event date adds a FailedTimeSync log; it turns false
        /// after that log and back to true on the next date that parses, so each run of bad dates
        /// logs once.
        /// </summary>
        bool firstDateTimeFormatTime = true;

        /// <summary>
        /// Card format settings loaded through Loader before personnel syncs.
        /// AddOrUpdateACCardsForPerson reads its additional formats to decide on hex conversion,
        /// and CheckAndCard creates and saves a default when it is null. Excluded from XML.
        /// </summary>
        [XmlIgnore]
        MyKantechRestCardNumberPINFormat myCardFormat;

        #endregion Fields

        #region Methods

        public int GetDefaultTimeout()
        {
            return KantechRestStaticClass.DefaultConnectionTimeout;
        }

      

        public KantechConnectBy ConnectionWay { get; set; }
        
        public string Domain { get; set; }
        
        public string Login { get; set; }
        
        public int Timeout { get; set; }
        
        public bool UseDateTimeFormatOnLogin { get; set; }
        
        public string Pass { get; set; }
        
        /// <summary>
        /// Same scheme as the person password. A non-empty Pass is returned as is; otherwise
        /// PasswordEncrypted is decrypted, and an empty value or failed decryption gives an empty
        /// string. Setting encrypts into PasswordEncrypted (empty on null, empty input or failure)
        /// and always blanks Pass, so the plain text does not stay in the object.
        /// </summary>
        [XmlIgnore]
        public string DecryptedPassword
        {
            get
            {
               
                    if (!string.IsNullOrEmpty(Pass))
                    {
                    return Pass;
                    }

                    if (string.IsNullOrEmpty(PasswordEncrypted))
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

                // Clear the plain password to ensure it's not serialized
                Pass = "";
            }
        }
       

        /// <summary>
        /// Wait in milliseconds between state-polling passes, capped at 10000 by AskForStates; both
        /// constructors with arguments set 1000.
        /// </summary>
        public int AskPeriod { get; set; }
        
        /// <summary>
        /// Wait in milliseconds between event-polling passes, capped at 10000 by AskForEvents.
        /// </summary>
        public int AskEventPeriod { get; set; }
        
        public string Protocol { get; set; }
        
        /// <summary>
        /// Parameterless form used for deserialization. Timeout falls back to the default when
        /// still 0, and Communication stays null until InitializeCommunication runs.
        /// </summary>
        public KantechRestServer() : base()
        {          
            if (Timeout == 0)
            {
                Timeout = KantechRestStaticClass.DefaultConnectionTimeout;
            }
        }

        /// <summary>
        /// Builds parameters straight from the arguments. The domain argument goes only into those
        /// parameters and is not stored in Domain, which InitializeCommunication later reads.
        /// Assigning DecryptedPassword encrypts pass and clears Pass, and the following reads
        /// decrypt it again for the parameters. Protocol is read back from the parameter object, so
        /// whatever that object chose is kept.
        /// </summary>
        public KantechRestServer(
             string name,
             int port,
             string ip,
             string domain,
             string login,
             string pass)
             : base(name, ip, port)
        {
            if (Timeout == 0)
            {
                Timeout = KantechRestStaticClass.DefaultConnectionTimeout;
            }

            Login = login;
            DecryptedPassword = pass;
            Port = port;
            AskPeriod = 1000; //ms
            AskEventPeriod = 1000;//ms
            
            var param = new KantechBaseRestParam(ConnectionWay,IP, domain, Port, Protocol);
            param.Timeout = Timeout;
            param.DateFormat = dateFormat;
            param.TimeFormat = timeFormat;
            param.DateTimeSeparator = dtSeparator;
            Protocol = param.Protocol;
            param.Login = Login;
            param.Password = DecryptedPassword;
            Communication = new KantechRestCommunication(
                param);
            UseDateTimeFormatOnLogin = param.UseDateTimeFormatOnLogin;
        }

        /// <summary>
        /// baseParam must not be null: its address and port are read in the base-constructor call
        /// before any check. Its date and time formats are overwritten with this class's patterns,
        /// a zero timeout in it is replaced by the default, and this.Timeout is set separately from
        /// it.
        /// </summary>
        public KantechRestServer(
          string name, KantechBaseRestParam baseParam) : base(name,baseParam.IpAddress,baseParam.Port)
        {
            if (Timeout == 0)
            {
                Timeout = KantechRestStaticClass.DefaultConnectionTimeout;
            }
            if (baseParam != null)
            {
                if (baseParam.Timeout == 0)
                {
                    baseParam.Timeout = KantechRestStaticClass.DefaultConnectionTimeout;
                }
            }
            baseParam.DateFormat = dateFormat;
            baseParam.TimeFormat = timeFormat;
            baseParam.DateTimeSeparator = dtSeparator;
            Login = baseParam.Login;
            DecryptedPassword = baseParam.Password;
            Port = baseParam.Port;
            Protocol = baseParam.Protocol;
            AskPeriod = 1000; //ms
            AskEventPeriod = 1000;//ms
            Communication = new KantechRestCommunication(baseParam);
            UseDateTimeFormatOnLogin = Communication.ConnectionParameters.UseDateTimeFormatOnLogin;
        }

        /// <summary>
        /// Finalizer. Only in the server application, and only while the kernel's server state is
        /// Run or Stopping, it logs the operator out so the remote session ends when the object is
        /// collected. LogoutFromKantech catches its own exceptions, which keeps the finalizer
        /// thread from failing.
        /// </summary>
        ~KantechRestServer()
        {
            if (ApplicationType.AmIServer)
            {
                if (SingletonBase<Kernel, Kernel.KernelFactory>.Instance.Torlaren !=
                    null)
                {
                    if (SingletonBase<Kernel, Kernel.KernelFactory>.Instance.Torlaren.ServerState == TorlarenServerState.Run
                        || SingletonBase<Kernel, Kernel.KernelFactory>.Instance.Torlaren.ServerState == TorlarenServerState.Stopping)
                    {
                        LogoutFromKantech();
                        
                    }
                }
            }
        }

        /// <summary>
        /// Replaces Communication with a new client built from the current properties, including
        /// the decrypted password and the date-format flag. ForceConnect calls it on every attempt,
        /// so property changes take effect at the next connect; the previous client object is
        /// simply dropped.
        /// </summary>
        public void InitializeCommunication()
        {
            SaveException(null, "Info", "Initializing communication", true);
            var param = new KantechBaseRestParam(ConnectionWay, IP, Domain, Port,Protocol);
            param.Timeout = Timeout;
            param.Login = Login;
            param.DateFormat = dateFormat;
            param.TimeFormat = timeFormat;
            param.DateTimeSeparator = dtSeparator;
            param.Password = DecryptedPassword;
            param.UseDateTimeFormatOnLogin = UseDateTimeFormatOnLogin;
            Communication = new KantechRestCommunication(param);
            SaveException(null, "Info", "Initialized communication", true);
        }

        /// <summary>
        /// Splits source into consecutive chunks of at most maxResultElements, rounding the chunk
        /// count up: 1100 items with 512 give 1100 / 512 = 2, raised to 3 because 2 * 512 &lt;
        /// 1100. An empty source gives an empty array; maxResultElements must be positive.
        /// </summary>
        private string[][] SliceArray(string[] source, int maxResultElements)
        {
            int resElementsCount = source.Length / maxResultElements;
            if (maxResultElements * resElementsCount < source.Length)
                resElementsCount++;

            string[][] result = new string[resElementsCount][];

            for (int i = 0; i < resElementsCount; i++)
            {
                // Last chunk in that example: 1100 - 2 * 512 = 76 elements.
                int currentResultElementSize = Math.Min(maxResultElements, source.Length - i * maxResultElements);
                result[i] = new string[currentResultElementSize];
                Array.Copy(source, i * maxResultElements, result[i], 0, currentResultElementSize);
            }
            return result;
        }

       

        /// <summary>
        /// Connects in order: move any plain password into encrypted form, rebuild Communication,
        /// check the service, log in with its version, save the operator, log the connection, sync
        /// personnel once, start both pollers, and push card types on the first start. Returns true
        /// only after a login without error; other paths log and return false, and a failed login
        /// also attempts a logout. Exceptions are written to file and give false.
        /// </summary>
        protected override bool ForceConnect()
        {
            try
            {
                // A plain Pass, for example from a loaded configuration, is encrypted here through
                // DecryptedPassword, which also clears Pass before the client is built.
                if (!string.IsNullOrEmpty(Pass))
                {
                    DecryptedPassword = Pass;  // This triggers the encryption
                }
                // Runs on the first connect of this instance only, so card types are pushed to
                // manager groups once per instance lifetime.
                if (!firstStart)
                {
                    firstStart = true;
                    actualiseUsersCardType = true;
                }
                //check if exist connection
                InitializeCommunication();
                var ksmartService = Communication.IsSmartServiceConnected();
                if (!ksmartService.HasError)
                {
                    if (ksmartService.ResultData != null)
                    {
                        SaveException(null, "Info", "SmartService ok", true);
                        serviceState = new SmartServiceRestState(ksmartService.ResultData);
                        // The login key is reinitialized before every login attempt.
                        Communication.ConnectionParameters.ReinitializeOperatorLoginKey();
                        //check login
                        var opPar = Communication.Login(serviceState.SmartlinkVersion);
                       
                        if (!opPar.HasError)
                        {
                            Operator = opPar.ResultData;
                            // A null operator or empty session is only logged; the code still
                            // saves the operator, logs the connection and starts polling.
                            if (Operator == null)
                            {
                                LogsTools.AddLog("KantechRest Login: Operator is null", LogSectionType.Communication, LogsType.Error);
                            }
                            else if (string.IsNullOrEmpty(Operator.SessionKey))
                            {
                                LogsTools.AddLog("KantechRest Login: Operator session is empty", LogSectionType.Communication, LogsType.Error);
                            }
                            SaveException(null, "Info", "operator logged", true);
                            List<Type> types = new List<Type>();
                            // Persisted so LogoutFromKantech can reload the operator when Operator
                            // is null.
                            Loader.Save(Operator,types.ToArray());
                            // Reset so the next connection failure again writes one file entry.
                            secondNoConnection = false;
                            AddLogAndSetDeviceState(LogType.Connected);
                            SaveException(null, "Info", "connected to smartservice", true);
                            string name = Operator.OperatorName != null ? Operator.OperatorName : Name;
                            AddOperatorLog(LogType.LogIn, global::Translation.dictionary.Instance["OperatorLogged"], name);
                            //get kantech configuration
                            if (!NoActualisation)
                            {
                                // Set before the sync runs, so a sync that fails part way is not
                                // repeated on reconnect; GetAllKantechElements catches its own
                                // exceptions, so ForceConnect still returns true.
                                NoActualisation = true;
                                GetAllKantechElements(false);
                                LogsTools.AddLogToFile("Getting configuration Kantech: OK");
                            }
                            //start asking for states
                            StartAskingProcedure();
                            // Each successful connect starts fresh threads; older ones exit at
                            // their next check because the thread fields now point to the new
                            // threads.
                            StartAskingForEventsProcedure();

                            if (actualiseUsersCardType)
                            {
                                ActualiseCardTypeForUsers();
                            }
                            return true;
                        }
                        // Login failed: the error is logged with the service message,
                        // WriteLogError raises FailedToConnect, and a logout attempt clears any
                        // session left over.
                        SaveException(opPar.ex, "Error", "operator cannot login " + ksmartService.ErrorMessage, true);
                        WriteLogError(opPar.ErrorMessage);
                        LogoutFromKantech();
                        return false;
                    }
                    // Reached when the service check had no error but returned no data.
                    SaveException(ksmartService.ex, "Error", "smartservice is null" + ksmartService.ErrorMessage, true);
                    WriteLogError(ksmartService.ErrorMessage);
                }
                else
                {
                    SaveException(ksmartService.ex, "Error", "Can't check smartservice " + ksmartService.ErrorMessage);
                    WriteLogError(ksmartService.ErrorMessage);
                }
                return false;
            }
            catch (Exception ex)
            {
                LogsTools.AddLogToFile("KantechRest.ForceConnect :" + ex.Message + " " + (ex.StackTrace != null ? ex.StackTrace : ""));
                return false;
            }
        }

        /// <summary>
        /// Writes one file line "KantechRestServer &lt;type&gt;: &lt;message&gt;", with the
        /// exception and its inner exceptions when ex is given. ext true sends it to a log named
        /// after this server, with n appended (such as "State") to keep the polling stream apart;
        /// ext false uses the default log. A null message prints as "null".
        /// </summary>
        private void SaveException(Exception ex, string type, string message, bool ext = false, string n = "")
        {
            string name = !string.IsNullOrEmpty(n) ? Name + n : Name;
            if (ex != null)
            {
                if (ext)
                {
                    LogsTools.AddErrorToFileWithInnerExceptions("KantechRestServer " + type + ": " + (message != null ? message : "null"), ex, name, false);
                }
                else
                {
                    LogsTools.AddErrorToFileWithInnerExceptions("KantechRestServer " + type + ": " + (message != null ? message : "null"), ex);
                }
                return;
            }
            if (ext)
            {
                LogsTools.AddLogToFile("KantechRestServer " + type + ": " + (message != null ? message : "null"), name, false);
                return;
            }
            LogsTools.AddLogToFile("KantechRestServer " + type + ": " + (message != null ? message : "null"));
        }

        /// <summary>
        /// Depth-first walk below id returning every descendant in pre-order, each parent followed
        /// by its subtree, without the object with id itself. AppObjects is asked once per node,
        /// and callers run this on every poll pass and device lookup, so cost grows with the tree
        /// size.
        /// </summary>
        public List<AppObject> GetCurrentKantechElements(long id)
        {
            List<AppObject> appCurrent = new List<AppObject>();
            var ochildren = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(id);
            foreach (var appOb in ochildren)
            {
                appCurrent.Add(appOb);
                var lst = GetCurrentKantechElements(appOb.Id);
                if (lst.Any())
                    appCurrent.AddRange(lst);
            }
            return appCurrent;
        }

        /// <summary>
        /// Rebuilds the request batches from myChildrenIds: ids become device numbers, numbers are
        /// sliced into groups of maxStatesCount and each group is joined with commas, so numbers
        /// 5001, 5002 and 10 give "5001,5002,10". With no devices the list stays empty and the poll
        /// pass sends no request.
        /// </summary>
        private void CreateStringIds()
        {
            CommaSeparatedIDs = "";
            CommaSeparatedIdsList.Clear();
            SaveException(null, "Info", "clear comma separated list", true, "State");
            //change to numbers
            DeviceNumbers = GetDeviceNumbers(myChildrenIds);
            SaveException(null, "Info", "Device Numbers:" + DeviceNumbers.Count + " children ids:" + myChildrenIds.Count, true, "State");
            if (DeviceNumbers.Any())
            {
                var DNArray = SliceArray(DeviceNumbers.Select(x => x.ToString()).ToArray(), maxStatesCount);
                if (DNArray != null && DNArray.Length > 0)
                {
                    for (int j = 0; j < DNArray.Length; j++)
                    {
                        SaveException(null, "Info", "sliced part " + string.Join(",", DNArray[j]), true, "State");
                        CommaSeparatedIdsList.Add(String.Join(",", DNArray[j]));
                    }
                }
            }
        }

        /// <summary>
        /// Maps object ids to the numbers the service uses: a controller's ControlerNb, a
        /// partition's PartitionNb, a detector's DetectorNb, an output's Nb or a door's DoorNb. Ids
        /// that resolve to nothing or to other types are skipped, so the result can be shorter than
        /// the input and keeps input order.
        /// </summary>
        private List<long> GetDeviceNumbers(List<long> DeviceIDs)
        {
            List<long> Numbers = new List<long>();
            foreach (var appOb in DeviceIDs)
            {
                var obj = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(appOb);
                if (obj != null)
                {
                    if (obj is KantechRestController)
                    {
                        Numbers.Add((obj as KantechRestController).ControlerNb);
                    }
                    else if (obj is KantechRestPartition)
                    {
                        Numbers.Add((obj as KantechRestPartition).PartitionNb);
                    }
                    else if (obj is KantechRestDetector)
                    {
                        Numbers.Add((obj as KantechRestDetector).DetectorNb);
                    }
                    else if (obj is KantechRestOutput)
                    {
                        Numbers.Add((obj as KantechRestOutput).Nb);
                    }
                    else if (obj is KantechRestDoor)
                    {
                        Numbers.Add((obj as KantechRestDoor).DoorNb);
                    }
                }
            }
            return Numbers;
        }

        /// <summary>
        /// Always adds a FailedToConnect kernel log with the translated connection text, followed
        /// by the description in parentheses when one is given. The file entry is written only for
        /// the first failure until a successful login resets secondNoConnection.
        /// </summary>
        public void WriteLogError(string descriptionError = "")
        {
            var descr = string.IsNullOrEmpty(descriptionError) ? global::Translation.dictionary.Instance["Can't connect to smartlink"] : global::Translation.dictionary.Instance["Can't connect to smartlink"] + "(" + descriptionError + ")";
            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(
                    new DeviceLog(LogType.FailedToConnect, this, Name, descr,DateTime.Now, true));
            if(!secondNoConnection)
            {
                LogsTools.AddLogToFile("KantechRest error connect: " + descriptionError);
                secondNoConnection = true;
            }
        }

        /// <summary>
        /// Ends the remote session. When Operator is null it reloads the one ForceConnect saved;
        /// with none found it only logs. It creates Communication if missing and calls Logout with
        /// the session key even when that key is empty. Success adds a LogOut operator log named
        /// after the operator; failure logs and raises FailedToConnect. Exceptions go to file,
        /// which matters because the finalizer and Disconnect call this.
        /// </summary>
        private void LogoutFromKantech()
        {
            try
            {
                if (Operator == null)
                {
                    Operator = Loader.Load<IntegrationsCommunication.REST.KantechCommunication.XmlElements.KantechXmlOperator>(null);
                }
                if (Operator != null)
                {
                    if(string.IsNullOrEmpty(Operator.SessionKey))
                    {
                        LogsTools.AddLog("KantechRest logout: Operator session is empty", LogSectionType.Communication, LogsType.Error);
                    }
                    if (Communication == null)
                    {
                        InitializeCommunication();
                    }
                    var logResp = Communication.Logout(Operator.SessionKey);
                    if (!logResp.HasError)
                    {
                        string name = Operator.OperatorName != null ? Operator.OperatorName : Name;
                        AddOperatorLog(LogType.LogOut, global::Translation.dictionary.Instance["OperatorLogout"], name);
                        SaveException(null, "Info", "operator logout ", true);
                    }
                    else
                    {
                        SaveException(logResp.ex, "Error", "operator cannot logout " + logResp.ErrorMessage);
                        WriteLogError(logResp.ErrorMessage);
                    }
                }
                else
                {
                    LogsTools.AddLog("KantechRest Logout: Operator is null", LogSectionType.Communication, LogsType.Error);
                }
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("KantechRest.LogoutFromKantech :" + ex.Message + " " + (ex.StackTrace != null ? ex.StackTrace : ""), ex);
            }
        }

        /// <summary>
        /// Fetches card types and access groups, then gives every Manager group that has no card
        /// types a clone of the type list and saves the groups. The fetch always leaves a list, so
        /// the flag is cleared after it whatever its error code. One clone is made per call, so all
        /// empty manager groups filled in the same call share that single list object.
        /// </summary>
        public void ActualiseCardTypeForUsers()
        {
            try
            {
                List<CardSettings> cardTypes = new List<CardSettings>();
                List<CardSettings> cardGroups = new List<CardSettings>();
                int res = 0;
                GetCardTypesAccessGroups(ref cardTypes, ref cardGroups, ref res);
                if (cardTypes != null)
                {
                    actualiseUsersCardType = false;
                    var clonedCardTypes = Cloner.CloneObject<List<CardSettings>>(cardTypes);
                    if (clonedCardTypes != null)
                    {
                        foreach (var usGr in SingletonBase<GroupsWithUsers, ManagerLoader<GroupsWithUsers>>.Instance.LGroupsWithUsersList)
                        {
                            if (usGr.Type == UserType.Manager)
                            {
                                if (usGr.CardTypes.Count == 0)
                                {
                                    usGr.CardTypes = clonedCardTypes;
                                }
                            }
                        }
                        SingletonBase<GroupsWithUsers, ManagerLoader<GroupsWithUsers>>.Instance.Save();
                    }
                }
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("KantechRest.ActualiseCardTypeForUser :" + ex.Message + " " + (ex.StackTrace != null ? ex.StackTrace : ""), ex);
            }
        }

        /// <summary>
        /// Sets eventAsk and starts AskForEvents on a background thread, which does not keep the
        /// process alive; replacing askEvThread retires any earlier event thread at its next loop
        /// check.
        /// </summary>
        private void StartAskingForEventsProcedure()
        {
            eventAsk = true;
            askEvThread = new Thread(new ThreadStart(AskForEvents));
            askEvThread.IsBackground = true;
            askEvThread.Start();
        }

        /// <summary>
        /// Each pass checks the service, fetches pending events with the session key, drops rows
        /// carrying NOTIFICATION or MESSAGE keys, and hands the rest to AddEvent in arrival order.
        /// A failed or null service check, or a fetch error whose number ErrorsToDisconnect
        /// accepts, calls SetDisconnected; Disconnect then clears eventAsk and the loop ends. Other
        /// exceptions are logged and polling continues.
        /// </summary>
        private void AskForEvents()
        {
            SaveException(null, "Info", "start asking for events", true);
            while (eventAsk && askEvThread == Thread.CurrentThread)
            {
                try
                {
                    bool shouldDisconnect = false;
                    if (!eventAsk)
                    {
                        break;
                    }
                    // The service is re-checked every pass, so a stopped service is noticed within
                    // one period.
                    var ksmartServiceEv = Communication.IsSmartServiceConnected();
                    if (ksmartServiceEv != null)
                    {
                        if (!ksmartServiceEv.HasError)
                        {
                            if (Operator != null)
                            {
                                if(string.IsNullOrEmpty(Operator.SessionKey))
                                {
                                    LogsTools.AddLog("KantechRest GetEvent: Operator session is empty", LogSectionType.Communication, LogsType.Error);
                                }
                                var resultEvents = Communication.GetEvents(Operator.SessionKey);

                                if (!resultEvents.HasError)
                                {
                                    if (resultEvents.ResultData != null)
                                    {
                                        if (resultEvents.ResultData.Count > 0)
                                        {
                                            foreach (SmartLinkDataRow items in resultEvents.ResultData)
                                            {
                                                if (!eventAsk)
                                                {
                                                    break;
                                                }
                                                // Rows holding a NOTIFICATION or MESSAGE key are not
                                                // device events and are dropped without any log.
                                                if (!items.ContainsKey("NOTIFICATION"))
                                                {
                                                    if (!items.ContainsKey("MESSAGE"))
                                                    {
                                                        EventRestItem ev = new EventRestItem(items);
                                                        System.Console.WriteLine(ev.EventText + " " + ev.EventNumber.ToString());
                                                        AddEvent(ev);
                                                    }
                                                }
                                            }
                                    }
                                    }
                                }
                                else
                                {
                                    // A fetch error without an error number, or with a number not
                                    // in ErrorsToDisconnect, keeps the connection and is retried
                                    // next pass.
                                    if (resultEvents.ErrorNumber.HasValue)
                                    {
                                        if (ErrorsToDisconnect(resultEvents.ErrorNumber.Value))
                                        {
                                            shouldDisconnect = true;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                LogsTools.AddLog("KantechRest TryToGetEvent: Operator is null", LogSectionType.Communication, LogsType.Error);
                            }
                        }
                        else
                        {
                            shouldDisconnect = true;
                        }
                    }
                    else
                    {
                        shouldDisconnect = true;
                    }

                    if (shouldDisconnect)
                    {
                        SetDisconnected();
                    }
                }
                catch (Exception ex)
                {
                    LogsTools.AddErrorToFileWithInnerExceptions("KantechRestServer, TryToGetEvents: " + ex.Message + " " + ((ex.StackTrace != null) ? ex.StackTrace : ""), ex);
                }
                // The wait is AskEventPeriod capped at 10 s: 15000 sleeps 10000 ms, 1000 sleeps
                // 1000 ms. It sits outside the try, so failed passes wait too.
                if (AskEventPeriod > 10000)//10s
                {
                    Thread.Sleep((int)10000);
                }
                else
                {
                    Thread.Sleep((int)AskEventPeriod);
                }
            }
        }

        /// <summary>
        /// Calls Disconnect only while IsConnected, so a request made after the connection is
        /// already down does nothing; both pollers use it.
        /// </summary>
        void SetDisconnected()
        {
            if (IsConnected)
            {
                Disconnect();
            }
        }

        /// <summary>
        /// Clears the damage state on the controller named by the event's CHNUM component; nothing
        /// happens when no matching local object exists.
        /// </summary>
        private void CancelControlerDamage(EventRestItem item)
        {
            var cont = GetControler(item);
            if (cont != null)
            {
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(cont, State.damage, false);
            }
        }

        /// <summary>
        /// Sets the damage state on the controller named by the event's CHNUM component; events
        /// without that component change nothing.
        /// </summary>
        private void SetDontrolerDamage(EventRestItem item)
        {

            var cont = GetControler(item);
            if (cont != null)
            {
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(cont, State.damage, true);
            }
        }
        /// <summary>
        /// Sets the on state of the relay named by the event's RENUM component to val; no matching
        /// relay means no change.
        /// </summary>
        private void SetStateRelay(EventRestItem item, bool val)
        {
            var rel = GetRelay(item);
            if (rel != null)
            {
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(rel, State.on, val);
            }
        }

        /// <summary>
        /// Sets newState to val on the door named by the event's DRNUM component.
        /// </summary>
        private void SetStateDoor(EventRestItem item, State newState, bool val)
        {
            var door = GetDoor(item);
            if (door!= null)
            {
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(door, newState,val);
            }
        }

        /// <summary>
        /// Unlike the other setters, this looks the object up by the event's current device number
        /// instead of a component.
        /// </summary>
        private void SetStateInput(EventRestItem item, State newState, bool val)
        {
            var obj = GetMyDevString(item.GetCurrentDeviceNumber());
            if (obj != null)
            {
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(obj, newState, val);
            }
        }

        /// <summary>
        /// Maps event numbers to texts through the translation dictionary. Numbers without a case
        /// give the translation of "Event" plus a space and the event's own text, or nothing after
        /// the space when that text is null.
        /// </summary>
        private string GetEventDescription(EventRestItem item)
        {
            switch (item.EventNumber)
            {
                case 30: return global::Translation.dictionary.Instance["Controller communication failed"];
                case 31: return global::Translation.dictionary.Instance["Controller communication restored"];
                case 32: return global::Translation.dictionary.Instance["Controller AC power failed"];
                case 33: return global::Translation.dictionary.Instance["Controller AC power restored"];
                case 80: return global::Translation.dictionary.Instance["Door forced open restored"];
                case 81: return global::Translation.dictionary.Instance["Door closed/normal condition"];
                case 82: return global::Translation.dictionary.Instance["Door forced open"];
                case 84: return global::Translation.dictionary.Instance["Door open too long"];
                case 85: return global::Translation.dictionary.Instance["Door alarm on re-lock"];
                case 92: return global::Translation.dictionary.Instance["Bad code on keypad"];
                case 120: return global::Translation.dictionary.Instance["Input restored or in normal condition"];
                case 123: return global::Translation.dictionary.Instance["Input in alarm"];
                case 150: return global::Translation.dictionary.Instance["Relay activated by schedule"];
                case 151: return global::Translation.dictionary.Instance["Relay deactivated by schedule"];
                case 152: return global::Translation.dictionary.Instance["Relay activated by input"];
                case 153: return global::Translation.dictionary.Instance["Relay deactivated by input"];
                case 160: return global::Translation.dictionary.Instance["Relay activated by an event"];
                case 162: return global::Translation.dictionary.Instance["Relay deactivated by an event"];
                case 199: return global::Translation.dictionary.Instance["Access denied - Card not loaded in controller"];
                case 200: return global::Translation.dictionary.Instance["Time-out on access granted"];
                case 201: return global::Translation.dictionary.Instance["Access - Second entrance"];
                case 202: return global::Translation.dictionary.Instance["Access - Door unlocked"];
                case 203: return global::Translation.dictionary.Instance["Access granted"];
                case 204: return global::Translation.dictionary.Instance["Access denied - Card unknown"];
                case 205: return global::Translation.dictionary.Instance["Access denied - Bad card status"];
                case 206: return global::Translation.dictionary.Instance["Access denied - Card lost or stolen"];
                case 207: return global::Translation.dictionary.Instance["Access denied - Card expired"];
                case 208: return global::Translation.dictionary.Instance["Access denied - Card pending"];
                case 213: return global::Translation.dictionary.Instance["Access denied - Bad access level"];
                case 215: return global::Translation.dictionary.Instance["Access denied - Passback bad location"];
                case 220: return global::Translation.dictionary.Instance["Access denied - Interlock active"];
                case 221: return global::Translation.dictionary.Instance["Access denied - Door manually disabled"];
                case 225: return global::Translation.dictionary.Instance["Access granted - Passback bad location"]; 
                case 230:return global::Translation.dictionary.Instance["Access denied - Waiting second card"];
                case 231:  return global::Translation.dictionary.Instance["Access denied - Door armed - alarm interface"];
                case 234: return global::Translation.dictionary.Instance["Card traced"];
                case 242:  return global::Translation.dictionary.Instance["Invalid keypad code"];
                case 246:  return global::Translation.dictionary.Instance["Access denied - Waiting second card"];
                case 247:  return global::Translation.dictionary.Instance["Access denied - Reader or keypad locked"];
                case 248: return global::Translation.dictionary.Instance["Access denied - Door armed - alarm interface"];
                case 258: return global::Translation.dictionary.Instance["Access denied"];
                case 271: return global::Translation.dictionary.Instance["Card expired"];
                case 280: return global::Translation.dictionary.Instance["Alarm system activated"];
                case 281: return global::Translation.dictionary.Instance["Alarm system deactivated"];
                case 282: return global::Translation.dictionary.Instance["Alarm system armed"];
                case 283: return global::Translation.dictionary.Instance["Alarm system disarmed"];
                case 404: return global::Translation.dictionary.Instance["Card modified"];
                case 456: return global::Translation.dictionary.Instance["OperatorLogged"];
                case 457: return global::Translation.dictionary.Instance["OperatorLogout"];
                case 459: return global::Translation.dictionary.Instance["Operator disabled"];
                case 500: return global::Translation.dictionary.Instance["Door locked by operator"];
                case 501: return global::Translation.dictionary.Instance["Door unlocked by operator"];
                case 506: return global::Translation.dictionary.Instance["Reader enabled by operator"];
                case 507: return global::Translation.dictionary.Instance["Reader disabled by operator"];
                case 510: return global::Translation.dictionary.Instance["Door returned to schedule by operator"];
                case 520: return global::Translation.dictionary.Instance["Relay deactivated by operator"];
                case 521: return global::Translation.dictionary.Instance["Relay activated by operator"];
                case 522: return global::Translation.dictionary.Instance["Relay temporarily activated by operator"];
                case 530: return global::Translation.dictionary.Instance["Input returned to normal by operator"];
                case 531: return global::Translation.dictionary.Instance["Input shunted by operator"];
                case 566: return global::Translation.dictionary.Instance["Door temporarily unlocked by operator"];
                case 629: return global::Translation.dictionary.Instance["Card format change"];
                default: return global::Translation.dictionary.Instance["Event"]+" "+ (item.EventText != null ? item.EventText : "");
            }
        }

     

        /// <summary>
        /// Takes the ID of the event's CHNUM component (209 in the sample line) and finds the local
        /// object with that number; returns null when the component or its ID is missing or nothing
        /// matches.
        /// </summary>
        private AppObject GetControler(EventRestItem item)
        {
            AppObject ap = null;
            //"CHNUM:10,NAME:System Configuration Chassis,TMODE:2,ID:209,UNUM:2059264109"
            var contr = item.GetComponentElement(KantechComponentTypes.CHNUM);
            if (contr != null)
            {
                if (contr.ID.HasValue)
                {
                    ap = GetMyDevString(contr.ID.Value);
                }
            }
            return ap;
        }

        /// <summary>
        /// Same lookup driven by the RENUM component's ID, as in the sample line.
        /// </summary>
        private AppObject GetRelay(EventRestItem item)
        {
            AppObject ap = null;
            //"RENUM:49,NAME:JEDAN DVA TRI CETIRI,SOFTONLY:1,TMODE:49,ID:5049,UNUM:181334840"
            var rel = item.GetComponentElement(KantechComponentTypes.RENUM);
            if (rel != null)
            {
                if (rel.ID.HasValue)
                {
                    ap = GetMyDevString(rel.ID.Value);
                }
            }
            return ap;
           
        }

        /// <summary>
        /// Same lookup driven by the DRNUM component's ID, 5002 in the sample line.
        /// </summary>
        private AppObject GetDoor(EventRestItem item)
        {
            AppObject ap = null;
            //"DRNUM:2,NAME:dvaaaa,ACL:10,ERR:1,SOFTONLY:1,TMODE:12,ID:5002,UNUM:234606538,AREAS:1,"
            var door = item.GetComponentElement(KantechComponentTypes.DRNUM);
            if (door != null)
            {
                if (door.ID.HasValue )
                {
                    ap = GetMyDevString(door.ID.Value);
                }
            }
            return ap;
        }

        /// <summary>
        /// Dispatches one event by number: access events to AddACEvent, alarms to AddAlarm,
        /// operator login and logout to AddOperatorEvent, component additions to ActualiseConf,
        /// card addition and deletion to ActualiseCardTypeForUsers, and the rest to AddDevEvent,
        /// some cases also setting kernel states at once. Numbers without a case become NoType
        /// device logs showing the number. Any exception adds a FailedToConnect log with a
        /// bad-format text and writes the item to file, so one bad event does not stop the loop.
        /// </summary>
        private void AddEvent(EventRestItem item)
        {
            try
            {
                switch (item.EventNumber)
                {
                    case 30://Controller communication failed
                        AddAlarm(item, LogType.DoorForcedOpen);
                        break;
                    case 31://Controller communication restored
                        AddDevEvent(item, LogType.Connected);
                        break;
                    // Every number in this group logs PowerFailure against the controller from
                    // CHNUM, passed in so the log does not rely on the device-number lookup, and
                    // marks that controller damaged.
                    case 32://Controller AC power failed
                    case 48://Controller Controller idle.
                    case 350://Expansion Board AC power failed
                    case 352://Expansion Board Low battery
                    case 356://Controller Low battery.
                    case 720://? Unknown device
                    case 724://Expansion board low battery
                    case 726://Controller low battery recovery
                    case 728:// Controller low battery restore
                    case 730:// Controller Mains fail recovery restore
                    case 734:// Expansion board  AC power failed restore
                    case 738:// Controller AC power restored
                    case 744:// Controller low battery check
                    case 746:// Expansion board low battery restore
                    case 748:// Expansion board AC restore
                        AddDevEvent(item, LogType.PowerFailure, GetControler(item));
                        SetDontrolerDamage(item);
                        break;
                    // Every number in this group logs NetworkRestored against the controller from
                    // CHNUM and clears its damage state.
                    case 33://Controller AC power restored
                    case 49://Controller Controller idle restore.
                    case 351://Expansion Board AC power restored
                    case 355://Controller Low battery restored.
                    case 721://? Unknown device
                    case 723: //Expansion board low battery recovery
                    case 725: //Controller low battery
                    case 727: //Expansion board AC power failed
                    case 729://Expansion board AC power failed
                    case 735://Expansion board AC power failed
                    case 739: //Controller Low battery restored
                    case 745://Expansion board low battery
                    case 747: //Controller AC power restore
                    case 749://Expansion board AC restore
                        AddDevEvent(item, LogType.NetworkRestored, GetControler(item));
                        CancelControlerDamage(item);
                        break;
                    case 80://Door forced open restored
                        AddDevEvent(item, LogType.DoorRestore);
                        break;
                    // Besides the log, the door is marked closed at once instead of waiting for
                    // the next poll.
                    case 81://Door closed/normal condition
                        AddDevEvent(item, LogType.ReturnToNormal);
                        SetStateDoor(item, State.closed, true);
                        break;
                    case 82://Door forced open
                        AddAlarm(item, LogType.DoorForcedOpen);
                        break;
                    case 84://Door open too long
                        AddDevEvent(item, LogType.DoorOpenTooLong);
                        break;
                    // Besides the log, the door's locked state is set to true.
                    case 85://Door open too long restore
                        AddDevEvent(item, LogType.CancelDoorOpenTooLong);
                        SetStateDoor(item, State.locked, true);
                        break;
                    case 92://Bad code on keypad
                        AddACEvent(item, LogType.AccessDenied);
                        break;
                    case 120://Input restored or in normal condition
                        AddDevEvent(item, LogType.DoorRestore);
                        break;
                    case 123://Input in alarm
                        AddAlarm(item, LogType.DoorForcedOpen);
                        break;
                    // Relay events both log and set the relay's on state through its RENUM
                    // component, so kernel state follows the event before the next poll.
                    case 150://Relay activated by schedule
                        AddDevEvent(item, LogType.RelayActivate);
                        SetStateRelay(item, true);
                        break;
                    case 151://Relay deactivated by schedule
                        AddDevEvent(item, LogType.RelayDeactivate);
                        SetStateRelay(item, false);
                        break;
                    case 152://Relay activated by input
                        AddDevEvent(item, LogType.RelayActivate);
                        SetStateRelay(item, true);
                        break;
                    case 153://Relay deactivated by input
                        AddDevEvent(item, LogType.RelayDeactivate);

                        SetStateRelay(item, false);
                        break;
                    case 160://Relay activated by an event
                        AddDevEvent(item, LogType.RelayActivate);
                        SetStateRelay(item, true);
                        break;
                    case 162://Relay deactivated by an Event
                        AddDevEvent(item, LogType.RelayDeactivate);
                        SetStateRelay(item, false);
                        break;
                    // The access cases below only choose between AccessDenied and AccessGranted;
                    // AddACEvent builds the log with card, person and door.
                    case 199://Access denied - Card not loaded in controller
                        AddACEvent(item, LogType.AccessDenied);
                        break;
                    case 200://Time-out on access granted
                        AddACEvent(item, LogType.AccessDenied);
                        break;
                    case 201://Access  - Second entrance
                        AddACEvent(item, LogType.AccessGranted);
                        break;
                    case 202://Access - Door unlocked
                        AddACEvent(item, LogType.AccessGranted);
                        break;
                    case 203://Access Granted
                        AddACEvent(item, LogType.AccessGranted);
                        break;
                    case 204://Access Denied- Card unknown
                        AddACEvent(item, LogType.AccessDenied);
                        break;
                    case 205://Access Denied- Bad card status
                        AddACEvent(item, LogType.AccessDenied);
                        break;
                    case 206://Access denied - Card lost or stolen
                        AddACEvent(item, LogType.AccessDenied);
                        break;
                    case 207://Access denied - Card expired
                        AddACEvent(item, LogType.AccessDenied);
                        break;
                    case 208://Access denied - Card pending
                        AddACEvent(item, LogType.AccessDenied);
                        break;
                    case 213://Access denied - Bad access level
                        AddACEvent(item, LogType.AccessDenied);
                        break;
                    case 215://Access denied - Passback bad location
                        AddACEvent(item, LogType.AccessDenied);
                        break;
                    case 220://Access denied - Interlock active
                        AddACEvent(item, LogType.AccessDenied);
                        break;
                    case 221://Access denied - Door manually disabled
                        AddACEvent(item, LogType.AccessDenied);
                        break;
                    case 225://Access granted - Passback bad location
                        AddACEvent(item, LogType.AccessGranted);
                        break;
                    case 230://Access denied - Waiting second card
                        AddACEvent(item, LogType.AccessDenied);
                        break;
                    case 231://Access denied - Door armed - alarm interface
                        AddACEvent(item, LogType.AccessDenied);
                        break;
                    case 234://Card traced
                        AddACEvent(item, LogType.AccessGranted);
                        break;
                    case 242://Invalid keypad code
                        AddACEvent(item, LogType.AccessDenied);
                        break;
                    case 246://Access denied - Waiting second card
                        AddACEvent(item, LogType.AccessDenied); 
                        break;
                    case 247://Access denied - Reader or keypad locked
                        AddACEvent(item, LogType.AccessDenied);
                        break;
                    case 248://Access denied - Door armed - alarm interface
                        AddACEvent(item, LogType.AccessDenied);
                        break;
                    case 258://Access denied
                        AddACEvent(item, LogType.AccessDenied);
                        break;
                    case 271://Card expired
                        AddACEvent(item, LogType.AccessDenied);
                        break;
                    case 280://Alarm system activated
                        AddAlarm(item, LogType.DoorForcedOpen);
                        break;
                    case 281://Alarm system deactivated
                        AddDevEvent(item, LogType.DoorRestore);
                        break;
                    case 282://Alarm system armed
                        AddDevEvent(item, LogType.PartitionArmed);
                        break;
                    case 283://Alarm system disarmed
                        AddDevEvent(item, LogType.PartitionDisarmed);
                        break;
                    // Modified cards go through AddACEvent with UserModified, which also reloads
                    // the person and deletes the old photo.
                    case 404: //card modified
                        AddACEvent(item, LogType.UserModified);
                        break;
                    case 456://Operator logged
                        AddOperatorEvent(item, LogType.LogIn);
                        break;
                    case 457://Operator logged out
                        AddOperatorEvent(item, LogType.LogOut);
                        break;
                    // Operator door commands set the door's locked state directly in addition to
                    // the log.
                    case 500://Door locked by the operator
                        AddDevEvent(item, LogType.DoorLocked);
                        SetStateDoor(item, State.locked, true);
                        break;
                    case 501://Door unlocked by the operator
                        AddDevEvent(item, LogType.DoorUnlocked);
                        SetStateDoor(item, State.locked, false);
                        break;
                    // Reader enable and disable events log RelayEnable or RelayDisable and set the
                    // door's readerEnabled state.
                    case 506://Reader enabled by operator
                        AddDevEvent(item, LogType.RelayEnable);
                        SetStateDoor(item, State.readerEnabled, true);
                        break;
                    case 507://Reader disabled by the operator
                        AddDevEvent(item, LogType.RelayDisable);
                        SetStateDoor(item, State.readerEnabled, false);
                        break;
                    case 510://Returned to schedule by operator
                        AddDevEvent(item, LogType.DoorReturnSchedule);
                        break;
                    case 520://Relay deactivated by operator
                        AddDevEvent(item, LogType.RelayDeactivate);
                        SetStateRelay(item, false);
                        break;
                    case 521:// Relay activated by operator
                        AddDevEvent(item, LogType.RelayActivate);
                        SetStateRelay(item, true);
                        break;
                    case 522:// Relay temporarily activated by operator
                        AddDevEvent(item, LogType.RelayTempAccessActivated);
                        break;
                    case 530: // Input returned to normal by operator
                    case 532:
                        AddDevEvent(item, LogType.DeviceReturnNormal);
                        break;
                    case 531:// Input shunted by operator
                        AddDevEvent(item, LogType.DeviceShunted);
                        break;
                    case 566:// Door temporarily unlocked by operator
                        AddDevEvent(item, LogType.DoorTempUnlocked);
                        break;
                    case 629://"Card format change"
                        AddDevEvent(item, LogType.ChangeCredentialFormat);
                        break;
                    // Component-added events reload the configuration from the service and
                    // reconcile the local object tree.
                    case 408://Component added
                    case 410://Component added
                    case 420://Component added"
                    case 428://Component added"
                        ActualiseConf(item);
                        break;
                    // Card addition or deletion refreshes card types for manager groups; the
                    // person list is left as it is here.
                    case 405://card added
                    case 407: //card deleted
                        ActualiseCardTypeForUsers();
                        break;
                    
                    case 140://Alarm on input
                        AddDevEvent(item, LogType.DI_Detection);
                        break;
                    case 141://Alarm on input
                        AddDevEvent(item, LogType.DI_Short);
                        break;
                    case 142://Alarm on input
                        AddDevEvent(item, LogType.DI_Short);
                        break;
                    case 86://Alarm on input
                        AddDevEvent(item, LogType.DI_ReturnToNormal);
                        break;
                    // Unlisted numbers are still logged, with the raw number appended by
                    // AddDevEvent.
                    default:
                        AddDevEvent(item, LogType.NoType);
                        break;
                }
            }
            catch(Exception ex)
            {
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.FailedToConnect, this, Name, global::Translation.dictionary.Instance["Bad smartlink task format"],DateTime.Now, true));
                LogsTools.AddErrorToFileWithInnerExceptions("KantechServer.AddEvent, " + item.ToString() + " " + (ex.StackTrace != null ? ex.StackTrace : ""), ex);
            }
        }

        /// <summary>
        /// Reconciles the local tree with the service: the updater fills updated with objects read
        /// from the service. Each one is matched to an existing object with FindTheSame, which is
        /// then overwritten from it, or else treated as new. Existing objects left unmatched,
        /// except CommonSystem objects, are removed. New objects are stored and announced to
        /// clients, removed ones deleted and announced, and after a save one EditedDevice log is
        /// added.
        /// </summary>
        void ActualiseConf(EventRestItem ev)
        {
            List<AppObject> updated = new List<AppObject>();
            List<AppObject> removed = new List<AppObject>();
            List<AppObject> added = new List<AppObject>();
            List<AppObject> reallyAdded = new List<AppObject>();

            bool updatePic = false;
            var curKantech = new List<AppObject>();
            // The server itself is included so an updated copy of it can be matched like any
            // child.
            curKantech = GetCurrentKantechElements(Id);//current
            curKantech.Add(this);
            string message = "";
            var timer = new Stopwatch();
            timer.Start();
            if (new KantechRestConfigurationUpdater(updated, null, Id, this, false).Update(ref updatePic, ref message))
            {
                System.Console.WriteLine("AFTER Update from smartlink " + timer.ElapsedMilliseconds);
                timer.Restart();

                foreach (var item in updated)
                {
                    var appOb = curKantech.FindTheSame(item, Id);
                    if (appOb != null)
                    {
                        appOb.CopyPropertiesFromAnother(item, true);
                        // Children in updated still point to the updater's id for this object;
                        // ChangeParentId redirects them to the existing object's id before their
                        // own turn in the loop.
                        updated.ChangeParentId(item.Id, appOb.Id);
                        added.Add(appOb);
                    }
                    else
                    {
                        curKantech.Add(item);
                        added.Add(item);
                        reallyAdded.Add(item);
                    }
                }
                foreach (var item in curKantech)
                {
                    // Anything local with no match in this pass, other than CommonSystem objects,
                    // is taken as deleted on the service.
                    if (added.FirstOrDefault(x => x.Id == item.Id) == null)
                    {
                        if (!(item is CommonSystem))
                        {
                            removed.Add(item);
                        }
                    }
                }
                System.Console.WriteLine("AFTER Update TORLAREN obj " + timer.ElapsedMilliseconds);
                timer.Restart();
                bool hasToBeSaved = false;
                if (reallyAdded.Count > 0)
                {
                    hasToBeSaved = true;
                    foreach (var ap in reallyAdded)
                    {
                        SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.AddAppObject(ap);
                        CommonSystem.SendNewDeviceToClients(ap);
                    }
                }
                System.Console.WriteLine("AFTER Add " + timer.ElapsedMilliseconds);
                timer.Restart();
                if (removed.Count > 0)
                {
                    hasToBeSaved = true;
                    SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.RemoveAppObjects(removed);
                    CommonSystem.SendDelDeviceToClients(removed);
                }
                System.Console.WriteLine("AFTER Remove " + timer.ElapsedMilliseconds);
                timer.Restart();
                // added holds matched and new objects alike, so any non-empty update leads to a
                // save and a log.
                if (added.Count > 0)
                {
                    hasToBeSaved = true;
                }

                if (hasToBeSaved)
                {
                    SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.Save();
                    System.Console.WriteLine("AFTER SAVE " + timer.ElapsedMilliseconds);
                    timer.Restart();
                    // The log names the device the event points at. When none matches locally it
                    // names this server and describes the component text picked by event type: 408
                    // uses CHNUM, 410 DRNUM, 420 PNUM and 428 RENUM, falling back to the server's
                    // name when that component is missing.
                    var ob = GetMyDevString(ev.GetCurrentDeviceNumber());
                    var newOb = ob;
                    string descr = "";
                    if (ob == null)
                    {
                        newOb = this;
                        var abbr = ev.GetComponentElement(KantechComponentTypes.CHNUM);
                        if (ev.EventNumber == 408) //added
                        {
                            abbr = ev.GetComponentElement(KantechComponentTypes.CHNUM);
                        }
                        else if (ev.EventNumber == 410) //added
                        {
                            abbr = ev.GetComponentElement(KantechComponentTypes.DRNUM);
                        }
                        else if (ev.EventNumber == 420) //added
                        {
                            abbr = ev.GetComponentElement(KantechComponentTypes.PNUM);
                        }
                        else if (ev.EventNumber == 428) //added
                        {
                            abbr = ev.GetComponentElement(KantechComponentTypes.RENUM);
                        }
                        if (abbr != null)
                        {
                            descr = Log.GetTypeDescription(LogType.EditedDevice) + " " + abbr.Text;
                        }
                        else
                        {
                            descr = Log.GetTypeDescription(LogType.EditedDevice) + " " + newOb.Name;
                        }
                    }
                    else
                    {
                        descr = Log.GetTypeDescription(LogType.EditedDevice) + " " + newOb.Name;
                    }

                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.EditedDevice, newOb, newOb.Name, descr, GetDateTime(ev), true));
                    System.Console.WriteLine("AFTER  send log " + timer.ElapsedMilliseconds);
                    timer.Restart();
                }
            }

            reallyAdded.Clear();
            removed.Clear();
            added.Clear();
            updated.Clear();
        }

        /// <summary>
        /// Builds one access log. The UNUM text gives card number and name, the DRNUM ID picks the
        /// door, the person is found by card number and then by card id, and the card record
        /// supplies ten info fields. Granted access also marks the door unlocked, and the logged
        /// number is the converted hex form when the matching card allows it. The UNUM and DRNUM
        /// components must be present, as their fields are read without checks.
        /// </summary>
        void AddACEvent(EventRestItem item, LogType logType)
        {
            List<string> otherInfo = new List<string>();
            string cardNb = "";
            var user = item.GetComponentElement(KantechComponentTypes.UNUM);
            var door = item.GetComponentElement(KantechComponentTypes.DRNUM);
            long personId = 0;
            string personName = string.Empty;
            string name = Name;
            DateTime date = new DateTime();
            ACLog log = null;

            // A door component without an ID gives 0, which only matches a door numbered 0.
            int doorNb = door.ID.HasValue ? door.ID.Value : 0;
            // Text "12345,name" gives card "12345" and the name after the comma; text without a
            // comma gives only the card number; null or empty text leaves the card number empty.
            if (user.Text == null)
            {
                cardNb = "";
            }
            else if (!string.IsNullOrEmpty(user.Text) || !string.IsNullOrWhiteSpace(user.Text))
            {
                var cardN = user.Text.Split(',');
                if (cardN.Length > 1)
                {
                    cardNb = cardN[0];
                    personName = cardN[1];
                }
                else if (cardN.Length == 1)
                {
                    cardNb = cardN[0];
                }
            }
            else
            {
                cardNb = "";
            }

            // The door name found here becomes the log's name and the person's LastDoorName;
            // without a match the server's name is used.
            var obj = GetCurrentKantechElements(Id).Where(ob => ob is KantechRestDoor && (ob as KantechRestDoor).DoorNb == doorNb).FirstOrDefault();
            if (obj != null)
            {
                name = obj.Name;
                if (logType == LogType.AccessGranted)
                {
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(obj, State.locked, false);
                }
            }
            // For a modified card the old photo is deleted and the person reloaded from the
            // service before the lookups below, so the log uses the fresh data.
            if (logType == LogType.UserModified)
            {
                DeleteOldPhoto(item);
                if (user != null)
                {
                    if (user.ID.HasValue)
                    {
                        ActualisePersonFromSmartlink(user.ID.Value);
                    }
                }
            }
            KantechRestPerson person = null;
            // Card number first, then the service's card id from UNUM when the number matched
            // nobody.
            person = GetPersonByCardNumber(cardNb);
            if (person == null)
            {
                if (user.ID.HasValue)
                    person = GetPersonByCardId(user.ID.Value);
            }

            bool canConvertToHexDec = false;
            string convertedCardNb = "";
            if (person != null)
            {
                personId = person.Id;
                personName = person.Name;
                person.LastDoorName = name;//last door name user has opened with card
                // The card is matched by the raw card number to read its hex-conversion flag and
                // converted number.
                var acCard = person.Cards.Where(x => x.CardNb == cardNb).FirstOrDefault();
                
                if (acCard != null)
                {
                    canConvertToHexDec = acCard.CanConvertHexDec;
                    convertedCardNb = acCard.ConvertedCardNb;
                }
                // The person's last picture date travels with the log; no date gives
                // DateTime.MinValue.
                date = !person.LastPictureDate.HasValue ? new DateTime() : person.LastPictureDate.Value;

            }
            // Only a positive card id triggers GetCardById. Its CardInfo1 to CardInfo10 fill
            // otherInfo and, when no local person matched, also the user name and first card
            // number.
            if(user.ID.HasValue)
            {
                if (user.ID.Value > 0)
                {
                    if (Communication != null)
                    {
                        if (Operator != null)
                        {
                            if(string.IsNullOrEmpty(Operator.SessionKey))
                            {
                                LogsTools.AddLog("KantechRest AddCEvent: Operator session is empty", LogSectionType.Communication, LogsType.Error);
                            }
                            var resp = Communication.GetCardById(Operator.SessionKey, user.ID.Value);
                            if (!resp.HasError)
                            {
                                for (int i = 0; i < 10; i++)
                                {
                                    otherInfo.Add(GetStringValueFromProperty(resp.ResultData, "CardInfo" + (i + 1).ToString()));
                                }
                                if (person == null)
                                {
                                    personName = resp.ResultData.UserName;
                                    cardNb = resp.ResultData.CardNumber1;

                                }
                            }
                            else
                            {
                                SaveException(resp.ex, "Error", "error in get card " + resp.ErrorMessage);
                            }
                        }
                        else
                        {
                            LogsTools.AddLog("KantechRest AddCEvent: Operator is null", LogSectionType.Communication, LogsType.Error);
                        }
                    }
                }
                else
                {
                    otherInfo = new List<string>();
                }
            }
            else
            {
                otherInfo = new List<string>();
            }
            // The constructor taking otherInfo is used only when card info was fetched.
            if (otherInfo.Any())
            {
                log = new ACLog(logType, personId, personName, canConvertToHexDec ? convertedCardNb : cardNb, date, otherInfo, obj != null ? obj : this, name, GetEventDescription(item),GetDateTime(item));
            }
            else
            {
                log = new ACLog(logType, personId, personName, canConvertToHexDec ? convertedCardNb : cardNb, date, obj != null ? obj : this, name, GetEventDescription(item),GetDateTime(item));
            }

            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(log);
            // Refreshes the door's state from the service so the kernel catches up immediately.
            AskStateByEvent(obj);
        }

        /// <summary>
        /// Deletes the stored picture file of the person whose card id is in the UNUM component;
        /// with no text or ID, -1 is used for the lookup. The UNUM component must be present.
        /// </summary>
        private void DeleteOldPhoto(EventRestItem item)
        {
            var user = item.GetComponentElement(KantechComponentTypes.UNUM);
            int uID = -1;
            if (user.Text != null)
            {
                if (user.ID.HasValue)
                {
                    uID = user.ID.Value;
                }
            }
            new KantechRestCardParameters();
            var person = GetPersonByCardId(uID);
            if (person != null)
            {
                if (System.IO.File.Exists(person.PicturePath))
                {
                    System.IO.File.Delete(person.PicturePath);
                }
            }
        }

        /// <summary>
        /// Parses the event date with yyyy-MM-dd HH:mm:ss after replacing double spaces with single
        /// ones, using the current culture. On failure the current local time is used and, once per
        /// run of failures, a FailedTimeSync log says the time came from this server. On success
        /// the clock is compared with the event time using CheckTimeSynchronization with 30, and
        /// the one-time log is re-armed.
        /// </summary>
        private DateTime GetDateTime(EventRestItem item)
        {
            DateTime date;
            if (!DateTime.TryParseExact(item.EventDateText.Replace("  ", " "), dateFormat + dtSeparator + timeFormat, null, System.Globalization.DateTimeStyles.None, out date))
            {
                date = DateTime.Now;
                if (firstDateTimeFormatTime)
                {
                    firstDateTimeFormatTime = false;
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.FailedTimeSync, this, Name, global::Translation.dictionary.Instance["Date and time are from TORLAREN server rather than Kantech software"],
                        date,
                        true
                        ));
                }
            }
            else
            {
                CheckTimeSynchronization(date, 30);
                firstDateTimeFormatTime = true;
            }
            return date;
        }

        /// <summary>
        /// Finds the device by the event's current device number, sets its alarmProgram state, and
        /// adds an Alarm against it, or against this server under its own name when nothing
        /// matches, then refreshes that device's state.
        /// </summary>
        void AddAlarm(EventRestItem item, LogType logType)
        {
            string name = Name;
            var obj = GetMyDevString(item.GetCurrentDeviceNumber());
            if (obj != null)
            {
                name = obj.Name;
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(obj, State.alarmProgram, true);
            }
            Alarm myAlarm = new Alarm(logType, obj != null ? obj : this, name, GetEventDescription(item),  GetDateTime(item));
            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(myAlarm);
            AskStateByEvent(obj);
        }

        /// <summary>
        /// Names the log after the UNAME component's text, empty when that text is empty; the
        /// component itself must be present.
        /// </summary>
        void AddOperatorEvent(EventRestItem item, LogType logType)
        {
            var op = item.GetComponentElement(KantechComponentTypes.UNAME);
            string name = "";
            if (!string.IsNullOrEmpty(op.Text))
            {
                name = op.Text;
            }
            DeviceLog log = new DeviceLog(logType, this, name, GetEventDescription(item),GetDateTime(item), true);
            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(log);
        }

        /// <summary>
        /// Targets appObj if given, else the device found by the event's device number, else this
        /// server. NoType logs append the raw number, so event 999 adds " (999)". The last
        /// DeviceLog argument is true only when a device was found, and that device's state is
        /// refreshed afterwards.
        /// </summary>
        void AddDevEvent(EventRestItem item, LogType logType, AppObject appObj = null)
        {
            string name = Name;
            if (appObj == null)
                appObj = GetMyDevString(item.GetCurrentDeviceNumber());
            if (appObj != null)
            {
                name = appObj.Name;
            }

            DeviceLog log = new DeviceLog((logType), appObj != null ? appObj : this, name, GetEventDescription(item)+(logType== LogType.NoType?" ("+item.EventNumber.ToString()+")":string.Empty), GetDateTime(item), appObj!= null ? true : false);
            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(log);
            AskStateByEvent(appObj);
        }

        /// <summary>
        /// Returns the first descendant in tree order whose door, partition, detector, output or
        /// controller number equals id. Numbers are compared across all five types, so two devices
        /// of different types sharing a number resolve to whichever comes first.
        /// </summary>
        private AppObject GetMyDevString(int id)
        {
            int obNb = id;
            var obj = GetCurrentKantechElements(Id).Where(ob => (ob is KantechRestDoor && (ob as KantechRestDoor).DoorNb == obNb || ob is KantechRestPartition && (ob as KantechRestPartition).PartitionNb == obNb || (ob is KantechRestDetector && (ob as KantechRestDetector).DetectorNb == obNb) || (ob is KantechRestOutput && (ob as KantechRestOutput).Nb == obNb) || (ob is KantechRestController && (ob as KantechRestController).ControlerNb == obNb))).FirstOrDefault();
            return obj;
        }

        /// <summary>
        /// Sets the connected state of every descendant; the tree is walked once per call.
        /// </summary>
        protected override void SetAllChildren(bool condition)
        {
            Stopwatch st = new Stopwatch();
            st.Start();
            foreach (var appOb in GetCurrentKantechElements(Id))
            {
                appOb.SetConnectedState(condition);
            }
            System.Console.WriteLine("sssss " + st.ElapsedMilliseconds.ToString());
            st.Stop();
        }
       
        /// <summary>
        /// Clears both poll flags, so each thread leaves at its next check rather than at once,
        /// logs out, marks every child disconnected, logs Disconnected and finally runs the base
        /// Disconnect.
        /// </summary>
        public override bool Disconnect()
        {
            SaveException(null, "Info", "Disconnecting", true);
            ask = false;
            eventAsk = false;
            LogoutFromKantech();
            SetAllChildren(false);
            AddLogAndSetDeviceState(LogType.Disconnected);
            SaveException(null, "Info", "Disconnected", true);
            return base.Disconnect();
        }


        /// <summary>
        /// Sets ask and starts AskForStates on a background thread; replacing askThread retires any
        /// earlier state thread.
        /// </summary>
        void StartAskingProcedure()
        {
            ask = true;            
            askThread = new Thread(new ThreadStart(AskForStates));
            askThread.IsBackground = true;
            askThread.Start();
        }

        /// <summary>
        /// Each pass checks the service, rebuilds the device-number batches from the current tree
        /// and requests states batch by batch. Each returned row is matched to a local device by
        /// UniqueId and applied through AskStateForDevice. A non-zero error number, or ask turning
        /// false, stops the rest of the pass. A failed or null service check calls SetDisconnected,
        /// which clears ask. Exceptions are logged and polling continues.
        /// </summary>
        void AskForStates()
        {
            SaveException(null, "Info", "start asking for states", true);
            while (ask && askThread == Thread.CurrentThread)
            {
                try
                {
                    int res = 0;
                    bool shouldDisconnect = false;
                    var ksmartService = Communication.IsSmartServiceConnected();
                    if (ksmartService != null)
                    {
                        if (!ksmartService.HasError)
                        {
                            if (Operator == null)
                            {
                                LogsTools.AddLog("KantechRest AskStatesForAllDevices: Operator is null", LogSectionType.Communication, LogsType.Error);
                            }
                            else if (string.IsNullOrEmpty(Operator.SessionKey))
                            {
                                LogsTools.AddLog("KantechRest AskStatesForAllDevices: Operator session is empty", LogSectionType.Communication, LogsType.Error);
                            }
                            if (!ask)
                            {
                                break;
                            }
                            // The tree is read again every pass, so devices added or removed since
                            // the last pass are polled without restarting.
                            myChildrenIds = GetCurrentKantechElements(Id).Cast<AppObject>().Select(appOb => appOb.Id).ToList();
                            CreateStringIds();
                            foreach (var partOfIds in CommaSeparatedIdsList)
                            {
                                if (!ask)
                                {
                                    break;
                                }
                                CommaSeparatedIDs = partOfIds;
                                // The request uses the operator's session key directly, so
                                // Operator must be set by the time a batch is sent.
                                var resultStates = Communication.GetElementStatusAsync(Operator.SessionKey, CommaSeparatedIDs);
                                bool error = resultStates.HasError;
                                // Non-negative error numbers are kept and negative ones become -1;
                                // an error without a number leaves res at 0, so the next batch is
                                // still tried.
                                if (resultStates.ErrorNumber.HasValue)
                                {
                                    if (resultStates.ErrorNumber.Value > -1)
                                        res = resultStates.ErrorNumber.Value;
                                    else
                                        res = -1;
                                }
                                if (!error)
                                {
                                    foreach (SmartLinkDataRow items in resultStates.ResultData)
                                    {
                                        if (!ask)
                                        {
                                            break;
                                        }
                                        var restI = new BaseRestItemState(items);
                                        var appOb = GetMyDevString(restI.UniqueId);
                                        if (appOb != null)
                                        {
                                            AskStateForDevice(appOb, items, ref res);
                                            // With a row supplied, the per-device methods never
                                            // query the service themselves, so res keeps the value
                                            // set for this batch.
                                            if (res != 0)
                                            {
                                                break;
                                            }
                                        }
                                    }

                                }
                                if (!ask || res!=0)
                                {
                                    break;
                                }
                                if (ErrorsToDisconnect(res))
                                {
                                    shouldDisconnect = true;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            shouldDisconnect = true;
                        }
                    }
                    else
                    {
                        shouldDisconnect = true;
                    }
                    if (shouldDisconnect)
                    {
                       SetDisconnected();
                    }
                }
                catch (Exception ex)
                {
                    LogsTools.AddErrorToFileWithInnerExceptions("KantechRestServer AskStateForAlldevices: " + ex.Message + " " + ((ex.StackTrace != null) ? ex.StackTrace : ""), ex);
                }
                // The wait is AskPeriod capped at 10 s and runs after failed passes too, since it
                // sits outside the try.
                if (AskPeriod > 10000)
                {
                    Thread.Sleep(10000);
                }
                else
                {
                    Thread.Sleep(AskPeriod);
                }
            }
        }

        /// <summary>
        /// Error numbers treated as a lost session, per the case comments: 1, 25, 32 and 62. Any
        /// other number keeps the connection.
        /// </summary>
        private bool ErrorsToDisconnect(int result)
        {
            switch (result)
            {
                case 25://Operator timed out
                case 1://Smart service disconnected
                case 62://Invalid session
                case 32://connection with server is not established
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Decodes the polled row into the state type matching the object's class and applies it;
        /// objects of other classes are ignored.
        /// </summary>
        private void AskStateForDevice(AppObject appOb, SmartLinkDataRow row, ref int result)
        {
            if (appOb != null)
            {
                if (appOb is KantechRestDoor)
                {
                    AskForDoorState(appOb as KantechRestDoor, ref result, new DoorRestStateItem(row));
                }
                else if (appOb is KantechRestPartition)
                {
                    AskForPartitionState(appOb as KantechRestPartition, ref result, new PartitionRestItemState(row));
                }
                else if (appOb is KantechRestDetector)
                {
                    AskForInputState(appOb as KantechRestDetector, ref result, new InputRestItemState(row));
                }
                else if (appOb is KantechRestController)
                {
                    AskForControllerState(appOb as KantechRestController, ref result, new ControllerRestStateItem(row));
                }
                else if (appOb is KantechRestOutput)
                {
                    AskForRelayState(appOb as KantechRestOutput, ref result, new RelayRestItemState(row));
                }
            }
        }

        /// <summary>
        /// Same dispatch without a row: each method fetches its own state through GetItemState, and
        /// the error code it produces is discarded.
        /// </summary>
        private void AskStateByEvent(AppObject appOb)
        {
            int res = 0;
            if (appOb != null)
            {
                if (appOb is KantechRestDoor)
                {
                    AskForDoorState(appOb as KantechRestDoor, ref res);
                }
                else if (appOb is KantechRestPartition)
                {
                    AskForPartitionState(appOb as KantechRestPartition, ref res);
                }
                else if (appOb is KantechRestDetector)
                {
                    AskForInputState(appOb as KantechRestDetector, ref res);
                }
                else if (appOb is KantechRestController)
                {
                    AskForControllerState(appOb as KantechRestController, ref res);
                }
                else if (appOb is KantechRestOutput)
                {
                    AskForRelayState(appOb as KantechRestOutput, ref res);
                }
            }
        }

        /// <summary>
        /// Requests the status of a single device number and returns the last row received, or null
        /// when there is none or on error. result gets the error number, negatives as -1; an error
        /// without a number leaves result as it was. Operator must not be null, as its session key
        /// is read for the call.
        /// </summary>
        private SmartLinkDataRow GetItemState(int num, ref int result)
        {
            SmartLinkDataRow res = null;
            if (Operator == null)
            {
                LogsTools.AddLog("KantechRest GetItemState: Operator is null", LogSectionType.Communication, LogsType.Error);
            }
            else if (string.IsNullOrEmpty(Operator.SessionKey))
            {
                LogsTools.AddLog("KantechRest GetItemState: Operator session is empty", LogSectionType.Communication, LogsType.Error);
            }
            var stres = Communication.GetElementStatusAsync(Operator.SessionKey, num.ToString());
            bool error = stres.HasError;
            if (stres.ErrorNumber.HasValue)
            {
                if (stres.ErrorNumber.Value > -1)
                    result = stres.ErrorNumber.Value;
                else
                    result = -1;
            }
            if (!error)
            {
                foreach (SmartLinkDataRow items in stres.ResultData)
                {
                    res = items;
                    
                }
            }
            else
            {              
                SaveException(stres.ex, "Error", "error in get item state " + stres.ErrorMessage, true);
            }
            return res;
        }

        /// <summary>
        /// Without a row it fetches one and stops when the fetch sets a non-zero error. The relay
        /// is marked connected only when ControllerExists equals NO, RelayExists is true and
        /// ControllerFailure equals NO; its on state is then true for any RelayState other than
        /// Deactivate. Every other combination sets connected to false and leaves on unchanged.
        /// </summary>
        void AskForRelayState(KantechRestOutput kantechOutput, ref int result, RelayRestItemState rs = null)
        {           
            RelayRestItemState rrestItem = null;
            if(rs == null)
            {
                var res = GetItemState(kantechOutput.Nb, ref result);
                rrestItem = new RelayRestItemState(res);
                if (result != 0)
                {
                    return;
                }
            }
            else
            {
                rrestItem = rs;
            }
           
            // The same three tests, in this order, gate the door, input and controller updates
            // below.
            if (rrestItem.ControllerExists == KantechRestItemControllerState.NO)
            {
                if (rrestItem.RelayExists.HasValue)
                {
                    if (rrestItem.RelayExists.Value)
                    {
                        if (rrestItem.ControllerFailure == KantechRestItemControllerState.NO)
                        {
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(kantechOutput, State.connected, true);
                            if (rrestItem.RelayState != KantechRestRelayState.Deactivate)
                            {
                                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(kantechOutput, State.on, true);                                
                            }
                            else
                            {
                                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(kantechOutput, State.on, false);
                            }
                        }
                        else
                        {
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(kantechOutput, State.connected, false);                           
                        }
                    }
                    else
                    {
                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(kantechOutput, State.connected, false);
                    }
                }
                else
                {
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(kantechOutput, State.connected, false);
                }
            }
            else
            {
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(kantechOutput, State.connected, false);               
            }
        }

        /// <summary>
        /// Without a row it fetches one and stops on a non-zero error. When ControllerExists equals
        /// NO and InputExists is true, connected follows ControllerFailure equalling NO, then
        /// InputState chooses the alarm, on and monitored states; otherwise only connected is set
        /// to false.
        /// </summary>
        void AskForInputState(KantechRestDetector detector, ref int result, InputRestItemState ins = null)
        {
            InputRestItemState istateItem = null;
            if (ins == null)
            {
                var res = GetItemState(detector.DetectorNb, ref result);
                istateItem = new InputRestItemState(res);
                if (result != 0)
                {
                    return;
                }
            }
            else
            {
                istateItem = ins;
            }
            if(detector.DetectorNb == 5048)
            {
                System.Console.WriteLine(detector.ToString() + " input state " + istateItem.InputState.ToString());
            }
            if (istateItem.ControllerExists == KantechRestItemControllerState.NO)
            {
                if (istateItem.InputExists.HasValue)
                {
                    if (istateItem.InputExists.Value)
                    {
                        if (istateItem.ControllerFailure == KantechRestItemControllerState.NO)
                        {
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(detector, State.connected, Tools.BoolToInt(true));
                        }
                        else
                        {
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(detector, State.connected, Tools.BoolToInt(false));
                        }

                        // AlarmNotSupervised only clears monitored. Alarm sets alarm, clears on,
                        // sets monitored. NormalNotSupervised clears all three. Normal clears
                        // alarm and on and sets monitored. Activated sets on and monitored and
                        // clears alarm. ActivatedNotSupervised sets on and clears monitored and
                        // alarm. Any other value leaves the three states as they were.
                        if (istateItem.InputState == KantechRestItemInputState.AlarmNotSupervised)
                        {
                            //alarm for this input is not defined - set just state
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(detector, State.monitored, Tools.BoolToInt(false));
                        }
                        else if (istateItem.InputState == KantechRestItemInputState.Alarm)
                        {
                            //alarm for this input is defined
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(detector, State.alarm, Tools.BoolToInt(true));
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(detector, State.on, Tools.BoolToInt(false));
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(detector, State.monitored, Tools.BoolToInt(true));
                        }
                        else if (istateItem.InputState == KantechRestItemInputState.NormalNotSupervised)
                        {
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(detector, State.alarm, Tools.BoolToInt(false));
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(detector, State.on, Tools.BoolToInt(false));
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(detector, State.monitored, Tools.BoolToInt(false));
                        }
                        else if (istateItem.InputState == KantechRestItemInputState.Normal)
                        {
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(detector, State.alarm, Tools.BoolToInt(false));
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(detector, State.on, Tools.BoolToInt(false));
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(detector, State.monitored, Tools.BoolToInt(true));
                        }
                        else if (istateItem.InputState == KantechRestItemInputState.Activated)
                        {
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(detector, State.on, Tools.BoolToInt(true));
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(detector, State.monitored, Tools.BoolToInt(true));
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(detector, State.alarm, Tools.BoolToInt(false));
                        }
                        else if (istateItem.InputState == KantechRestItemInputState.ActivatedNotSupervised)
                        {
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(detector, State.on, Tools.BoolToInt(true));
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(detector, State.monitored, Tools.BoolToInt(false));
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(detector, State.alarm, Tools.BoolToInt(false));
                        }
                    }
                    else
                    {
                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(detector, State.connected, Tools.BoolToInt(false));
                    }
                }
                else
                {
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(detector, State.connected, Tools.BoolToInt(false));
                }
            }
            else
            {
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(detector, State.connected, Tools.BoolToInt(false));
            }
        }

        /// <summary>
        /// Without a row it fetches one and stops on a non-zero error. When ControllerExists equals
        /// NO and DoorExist is true, connected follows ControllerFailure equalling NO,
        /// readerEnabled is the opposite of IsReaderDisabled when known, OpenState sets closed,
        /// openToLong and alarm, and locked follows LockState. Otherwise only connected is set to
        /// false.
        /// </summary>
        void AskForDoorState(KantechRestDoor door, ref int result, DoorRestStateItem ds = null)
        {
            DoorRestStateItem doorStateItem = null;
            if (ds == null)
            {
                var res = GetItemState(door.DoorNb, ref result);
                doorStateItem = new DoorRestStateItem(res);
                if (result != 0)
                {
                    return;
                }
            }
            else
            {
                doorStateItem = ds;
            }
            if (doorStateItem.ControllerExists == KantechRestItemControllerState.NO)
            {
                if (doorStateItem.DoorExist.HasValue)
                {
                    if (doorStateItem.DoorExist.Value)
                    {
                        if (doorStateItem.ControllerFailure == KantechRestItemControllerState.NO)
                        {
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(door, State.connected, Tools.BoolToInt(true));
                        }
                        else
                        {
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(door, State.connected, Tools.BoolToInt(false));
                        }

                        if (doorStateItem.IsReaderDisabled.HasValue)
                        {
                            if (doorStateItem.IsReaderDisabled.Value)
                            {
                                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(door, State.readerEnabled, Tools.BoolToInt(false));
                            }
                            else
                            {
                                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(door, State.readerEnabled, Tools.BoolToInt(true));
                            }
                        }
                        // Closed clears openToLong and alarm; OpenTooLong and its pre-alarm set
                        // openToLong; Open and StillOpen clear closed and openToLong; Forced sets
                        // alarm. States not named in a branch keep their previous values.
                        if (doorStateItem.OpenState == KantechRestDoorOpenState.Closed)
                        {
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(door, State.closed, Tools.BoolToInt(true));
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(door, State.openToLong, Tools.BoolToInt(false));
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(door, State.alarm, Tools.BoolToInt(false));
                        }
                        else if (doorStateItem.OpenState == KantechRestDoorOpenState.OpenTooLong || doorStateItem.OpenState == KantechRestDoorOpenState.PreAlarmOpenTooLong)
                        {
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(door, State.openToLong, Tools.BoolToInt(true));
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(door, State.closed, Tools.BoolToInt(false));
                        }
                        else if (doorStateItem.OpenState == KantechRestDoorOpenState.Open || doorStateItem.OpenState == KantechRestDoorOpenState.StillOpen)
                        {
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(door, State.closed, Tools.BoolToInt(false));
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(door, State.openToLong, Tools.BoolToInt(false));
                        }
                        else if (doorStateItem.OpenState == KantechRestDoorOpenState.Forced)
                        {
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(door, State.closed, Tools.BoolToInt(false));
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(door, State.alarm, Tools.BoolToInt(true));
                        }

                        // Any LockState other than Locked counts as unlocked.
                        if (doorStateItem.LockState == KantechRestDoorLockState.Locked)
                        {
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(door, State.locked, Tools.BoolToInt(true));
                        }
                        else
                        {
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(door, State.locked, Tools.BoolToInt(false));
                        }
                    }
                    else
                    {
                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(door, State.connected, Tools.BoolToInt(false));
                    }
                }
                else
                {
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(door, State.connected, Tools.BoolToInt(false));
                }
            }
            else
            {
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(door, State.connected, Tools.BoolToInt(false));
            }
        }

        /// <summary>
        /// Without a row it fetches one and stops on a non-zero error. When ControllerExists equals
        /// NO, the connected and alarm states both follow whether ControllerCommunicationFailure
        /// equals NO, and damage follows ControllerACAlarm when it has a value; otherwise only
        /// connected is set to false.
        /// </summary>
        void AskForControllerState(KantechRestController controler, ref int result, ControllerRestStateItem cs=null)
        {
            ControllerRestStateItem contState = null;
            if (cs == null)
            {
                var res = GetItemState(controler.ControlerNb, ref result);
                contState = new ControllerRestStateItem(res);
                if (result != 0)
                {
                    return;
                }
            }
            else
            {
               contState = cs;
            }
            if (contState.ControllerExists == KantechRestItemControllerState.NO)
            {
                if (contState.ControllerCommunicationFailure == KantechRestItemControllerState.NO)
                {
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(controler, State.connected, Tools.BoolToInt(true));
                }
                else
                {
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(controler, State.connected, Tools.BoolToInt(false));
                }

                if (contState.ControllerCommunicationFailure == KantechRestItemControllerState.NO)
                {
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(controler, State.alarm, Tools.BoolToInt(true));
                }
                else
                {
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(controler, State.alarm, Tools.BoolToInt(false));
                }

                if (contState.ControllerACAlarm.HasValue)
                {
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(controler, State.damage, Tools.BoolToInt(contState.ControllerACAlarm.Value));
                }
            }
            else
            {
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(controler, State.connected, Tools.BoolToInt(false));
            }
        }

        /// <summary>
        /// Without a row it fetches one and stops on a non-zero error. A partition is connected
        /// when AlarmSystemExist is true; armed, entryDelay and exitDelay then follow their flags
        /// when present. A true Alarm1Activated or Alarm2Activated sets alarm and alarmProgram; a
        /// false one clears alarm only, and this method never clears alarmProgram.
        /// </summary>
        void AskForPartitionState(KantechRestPartition partition, ref int result, PartitionRestItemState ps=null)
        {
            PartitionRestItemState stateItem = null;
            if (ps == null)
            {
                var res = GetItemState(partition.PartitionNb, ref result);
                stateItem = new PartitionRestItemState(res);
                if (result != 0)
                {
                    return;
                }
            }
            else
            {
                stateItem = ps;
            }
            if (stateItem.AlarmSystemExist.HasValue)
            {
                if (stateItem.AlarmSystemExist.Value)
                {
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(partition, State.connected, Tools.BoolToInt(true));
                    if (stateItem.IsArmed.HasValue)
                    {
                        if (stateItem.IsArmed.Value)
                        {
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(partition, State.armed, Tools.BoolToInt(true));
                        }
                        else
                        {
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(partition, State.armed, Tools.BoolToInt(false));
                        }
                    }
                    // Alarm2 is applied after Alarm1, so when both are present the alarm state
                    // ends at Alarm2's value.
                    if (stateItem.Alarm1Activated.HasValue)
                    {
                        if (stateItem.Alarm1Activated.Value)
                        {
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(partition, State.alarm, Tools.BoolToInt(true));
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(partition, State.alarmProgram, Tools.BoolToInt(true));
                        }
                        else
                        {
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(partition, State.alarm, Tools.BoolToInt(false));
                        }
                    }
                    if (stateItem.Entry.HasValue)
                    {
                        if (stateItem.Entry.Value)
                        {
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(partition, State.entryDelay, Tools.BoolToInt(true));
                        }
                        else
                        {
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(partition, State.entryDelay, Tools.BoolToInt(false));
                        }
                    }
                    if (stateItem.Exit.HasValue)
                    {
                        if (stateItem.Exit.Value)
                        {
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(partition, State.exitDelay, Tools.BoolToInt(true));
                        }
                        else
                        {
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(partition, State.exitDelay, Tools.BoolToInt(false));
                        }
                    }
                    if (stateItem.Alarm2Activated.HasValue)
                    {
                        if (stateItem.Alarm2Activated.Value)
                        {
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(partition, State.alarm, Tools.BoolToInt(true));
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(partition, State.alarmProgram, Tools.BoolToInt(true));
                        }
                        else
                        {
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(partition, State.alarm, Tools.BoolToInt(false));
                        }
                    }
                }
                else
                {
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(partition, State.connected, Tools.BoolToInt(false));
                }
            }
            else
            {
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(partition, State.connected, Tools.BoolToInt(false));
            }
        }

        /// <summary>
        /// Persons owned by this server: any whose card belongs to its id, plus KantechRestPersons
        /// whose DeviceId equals its id.
        /// </summary>
        List<Person> GetOldPersons()
        {
            return SingletonBase<Persons, ManagerLoader<Persons>>.Instance.LPersons.Where(x => (x.IsMyCard(Id) || ((x as KantechRestPerson)!=null && (x as KantechRestPerson).DeviceId == this.Id))).ToList();
        }

        /// <summary>
        /// Reloads one card. The full card list is fetched: when the id is in it, CheckAndCard
        /// updates or adds the person with a picture refresh; when the list arrived without it, the
        /// local person is removed with its picture. A failed list fetch gives null and changes
        /// nothing. Persons are saved in every case.
        /// </summary>
        private void ActualisePersonFromSmartlink(int CardId)
        {
            myCardFormat = Loader.Load<MyKantechRestCardNumberPINFormat>(null);
            
            var person = GetPersonByCardId((long)CardId);
            var cards = CardsFromSmartService();
            if (cards != null && cards.Where(x => x.CardId == CardId).FirstOrDefault() != null)
            {
                CheckAndCard((int)CardId, true);
            }
            else if (cards != null)
            {
                if (person != null)
                {
                    RemovePerson(person);
                }
            }
            SingletonBase<Persons, ManagerLoader<Persons>>.Instance.Save();
        }

        /// <summary>
        /// Full sync: persons whose cards are gone are removed, every gateway card is upserted, and
        /// the result is saved. info is then filled with persons, access groups, card types and the
        /// operator. A failed card fetch gives no list, which removes no person of this server.
        /// </summary>
        public void ActualisePersonnel(bool update, ref KantechRestPersonnelInfo info)
        {
            myCardFormat = Loader.Load<MyKantechRestCardNumberPINFormat>(null);
            SaveException(null, "Info", "start actualise persons", true);
            List<Person> oldPersons = GetOldPersons();
            List<CardRestItem> cards = CardsFromSmartService();
            List<Person> removedPers = new List<Person>();
            foreach (Person p in oldPersons)
            {
                // A person is kept when any fetched card belongs to it according to IsMyCard with
                // this server's id.
                if (cards != null && !cards.Any(x => p.IsMyCard(Id, x.CardId)))
                {
                    removedPers.Add(p);
                }
            }

            //remove removed and inserted
            foreach (Person p in removedPers)
            {
                RemovePerson(p);
            }
            //update current and insert new
            if (cards != null)
            {
                // update true downloads pictures for every card; false downloads only for persons
                // that have none yet.
                foreach (CardRestItem p in cards)
                {
                    CheckAndCard(p.CardId, update);
                }
            }

            

            SingletonBase<Persons, ManagerLoader<Persons>>.Instance.Save();
            SaveException(null, "Info", "persons actualised and saved", true);
            // The returned persons are read again after the save, so they include additions and
            // exclude removals.
            info.Persons = GetOldPersons().OfType<KantechRestPerson>().ToList();
            //card settings
            int code = 0;
            // Both lists always begin with their placeholder entry, "No access group" or "Not
            // assigned", even after a failed fetch.
            int code2 = 0;
            var cardAccessGroups = GetCardAccessGroups(ref code);
            info.CardAccessGroups = cardAccessGroups;
            var cardTypes = ObtainCardTypesFromSmartlink(ref code2);
            info.CardTypes = cardTypes;
            info.LoggedOperator = Operator;
        }

        /// <summary>
        /// Removes the person from Persons and deletes its picture file; a failed delete is only
        /// logged. Saving is left to the caller.
        /// </summary>
        void RemovePerson(Person person)
        {
            SingletonBase<Persons, ManagerLoader<Persons>>.Instance.RemovePerson(person);
            if (person.HasPicture)
            {
                try
                {
                    File.Delete(person.PicturePath);
                }
                catch (Exception ex)
                {
                    LogsTools.AddLogToFile("KantechRestServer RemovePerson: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Returns null when the table fetch failed or parsing any row threw, and a possibly empty
        /// list otherwise. Callers read null as unknown, so no person is removed, and an empty list
        /// as no cards.
        /// </summary>
        private List<CardRestItem> CardsFromSmartService()
        {
            List<CardRestItem> cards = null;
            try
            {
                var cardTable = GetCardsFromSmartlink();
                if (cardTable != null)
                {
                    cards = new List<CardRestItem>();
                    foreach (SmartLinkDataRow row in cardTable)
                    {
                        cards.Add(new CardRestItem(row));
                    }
                }
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("KantechRestServer CardsFromSmartService: " + ex.Message + " " + ((ex.StackTrace != null) ? ex.StackTrace : ""), ex);
                cards = null;
            }
            return cards;
        }

       
        /// <summary>
        /// Under a lock on this instance, loads the card format settings and runs a full personnel
        /// sync; the info it fills is not returned, and update is passed on to choose picture
        /// downloads. Exceptions are written to file.
        /// </summary>
        public void GetAllKantechElements(bool update)
        {
            try
            {
                //reads accesscgroups and number formats and components from smartlink.
                lock (this)
                {
                    myCardFormat = Loader.Load<MyKantechRestCardNumberPINFormat>(null);
                    var timer = new Stopwatch();
                    timer.Start();
                    System.Console.WriteLine("START");
                    newDeviceNumbers = new List<long>();                  
                    KantechRestPersonnelInfo info = new KantechRestPersonnelInfo();
                    ActualisePersonnel(update, ref info);                   
                    System.Console.WriteLine("after reading components and cards: " + timer.Elapsed.ToString());
                    timer.Stop();
                }
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("KantechRestServer ActualiseAllElements: " + ex.Message + " " + ((ex.StackTrace != null) ? ex.StackTrace : ""), ex);
            }
        }

        /// <summary>
        /// Syncs the five card slots of a person with the card record: slot n reads CardNumber n,
        /// CardState n, Trace n, UsingEndDate n and EndDate n by reflection. A local card in slot n
        /// is removed when the number is empty and updated otherwise; a missing one is created only
        /// for a non-empty number. A present number needs a card state and the record's CardType
        /// must parse as an int. Unparsable end dates become DateTime.MinValue.
        /// </summary>
        public void AddOrUpdateACCardsForPerson(KantechRestPerson p, IntegrationsCommunication.REST.KantechCommunication.XmlElements.Card restCard)
        {
            for (int i = 0; i < 5; i++)
            {
                int index = i + 1;
                var cardNb = GetStringValueFromProperty(restCard, "CardNumber" + index);
                var cardState = GetValueFromProperty<CardNumberStates>(restCard, "CardState" + index);
                var isTraceUsed = GetValueFromProperty<bool>(restCard, "Trace" + index);
                var expirDateUsed = GetValueFromProperty<bool>(restCard, "UsingEndDate" + index);
                var expirDate = GetStringValueFromProperty(restCard, "EndDate" + index);
                // Local cards are matched to slots by AdditionalCardOrdinalNumber, so each slot
                // maps to at most one card.
                KantechRestACCard ac = (KantechRestACCard)p.Cards.Where(x => x.AdditionalCardOrdinalNumber == index).FirstOrDefault();
                if (ac != null)
                {
                    if (string.IsNullOrEmpty(cardNb))
                    {
                        p.Cards.Remove(ac);//removed card.
                    }
                    else
                    {
                        ac.ACId = restCard.ID.Value;
                        ac.Name = restCard.UserName;
                        ac.ACParentId = this.Id;
                        ac.CardNb = cardNb;
                        ac.CardType = int.Parse(restCard.CardType);
                        ac.CardState = cardState.Value.ToString().ToUpper();
                        ac.CardTrace = isTraceUsed;
                        ac.UseExpirationDate = expirDateUsed;
                        DateTime res;
                        if (!DateTime.TryParse(expirDate, out res))
                        {
                            res = new DateTime();
                        }
                        ac.ExpirationDate = res;
                        if (myCardFormat != null)
                        {
                            if (string.IsNullOrEmpty(ac.CardNb))
                            {
                                var temp = myCardFormat.AdditionalCardFormats.Where(x => x.AdditionalCardOrdinalNumber == 1).FirstOrDefault();
                                if (temp != null)
                                {
                                    ac.CardNb = temp.StrCardNumberFormat;
                                }
                                else
                                {
                                    ac.CardNb = "0000000000";
                                }
                            }
                            /*used for conversion when letter contained*/
                            if (!ac.CardNb.Contains(":"))
                            {
                                // Only slots whose format says decimal get a converted number: the
                                // value is turned to hex, padded to 16 digits and passed to
                                // DivideHex with 4. Numbers already containing ':' are left
                                // unconverted.
                                var acFormat = myCardFormat.AdditionalCardFormats.Where(x => x.AdditionalCardOrdinalNumber == index).FirstOrDefault();
                                if (acFormat != null)
                                {
                                    if (acFormat.CardNumberFormat == CardsPINFormats.Dec)
                                    {
                                        ac.CanConvertHexDec = true;
                                        ac.ConvertedCardNb = ac.CardNb
                                                            .ConvertDec17toHex64()
                                                            .PadLeftZeros(16)
                                                            .DivideHex(4);
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(cardNb))
                    {
                        // New cards get a fresh local id, the card record's id and the slot
                        // ordinal, then the same fields and conversion as updated cards.
                        ac = new KantechRestACCard();
                        ac.Id = Kernel.GetNewId();
                        ac.ACId = restCard.ID.Value;
                        ac.Name = restCard.UserName;
                        ac.CardNb = cardNb;
                        ac.AdditionalCardOrdinalNumber = i + 1;
                        ac.ACParentId = this.Id;
                        ac.CardType = int.Parse(restCard.CardType);
                        ac.CardState = cardState.Value.ToString().ToUpper();
                        ac.CardTrace = isTraceUsed;
                        ac.UseExpirationDate = expirDateUsed;
                        DateTime res;
                        if (!DateTime.TryParse(expirDate, out res))
                        {
                            res = new DateTime();
                        }
                        ac.ExpirationDate = res;
                        if (myCardFormat != null)
                        {
                            if (string.IsNullOrEmpty(ac.CardNb))
                            {
                                var temp = myCardFormat.AdditionalCardFormats.Where(x => x.AdditionalCardOrdinalNumber == 1).FirstOrDefault();
                                if (temp != null)
                                {
                                    ac.CardNb = temp.StrCardNumberFormat;
                                }
                                else
                                {
                                    ac.CardNb = "0000000000";
                                }
                            }
                            /*used for conversion when letter contained*/
                            if (!ac.CardNb.Contains(":"))
                            {
                                var acFormat = myCardFormat.AdditionalCardFormats.Where(x => x.AdditionalCardOrdinalNumber == index).FirstOrDefault();
                                if (acFormat != null)
                                {
                                    if (acFormat.CardNumberFormat == CardsPINFormats.Dec)
                                    {
                                        ac.CanConvertHexDec = true;
                                        ac.ConvertedCardNb = ac.CardNb.ConvertDec17toHex64().PadLeftZeros(16).DivideHex(4);
                                    }
                                }
                            }
                        }
                        p.Cards.Add(ac);
                    }
                }
            }
        }

        /// <summary>
        /// Copies card-record fields onto the person: name, expiry and keypad flags, email (null
        /// becomes empty), access group (non-numeric becomes 0), uppercased state, type, dates,
        /// keypad code, ten info fields and GoPass options. Unparsable start and end dates both end
        /// up as DateTime.MinValue, because TryParse outputs the default on failure.
        /// CardAccessGroupName is reset to empty.
        /// </summary>
        public void UpdatePersonInfo(KantechRestPerson p, IntegrationsCommunication.REST.KantechCommunication.XmlElements.Card XmlCard)
        {
            p.Name = XmlCard.UserName;
            p.DeleteWhenExpired = XmlCard.DeleteOnExpired;
            p.UseEndDate = XmlCard.UsingEndDate;
            p.WaitForKeyPad = XmlCard.WaitForKeypad;
            p.ExtendedDelay = XmlCard.ExtendedDelay;
            p.Email = XmlCard.Email == null ? "" : XmlCard.Email;
            int z;
            if (!int.TryParse(XmlCard.CardAccessGroup, out z))
            {
                z = 0;
            }
            p.CardAccessGroupId = z;
            p.UserState = XmlCard.CardState.ToString().ToUpper();
            p.UserType = XmlCard.CardType;
            DateTime res;
            if (!DateTime.TryParse(XmlCard.EndDate, out res))
            {
                res = new DateTime();
            }
            p.EndDate = res;
            p.KeyPadCode = XmlCard.Nip;
            DateTime start;
            if (!DateTime.TryParse(XmlCard.StartDate, out start))
            {
                res = new DateTime();
            }
            p.StartDate = start;
            p.CardInfo = new List<string>();
            p.CardAccessGroupName = "";

            // CardInfo is rebuilt with exactly ten entries, using empty strings where the record
            // has no value.
            for (int i = 0; i < 10; i++)
            {
                p.CardInfo.Add(GetStringValueFromProperty(XmlCard, "CardInfo" + (i + 1).ToString()));
            }
            p.DisablePassback = XmlCard.DisablePassback;
            p.AllowMultiSwipe = XmlCard.MultiSwipe;
            p.SendGoPassEmailNotification = XmlCard.SendEmailNotification;
            p.EnableGoPass = XmlCard.GoPass; 
           
            
        }

        /// <summary>
        /// With no picture flag it returns 0 without changes. A false flag deletes any local file
        /// and returns 0. A true flag downloads the picture, replaces the local file and returns
        /// the call's ResultCode; on error it returns the error number, -1 for negatives and 0 when
        /// there is none.
        /// </summary>
        private int GetCardPicture(KantechRestPerson p, IntegrationsCommunication.REST.KantechCommunication.XmlElements.Card XmlCard)
        {
            int res = 0;
            if (XmlCard.PictureDefined.HasValue)
            {
                if (XmlCard.PictureDefined.Value)
                {
                    var resultPicStruct = Communication.GetCardPictureByCardId(Operator.SessionKey, (int)p.PersonId);
                    if (!resultPicStruct.HasError)
                    {
                        if (File.Exists(p.PicturePath))
                        {
                            File.Delete(p.PicturePath);
                        }
                        SavePhoto(resultPicStruct.ResultData, p.PicturePath);
                        res = resultPicStruct.ResultData.ResultCode;
                    }
                    else
                    {
                        SaveException(resultPicStruct.ex, "Error", "error in get card picture " + resultPicStruct.ErrorMessage);
                        if (resultPicStruct.ErrorNumber.HasValue)
                        {
                            if (resultPicStruct.ErrorNumber.Value > -1)
                                res = resultPicStruct.ErrorNumber.Value;
                            else res = -1;
                        }
                        else res = 0;
                    }
                }
                else
                {
                    if (File.Exists(p.PicturePath))
                    {
                        File.Delete(p.PicturePath);
                    }
                    res = 0;
                }
            }
            return res;
        }

        private int GetCardPictureByCardId(int id)
        {
            int res = -1;
            return res;
        }

        /// <summary>
        /// Fetches one card and upserts its person: creates a default card format if none is
        /// loaded, finds or creates the KantechRestPerson with a new local id, this DeviceId and
        /// the card id, copies fields and card slots, fetches the picture when update is set or
        /// none exists, stamps the picture date when the fetch gave 0 or 140 and a file exists, and
        /// adds new persons to the store. It does not save.
        /// </summary>
        void CheckAndCard(int CardId, bool update)
        {
            Stopwatch timer = new Stopwatch();
            timer.Start();
            bool shouldAdd = false;
            if (Operator == null)
            {
                LogsTools.AddLog("KantechRest CheckAndCard: Operator is null", LogSectionType.Communication, LogsType.Error);
            }
            else if (string.IsNullOrEmpty(Operator.SessionKey))
            {
                LogsTools.AddLog("KantechRest CheckAndCard: Operator session is empty", LogSectionType.Communication, LogsType.Error);
            }
            // Operator must be set, as its session key is read for the call even after the null
            // check logs.
            var card = Communication.GetCardById(Operator.SessionKey, CardId);
            timer.Stop();
            System.Console.WriteLine("After get card " + timer.ElapsedMilliseconds + " "+(card != null ? card.ResultData.UserName : ""));
            timer = new Stopwatch();
            timer.Start();
            if (!card.HasError)
            {
                Card cardXml = card.ResultData;
                //check if additional cards format exist
                if (myCardFormat == null)
                {
                    // Default format: facility "00000", number "0000000000", decimal, PIN5Wiegand,
                    // saved so the next load finds it.
                    myCardFormat = new MyKantechRestCardNumberPINFormat("00000", "0000000000", CardsPINFormats.Dec,
                        GlobalCardsFormats.PIN5Wiegand);
                    Loader.Save(myCardFormat,null);
                }
                //check settings
                KantechRestPerson p = GetPersonByCardId(cardXml.ID.Value);
                if (p == null)
                {
                    p = new KantechRestPerson();
                    p.InitFields();
                    p.Id = Kernel.GetNewId();
                    p.DeviceId = this.Id;
                    p.PersonId = cardXml.ID.Value;
                    shouldAdd = true;
                }
                System.Console.WriteLine("after get or add person " + timer.ElapsedMilliseconds);
                timer.Stop();
                timer = new Stopwatch();
                timer.Start();
                UpdatePersonInfo(p, cardXml);
                AddOrUpdateACCardsForPerson(p, cardXml);
                System.Console.WriteLine("after update person " + timer.ElapsedMilliseconds);
                timer.Stop();
                timer = new Stopwatch();
                timer.Start();
                if (update || (!p.HasPicture))
                {
                    int result = GetCardPicture(p, cardXml);
                    if (result == 0 || result == 140)
                    {
                        if (File.Exists(p.PicturePath))
                        {
                            AddUpdateDateTime(p);
                        }
                    }
                }
                System.Console.WriteLine("after getpic " + timer.ElapsedMilliseconds);
                timer.Stop();
                timer = new Stopwatch();
                timer.Start();
                if (shouldAdd)
                {
                    SingletonBase<Persons, ManagerLoader<Persons>>.Instance.AddPerson(p);
                }
                System.Console.WriteLine("after add " + timer.ElapsedMilliseconds);
                timer.Stop();
            }
            else
            {
                SaveException(card.ex, "Error", "error in get card info " + card.ErrorMessage);
            }
        }

        /// <summary>
        /// Returns 0 on success or an error code. The current card is fetched first so fields the
        /// person lacks keep their remote values; person data is then laid over it, marked Modified
        /// under the person's card id and sent. A path to an existing file uploads that picture; an
        /// empty path with PictureDeleted clears a remote picture. Error 62 also adds an operator
        /// timed-out log. A successful send copies conversion data to the stored person.
        /// </summary>
        public virtual int ModifyCardNEW(KantechRestPerson person, string path)
        {
            int res = -1;

            Card card = new Card();
            if (Operator == null)
            {
                LogsTools.AddLog("KantechRest ModifyCard: Operator is null", LogSectionType.Communication, LogsType.Error);
            }
            else if (string.IsNullOrEmpty(Operator.SessionKey))
            {
                LogsTools.AddLog("KantechRest ModifyCard: Operator session is empty", LogSectionType.Communication, LogsType.Error);
            }
            var restCardResult = Communication.GetCardById(Operator.SessionKey, (int)person.PersonId);
            if (restCardResult.HasError)
            {
                SaveException(restCardResult.ex, "Error", "error in get modify card " + restCardResult.ErrorMessage);
                if (restCardResult.ErrorNumber.HasValue)
                {
                    // Non-negative error numbers are returned as is; negative or missing ones
                    // become -1.
                    if (restCardResult.ErrorNumber.Value > -1)
                        res = restCardResult.ErrorNumber.Value;
                    else
                        res = -1;
                }
                else
                    res = -1;
                return res;
            }
            card = restCardResult.ResultData;
            if (CreateCardObjectFromPerson(person, ref card))
            {

                card.State = DataComponentState.Modified;
                card.ID = (int)person.PersonId;
                card.DeleteCardId = (int)person.PersonId;
                card.SaveAsCardId = (int)person.PersonId;
                #region file exist

                var result = Communication.ModifyCard(Operator.SessionKey, card);
                if (!result.HasError)
                {
                    // A returned id of 0 counts as failure and gives -1.
                    if (result.ResultData != 0)//card id
                    {
                        res = 0; //no error unless the picture change below fails
                        // A non-empty path whose file is missing leaves res at 0 with no upload.
                        if (path != "")
                        {
                            if (System.IO.File.Exists(path))
                            {
                                string ext = Path.GetExtension(path);
                                var buffer = System.IO.File.ReadAllBytes(path);
                                string FileName = Path.GetFileName(path);
                                var resultPic = Communication.AddOrUpdatePicture(Operator.SessionKey, result.ResultData, buffer, KantechHelper.GetPictureType(ext), FileName);
                                if (resultPic.HasError)
                                {
                                    SaveException(resultPic.ex, "Error", "error in  update picture " + resultPic.ErrorMessage);
                                    if (resultPic.ErrorNumber.HasValue)
                                    {
                                        if (resultPic.ErrorNumber.Value > -1)
                                            res = (int)resultPic.ErrorNumber;
                                        if (res == 62)
                                        {
                                            string name = Operator.OperatorName != null ? Operator.OperatorName : Name;
                                            AddOperatorLog(LogType.LogOut, global::Translation.dictionary.Instance["OperatorHasTimedOut"], name);
                                        }
                                    }
                                    else
                                        res = -1;
                                }
                                else
                                {
                                    res = 0;
                                }
                            }
                        }
                        else if (person.PictureDeleted)
                        {
                            //check if pic exist
                            var resultPicStruct = Communication.GetCardPictureByCardId(Operator.SessionKey, result.ResultData, 0);
                            if (!resultPicStruct.HasError)
                            {
                                    // An empty byte array with empty type and name is sent to
                                    // clear the remote picture, and only when the check found
                                    // picture data.
                                    List<byte> bts = new List<byte>();
                                    if (resultPicStruct.ResultData.ImageBufferData != null)
                                    {
                                        var resultPic = Communication.AddOrUpdatePicture(Operator.SessionKey, result.ResultData, bts.ToArray(), "", "");
                                        if (resultPic.HasError)
                                        {
                                            SaveException(resultPic.ex, "Error", "modify card picture error:");
                                            if (resultPic.ErrorNumber.HasValue)
                                            {
                                                if (resultPic.ErrorNumber.Value > -1)
                                                    res = (int)resultPic.ErrorNumber;
                                                if (res == 62)
                                                {
                                                    string name = Operator.OperatorName != null ? Operator.OperatorName : Name;
                                                    AddOperatorLog(LogType.LogOut, global::Translation.dictionary.Instance["OperatorHasTimedOut"], name);
                                                }
                                            }
                                            else
                                                res = -1;
                                        }
                                        else
                                        {
                                            res = 0;
                                        }
                                    }

                            }
                            else
                            {
                                SaveException(resultPicStruct.ex, "Error", "error in check exist picture " + resultPicStruct.ErrorMessage);
                            }
                        }
                        // Runs whatever the picture outcome, as long as the card itself was
                        // modified.
                        SetConversionOnPersonCard(person);
                    }
                    else
                    {
                        res = -1;
                    }
                }
                else
                {
                    SaveException(result.ex, "Error", "modify card error " + result.ErrorMessage);
                    if (result.ErrorNumber.HasValue)
                    {
                        if (result.ErrorNumber.Value > -1)
                            res = (int)result.ErrorNumber;
                        if (res == 62)
                        {
                            AddOperatorLog(LogType.LogOut, global::Translation.dictionary.Instance["OperatorHasTimedOut"]);
                        }
                    }
                    else
                        res = -1;
                }
                #endregion file exist
            }
            else
            {
                res = -1;
            }
            return res;
        }

        /// <summary>
        /// Finds the stored person by card id and, for each edited card with the same local Id,
        /// copies CanConvertHexDec and ConvertedCardNb onto the stored card and updates it, then
        /// saves Persons.
        /// </summary>
        private void SetConversionOnPersonCard(KantechRestPerson person)
        {
            var persOld = GetPersonByCardId(person.PersonId);
            if (persOld != null)
            {
                foreach(var card in person.Cards)
                {
                    var oldCard = persOld.Cards.Where(x => x.Id == card.Id).FirstOrDefault();
                    if (oldCard != null)
                    {
                        oldCard.CanConvertHexDec = card.CanConvertHexDec;
                        oldCard.ConvertedCardNb = card.ConvertedCardNb;
                        SingletonBase<Persons, ManagerLoader<Persons>>.Instance.AddOrUpdateCardPerson(oldCard, true);   
                    }
                }
            }
            SingletonBase<Persons, ManagerLoader<Persons>>.Instance.Save();
        }

        /// <summary>
        /// Like ModifyCardNEW without the initial fetch: a new Card is filled from the person,
        /// marked Added and sent, and a non-zero returned id counts as success. A picture upload
        /// runs when the path points to an existing file. After a successful add, conversion data
        /// is copied, a UserAdded log is written and res is set to 0, so the return value reflects
        /// only the card add.
        /// </summary>
        public virtual int AddCardNEW(KantechRestPerson person, string path)
        {
            int res = -1;

            Card card = new Card();
            if (Operator == null)
            {
                LogsTools.AddLog("KantechRest AddCard: Operator is null", LogSectionType.Communication, LogsType.Error);
            }
            else if (string.IsNullOrEmpty(Operator.SessionKey))
            {
                LogsTools.AddLog("KantechRest AddCard: Operator session is empty", LogSectionType.Communication, LogsType.Error);
            }
            if (CreateCardObjectFromPerson(person, ref card))
            {
                card.State = DataComponentState.Added;
                var result = Communication.AddCard(Operator.SessionKey, card);
                if (!result.HasError)
                {
                    if (result.ResultData != 0)
                    {
                        res = 0; //no error unless the picture change below fails
                        // check if file exist
                        if (path != "")
                        {
                            if (System.IO.File.Exists(path))
                            {
                                string ext = Path.GetExtension(path);
                                var buffer = System.IO.File.ReadAllBytes(path);
                                string FileName = Path.GetFileName(path);
                                var resultPic = Communication.AddOrUpdatePicture(Operator.SessionKey, result.ResultData, buffer, KantechHelper.GetPictureType(ext), FileName);
                                if (resultPic.HasError)
                                {
                                    SaveException(resultPic.ex, "Error", " Add picture error:");
                                    if (resultPic.ErrorNumber.HasValue)
                                    {
                                        if (resultPic.ErrorNumber.Value > -1)
                                            res = (int)resultPic.ErrorNumber;
                                        if (res == 62)
                                        {
                                            string name = Operator.OperatorName != null ? Operator.OperatorName : Name;
                                            AddOperatorLog(LogType.LogOut, global::Translation.dictionary.Instance["OperatorHasTimedOut"], name);
                                        }
                                    }
                                    else
                                        res = -1;
                                }
                                else
                                {
                                    res = 0;
                                }
                            }
                        }
                        SetConversionOnPersonCard(person);
                        AddCardLog(person, LogType.UserAdded, global::Translation.dictionary.Instance["Card added"], "");
                        res = 0;
                    }
                    else
                    {
                        res = -1;
                    }
                }
                else
                {
                    SaveException(result.ex, "Error", " Add card error:");
                    if (result.ErrorNumber.HasValue)
                    {
                        if (result.ErrorNumber.Value > -1)
                            res = (int)result.ErrorNumber;
                        if (res == 62)
                        {
                            string name = Operator.OperatorName != null ? Operator.OperatorName : Name;
                            AddOperatorLog(LogType.LogOut, global::Translation.dictionary.Instance["OperatorHasTimedOut"], name);
                        }
                    }
                    else
                        res = -1;
                }
            }
            else
            {
                res = -1;
            }
            return res;
        }

        /// <summary>
        /// Turns an error code into a translated message: -1, 1, 37, 38 and 66 have fixed texts, 38
        /// choosing the delete or modify wording from the person's Changed flag, and 37, 38 and 66
        /// append the person's name. Other codes show "Error &lt;code&gt;" plus the service's
        /// friendly text when the lookup succeeds.
        /// </summary>
        private string HandleError(int result, KantechRestPerson person)
        {
            string friendlyName = "";
            switch (result)
            {
                case -1:
                    friendlyName = global::Translation.dictionary.Instance["Error in communication with server."];
                    break;
                case 1:
                    friendlyName = global::Translation.dictionary.Instance["There is no connection with Smartlink."];
                    break;
                case 37:
                    friendlyName = global::Translation.dictionary.Instance["Can't add card. This card already exists."] + " " + person.Name;
                    break;
                case 38:
                    if (person.Changed == KantechRestPersonModified.REMOVED)
                        friendlyName = global::Translation.dictionary.Instance["Can't delete card. There is no such card."] + " " + person.Name;
                    else
                        friendlyName = global::Translation.dictionary.Instance["Can't modify card. There is no such card."] + " " + person.Name;
                    break;
                case 66:
                    friendlyName = global::Translation.dictionary.Instance["Unknown format of the card number."] + " " + person.Name;
                    break;
                default:
                    friendlyName = global::Translation.dictionary.Instance["Error"] + " " + result.ToString();
                    var friendlyErrorText = "";
                    if (GetFriendlyErrTxtGUI(result, ref friendlyErrorText))
                    {
                        friendlyName += " " + friendlyErrorText;
                    }
                    break;
            }
            return friendlyName;
        }

        /// <summary>
        /// Applies client edits in order. Known persons flagged MODIFIED get their picture written,
        /// then a remote modify; REMOVED ones are deleted remotely; others are left as they are.
        /// Unknown persons get a new local id, their picture and a remote add. The first failure
        /// stops the loop and its message is returned, an empty string meaning success. Persons are
        /// saved either way.
        /// </summary>
        public string SaveUsers(List<KantechRestPerson> persons)
        {
            string res = "";
            int result = 0;       
            var oldPersons = SingletonBase<Persons, ManagerLoader<Persons>>.Instance.LPersons;
            foreach (var p in persons)
            {
                // Matching is by local Id, so persons arriving with an unknown Id are treated as
                // new.
                var oldPerson = oldPersons.OfType<KantechRestPerson>().ToList().Find(x => x.Id == p.Id);
                if (oldPerson != null)
                {
                    if (p.Changed == KantechRestPersonModified.MODIFIED)
                    {
                        //change picture

                        if (!string.IsNullOrEmpty(p.PictureSource))
                        {
                            // PictureSource is base64; it is decoded and written as JPEG to
                            // PicturePath before the card call reads that path.
                            SavePhotoArray(Convert.FromBase64String(p.PictureSource), p.PicturePath);
                        }
                        result = ModifyCardNEW(p, p.PicturePath);
                        if (result != 0)
                        {
                            res = HandleError(result, p);
                            break;
                        }

                    }
                    else if (p.Changed == KantechRestPersonModified.REMOVED)
                    {
                        // Only the remote card is deleted here; the local person stays in the
                        // list.
                        result = DeleteCardById(p.PersonId);
                        if(result != 0)
                        {
                            res = HandleError(result, p);
                            break;
                        }
                    }
                }
                else
                {
                    p.Id = Kernel.GetNewId();
                    if (!string.IsNullOrEmpty(p.PictureSource))
                    {
                        SavePhotoArray(Convert.FromBase64String(p.PictureSource), p.PicturePath);
                    }
                    result = AddCardNEW(p, p.PicturePath);
                    // New persons join the stored list before their result is checked, so a failed
                    // add still leaves them locally.
                    oldPersons.Add(p);
                    if (result != 0)
                    {
                        res = HandleError(result, p);
                        break;
                    }
                }
            }
           
            SingletonBase<Persons, ManagerLoader<Persons>>.Instance.Save();
            
            return res;
        }

       

        private void CheckAndAddOutput(string[] s)
        {
        }
        /// <summary>
        /// Commands share one pattern: call the service with the session key and device number; on
        /// error ask for a friendly text for the error number, falling back to the raw message, add
        /// a PartitionArmFailed device log with it and write it to file. Exceptions, including
        /// those from a null Operator or a missing error number, are caught and written to file.
        /// </summary>
        public void ArmPartition(int idx)
        {

            try
            {
                if (Operator == null)
                {
                    LogsTools.AddLog("KantechRest arm: Operator is null", LogSectionType.Communication, LogsType.Error);
                }
                else if (string.IsNullOrEmpty(Operator.SessionKey))
                {
                    LogsTools.AddLog("KantechRest arm: Operator session is empty", LogSectionType.Communication, LogsType.Error);
                }
                var resultArm = Communication.ArmAlarmSystem(Operator.SessionKey, idx);
                if (resultArm.HasError)
                {
                    var frndErrDescrptResult = Communication.GetFriendlyErrorText(Operator.SessionKey, (int)resultArm.ErrorNumber);
                    string friendlyDescriptionError = resultArm.ErrorMessage != null ? resultArm.ErrorMessage : "" ;
                    if (!frndErrDescrptResult.HasError)
                    {
                        friendlyDescriptionError = !string.IsNullOrEmpty(frndErrDescrptResult.ErrorMessage) ? frndErrDescrptResult.ErrorMessage : "";
                    }
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.PartitionArmFailed, this, Name, Translation.dictionary.Instance["Error"] + "(" + friendlyDescriptionError + ")",
                        DateTime.Now,
                        true
                        ));
                    SaveException(resultArm.ex, "Error", friendlyDescriptionError);
                }
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("KantechRestServer Arm: " + ex.Message + " " + ((ex.StackTrace != null) ? ex.StackTrace : ""), ex);
            }
        }

        /// <summary>
        /// Same pattern as ArmPartition, disarming the alarm system with the given index.
        /// </summary>
        public void DisarmPartition(int idx)
        {
            try
            {
                if (Operator == null)
                {
                    LogsTools.AddLog("KantechRest disarm: Operator is null", LogSectionType.Communication, LogsType.Error);
                }
                else if (string.IsNullOrEmpty(Operator.SessionKey))
                {
                    LogsTools.AddLog("KantechRest disarm: Operator session is empty", LogSectionType.Communication, LogsType.Error);
                }
                var resultDisarm = Communication.DisarmAlarmSystem(Operator.SessionKey, idx);
                if (resultDisarm.HasError)
                {
                    var frndErrDescrptResult = Communication.GetFriendlyErrorText(Operator.SessionKey, (int)resultDisarm.ErrorNumber);
                    string friendlyDescriptionError = resultDisarm.ErrorMessage != null ? resultDisarm.ErrorMessage : "";
                    if (!frndErrDescrptResult.HasError)
                    {
                        friendlyDescriptionError = !string.IsNullOrEmpty(frndErrDescrptResult.ErrorMessage) ? frndErrDescrptResult.ErrorMessage : "";
                    }
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.PartitionArmFailed, this, Name, Translation.dictionary.Instance["Error"] + "(" + friendlyDescriptionError + ")",
                        DateTime.Now,
                        true
                        ));
                    SaveException(resultDisarm.ex, "Error", friendlyDescriptionError);
                }
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("KantechRestServer Disarm: " + ex.Message + " " + ((ex.StackTrace != null) ? ex.StackTrace : ""), ex);
            }
        }
        /// <summary>
        /// Same pattern, unlocking the door with the given number.
        /// </summary>
        public void UnlockDoor(int idx)
        {
            try
            {
                if (Operator == null)
                {
                    LogsTools.AddLog("KantechRest unlockDoor: Operator is null", LogSectionType.Communication, LogsType.Error);
                }
                else if (string.IsNullOrEmpty(Operator.SessionKey))
                {
                    LogsTools.AddLog("KantechRest unlockDoor: Operator session is empty", LogSectionType.Communication, LogsType.Error);
                }
                var resultUnlockDoor = Communication.UnlockDoor(Operator.SessionKey, idx);
                if (resultUnlockDoor.HasError)
                {
                    var frndErrDescrptResult = Communication.GetFriendlyErrorText(Operator.SessionKey, (int)resultUnlockDoor.ErrorNumber);
                    string friendlyDescriptionError = resultUnlockDoor.ErrorMessage != null ? resultUnlockDoor.ErrorMessage : ""; 
                    if (!frndErrDescrptResult.HasError)
                    {
                        friendlyDescriptionError = !string.IsNullOrEmpty(frndErrDescrptResult.ErrorMessage) ? frndErrDescrptResult.ErrorMessage : "";
                    }
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.PartitionArmFailed, this, Name, Translation.dictionary.Instance["Error"] + "(" + friendlyDescriptionError + ")",
                        DateTime.Now,
                        true
                        ));
                    SaveException(resultUnlockDoor.ex, "Error", friendlyDescriptionError);
                }
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("KantechRestServer UnlockDoor: " + ex.Message + " " + ((ex.StackTrace != null) ? ex.StackTrace : ""), ex);
            }
        }

        /// <summary>
        /// Same pattern, locking the door with the given number.
        /// </summary>
        public void LockDoor(int idx)
        {
            try
            {
                if (Operator == null)
                {
                    LogsTools.AddLog("KantechRest lockDoor: Operator is null", LogSectionType.Communication, LogsType.Error);
                }
                else if (string.IsNullOrEmpty(Operator.SessionKey))
                {
                    LogsTools.AddLog("KantechRest LockDoor: Operator session is empty", LogSectionType.Communication, LogsType.Error);
                }
                var resultLockDoor = Communication.LockDoor(Operator.SessionKey, idx);
                if (resultLockDoor.HasError)
                {
                    var frndErrDescrptResult = Communication.GetFriendlyErrorText(Operator.SessionKey, (int)resultLockDoor.ErrorNumber);
                    string friendlyDescriptionError = resultLockDoor.ErrorMessage != null ? resultLockDoor.ErrorMessage : "";
                    if (!frndErrDescrptResult.HasError)
                    {
                        friendlyDescriptionError = !string.IsNullOrEmpty(frndErrDescrptResult.ErrorMessage) ? frndErrDescrptResult.ErrorMessage : "";
                    }
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.PartitionArmFailed, this, Name, Translation.dictionary.Instance["Error"] + "(" + friendlyDescriptionError + ")",
                        DateTime.Now,
                        true
                        ));
                    SaveException(resultLockDoor.ex, "Error", friendlyDescriptionError);
                }
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("KantechRestServer LockDoor: " + ex.Message + " " + ((ex.StackTrace != null) ? ex.StackTrace : ""), ex);
            }
        }

        /// <summary>
        /// Same pattern, unlocking the door for delay, which is passed to the service unchanged.
        /// </summary>
        public void UnlockDoorTemporary(int id, int delay)
        {
            try
            {
                if (Operator == null)
                {
                    LogsTools.AddLog("KantechRest unlocktempDoor: Operator is null", LogSectionType.Communication, LogsType.Error);
                }
                else if (string.IsNullOrEmpty(Operator.SessionKey))
                {
                    LogsTools.AddLog("KantechRest unlockTempDoor: Operator session is empty", LogSectionType.Communication, LogsType.Error);
                }
                var resultUnlockTempDoor = Communication.UnlocTempkDoor(Operator.SessionKey, id, delay);
                if (resultUnlockTempDoor.HasError)
                {
                    var frndErrDescrptResult = Communication.GetFriendlyErrorText(Operator.SessionKey, (int)resultUnlockTempDoor.ErrorNumber);
                    string friendlyDescriptionError = resultUnlockTempDoor.ErrorMessage != null ? resultUnlockTempDoor.ErrorMessage : "";
                    if (!frndErrDescrptResult.HasError)
                    {
                        friendlyDescriptionError = !string.IsNullOrEmpty(frndErrDescrptResult.ErrorMessage) ? frndErrDescrptResult.ErrorMessage : "";
                    }
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.PartitionArmFailed, this, Name, Translation.dictionary.Instance["Error"] + "(" + friendlyDescriptionError + ")",
                        DateTime.Now,
                        true
                        ));
                    SaveException(resultUnlockTempDoor.ex, "Error", friendlyDescriptionError);
                }
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("KantechRestServer UnlockDoorTemporary: " + ex.Message + " " + ((ex.StackTrace != null) ? ex.StackTrace : ""), ex);
            }
        }

        /// <summary>
        /// Same pattern, disabling the door's reader; the third argument sent is false.
        /// </summary>
        public void DisableDoor(int idx)
        {

            try
            {
                if (Operator == null)
                {
                    LogsTools.AddLog("KantechRest DisableDoor: Operator is null", LogSectionType.Communication, LogsType.Error);
                }
                else if (string.IsNullOrEmpty(Operator.SessionKey))
                {
                    LogsTools.AddLog("KantechRest DisableDoor: Operator session is empty", LogSectionType.Communication, LogsType.Error);
                }
                var resultDisableDoor = Communication.DisableDoorReader(Operator.SessionKey, idx, false);
                if (resultDisableDoor.HasError)
                {
                    var frndErrDescrptResult = Communication.GetFriendlyErrorText(Operator.SessionKey, (int)resultDisableDoor.ErrorNumber);
                    string friendlyDescriptionError = resultDisableDoor.ErrorMessage != null ? resultDisableDoor.ErrorMessage : "";
                    if (!frndErrDescrptResult.HasError)
                    {
                        friendlyDescriptionError = !string.IsNullOrEmpty(frndErrDescrptResult.ErrorMessage) ? frndErrDescrptResult.ErrorMessage : "";
                    }
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.PartitionArmFailed, this, Name, Translation.dictionary.Instance["Error"] + "(" + friendlyDescriptionError + ")",
                        DateTime.Now,
                        true
                        ));
                    SaveException(resultDisableDoor.ex, "Error", friendlyDescriptionError);
                }
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("KantechRestServer DisablekDoor: " + ex.Message + " " + ((ex.StackTrace != null) ? ex.StackTrace : ""), ex);
            }
        }

        /// <summary>
        /// Same pattern, enabling the door's reader; the third argument sent is false.
        /// </summary>
        public void EnableDoor(int idx)
        {

            try
            {
                if (Operator == null)
                {
                    LogsTools.AddLog("KantechRest EnableDoor: Operator is null", LogSectionType.Communication, LogsType.Error);
                }
                else if (string.IsNullOrEmpty(Operator.SessionKey))
                {
                    LogsTools.AddLog("KantechRest EnableDoor: Operator session is empty", LogSectionType.Communication, LogsType.Error);
                }
                var resultEnableDoor = Communication.EnableDoorReader(Operator.SessionKey, idx, false);
                if (resultEnableDoor.HasError)
                {
                    var frndErrDescrptResult = Communication.GetFriendlyErrorText(Operator.SessionKey, (int)resultEnableDoor.ErrorNumber);
                    string friendlyDescriptionError = resultEnableDoor.ErrorMessage != null ? resultEnableDoor.ErrorMessage : "";
                    if (!frndErrDescrptResult.HasError)
                    {
                        friendlyDescriptionError = !string.IsNullOrEmpty(frndErrDescrptResult.ErrorMessage) ? frndErrDescrptResult.ErrorMessage : "";
                    }
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.PartitionArmFailed, this, Name, Translation.dictionary.Instance["Error"] + "(" + friendlyDescriptionError + ")",
                        DateTime.Now,
                        true
                        ));
                    SaveException(resultEnableDoor.ex, "Error", friendlyDescriptionError);
                }
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("KantechRestServer EnableDoor: " + ex.Message + " " + ((ex.StackTrace != null) ? ex.StackTrace : ""), ex);
            }

        }

        /// <summary>
        /// Same pattern, returning the door to its schedule.
        /// </summary>
        public void ReturnToSchedule(int idx)
        {
            try
            {
                if (Operator == null)
                {
                    LogsTools.AddLog("KantechRest returnSchedule: Operator is null", LogSectionType.Communication, LogsType.Error);
                }
                else if (string.IsNullOrEmpty(Operator.SessionKey))
                {
                    LogsTools.AddLog("KantechRest returnSchedule: Operator session is empty", LogSectionType.Communication, LogsType.Error);
                }
                var resultToSchedule = Communication.ReturnScheduleDoor(Operator.SessionKey, idx);
                if (resultToSchedule.HasError)
                {
                    var frndErrDescrptResult = Communication.GetFriendlyErrorText(Operator.SessionKey, (int)resultToSchedule.ErrorNumber);
                    string friendlyDescriptionError = resultToSchedule.ErrorMessage != null ? resultToSchedule.ErrorMessage : "";
                    if (!frndErrDescrptResult.HasError)
                    {
                        friendlyDescriptionError = !string.IsNullOrEmpty(frndErrDescrptResult.ErrorMessage) ? frndErrDescrptResult.ErrorMessage : "";
                    }
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.PartitionArmFailed, this, Name, Translation.dictionary.Instance["Error"] + "(" + friendlyDescriptionError + ")",
                        DateTime.Now,
                        true
                        ));
                    SaveException(resultToSchedule.ex, "Error", friendlyDescriptionError);
                }
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("KantechRestServer ReturnToSchedule: " + ex.Message + " " + ((ex.StackTrace != null) ? ex.StackTrace : ""), ex);
            }
        }

        /// <summary>
        /// Same pattern, returning a shunted input to normal.
        /// </summary>
        public void ShuntNormalInput(int id)
        {
            try
            {
                if (Operator == null)
                {
                    LogsTools.AddLog("KantechRest shuntNormalInput: Operator is null", LogSectionType.Communication, LogsType.Error);
                }
                else if (string.IsNullOrEmpty(Operator.SessionKey))
                {
                    LogsTools.AddLog("KantechRest shuntNormalInput: Operator session is empty", LogSectionType.Communication, LogsType.Error);
                }
                var resultShunt = Communication.ShuntNormalInput(Operator.SessionKey, id);
                if (resultShunt.HasError)
                {
                    var frndErrDescrptResult = Communication.GetFriendlyErrorText(Operator.SessionKey, (int)resultShunt.ErrorNumber);
                    string friendlyDescriptionError = resultShunt.ErrorMessage != null ? resultShunt.ErrorMessage : "";
                    if (!frndErrDescrptResult.HasError)
                    {
                        friendlyDescriptionError = !string.IsNullOrEmpty(frndErrDescrptResult.ErrorMessage) ? frndErrDescrptResult.ErrorMessage : "";
                    }
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.PartitionArmFailed, this, Name, Translation.dictionary.Instance["Error"] + "(" + friendlyDescriptionError + ")",
                        DateTime.Now,
                        true
                        ));
                    SaveException(resultShunt.ex, "Error", friendlyDescriptionError);
                }
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("KantechRestServerShuntNormalInput: " + ex.Message + " " + ((ex.StackTrace != null) ? ex.StackTrace : ""), ex);
            }
        }

        /// <summary>
        /// Same pattern, shunting the input with the given number.
        /// </summary>
        public void ShuntInput(int id)
        {
            try
            {
                if (Operator == null)
                {
                    LogsTools.AddLog("KantechRest shuntInput: Operator is null", LogSectionType.Communication, LogsType.Error);
                }
                else if (string.IsNullOrEmpty(Operator.SessionKey))
                {
                    LogsTools.AddLog("KantechRest AshuntInput: Operator session is empty", LogSectionType.Communication, LogsType.Error);
                }
                var resultShunt = Communication.ShuntInput(Operator.SessionKey, id);
                if (resultShunt.HasError)
                {
                    var frndErrDescrptResult = Communication.GetFriendlyErrorText(Operator.SessionKey, (int)resultShunt.ErrorNumber);
                    string friendlyDescriptionError = resultShunt.ErrorMessage != null ? resultShunt.ErrorMessage : "";
                    if (!frndErrDescrptResult.HasError)
                    {
                        friendlyDescriptionError = !string.IsNullOrEmpty(frndErrDescrptResult.ErrorMessage) ? frndErrDescrptResult.ErrorMessage : "";
                    }
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.PartitionArmFailed, this, Name, Translation.dictionary.Instance["Error"] + "(" + friendlyDescriptionError + ")",
                        DateTime.Now,
                        true
                        ));
                    SaveException(resultShunt.ex, "Error", friendlyDescriptionError);
                }
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("KantechRestServerShuntInput: " + ex.Message + " " + ((ex.StackTrace != null) ? ex.StackTrace : ""), ex);
            }
        }

        /// <summary>
        /// Same pattern, removing the shunt from the input.
        /// </summary>
        public void UnshuntInput(int id)
        {
            try
            {
                if (Operator == null)
                {
                    LogsTools.AddLog("KantechRest unshuntInput: Operator is null", LogSectionType.Communication, LogsType.Error);
                }
                else if (string.IsNullOrEmpty(Operator.SessionKey))
                {
                    LogsTools.AddLog("KantechRest unshuntInput: Operator session is empty", LogSectionType.Communication, LogsType.Error);
                }
                var resultUnshunt = Communication.UnshuntInput(Operator.SessionKey, id);
                if (resultUnshunt.HasError)
                {
                    var frndErrDescrptResult = Communication.GetFriendlyErrorText(Operator.SessionKey, (int)resultUnshunt.ErrorNumber);
                    string friendlyDescriptionError = resultUnshunt.ErrorMessage != null ? resultUnshunt.ErrorMessage : "";
                    if (!frndErrDescrptResult.HasError)
                    {
                        friendlyDescriptionError = !string.IsNullOrEmpty(frndErrDescrptResult.ErrorMessage) ? frndErrDescrptResult.ErrorMessage : "";
                    }
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.PartitionArmFailed, this, Name, Translation.dictionary.Instance["Error"] + "(" + friendlyDescriptionError + ")",
                        DateTime.Now,
                        true
                        ));
                    SaveException(resultUnshunt.ex, "Error", friendlyDescriptionError);
                }
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("KantechRestServer UnshuntInput: " + ex.Message + " " + ((ex.StackTrace != null) ? ex.StackTrace : ""), ex);
            }
        }

        /// <summary>
        /// Same pattern, switching the relay on; the file text names the relay action.
        /// </summary>
        internal void TurnOnRelay(int nb)
        {

            try
            {
                if (Operator == null)
                {
                    LogsTools.AddLog("KantechRest TurnOnRelay: Operator is null", LogSectionType.Communication, LogsType.Error);
                }
                else if (string.IsNullOrEmpty(Operator.SessionKey))
                {
                    LogsTools.AddLog("KantechRest TurnOnRelay: Operator session is empty", LogSectionType.Communication, LogsType.Error);
                }
                var resultTurnOnRelay = Communication.TurnOnRelay(Operator.SessionKey, nb);
                if (resultTurnOnRelay.HasError)
                {
                    var frndErrDescrptResult = Communication.GetFriendlyErrorText(Operator.SessionKey, (int)resultTurnOnRelay.ErrorNumber);
                    string friendlyDescriptionError = resultTurnOnRelay.ErrorMessage != null ? resultTurnOnRelay.ErrorMessage : "";
                    if (!frndErrDescrptResult.HasError)
                    {
                        friendlyDescriptionError = !string.IsNullOrEmpty(frndErrDescrptResult.ErrorMessage) ? frndErrDescrptResult.ErrorMessage : "";
                    }
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.PartitionArmFailed, this, Name, Translation.dictionary.Instance["Error"] + "(" + friendlyDescriptionError + ")",
                        DateTime.Now,
                        true
                        ));
                    SaveException(resultTurnOnRelay.ex, "Error", "error on turn on relay: " + friendlyDescriptionError);
                }
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("KantechRestServer TurnOnRelay: " + ex.Message + " " + ((ex.StackTrace != null) ? ex.StackTrace : ""), ex);
            }
        }

        /// <summary>
        /// Same pattern, switching the relay off.
        /// </summary>
        internal void TrunOffRelay(int nb)
        {

            try
            {
                if (Operator == null)
                {
                    LogsTools.AddLog("KantechRest TurnOffRelay: Operator is null", LogSectionType.Communication, LogsType.Error);
                }
                else if (string.IsNullOrEmpty(Operator.SessionKey))
                {
                    LogsTools.AddLog("KantechRest TurnOffrelay: Operator session is empty", LogSectionType.Communication, LogsType.Error);
                }
                var resultTurnOffRelay = Communication.TurnOffRelay(Operator.SessionKey, nb);
                if (resultTurnOffRelay.HasError)
                {
                    var frndErrDescrptResult = Communication.GetFriendlyErrorText(Operator.SessionKey, (int)resultTurnOffRelay.ErrorNumber);
                    string friendlyDescriptionError = resultTurnOffRelay.ErrorMessage != null ? resultTurnOffRelay.ErrorMessage : "";
                    if (!frndErrDescrptResult.HasError)
                    {
                        friendlyDescriptionError = !string.IsNullOrEmpty(frndErrDescrptResult.ErrorMessage) ? frndErrDescrptResult.ErrorMessage : "";
                    }
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.PartitionArmFailed, this, Name, Translation.dictionary.Instance["Error"] + "(" + friendlyDescriptionError + ")",
                        DateTime.Now,
                        true
                        ));
                    SaveException(resultTurnOffRelay.ex, "Error", "error on turn off relay: " + friendlyDescriptionError);
                }
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("KantechRestServer TrunOffRelay: " + ex.Message + " " + ((ex.StackTrace != null) ? ex.StackTrace : ""), ex);
            }
        }

        /// <summary>
        /// Same pattern, switching the relay on for delay, passed through unchanged.
        /// </summary>
        internal void TurnOnRelayTemp(int nb, int delay)
        {

            try
            {
                if (Operator == null)
                {
                    LogsTools.AddLog("KantechRest TurnOnTempRelay: Operator is null", LogSectionType.Communication, LogsType.Error);
                }
                else if (string.IsNullOrEmpty(Operator.SessionKey))
                {
                    LogsTools.AddLog("KantechRest TurnOnTempRelay: Operator session is empty", LogSectionType.Communication, LogsType.Error);
                }
                var resultOnRelayTemp = Communication.TurnOnTemprelay(Operator.SessionKey, nb, delay);
                if (resultOnRelayTemp.HasError)
                {
                    var frndErrDescrptResult = Communication.GetFriendlyErrorText(Operator.SessionKey, (int)resultOnRelayTemp.ErrorNumber);
                    string friendlyDescriptionError = resultOnRelayTemp.ErrorMessage != null ? resultOnRelayTemp.ErrorMessage : "";
                    if (!frndErrDescrptResult.HasError)
                    {
                        friendlyDescriptionError = !string.IsNullOrEmpty(frndErrDescrptResult.ErrorMessage) ? frndErrDescrptResult.ErrorMessage : "";
                    }
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.PartitionArmFailed, this, Name, Translation.dictionary.Instance["Error"] + "(" + friendlyDescriptionError + ")",
                        DateTime.Now,
                        true
                        ));
                    SaveException(resultOnRelayTemp.ex, "Error", "error on turn on temp relay: " + friendlyDescriptionError);
                }
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("KantechRestServer TurnOnRelayTemp: " + ex.Message + " " + ((ex.StackTrace != null) ? ex.StackTrace : ""), ex);
            }
        }

        /// <summary>
        /// Runs a full personnel sync with pictures refreshed and discards the info; exceptions are
        /// written to file.
        /// </summary>
        public void RefreshCards(long parentId)
        {
            try
            {
                KantechRestPersonnelInfo info = new  KantechRestPersonnelInfo();
                ActualisePersonnel(true, ref info);
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("KantechRestServer RefreshCards: " + ex.Message + " " + ((ex.StackTrace != null) ? ex.StackTrace : ""), ex);
            }
        }

        /// <summary>
        /// Same sync, handing the filled info back; returns false only when the sync threw, in
        /// which case info may be partly filled.
        /// </summary>
        public bool RefreshCardsNew(out KantechRestPersonnelInfo info)
        {
            info = new KantechRestPersonnelInfo();
            try
            {
                info = new KantechRestPersonnelInfo();
                ActualisePersonnel(true, ref info);
                return true;
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("KantechRestServer RefreshCards: " + ex.Message + " " + ((ex.StackTrace != null) ? ex.StackTrace : ""), ex);
            }
            return false;
        }

        /// <summary>
        /// Returns the card table, or null on a reported error or an exception. That null lets
        /// ActualisePersonnel tell a failed fetch from an empty card list.
        /// </summary>
        private SmartLinkDataTable GetCardsFromSmartlink()
        {
            SmartLinkDataTable kantechCards = null;
            try
            {               
                if (Operator == null)
                {
                    LogsTools.AddLog("KantechRest CheckAndDeleteCards: Operator is null", LogSectionType.Communication, LogsType.Error);
                }
                else if (string.IsNullOrEmpty(Operator.SessionKey))
                {
                    LogsTools.AddLog("KantechRest CheckAndDeleteCards: Operator session is empty", LogSectionType.Communication, LogsType.Error);
                }
                var resultCards = Communication.GetCards(Operator.SessionKey);
                if (!resultCards.HasError)
                {
                    kantechCards = resultCards.ResultData;
                }
                else
                {
                    SaveException(resultCards.ex, "Error", "error in get cards from smartlink: ");
                }
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("KantechRest: GetCardsFromSmartlink: " + ex.Message + " " + ((ex.StackTrace != null) ? ex.StackTrace : ""), ex);
                kantechCards = null;
            }
            return kantechCards;
        }

        /// <summary>
        /// Returns access groups as CardSettings holding the id text and the translated
        /// description, with "0" and "No access group" inserted first even after an error.
        /// ErrorCode gets the error number, or -1 without one, on failure and is left unchanged on
        /// success.
        /// </summary>
        public List<CardSettings> GetCardAccessGroups(ref int ErrorCode)
        {
            List<CardSettings> cardGroups = new List<CardSettings>();
            try
            {
                if (Operator == null)
                {
                    LogsTools.AddLog("KantechRest GetAccessGroups: Operator is null", LogSectionType.Communication, LogsType.Error);
                }
                else if (string.IsNullOrEmpty(Operator.SessionKey))
                {
                    LogsTools.AddLog("KantechRest GetAccessGroups: Operator session is empty", LogSectionType.Communication, LogsType.Error);
                }
                var resultGroups = Communication.GetCardAccessGroups(Operator.SessionKey);
                bool error = resultGroups.HasError;
                if (error)
                {
                    SaveException(resultGroups.ex, "Error", "error on turn on get card access groups: ");
                    if (resultGroups.ErrorNumber.HasValue)
                        ErrorCode = (int)resultGroups.ErrorNumber;
                    else
                        ErrorCode = -1;
                }
                if (!error)
                {
                    foreach (SmartLinkDataRow items in resultGroups.ResultData)
                    {
                        CardAccessGroupRestItem cagr = new CardAccessGroupRestItem(items);
                        cardGroups.Add(new CardSettings(cagr.CardAccessGroupId.ToString(), global::Translation.dictionary.Instance[cagr.CardAccessGroupDescription]));
                    }
                    if(resultGroups.RestResponse != null)
                        SaveException(null, "Info", "card access groups downloaded " + resultGroups.RestResponse.Content, true);
                }
                cardGroups.Insert(0, new CardSettings("0", global::Translation.dictionary.Instance["No access group"]));               
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("KantechRest: GetAccessGroups: " + ex.Message + " " + ((ex.StackTrace != null) ? ex.StackTrace : ""), ex);
            }
            return cardGroups;
        }

        /// <summary>
        /// Fetches card types, then access groups, returning at the first non-zero code; only after
        /// both succeed are card types no longer offered removed from user groups.
        /// ObtainCardTypesFromSmartlink resets ErrorCode to 0 first, so a stale caller value does
        /// not stop the group fetch.
        /// </summary>
        public void GetCardTypesAccessGroups(ref List<CardSettings> cardTypes, ref List<CardSettings> cardAccessGroups, ref int ErrorCode)
        {
            try
            {
                cardTypes = ObtainCardTypesFromSmartlink(ref ErrorCode);
                if (ErrorCode != 0)
                {
                    return;
                }
                cardAccessGroups = GetCardAccessGroups(ref ErrorCode);
                if (ErrorCode != 0)
                {
                    return;
                }
                ActualiseCardsTypeforUsers(cardTypes);
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("KantechRest: GetCardTypesAccessGroups: " + ex.Message + " " + ((ex.StackTrace != null) ? ex.StackTrace : ""), ex);
            }
        }

        /// <summary>
        /// Resets ErrorCode to 0, then returns card types with "0" and "Not assigned" first. A
        /// reported error returns an empty list and sets the code, -1 when the error has no number.
        /// A null Operator skips the call and returns only the placeholder with code 0.
        /// </summary>
        public List<CardSettings> ObtainCardTypesFromSmartlink(ref int ErrorCode)
        {
            ErrorCode = 0;
            List<CardSettings> cardTypes = new List<CardSettings>();
            if (Operator == null)
            {
                LogsTools.AddLog("KantechRest ObtainCardTypes: Operator is null", LogSectionType.Communication, LogsType.Error);
            }
            else if (string.IsNullOrEmpty(Operator.SessionKey))
            {
                LogsTools.AddLog("KantechRest Obtaincardtypes: Operator session is empty", LogSectionType.Communication, LogsType.Error);
            }
            if (Operator != null)
            {
                var resultCardTypes = Communication.GetCardTypes(Operator.SessionKey);
                bool error = resultCardTypes.HasError;
                if (error)
                {
                    SaveException(resultCardTypes.ex, "Error", "error on turn on get card types: ");
                    if (resultCardTypes.ErrorNumber.HasValue)
                        ErrorCode = (int)resultCardTypes.ErrorNumber;
                    else
                        ErrorCode = -1;
                    return cardTypes;
                }

                if (!error)
                {
                    foreach (SmartLinkDataRow items in resultCardTypes.ResultData)
                    {
                        CardTypeRestItem ctr = new CardTypeRestItem(items);
                        cardTypes.Add(new CardSettings(ctr.CardTypeId.ToString(), global::Translation.dictionary.Instance[ctr.CardTypeDescription]));
                    }
                    if(resultCardTypes.RestResponse != null)
                        SaveException(null, "Info", "card types downloaded " + resultCardTypes.RestResponse.Content, true);
                }
            }
            else
            {
                LogsTools.AddLog("KantechRest: Operator is null", LogSectionType.Communication, LogsType.Error);
            }
            cardTypes.Insert(0, new CardSettings("0", global::Translation.dictionary.Instance["Not assigned"]));
            
            return cardTypes;
        }

        /// <summary>
        /// Drops from every user group the card types whose sNb is absent from the fresh list, then
        /// saves the groups.
        /// </summary>
        private void ActualiseCardsTypeforUsers(List<CardSettings> cardTypes)
        {
            if (cardTypes != null)
            {
                foreach (var gr in SingletonBase<GroupsWithUsers, ManagerLoader<GroupsWithUsers>>.Instance.LGroupsWithUsersList)
                {
                    gr.CardTypes.RemoveAll(c => cardTypes.Find(x => (x.sNb == c.sNb)) == null);
                }
                SingletonBase<GroupsWithUsers, ManagerLoader<GroupsWithUsers>>.Instance.Save();
            }
        }

        /// <summary>
        /// Deletes the remote card only when a local person holds that card id; otherwise it
        /// returns 0 without a call. Success needs IsOK on the result and adds a UserDeleted log;
        /// errors give the error number, or -1 when it is negative or missing. The local person is
        /// not removed here.
        /// </summary>
        public int DeleteCardById(long id)
        {
            int res = 0;
            var pers = GetPersonByCardId(id);
            string otherInfo = "";
            if (Operator == null)
            {
                LogsTools.AddLog("KantechRest DeleteCardById: Operator is null", LogSectionType.Communication, LogsType.Error);
            }
            else if (string.IsNullOrEmpty(Operator.SessionKey))
            {
                LogsTools.AddLog("KantechRest DeleteCardbyId: Operator session is empty", LogSectionType.Communication, LogsType.Error);
            }
            if (pers != null)
            {
                var result = Communication.DeleteCardById(Operator.SessionKey, (int)id);
                if (!result.HasError)
                {
                    if(result.ResultData.IsOK())
                    {
                        res = 0;//no error
                        AddCardLog(pers, LogType.UserDeleted, global::Translation.dictionary.Instance["Card deleted"], otherInfo);
                    }
                    else
                    {
                        res = -1;
                    }
                }
                else
                {
                    SaveException(result.ex, "Error", "error on turn on delete card: ");
                    if (result.ErrorNumber.HasValue)
                    {
                        if (result.ErrorNumber.Value > -1)
                            res = result.ErrorNumber.Value;
                        else
                            res = -1;
                    }
                    else
                        res = -1;
                }
            }
            return res;
        }

        /// <summary>
        /// "VALID" gives Valid, "STOLEN/LOST" or "STOLENLOST" gives Stolenlost, anything else null,
        /// which clears the slot's state on the card.
        /// </summary>
        private CardNumberStates? SetAdditionalCardObjectState(string data)
        {
            //VALID, STOLENLOST
            CardNumberStates? res = null;
            if (data == "VALID")
            {
                res = CardNumberStates.Valid;
            }
            else if (data == "STOLEN/LOST" || data == "STOLENLOST")
            {
                res = CardNumberStates.Stolenlost;
            }

            return res;
        }

        /// <summary>
        /// Maps uppercase state text to CardStates: VALID, INVALID, STOLEN\LOST (with a backslash)
        /// or STOLENLOST, PENDING, EXPIRED. Any other text, including null, gives Pending.
        /// </summary>
        private CardStates SetCardState(string state)
        {
            CardStates res = CardStates.Valid;

            if (state == "VALID")
            {
                res = CardStates.Valid;
            }
            else if (state == "INVALID")
            {
                res = CardStates.Invalid;
            }
            else if (state == "STOLEN\\LOST" || state == "STOLENLOST")
            {
                res = CardStates.StolenOrLost;
            }
            else if (state == "PENDING")
            {
                res = CardStates.Pending;
            }
            else if (state == "EXPIRED")
            {
                res = CardStates.Expired;
            }
            else
            {
                res = CardStates.Pending;
            }
            return res;
        }

        /// <summary>
        /// Sets a property by name; the name must exist on the object's type, or the call throws
        /// and the caller's catch handles it.
        /// </summary>
        void SetStringValueFromProperty(object atype, string prop, string value)
        {
            atype.GetType().GetProperty(prop).SetValue(atype, value);
        }

        void SetValueFromProperty(object atype, string prop, object value)
        {
            atype.GetType().GetProperty(prop).SetValue(atype, value);
        }

        /// <summary>
        /// Copies person fields onto card: the access group only when enabled, the end date as
        /// yyyy-MM-dd when used and cleared when EndDate equals DateTime.MinValue, and the start
        /// date, which must have a value. The first card's number becomes CardNumber and CardInfo
        /// entries fill CardInfo1 onward. Each card slot n is cleared when REMOVED, otherwise
        /// filled with number, display flag, trace, end date and state. Any exception gives false.
        /// </summary>
        private bool CreateCardObjectFromPerson(KantechRestPerson p, ref Card card)
        {
            bool res = false;
            try
            {
                card.UserName = p.Name;
                card.CardType = p.UserType;
                card.Email = p.Email == null ? "" : p.Email;
                card.CardState = SetCardState(p.UserState);
                if (p.HasCardAccesGroupEnabled)
                {
                    card.CardAccessGroup = p.CardAccessGroupId.HasValue ? p.CardAccessGroupId.Value.ToString() : "0";
                }
                card.ExtendedDelay = p.ExtendedDelay;
                card.WaitForKeypad = p.WaitForKeyPad;
                card.UsingEndDate = p.UseEndDate;
                if (card.UsingEndDate.HasValue)
                {
                    if (card.UsingEndDate.Value)
                        card.EndDate = p.EndDate.Value.ToString("yyyy-MM-dd");
                }
                card.Nip = p.KeyPadCode;
                card.MultiSwipe = p.AllowMultiSwipe;
                card.DisablePassback = p.DisablePassback;
                card.GoPass = p.EnableGoPass;
                card.SendEmailNotification = p.SendGoPassEmailNotification;
                // This check runs after the UsingEndDate branch above, so a DateTime.MinValue end
                // date always wins and clears both fields.
                if (p.EndDate == new DateTime())
                {
                    card.UsingEndDate = null;
                    card.EndDate = "";
                }
                card.DeleteOnExpired = p.DeleteWhenExpired;
                card.StartDate = p.StartDate.Value.ToString("yyyy-MM-dd");
                if (p.Cards.Count > 0)
                {
                    card.CardNumber = p.Cards[0].CardNb;

                }
                for (int i = 0; i < p.CardInfo.Count; i++)
                {
                    var item = p.CardInfo[i];
                    // IndexOf returns the first equal entry, so two identical info texts are both
                    // written into the first one's field.
                    int index = p.CardInfo.IndexOf(item);
                    if (index != -1)
                    {
                        SetStringValueFromProperty(card, "CardInfo" + (index + 1).ToString(), item);
                    }
                }

                foreach (ACCard ac in p.Cards)
                {
                    var n = ac.AdditionalCardOrdinalNumber;
                    // Only KantechRestACCard entries are written; other card types are skipped.
                    var kac = ac as KantechRestACCard;
                    if (kac != null)
                    {
                        if (kac.Changed == KantechRestPersonModified.REMOVED)
                        {
                            SetValueFromProperty(card, "CardNumber" + n, "");
                            SetValueFromProperty(card, "DisplayCardNumber" + n, null);

                            SetValueFromProperty(card, "Trace" + n, null);
                            SetValueFromProperty(card, "UsingEndDate" + n, null);
                            SetValueFromProperty(card, "EndDate" + n, "");
                            SetValueFromProperty(card, "CardState" + n, null);
                        }
                        else
                        {
                            SetValueFromProperty(card, "CardNumber" + n, kac.CardNb);
                            SetValueFromProperty(card, "DisplayCardNumber" + n, kac.CardNb != "" ? true : false);
                            SetValueFromProperty(card, "Trace" + n, kac.CardTrace);
                            SetValueFromProperty(card, "UsingEndDate" + n, kac.UseExpirationDate);
                            // A DateTime.MinValue expiry clears the slot's date fields even when
                            // UseExpirationDate is true; other dates are written as yyyy-MM-dd
                            // HH:mm:ss only when it is true.
                            if (((kac as KantechRestACCard).ExpirationDate) == new DateTime())
                            {
                                SetValueFromProperty(card, "UsingEndDate" + n, null);
                                SetValueFromProperty(card, "EndDate" + n, "");
                            }
                            else
                            {
                                SetValueFromProperty(card, "UsingEndDate" + n, kac.UseExpirationDate);
                                if (kac.UseExpirationDate.HasValue)
                                {
                                    if (kac.UseExpirationDate.Value)
                                        SetValueFromProperty(card, "EndDate" + n, kac.ExpirationDate.ToString("yyyy-MM-dd HH:mm:ss"));
                                    else
                                        SetValueFromProperty(card, "EndDate" + n, "");
                                }
                                else
                                {
                                    SetValueFromProperty(card, "EndDate" + n, "");
                                }
                            }
                            SetValueFromProperty(card, "CardState" + n, SetAdditionalCardObjectState(kac.CardState));
                        }
                    }

                }
                res = true;
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("KantechRestServer : CreateCardObject: " + ((ex.StackTrace != null) ? ex.StackTrace : ""), ex);
                res = false;
            }
            return res;


        }

        /// <summary>
        /// First stored KantechRestPerson whose DeviceId equals this server's id and whose PersonId
        /// equals cardId, or null.
        /// </summary>
        public KantechRestPerson GetPersonByCardId(long cardId)
        {
            return SingletonBase<Persons, ManagerLoader<Persons>>.Instance.LPersons.Where(xx => (xx is KantechRestPerson && xx != null && (xx as KantechRestPerson).DeviceId == Id && (xx as KantechRestPerson).PersonId == cardId)).Select(xx => xx as KantechRestPerson).FirstOrDefault();
        }

        /// <summary>
        /// First stored KantechRestPerson of this server for which IsMyCard accepts cardNum, or
        /// null.
        /// </summary>
        public KantechRestPerson GetPersonByCardNumber(string cardNum)
        {
            return SingletonBase<Persons, ManagerLoader<Persons>>.Instance.LPersons.Where(xx => (xx is KantechRestPerson && xx != null && (xx as KantechRestPerson).DeviceId == Id && xx.IsMyCard(Id, cardNum))).Select(xx => xx as KantechRestPerson).FirstOrDefault();
        }

        /// <summary>
        /// An empty name means the server's own Name; the log is dated now.
        /// </summary>
        public void AddOperatorLog(LogType log, string descrip, string name = "")
        {
            DeviceLog myDeviceLog = new DeviceLog(log, this, name == "" ? Name : name, descrip, DateTime.Now,
                        true);
            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(myDeviceLog);
        }

        /// <summary>
        /// Decodes any image format System.Drawing reads and saves it as JPEG at path, overwriting
        /// an existing file; unreadable data throws from Image.FromStream.
        /// </summary>
        void SavePhotoArray(byte[] arr, string path)
        {
            using (var ms = new MemoryStream(arr))
            {
                using (Image image = Image.FromStream(ms))
                {
                    image.Save(path, System.Drawing.Imaging.ImageFormat.Jpeg);
                }
                ms.Close();
            }
        }

        /// <summary>
        /// A null image buffer writes nothing and leaves any existing file.
        /// </summary>
        public void SavePhoto(
            IntegrationsCommunication.REST.KantechCommunication.Components.CustomComandResult commandResult, string path)
        {
            if (commandResult.ImageBufferData != null)
            {
                SavePhotoArray(commandResult.ImageBufferData, path);
               
            }
        }

        /// <summary>
        /// Stamps the current time into the picture and stores the same moment as LastPictureDate;
        /// a failed stamp stores DateTime.MinValue.
        /// </summary>
        protected void AddUpdateDateTime(KantechRestPerson p)
        {
            DateTime date = new DateTime();
            if (p != null)
            {
                AddUpdateDateTimeToPhoto(p.PicturePath, out date);
                p.LastPictureDate = date;
            }
        }

        /// <summary>
        /// Tag 0x0132 holds the picture's date and time as ASCII "yyyy:MM:dd HH:mm:ss" ending in a
        /// NUL. The file is read into memory first, so saving back to the same path is possible.
        /// When the tag is missing, the first existing property item is reused as a template and
        /// given that id and type, because PropertyItem cannot be constructed directly; an image
        /// with no items makes this throw, and the exception is only logged.
        /// </summary>
        private void AddUpdateDateTimeToPhoto(string photoFile, out DateTime date)
        {
            date = new DateTime();
            try
            {
                using (MemoryStream mem = new MemoryStream(File.ReadAllBytes(photoFile)))
                {
                    using (Image image = Image.FromStream(mem))
                    {
                        // 0x0132 - date time
                        if (image.PropertyIdList.Contains(0x0132))
                        {
                            var propItem = image.GetPropertyItem(0x0132);
                            // The NUL is part of the stored value; it is cut off before parsing
                            // the same text back into date, so date matches the stamp to the
                            // second.
                            var now = DateTime.Now.ToString("yyyy:MM:dd HH:mm:ss" + '\0');
                            date = DateTime.ParseExact(now.Substring(0, now.Length - 1), "yyyy:MM:dd HH:mm:ss", System.Globalization.CultureInfo.CurrentCulture);
                            var propValue = System.Text.Encoding.ASCII.GetBytes(now);
                            propItem.Value = propValue;
                            image.SetPropertyItem(propItem);
                            image.Save(photoFile, System.Drawing.Imaging.ImageFormat.Jpeg);
                        }
                        else
                        {
                            // get some other PropItem just to 
                            // access the constructor and create 
                            // a new PropertyItem
                            var now = DateTime.Now.ToString("yyyy:MM:dd HH:mm:ss" + '\0');
                            date = DateTime.ParseExact(now.Substring(0, now.Length - 1), "yyyy:MM:dd HH:mm:ss", System.Globalization.CultureInfo.CurrentCulture);
                            var propItem = image.PropertyItems.FirstOrDefault();
                            var propValue = System.Text.Encoding.ASCII.GetBytes(now);
                            propItem.Type = 2; // ASCII
                            propItem.Id = 0x0132;
                            propItem.Len = propValue.Length;
                            propItem.Value = propValue;
                            image.SetPropertyItem(propItem);
                            image.Save(photoFile, System.Drawing.Imaging.ImageFormat.Jpeg);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogsTools.AddLogToFile("KantechRest: AddUpdateDateTimeToPhoto: " + ex.Message + " " + ((ex.StackTrace != null) ? ex.StackTrace : ""));
            }
        }

        /// <summary>
        /// Access log for a card change, dated now and attached to this server, carrying the
        /// person's id, name and last picture date when a person is given.
        /// </summary>
        protected void AddCardLog(KantechRestPerson person, LogType logType, string descr, string cardNumber)
        {
            long id = 0;
            string name = "";
            DateTime date = new DateTime();
            if (person != null)
            {
                id = person.Id;
                name = person.Name;
                date = !person.LastPictureDate.HasValue ? new DateTime() : person.LastPictureDate.Value;

            }
            ACLog myACLog = new ACLog(logType, id, name, cardNumber, date,
                    this, this.Name, descr, DateTime.Now);
            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(myACLog);
        }

        /// <summary>
        /// Reads a string property by name; null or empty gives "". The property must exist and be
        /// of type string.
        /// </summary>
        string GetStringValueFromProperty(object atype, string prop)
        {
            string val = (string)atype.GetType().GetProperty(prop).GetValue(atype, null);
            if (string.IsNullOrEmpty(val))
                return "";
            else
                return val;
        }

        /// <summary>
        /// Reads a nullable property by name, supporting bool and CardNumberStates only; a null
        /// bool gives null, and any other T always gives null.
        /// </summary>
        T? GetValueFromProperty<T>(object atype, string prop) where T : struct
        {
            T? res = null;

            if (typeof(T) == typeof(bool))
            {
                var val = (bool?)atype.GetType().GetProperty(prop).GetValue(atype, null);
                if (val.HasValue)
                {
                    res = (T)(object)val.Value;
                    return res;
                }
            }
            else if (typeof(T) == typeof(CardNumberStates))
            {
                return (T?)atype.GetType().GetProperty(prop).GetValue(atype, null);
            }
            return res;
        }

        #endregion Methods

        /// <summary>
        /// Stored form of the login password; DecryptedPassword reads and writes it.
        /// </summary>
        public string PasswordEncrypted { get; set; }

        /// <summary>
        /// Removes every person owned by this server, using the same test as GetOldPersons, and
        /// clears card types from all groups; returns whether anyone was removed. Persons are not
        /// saved here and picture files stay on disk.
        /// </summary>
        public bool RemovePersonel()
        {
            int specnum = SingletonBase<Persons, ManagerLoader<Persons>>.Instance.LPersons.RemoveAll(x => (x.IsMyCard(Id) || ((x as KantechRestPerson) != null && (x as KantechRestPerson).DeviceId == this.Id)));
           RemoveCardTypesFromGroups();
            return specnum > 0;
        }

        /// <summary>
        /// Remove card types from users:
        /// </summary>
        private void RemoveCardTypesFromGroups()
        {
            // Every group is cleared, not only groups tied to this server, and the groups are
            // saved.
            foreach (var gr in SingletonBase<GroupsWithUsers, ManagerLoader<GroupsWithUsers>>.Instance.LGroupsWithUsersList)
            {
                gr.CardTypes.Clear();
            }
            SingletonBase<GroupsWithUsers, ManagerLoader<GroupsWithUsers>>.Instance.Save();
        }

        /// <summary>
        /// Returns true when the lookup ran, even if the service reported an error, in which case
        /// mes is left unchanged. Missing Communication or Operator, an empty session or an
        /// exception give false with mes set to empty.
        /// </summary>
        public bool GetFriendlyErrTxtGUI(int code, ref string mes)
        {
            bool res = false;
            try
            {
                if (Communication == null)
                {
                    throw new Exception("Communication is not initialized");
                }
                if (Operator == null)
                {
                    throw new Exception("KantechRest GetFriendlyError: Operator is null");
                }
                else if (string.IsNullOrEmpty(Operator.SessionKey))
                {
                    throw new Exception("KantechRest GetFriendlyError Operator session is empty");
                }
                if (Communication != null && Operator != null)
                {
                    var resultstr = Communication.GetFriendlyErrorText(Operator.SessionKey, code);
                    if (!resultstr.HasError)
                    {

                        mes = resultstr.ErrorMessage;
                    }
                }
                res = true;
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("KantechRest GetFriendlyErrTxtGUI: ", ex);
                mes = "";
                res = false;
            }
            return res;
        }

        /// <summary>
        /// This class's own log types first, followed by those of the base class.
        /// </summary>
        [XmlIgnore]       
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                List<LogType> res = new List<LogType>()
                {
                    LogType.UserAdded,
                    LogType.PartitionArmFailed,
                    LogType.LogOut,
                    LogType.LogIn,
                    LogType.UserDeleted,
                    LogType.UserModified,
                    LogType.FailedTimeSync,
                    LogType.DoorNoLimitAccessGranted,
                    LogType.EditedDevice,
                    LogType.ChangeCredentialFormat,
                    LogType.AccessDenied,
                    LogType.AccessGranted,
                    LogType.DoorForcedOpen
                };
                res.AddRange(base.PossibleLogTypes);
                return res;
            }
        }

        /// <summary>
        /// Runs the configuration updater in the mode that takes its last flag as true, with
        /// progress reporting; ActualiseConf passes false and no reporter.
        /// </summary>
        public bool UpdateConfiguration(List<AppObject> newElements,progressReportDel progressReporter, ref bool isActive, ref string message)
        {
            return new KantechRestConfigurationUpdater(newElements, progressReporter, Id, this, true).Update(ref isActive, ref message);
        }

        /// <summary>
        /// Component readers share one pattern: missing Communication, Operator or session throws,
        /// and a service error throws with the friendly text, so the catch returns false with
        /// errMes set. On success list receives the table and the result is true only when it is
        /// not null. controllerNb is passed to the service as given, 0 by default.
        /// </summary>
        public bool GetDoorsBycontroller(ref SmartLinkDataTable list, ref string errMes, int controllerNb = 0)
        {
            bool res = false;
            try
            {
                if (Communication == null)
                {
                    throw new Exception("Communication is not initialized");
                }
                if (Operator == null)
                {
                    throw new Exception("KantechRest GetDoorsByController: Operator is null");
                }
                else if (string.IsNullOrEmpty(Operator.SessionKey))
                {
                    throw new Exception("KantechRest GetDoorsByController: Operator session is empty");
                }
                var resultDoors = Communication.GetDoorsExt(Operator.SessionKey, false, controllerNb);
                if (resultDoors.HasError)
                {
                    var friendlyDescriptionErrorTxt = resultDoors.ErrorMessage != null ? resultDoors.ErrorMessage : "";
                    var frndErrDescrptResult = Communication.GetFriendlyErrorText(Operator.SessionKey, (int)resultDoors.ErrorNumber);
                    if (!frndErrDescrptResult.HasError)
                    {
                        friendlyDescriptionErrorTxt = !string.IsNullOrEmpty(frndErrDescrptResult.ErrorMessage) ? frndErrDescrptResult.ErrorMessage : "";
                    }
                    throw new Exception("KantechRest error get doors: " + friendlyDescriptionErrorTxt, resultDoors.ex);
                }
                else
                {
                    list = resultDoors.ResultData;
                    if (list == null)
                    {
                        res = false;
                    }
                    else
                    {
                        res = true;
                    }
                }
            }
            catch (Exception ex)
            {
                errMes = ex.Message;
                res = false;
            }
            return res;
        }

        /// <summary>
        /// Same pattern as GetDoorsBycontroller, reading inputs.
        /// </summary>
        public bool GetInputs(ref SmartLinkDataTable list, ref string errMes, int controllerNb = 0)
        {
            bool res = false;
            try
            {
                if (Communication == null)
                {
                    throw new Exception("Communication is not initialized");
                }
                if (Operator == null)
                {
                    throw new Exception("KantechRest GetInputs: Operator is null");
                }
                else if (string.IsNullOrEmpty(Operator.SessionKey))
                {
                    throw new Exception("KantechRest GetInputs: Operator session is empty");
                }
                var resultInputs = Communication.GetInputs(Operator.SessionKey, false, controllerNb);
                if (resultInputs.HasError)
                {
                    var friendlyDescriptionErrorTxt = resultInputs.ErrorMessage != null ? resultInputs.ErrorMessage:"";
                    var frndErrDescrptResult = Communication.GetFriendlyErrorText(Operator.SessionKey, (int)resultInputs.ErrorNumber);
                    if (!frndErrDescrptResult.HasError)
                    {
                        friendlyDescriptionErrorTxt = !string.IsNullOrEmpty(frndErrDescrptResult.ErrorMessage) ? frndErrDescrptResult.ErrorMessage : "";
                    }
                    throw new Exception("KantechRest error get inputs: " + friendlyDescriptionErrorTxt, resultInputs.ex);
                }
                else
                {
                    list = resultInputs.ResultData;
                    if (list == null)
                    {
                        res = false;
                    }
                    else
                    {
                        res = true;
                    }
                }
            }
            catch (Exception ex)
            {
                errMes = ex.Message;
                res = false;
            }
            return res;
        }

        /// <summary>
        /// Same pattern, reading relays.
        /// </summary>
        public bool GetRelays(ref SmartLinkDataTable list, ref string errMes, int controllerNb = 0)
        {
            bool res = false;
            try
            {
                if (Communication == null)
                {
                    throw new Exception("Communication is not initialized");
                }
                if (Operator == null)
                {
                    throw new Exception("KantechRest GetRelays: Operator is null");
                }
                else if (string.IsNullOrEmpty(Operator.SessionKey))
                {
                    throw new Exception("KantechRest GetRelays: Operator session is empty");
                }
                var resultRelays = Communication.GetRelays(Operator.SessionKey, false, controllerNb);
                if (resultRelays.HasError)
                {
                    var friendlyDescriptionErrorTxt = resultRelays.ErrorMessage != null ? resultRelays.ErrorMessage : "";
                    var frndErrDescrptResult = Communication.GetFriendlyErrorText(Operator.SessionKey, (int)resultRelays.ErrorNumber);
                    if (!frndErrDescrptResult.HasError)
                    {
                        friendlyDescriptionErrorTxt = !string.IsNullOrEmpty(frndErrDescrptResult.ErrorMessage) ? frndErrDescrptResult.ErrorMessage : "";
                    }
                    throw new Exception("KantechRest error get relays: " + friendlyDescriptionErrorTxt, resultRelays.ex);
                }
                else
                {
                    list = resultRelays.ResultData;
                    if (list == null)
                    {
                        res = false;
                    }
                    else
                    {
                        res = true;
                    }
                }
            }
            catch (Exception ex)
            {
                errMes = ex.Message;
                res = false;
            }
            return res;
        }

        /// <summary>
        /// Same pattern, reading controllers, with no controller filter.
        /// </summary>
        public bool GetControllers(ref SmartLinkDataTable list, ref string errMes)
        {
            bool res = false;
            try
            {
                if (Communication == null)
                {
                    throw new Exception("Communication is not initialized");
                }
                if (Operator == null)
                {
                    throw new Exception("KantechRest GetControllers: Operator is null");
                }
                else if (string.IsNullOrEmpty(Operator.SessionKey))
                {
                    throw new Exception("KantechRest GetControllers: Operator session is empty");
                }
                var resultControllers = Communication.GetControllers(Operator.SessionKey, false);
                if (resultControllers.HasError)
                {
                    var friendlyDescriptionErrorTxt = resultControllers.ErrorMessage != null ? resultControllers.ErrorMessage : "";
                    var frndErrDescrptResult = Communication.GetFriendlyErrorText(Operator.SessionKey, (int)resultControllers.ErrorNumber);
                    if (!frndErrDescrptResult.HasError)
                    {
                        friendlyDescriptionErrorTxt = !string.IsNullOrEmpty(frndErrDescrptResult.ErrorMessage) ? frndErrDescrptResult.ErrorMessage : "";
                    }
                    throw new Exception("KantechRest error get controllers: " + friendlyDescriptionErrorTxt, resultControllers.ex);
                }
                else
                {
                    list = resultControllers.ResultData;
                    if (list == null)
                    {
                        res = false;
                    }
                    else
                    {
                        res = true;
                    }
                }
            }
            catch (Exception ex)
            {
                errMes = ex.Message;
                res = false;
            }
            return res;
        }

        /// <summary>
        /// Same pattern, reading alarm systems, which the messages call partitions.
        /// </summary>
        public bool GetAlarmSystems(ref SmartLinkDataTable list, ref string errMes)
        {
            bool res = false;
            try
            {
                if (Communication == null)
                {
                    throw new Exception("Communication is not initialized");
                }
                if (Operator == null)
                {
                    throw new Exception("KantechRest GetPartitions: Operator is null");
                }
                else if (string.IsNullOrEmpty(Operator.SessionKey))
                {
                    throw new Exception("KantechRest GetPartitions: Operator session is empty");
                }
                var resultAlarms = Communication.GetAlarmSystemsByDataTable(Operator.SessionKey);
                
                if (resultAlarms.HasError)
                {
                    var friendlyDescriptionErrorTxt = resultAlarms.ErrorMessage != null ? resultAlarms.ErrorMessage : "";
                    var frndErrDescrptResult = Communication.GetFriendlyErrorText(Operator.SessionKey, (int)resultAlarms.ErrorNumber);
                    if (!frndErrDescrptResult.HasError)
                    {
                        friendlyDescriptionErrorTxt = !string.IsNullOrEmpty(frndErrDescrptResult.ErrorMessage) ? frndErrDescrptResult.ErrorMessage : "";
                    }
                    throw new Exception("KantechRest error get partitions: " + friendlyDescriptionErrorTxt, resultAlarms.ex);
                }
                else
                {
                    list = resultAlarms.ResultData;
                    if (list == null)
                    {
                        res = false;
                    }
                    else
                    {
                        res = true;
                    }
                }
            }
            catch (Exception ex)
            {
                errMes = ex.Message;
                res = false;
            }
            return res;
        }
    }
}
