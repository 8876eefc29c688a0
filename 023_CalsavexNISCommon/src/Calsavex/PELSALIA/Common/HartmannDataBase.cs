/*
 * Mirrors an external SQL Server key-cabinet database into the application's device and person
 * model. On connect, ForceConnect reads users and their key media and builds HartmannPersonel
 * entries, which are merged into the shared Persons list. It then marks each Hartmann system and
 * its keys with states taken from their latest history rows, starts a polling thread and registers
 * a SqlDependency query notification. Each notification calls registerEvent again, which reads
 * tblHistory rows above LastHistoryID, turns event codes into state changes and log entries, and
 * advances that watermark. Event-38 rows go into a locked list shared with the polling thread,
 * which uses it to decide each system's connection state; a SqlException marks the database and
 * its connected systems disconnected.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Seldelor.Utilities;
using Dapper;
using Logs;
using Logs.Enum;
using Translation;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// A CommonSystem standing for the database connection itself; the Hartmann key systems and
    /// keys it serves are not held here but looked up in the global AppObjects collection on every
    /// use.
    /// </summary>
    [Serializable]
    public class HartmannDataBase : CommonSystem,IPermission
    {
        /// <summary>
        /// SQL login placed as User Id in connectionString.
        /// </summary>
        public String id;                                // логин на sql сервер
        /// <summary>
        /// Host name only; connectionString appends the SQLEXPRESS instance name to it.
        /// </summary>
        public String computerName;                      // имя компьютера для ADress
        /// <summary>
        /// Plain-text password kept so older saved data still loads; any assignment to
        /// saDecryptedPassword empties it, leaving only the encrypted form to be saved.
        /// </summary>
        public string saPassword;                        // пароль для sql (Обнулен)
        public string PasswordEncrypted;                 //  пароль для sql зашифрованный 
        public int KeyManagementNo;                      // номер устрйства контроля ключа
        /// <summary>
        /// The getter prefers a non-empty saPassword, otherwise decrypts PasswordEncrypted; an
        /// empty encrypted value or a decryption exception both give "", so the connection string
        /// then carries an empty password. The setter stores "" for empty input or an encryption
        /// exception, and in every case clears saPassword.
        /// </summary>
        [XmlIgnore]
        public string saDecryptedPassword                // пароль для sql расшифрованный 
        {
            get
            {
                if (!string.IsNullOrEmpty(saPassword)) return saPassword; // на время обратная совместимость, нешифрованный
                if (string.IsNullOrEmpty(PasswordEncrypted)) return "";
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
                if (string.IsNullOrEmpty(value)) PasswordEncrypted = "";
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
                saPassword = "";//и очищаем незащищенный пароль
            }
        }

        /// <summary>
        /// Reports the Hartmann license option for this system type.
        /// </summary>
        public override LicenseOption getLicenseOption()
        {
            return LicenseOption.Hartmann;
        }
        /// <summary>
        /// Rebuilt on every read from the current fields, decrypting the password each time;
        /// MultipleActiveResultSets is switched on in the string.
        /// </summary>
        public String connectionString  {                     // строка подключения
            get {
                return String.Format("Data Source={0}\\SQLEXPRESS; Initial Catalog=ecos;  User Id={1}; Password={2}; MultipleActiveResultSets=True", computerName, id, saDecryptedPassword);
            }                
        }
        /// <summary>
        /// A fresh list on each read, holding every Hartmann object in the global collection, not
        /// only those tied to this database; matching to database rows is done later through
        /// DatabaseSystemID.
        /// </summary>
        [XmlIgnore]
        public List<Hartmann> keySystems  {                     // список систем
            get {
                return SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.Collection.OfType<Hartmann>().ToList(); 
            }                
        }
        /// <summary>
        /// Static, so its value is shared by every HartmannDataBase instance in the process.
        /// </summary>
        [XmlIgnore]
        static long _lastHistoryID;
        /// <summary>
        /// Reassigned by every query block below; the SqlException handlers close whichever
        /// connection it last held.
        /// </summary>
        [NonSerialized]
	    private SqlConnection connection;
        [NonSerialized]
	    SqlCommand command;

        /// <summary>
        /// Highest historyID already handled; registerEvent only reads tblHistory rows with a
        /// larger id.
        /// </summary>
        [XmlIgnore]
        public long LastHistoryID                        // номер последней записи в таблице истории
        {
            get {
                return _lastHistoryID;
            }                
            set {
                _lastHistoryID = value;
            }
        }

        /// <summary>
        /// Snapshot of database users built by ForceConnect; it stays null until ForceConnect
        /// reaches the point where it creates the list.
        /// </summary>
        private List<HartmannPersonel> persons
		{
			get;set;
		}
        /// <summary>
        /// Global HartmannPersonel entries whose deviceId equals this object's Id, copied with
        /// ToList so callers can change LPersons while looping over the result.
        /// </summary>
        public List<HartmannPersonel> HartmannPersonels
		{
			get
			{
                return SingletonBase<Persons, ManagerLoader<Persons>>.Instance.LPersons.Where(person=> person is HartmannPersonel && (person as HartmannPersonel).deviceId ==this.Id).
					Select(person=> person as HartmannPersonel).ToList();
			}
		}
        /// <summary>
        /// Event-38 rows added by registerEvent and pruned by checkDevicesConnection; both sides
        /// lock on this list object before touching it.
        /// </summary>
        public List<EventHistory> communicationBrokenEvents = new List<EventHistory>();
        /// <summary>
        /// Base log types minus CardArmed, built as a new list on each read.
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {

                List<LogType> plt = new List<LogType>();
                plt.AddRange(base.PossibleLogTypes);
                plt.Remove(LogType.CardArmed);
                return plt;
            }
        }
        public HartmannDataBase(string name) : base(name)
        {

        }
        public HartmannDataBase( )
        {

        }
        /// <summary>
        /// Connects in a fixed order: start SqlDependency, load users and their keys, mark the
        /// database and every system connected, initialise key states, merge persons, then start
        /// polling and the first notification. A SqlException anywhere in that sequence returns
        /// false before the thread or the notification is started.
        /// </summary>
        protected override bool ForceConnect() // Подключение
        {

            Id = Id; //Эта пуста я нужна потому что десериализованый объект сразу то на инициализируется свойства в AppObject dlia IsDirty 
            try {

                // Moves a legacy plain-text password into encrypted form before connectionString
                // is first read.
                if (!String.IsNullOrEmpty(saPassword)) saDecryptedPassword = saPassword;
                SqlDependency.Stop(connectionString); // для разграничения потоков при многопоточном выполнении
                SqlDependency.Start(connectionString); //Запускает механизм получения событий с сервера SQL

                List<DatabaseUsers> users = new List<DatabaseUsers>();

                using ( connection = new SqlConnection(connectionString)) {

                // The join gives one row per user and medium, ordered by userID, so a user holding
                // several media appears on several consecutive rows.
                users = connection.Query<DatabaseUsers>("SELECT u.userID, u.surName, u.firstName, o.mediumID FROM tblUser as u, tblUserObject as uo, tblObject as o WHERE u.userID = uo.userID AND uo.objectID = o.objectID ORDER BY u.userID;", null, null, true, null, null).ToList();

                }

			    // Rebuilt from scratch on every connect, so users deleted from the database drop
			    // out of the snapshot.
			    persons = new List<HartmannPersonel>();
			    foreach (DatabaseUsers us in users) {
                    // Only the first row per userID builds a person; for rows (5, A) and (5, B)
                    // the second is skipped, because the per-user query below already fetches both
                    // media.
                    bool cont = true;
				    foreach (HartmannPersonel hp in persons)
                    {
					if (us.UserID == hp.databaseID) cont = false;
				    }
                    if (!cont)continue;

                    List<int> mediums = new List<int>();
                    using (connection = new SqlConnection(connectionString))
                    {
                         // All medium ids linked to this one user.
                         mediums = connection.Query<int>("SELECT o.mediumID FROM tblUser as u, tblUserObject as uo, tblObject as o WHERE u.userID = uo.userID AND uo.objectID = o.objectID AND u.userID = @userId ORDER BY u.userID;", new { userId = us.UserID }, null, true, null, null).ToList();
  
                     }


                    List<AppObject> userKeys = new List<AppObject>();// ключи, привязанные в навигатор - выглядят справа внизу в карточке сотрудника(закладка сотрудники)

                    foreach (int medium in mediums) {


                        // A medium with no matching HartmannKey yields null, which is still added
                        // to userKeys; the ?. then makes the system lookup compare against null.
                        HartmannKey hkey = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.Collection.OfType<HartmannKey>().FirstOrDefault(x => x.MediumID == medium);

                        userKeys.Add(hkey);

                        // Adds the key's owning system once after its key; for keys K1 and K2 of
                        // system S the list ends as [K1, S, K2], since the Id check finds S
                        // already present at K2.
                        var dev = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.Collection.OfType<Hartmann>().FirstOrDefault(x => x.HartmannNb == hkey?.HartmannSystemNb);

                    bool cnt = true;
                    if (dev != null)
                    {
                        foreach (AppObject hpp in userKeys)
                        {
                            if (hpp != null && dev.Id == hpp.Id)
                                cnt = false;
                        }
                        if (cnt)
                            userKeys.Add(dev);
                    }
                    }


                    // The person gets this database's Id as deviceId, which is what
                    // HartmannPersonels and RemovePersonel filter on.
                    persons.Add(new HartmannPersonel(us.SurName, us.FirstName, this.Id, us.UserID, userKeys ));
                }

                // The database itself is logged connected before its systems are.
                AddLogAndSetDeviceState(LogType.Connected);

                // Every system in keySystems is marked connected and logged, then its keys are
                // loaded from history.
                foreach (Hartmann dev in keySystems) {
                    Kernel.Instance.SetState(dev, State.connected, true);

                    Kernel.Instance.AddLog(new DeviceLog(LogType.Connected, dev, dev.Name, dictionary.Instance["Connection has been made"], DateTime.Now));
                    setKeysInitialStates(dev);

                }

                // Merges the freshly built snapshot into the global persons list and saves it.
                getUsersFromDataBase();

            } catch (SqlException) {

                // Closes the last connection used, logs a lost connection only when the database
                // was connected before, drops each connected system and its keys, and returns
                // false.
                if (connection != null)
                if (connection.State != System.Data.ConnectionState.Closed)
                    connection.Close();
                if(IsConnected)
                    AddLogAndSetDeviceState(LogType.ConnectionLost);
                foreach (Hartmann dev in keySystems) {
                    if (dev.IsConnected) {
                        Kernel.Instance.SetState(dev, State.connected, false);

                        Kernel.Instance.AddLog(new DeviceLog(LogType.ConnectionLost, dev, dev.Name, dictionary.Instance["ConnectionLost"], DateTime.Now));
                        dev.setKeysConnStateToFalse();
                    }
                }
                return false;
            }

            // A new polling thread is started on every successful connect; it ends by itself once
            // IsConnected turns false.
            Thread hartmannDBThread = new Thread(() => checkDevicesConnection());
            hartmannDBThread.Start();

            // registerEvent contains no await, so this call runs to completion synchronously: it
            // sets the watermark to the current maximum historyID and subscribes to the first
            // notification before true is returned.
            registerEvent(true);
            return true;
        }


        /// <summary>
        /// Every 7 seconds while connected: discards broken-connection events older than 3 minutes
        /// 6 seconds, disconnects systems named in the remaining events, and reconnects
        /// disconnected systems that no remaining event names. An event stamped 10:00:00 is dropped
        /// on the first pass after 10:03:06, and its system is marked connected again on that same
        /// pass.
        /// </summary>
        private void checkDevicesConnection()
        {

            while (IsConnected) {  // если базу отключили выходим
                DateTime dtNow = DateTime.Now;
                List<EventHistory> brokenEvents;
                lock (communicationBrokenEvents) {

                // Walks backwards so RemoveAt does not shift entries that have not been checked
                // yet.
                for (int i = communicationBrokenEvents.Count - 1; i >= 0; i--) {
                                if (dtNow - communicationBrokenEvents[i].ActionTime > TimeSpan.FromMinutes(3) + TimeSpan.FromSeconds(6)) { 
                        communicationBrokenEvents.RemoveAt(i);
                    }
                }
                // Takes a copy inside the lock so the state updates below run without blocking
                // registerEvent from adding events.
                brokenEvents = communicationBrokenEvents.ToList();
                }

                foreach (Hartmann dev in keySystems) {
                    // Connected systems with no recent broken event need no action; only
                    // connected-but-broken and disconnected systems go on.
                    if (dev.IsConnected && !brokenEvents.Any(b => dev.DatabaseSystemID == b.HistorySystemID)) continue;
                    bool deviceConnected = true;
                    foreach (EventHistory sd in brokenEvents) {
                        if (dev.DatabaseSystemID == sd.HistorySystemID) {
                            deviceConnected = false;
                            if (dev.IsConnected) {
                                Kernel.Instance.SetState(dev, State.connected, false);
                                Kernel.Instance.AddLog(new DeviceLog(LogType.ConnectionLost, dev, dev.Name, dictionary.Instance["ConnectionLost"], DateTime.Now));
                                dev.setKeysConnStateToFalse();
                            }
                            break;
                        }
                    }
                    // Reached only by systems that were disconnected and have no recent broken
                    // event; their keys are reloaded from history as on connect.
                    if (deviceConnected) {
                        Kernel.Instance.SetState(dev, State.connected, true);
                        Kernel.Instance.AddLog(new DeviceLog(LogType.Connected, dev, dev.Name, dictionary.Instance["Connection has been made"], DateTime.Now));
                        setKeysInitialStates(dev);
                    }
                }

                Thread.Sleep(7 * 1000);  
            }

        }

        /// <summary>
        /// For each key of the device, marks it connected and reads the newest tblHistoryOrig row
        /// for that system and key number. One list of event codes marks the key present and checks
        /// authentication, a second marks it absent, and any other code or no row leaves on and
        /// notOn as they were.
        /// </summary>
        void setKeysInitialStates(Hartmann device)
        {
            try {
                foreach (HartmannKey key in device.keysList) { 

                    Kernel.Instance.SetState(key, State.connected, true);
                    // выбираем последнее событие для данного ключа
                    EventOrig[] events = { };
                    using (connection = new SqlConnection(connectionString))
                    {
                        events = connection.Query<EventOrig>("SELECT TOP 1 historyOrig, userID, eventID, actionTime, actionField, systemID FROM tblHistoryOrig WHERE systemID = @systemId AND actionField = @actionField ORDER BY historyOrig desc",
                        new { systemId = device.DatabaseSystemID, actionField = key.HartmannKeyNb }, null, true, null, null).ToArray();

                    }
               
                     // если ключ  меняли - устанавливаем состояние и присвоенного и забранного ключа
                    if (events.Length > 0 && (events[0].EventID == 17 || events[0].EventID == 27 || events[0].EventID == 9 || events[0].EventID == 10 || events[0].EventID == 11 || events[0].EventID == 12 || events[0].EventID == 13 || events[0].EventID == 15 || events[0].EventID == 21 || events[0].EventID == 23 || events[0].EventID == 25 || events[0].EventID == 26 || events[0].EventID == 28 || events[0].EventID == 30 || events[0].EventID == 31 || events[0].EventID == 40)) {

                        // The key is present, so on and notOn are set as a pair.
                        Kernel.Instance.SetState(key, State.on, true);
                        Kernel.Instance.SetState(key, State.notOn, false);
                        List<SystemUserID> userList = new List<SystemUserID>();
                        using (connection = new SqlConnection(connectionString))
                        {
                            // Users whose object carries the medium registered at this system and
                            // key field.
                            userList = connection.Query<SystemUserID>
                            ("SELECT uo.userID FROM tblUserObject as uo, tblObject as o WHERE uo.objectID = o.objectID AND o.mediumID = ( SELECT mediumID FROM tblSystemMedium where systemID = @systemId AND field = @field)",
                            new { systemId = events[0].SystemID, field = events[0].ActionField }, null, true, null, null).ToList();

                        }

                        // A user id of 0 is treated as authenticated without checking the list.
                        // Otherwise user 12 with linked users {7, 12} is authenticated, with {7}
                        // it is not, and with no linked users it is.
                        if (events[0].UserID != 0) {

                            bool authenticated = false;
                            foreach (SystemUserID su in userList) {
                                if (events[0].UserID == su.UserID) {
                                    authenticated = true;
                                    break;
                                }
                            }
                            if (userList.Count == 0) {    // если ключ не приписан ни одному юзеру
                                authenticated = true;
                            }

                            if (authenticated) {
                                Kernel.Instance.SetState(key, State.authenticated, true);
                            } else {
                                Kernel.Instance.SetState(key, State.authenticated, false);
                            }
                        } else {
                            Kernel.Instance.SetState(key, State.authenticated, true);
                        }
                        // если ключ  забирали  - изменяем состояние 
                    } else if (events.Length > 0 && (events[0].EventID == 18 || events[0].EventID == 6 || events[0].EventID == 7 || events[0].EventID == 16 || events[0].EventID == 20 || events[0].EventID == 22 || events[0].EventID == 24)) {

                        // The key is absent; its authenticated state is left as it was.
                        Kernel.Instance.SetState(key, State.on, false);
                        Kernel.Instance.SetState(key, State.notOn, true);

                    }

                }
            } catch (SqlException) {
                //if connectring then not make logs about losing connection 
                if(IsConnected)
                    AddLogAndSetDeviceState(LogType.ConnectionLost);
                // A SqlException stops the whole key loop, so keys after the failing one keep
                // their previous states; the database and each connected system are then marked
                // lost.
                foreach (Hartmann dev in keySystems) {
                    if (dev.IsConnected) {
                        Kernel.Instance.SetState(dev, State.connected, false);

                        Kernel.Instance.AddLog(new DeviceLog(LogType.ConnectionLost, dev, dev.Name, dictionary.Instance["ConnectionLost"], DateTime.Now));
                        dev.setKeysConnStateToFalse();
                    }
                }

            }
        }


        /// <summary>
        /// Public refresh that re-applies the snapshot from the last connect; it runs no new query,
        /// so database changes appear only after reconnecting.
        /// </summary>
        public Boolean updateAllUser()
        {

            if (IsConnected) {

                return getUsersFromDataBase();
            } else {
                return false;
            }
        }




        /// <summary>
        /// Adds snapshot persons missing from the global list by databaseID, then removes global
        /// entries of this device whose databaseID is not in the snapshot. The removal matches any
        /// HartmannPersonel with that databaseID, whatever its deviceId, and Save runs even when
        /// nothing changed.
        /// </summary>
        private Boolean getUsersFromDataBase()
        {

            if (IsConnected) {

                foreach (var person in persons)
                {
                    if(!SingletonBase<Persons, ManagerLoader<Persons>>.Instance.LPersons.Any(x => x is HartmannPersonel && (x as HartmannPersonel).databaseID == person.databaseID)){
                        SingletonBase<Persons, ManagerLoader<Persons>>.Instance.LPersons.Add(person);
                    }
                }
                foreach (var hartmannPerson in HartmannPersonels)
                {
                    if (!persons.Any(x => x.databaseID == hartmannPerson.databaseID))//если один из сотрудников был удален удалить
                    {
                        SingletonBase<Persons, ManagerLoader<Persons>>.Instance.LPersons.RemoveAll(x => x is HartmannPersonel && (x as HartmannPersonel).databaseID == hartmannPerson.databaseID);
                    }
                }
                SingletonBase<Persons, ManagerLoader<Persons>>.Instance.Save();
                return true;
            } else {
                return false;
            }

        }


        /// <summary>
        /// Reads history rows above the watermark, subscribes a new SqlDependency on that query,
        /// maps each row's ids to system and user ids, applies the state change and log for its
        /// event code, and finally advances the watermark.
        /// </summary>
        private async Task registerEvent(bool firstTimeAfterLaunch)
        {
            try
            {
                List<EventHistory> events = new List<EventHistory>();

                if (firstTimeAfterLaunch)                                      // если отчет первый за все время, контролируем объем памяти для истории. Записываем номер последней записи
                {
                    EventHistory[] eventsA;

                    using (connection = new SqlConnection(connectionString))
                    {
                        // All history rows are loaded only to find the largest id; an empty table
                        // gives 0.
                        eventsA = connection.Query<EventHistory>("SELECT historyID, historyUserID, eventID, actionTime FROM dbo.tblHistory", null, null, true, null, null).ToArray();
                    }


                    // With ids 3, 9 and 5 the watermark becomes 9, so rows written before the
                    // first connect are not turned into logs.
                    LastHistoryID = eventsA.Length > 0 ? eventsA.Max(x => x.HistoryID) : 0;
                }

                using (connection = new SqlConnection(connectionString))
                {
                    // The SqlDependency must be attached before the command runs; the server then
                    // reports once when this query's result changes.
                    using (command = new SqlCommand("SELECT [historyID], [historyUserID], [eventID], [actionTime], [actionField], [historySystemID]  FROM dbo.tblHistory WHERE historyID > @lastHistoryId", connection))
                    {
                        command.Parameters.AddWithValue("@lastHistoryId", LastHistoryID);
                        // Cleared so the SqlDependency created next supplies the only notification
                        // request on the command.
                        command.Notification = null;

                        SqlDependency dep = new SqlDependency(command);
                        dep.OnChange += dep_onchange;

                        // Opened explicitly because ExecuteReader, unlike the Dapper calls, needs
                        // an open connection.
                        connection.Open();
                        using (var reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                EventHistory sd = new EventHistory();
                                // The casts need exact column types: bigint for the two ids,
                                // smallint for eventID and actionField, and int for
                                // historySystemID.
                                sd.HistoryID = (long)reader["historyID"];
                                sd.HistoryUserID = (long)reader["historyUserID"];
                                sd.EventID = (short)reader["eventID"];
                                sd.ActionTime = (DateTime)reader["actionTime"];
                                sd.ActionField = (short)reader["actionField"];
                                sd.HistorySystemID = (int)reader["historySystemID"];
                                events.Add(sd);// запись в историю событий

                            }
                        }
                    }
                }

                // Rewrites both ids in place: HistorySystemID becomes the systemID from
                // tblHistorySystem and HistoryUserID the userID from tblHistoryUser, which are the
                // values compared with DatabaseSystemID and databaseID below.
                foreach (EventHistory eh in events)
                {
                    using (connection = new SqlConnection(connectionString))
                    {
                        eh.HistorySystemID = connection.Query<SystemsID>("SELECT systemID FROM dbo.tblHistorySystem WHERE historySystemID = @historySystemId", new { historySystemId = eh.HistorySystemID }, null, true, null, null).ToArray()[0].SystemID;

                    }

                    using (connection = new SqlConnection(connectionString))
                    {
                        // With several rows for one history user, the highest userID is taken.
                        eh.HistoryUserID = connection.Query<SystemUserID>("SELECT TOP 1 userID FROM dbo.tblHistoryUser WHERE historyUserID = @historyUserId ORDER BY userID desc", new { historyUserId = eh.HistoryUserID }, null, true, null, null).ToArray()[0].UserID;

                    }

                    // Placeholder with Id 0 and empty Name for branches that do not resolve a
                    // person.
                    HartmannPersonel person = new HartmannPersonel();
                    person.Id = 0;
                    person.Name = "";

                    if (eh.EventID == 38)   // нет связи устройства с системой
                    {
                        // Added under the lock for the polling thread, which keeps this system
                        // disconnected until 3 minutes 6 seconds after the event's ActionTime;
                        // here it is also marked notReady, and its keys are set disconnected.
                        lock (communicationBrokenEvents) communicationBrokenEvents.Add(eh);

                        foreach (Hartmann ds in keySystems) {
                            if (ds.DatabaseSystemID == eh.HistorySystemID && ds.IsConnected) {

                                    Kernel.Instance.SetState(ds, State.connected, false);
                                    Kernel.Instance.SetState(ds, State.notReady, true);
                                    Kernel.Instance.AddLog(new DeviceLog(LogType.ConnectionLost, ds, ds.Name, dictionary.Instance["ConnectionLost"], DateTime.Now));

                                    ds.setKeysConnStateToFalse();
                                }
                            }

                        continue;

                    }

                    if (eh.EventID == 1)         // открывали
                    {

                        // Each system whose DatabaseSystemID matches is marked open, and the
                        // operator is resolved by getPersonel for the log.
                        foreach (Hartmann ds in keySystems) {
                            if (ds.DatabaseSystemID == eh.HistorySystemID) {

                                Kernel.Instance.SetState(ds, State.open, true);
                                //  для выяснения имени пользователя извлекаем его id из истории;
                                person = getPersonel(eh.HistoryUserID);
                                Kernel.Instance.AddLog(new ACLog(LogType.Open, person.Id, person.Name, ds, ds.Name, dictionary.Instance["Door unlocked by operator"], DateTime.Now));

                            }
                        }

                        continue;
                    }

                    if (eh.EventID == 2)         // закрывали
                    {
                        foreach (Hartmann ds in keySystems) {
                            if (ds.DatabaseSystemID == eh.HistorySystemID) {

                                Kernel.Instance.SetState(ds, State.open, false);
                                //  для выяснения имени пользователя извлекаем его id из истории;
                                person = getPersonel(eh.HistoryUserID);
                                Kernel.Instance.AddLog(new ACLog(LogType.Close, person.Id, person.Name, ds, ds.Name, dictionary.Instance["Door locked by operator"], DateTime.Now));

                            }
                        }

                        continue;
                    }
                    //  EventID 17 - был выдан смарт-ключ. 18 - смарт-ключ забран. 21 - выспускка форсированным методом. 
                    //    26 - окно в шкафу закрыто форсированным методом. 30 - поисковый обход
                    if (eh.EventID == 27 || eh.EventID == 17 ||eh.EventID == 9 || eh.EventID == 10 || eh.EventID == 11 || eh.EventID == 12 || eh.EventID == 13 || eh.EventID == 15 || eh.EventID == 21 || eh.EventID == 23 || eh.EventID == 25 || eh.EventID == 26 || eh.EventID == 28 || eh.EventID == 30 || eh.EventID == 31 || eh.EventID == 40) {


                        // ActionField is a 1-based key position, so field 3 addresses keysList[2];
                        // that key's HartmannKeyNb is then used as the field in the user lookup.
                        foreach (Hartmann ds in keySystems) {
                            if (ds.DatabaseSystemID == eh.HistorySystemID) {

                                Kernel.Instance.SetState(ds.keysList[eh.ActionField - 1], State.on, true);
                                Kernel.Instance.SetState(ds.keysList[eh.ActionField - 1], State.notOn, false);
                                List<SystemUserID> userList = new List<SystemUserID>();
                                using (connection = new SqlConnection(connectionString))
                                {
                                    userList = connection.Query<SystemUserID>
                                    ("SELECT uo.userID FROM tblUserObject as uo, tblObject as o WHERE uo.objectID = o.objectID AND o.mediumID = ( SELECT mediumID FROM tblSystemMedium where systemID = @systemId AND field = @field)",
                                    new { systemId = eh.HistorySystemID, field = ds.keysList[eh.ActionField - 1].HartmannKeyNb }, null, true, null, null).ToList();
                                }

                                // Unlike setKeysInitialStates, a user id of 0 gets no special
                                // case: it counts as authenticated only if the key has no linked
                                // users or 0 is among them.
                                bool authenticated = false;
                                foreach (SystemUserID su in userList) {
                                    if (eh.HistoryUserID == su.UserID) {
                                        authenticated = true;
                                        break;
                                    }
                                }
                                if (userList.Count == 0) {    // если ключ не приписан ни одному юзеру
                                    authenticated = true;
                                }

                                // The authentication result selects the log type, KeyGivenOK or
                                // KeyGivenError, and both entries name the key rather than the
                                // system.
                                if (authenticated) {
                                    Kernel.Instance.SetState(ds.keysList[eh.ActionField - 1], State.authenticated, true);
                                    //  для выяснения имени пользователя извлекаем его id из истории;
                                    person = getPersonel(eh.HistoryUserID);
                                    Kernel.Instance.AddLog(new ACLog(LogType.KeyGivenOK, person.Id, person.Name, ds.keysList[eh.ActionField - 1], ds.keysList[eh.ActionField - 1].Name, dictionary.Instance["Key returned OK"], DateTime.Now));
                                } else {
                                    Kernel.Instance.SetState(ds.keysList[eh.ActionField - 1], State.authenticated, false);
                                    //  для выяснения имени пользователя извлекаем его id из истории;
                                    person = getPersonel(eh.HistoryUserID);
                                    Kernel.Instance.AddLog(new ACLog(LogType.KeyGivenError, person.Id, person.Name, ds.keysList[eh.ActionField - 1], ds.keysList[eh.ActionField - 1].Name, dictionary.Instance["Key returned to incorrect position"], DateTime.Now));
                                }

                            }
                        }

                        continue;
                    }

                    if (eh.EventID == 18 ||eh.EventID == 6 || eh.EventID == 7 || eh.EventID == 16 || eh.EventID == 20 || eh.EventID == 22 || eh.EventID == 24) {

                        foreach (Hartmann ds in keySystems) {
                            if (ds.DatabaseSystemID == eh.HistorySystemID) {

                                // The key goes absent and KeyTakenOK is logged; its authenticated
                                // state is not changed.
                                Kernel.Instance.SetState(ds.keysList[eh.ActionField - 1], State.on, false);
                                Kernel.Instance.SetState(ds.keysList[eh.ActionField - 1], State.notOn, true);
                                //  для выяснения имени пользователя извлекаем его id из истории;
                                person = getPersonel(eh.HistoryUserID);
                                Kernel.Instance.AddLog(new ACLog(LogType.KeyTakenOK, person.Id, person.Name, ds.keysList[eh.ActionField - 1], ds.keysList[eh.ActionField - 1].Name, dictionary.Instance["Key removed"], DateTime.Now));

                            }
                        }

                        continue;
                    }

                    if (eh.EventID == 33) {

                        foreach (Hartmann ds in keySystems) {
                            if (ds.DatabaseSystemID == eh.HistorySystemID) {
                                // Only a log entry; no state changes for this code.
                                Kernel.Instance.AddLog(new DeviceLog(LogType.AccessCodeNotValid, ds, ds.Name, dictionary.Instance["WrongLogon3Times"], DateTime.Now));
                            }
                        }

                        continue;
                    }

                    if (eh.EventID == 36) {

                        foreach (Hartmann ds in keySystems) {
                            if (ds.DatabaseSystemID == eh.HistorySystemID) {

                                // Sets openToLong, which the code-84 branch clears.
                                Kernel.Instance.SetState(ds, State.openToLong, true);
                                Kernel.Instance.AddLog(new DeviceLog(LogType.DoorOpenedToLong, ds, ds.Name, dictionary.Instance["DoorOpenToLong"], DateTime.Now));
                            }
                        }

                        continue;
                    }

                    // правильность определения кода не известна и не проверяется.
                    if (eh.EventID == 84) {
                        // Last branch, so it needs no continue; codes matched by no branch have no
                        // effect.
                        foreach (Hartmann ds in keySystems)
                        {
                            if (ds.DatabaseSystemID == eh.HistorySystemID)
                            {

                                // Clears openToLong and logs DoorClosed with an empty message.
                                Kernel.Instance.SetState(ds, State.openToLong, false);
                                Kernel.Instance.AddLog(new DeviceLog(LogType.DoorClosed, ds, ds.Name, "", DateTime.Now));
                            }
                        }
                    }
                }

                // The highest id read becomes the new watermark. An empty batch keeps the old value,
                // so the next notification reads again from the same point.
                int i = events.Count;
                if (i > 0) {
                    LastHistoryID = events.Max(x => x.HistoryID);
                }

                events.Clear();
            }
            catch (SqlException)
            {
                // The watermark is not advanced here, so the rows of this batch are read again by
                // the next registerEvent call.
                if (connection != null && connection.State != System.Data.ConnectionState.Closed)
                    connection.Close();
                if (IsConnected)
                    AddLogAndSetDeviceState(LogType.ConnectionLost);
                foreach (Hartmann dev in keySystems) {
                    if (dev.IsConnected) {
                        Kernel.Instance.SetState(dev, State.connected, false);

                        Kernel.Instance.AddLog(new DeviceLog(LogType.ConnectionLost, dev, dev.Name, dictionary.Instance["ConnectionLost"], DateTime.Now));
                        dev.setKeysConnStateToFalse();
                    }
                }
            }
        }

        /// <summary>
        /// Fires on any notification, because e is not inspected; the handler is removed and
        /// registerEvent builds a fresh SqlDependency, which keeps the chain of notifications
        /// going.
        /// </summary>
        void dep_onchange(Object sender, SqlNotificationEventArgs e)
        {
            SqlDependency dep = sender as SqlDependency;
            // Notices are only a one shot deal so remove the existing one so a new one can be added
            dep.OnChange -= dep_onchange;

            if (dep!=null) dep.OnChange -= dep_onchange;

            // Runs on the notification's thread and, having no awaits, finishes there before the
            // handler returns.
            registerEvent(false);
        }

        /// <summary>
        /// When disconnected, tries Connect. When connected and ifPermanentConnection is set,
        /// disconnects and drops every connected system and its keys, logging with the user name if
        /// CurrentUser is non-empty. When connected without that flag, nothing happens and false is
        /// returned.
        /// </summary>
        internal override bool  ConnectIfShoudBe() {
            bool result = false;
            if (!IsConnected)
            {
                result = Connect();

            } else if (ifPermanentConnection) {
                result = Disconnect();
                Kernel.Instance.SetState(this, State.connected, false);
			    // Each log entry carries this database object and its Name, one per system that
			    // was connected.
			    if (CurrentUser != null && CurrentUser != "") {
                    foreach (Hartmann ds in keySystems)
                    {
					if (ds.IsConnected)
                    {
						Kernel.Instance.SetState(ds, State.connected, false);
						Kernel.Instance.AddLog(new DeviceLog(
							LogType.PermanentlyDisconnected,
							this,Name,
							dictionary.Instance["Device was permanently disconnected by user:"] + "  " + CurrentUser, DateTime.Now));
						ds.setKeysConnStateToFalse();
					}

                    }

			    } else {
                    foreach (Hartmann ds in keySystems)
                    {
					if (ds.IsConnected)
                    {
						Kernel.Instance.SetState(ds, State.connected, false);
						Kernel.Instance.AddLog(new DeviceLog(
							LogType.PermanentlyDisconnected,
							this,
                            Name,
							dictionary.Instance["Device was permanently disconnected"], DateTime.Now));
						ds.setKeysConnStateToFalse();
					}

                    }
			    }

            }
            
            return result;
        }
        /// <summary>
        /// Builds keys numbered from 1 with consecutive medium ids: keysNb 3, firsMediumID 100 and
        /// deviceNr 2 give "Key1(2)" to "Key3(2)" with media 100, 101 and 102. A keysNb of 0 or
        /// less gives an empty result.
        /// </summary>
        public IEnumerable<AppObject> GenerateChildren(int keysNb, int firsMediumID, int deviceNr)
        {
            List<AppObject> devices = new List<AppObject>();

            for (int i = 1; i <= keysNb; i++) {

                devices.Add(new HartmannKey("Key"  + i.ToString() + "(" + deviceNr.ToString()+")", this.Id, i, firsMediumID - 1 + i, this));
               
            }

            return devices.ToArray();
        }

        /// <summary>
        /// Returns the first global HartmannPersonel with this databaseID, from any device;
        /// otherwise a new placeholder with Id 0 and empty Name that is not added to the list.
        /// </summary>
        public HartmannPersonel getPersonel(Int64 userID)
        {
            HartmannPersonel found = SingletonBase<Persons, ManagerLoader<Persons>>.Instance.LPersons.Where(person => person is HartmannPersonel && (person as HartmannPersonel).databaseID == userID).
                Select(person => person as HartmannPersonel).FirstOrDefault();
            if (found != null) return found;
            HartmannPersonel unknown = new HartmannPersonel();
            unknown.Id = 0;
            unknown.Name = "";
            return unknown;
        }
        // метод для очистки списка пользователей устройства
        public Boolean RemovePersonel( )
        {
            // Removes this device's persons from the global list and reports whether any were
            // removed; Save is not called here.
            return SingletonBase<Persons, ManagerLoader<Persons>>.Instance.LPersons.RemoveAll(x => x is HartmannPersonel && (x as HartmannPersonel).deviceId == this.Id)>0;
        }

    }
}
