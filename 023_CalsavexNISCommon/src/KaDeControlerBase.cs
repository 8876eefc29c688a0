/*
 * Talks to one KaDe access controller over TCP, keeps its door and detector objects in step with
 * database rows, and turns the alarm and event records it reads into logs and device states.
 * Connect pings the IP and reads the version over a short-lived connection. If the reported type
 * matches ControllerTypeDB, it refreshes child devices, sets the controller clock, and starts a
 * background thread that runs the overridable Ask. Card, door and output requests are only
 * enqueued on commandQueue; SendAllCommands later sends them one by one through SendAndReadAswer,
 * which serializes socket use on syncObj. Card results are combined across every sibling
 * controller under the same parent before the person database changes. The last alarm and event
 * seen are saved to per-controller files, so records already logged are skipped after a restart.
 */
using Logs;
using Logs.Enum;
using Calsavex.NIS.Common.Essential.Integrations.KaDe;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Threading;
using System.Xml.Serialization;
using Utilities;
using Utilities.ExtensionMethods;
using Utilities.StaticClasses;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Base for KaDe controller devices. Fields marked NonSerialized or XmlIgnore are rebuilt at
    /// run time rather than stored. Subclasses supply packet parsing, door numbering, state mapping
    /// and the Ask loop through the virtual members, which are empty or return null or 0 here.
    /// </summary>
    [Serializable]
    public class KaDeControlerBase : SystemElem
    {
        /// <summary>
        /// Database door rows; AddDoors matches each one to an existing door object by DoorNb, or
        /// creates a new object.
        /// </summary>
        [NonSerialized]
        [XmlIgnore]
        public List<DbDoor> LDbDoors = new List<DbDoor>();
        /// <summary>
        /// Database detector rows; AddDetectors matches them by DetectorNb and caps new ones at
        /// InputNb.
        /// </summary>
        [NonSerialized]
        [XmlIgnore]
        public List<DbDetector> LDbDetectors = new List<DbDetector>();
        /// <summary>
        /// Filled from the DbController in the constructor; the base methods here never read it.
        /// </summary>
        [NonSerialized]
        [XmlIgnore]
        public List<DbOutput> LDbOutputs = new List<DbOutput>();
        [NonSerialized]
        [XmlIgnore]
        public List<DbExInput> LDbExInputs = new List<DbExInput>();
        [NonSerialized]
        [XmlIgnore]
        public List<DbExOutput> LDbExOutptus = new List<DbExOutput>();

        /// <summary>
        /// Leaves IP, PortNb and the lists at their defaults; XML serialization needs a public
        /// parameterless constructor.
        /// </summary>
        public KaDeControlerBase()
        {
        }

        /// <summary>
        /// Cleared by SendingAddModifyCard after a card is queued; nothing in this class sets it
        /// back to true.
        /// </summary>
        [NonSerialized]
        [XmlIgnore]
        public bool ReadersAllowed;
        /// <summary>
        /// Result of the latest card command on this controller; a null answer counts as failure.
        /// ProcessSendingCardToController reads this flag on every sibling to decide whether all of
        /// them succeeded.
        /// </summary>
        [NonSerialized]
        [XmlIgnore]
        public bool SendCardOK;
        /// <summary>
        /// Set once this controller has processed a card command. It is never reset here, so after
        /// the first round it stays true for the allTried check.
        /// </summary>
        [NonSerialized]
        [XmlIgnore]
        public bool TryToSendCard;

        /// <summary>
        /// Created on demand by SendAndReadAswer and set back to null by
        /// CloseConnectionWithController, so a null value means the next send opens a new
        /// connection.
        /// </summary>
        [NonSerialized] [IgnoreDataMember]
        protected TcpClient tcpClient;
        [NonSerialized] [IgnoreDataMember]
        protected NetworkStream networkStream;
        /// <summary>
        /// Not serialized; Connect reaches it only through SyncRoot.
        /// </summary>
        [NonSerialized]
        private object syncRoot;
        internal byte cardOperation; //0 - delete, 1 - add, 2 - modify
        /// <summary>
        /// Holds the employee of the most recent card request. Each new request overwrites it, and
        /// SendAllCommands passes the current value with every command it dequeues.
        /// </summary>
        private int employeeCode;
        /// <summary>
        /// Card number of the most recent card request; it is overwritten the same way as
        /// employeeCode.
        /// </summary>
        private string cardNumber;
        /// <summary>
        /// Lets a failed ping be logged only once per outage; a successful Connect sets it back to
        /// true.
        /// </summary>
        [NonSerialized]
        protected bool evPing = true;
        /// <summary>
        /// Lets the "can't connect" log be written only once until the next successful Connect.
        /// </summary>
        protected bool evConnectionError = true;
        /// <summary>
        /// Lets the connection-lost log be written once; Connect sets it back to true after
        /// success.
        /// </summary>
        [NonSerialized]
        [XmlIgnore]
        public bool firstLostConnection = true;
        /// <summary>
        /// Cleared by Disconnect; this class never reads it.
        /// </summary>
        protected bool ask = true;
        /// <summary>
        /// Snapshot of this controller's doors, refreshed at the end of ActualiseDoors. GetDoor
        /// searches only this list, so doors added elsewhere are not found until the next refresh.
        /// </summary>
        [NonSerialized]
        [XmlIgnore]
        protected List<KaDeDoorBase> ListDoor = new List<KaDeDoorBase>();
        /// <summary>
        /// Guards SendAndReadAswer and ReadPacket so one request and its answer are never
        /// interleaved with another. C# lock is reentrant on the same thread, so ReadPacket can
        /// take it again inside SendAndReadAswer.
        /// </summary>
        [NonSerialized]
        protected object syncObj = new object();
        /// <summary>
        /// Set to true when a door or detector is renamed, a schedule changes, or a door is
        /// removed; it is never cleared here.
        /// </summary>
        protected bool devicesChanged;
        /// <summary>
        /// Cache behind LastEvent; while it is null, the getter loads the value from
        /// LastEventFileName.
        /// </summary>
        [NonSerialized]
        protected KaDeEventBase lastEvent;
        /// <summary>
        /// Cache behind LastAlarm; it is loaded from LastAlarmFileName on first read.
        /// </summary>
        [NonSerialized]
        protected KaDeAlarmBase lastAlarm;

        /// <summary>
        /// Thread-safe outbox of encoded commands. The request methods below only enqueue; nothing
        /// reaches the controller until SendAllCommands drains the queue.
        /// </summary>
        internal ConcurrentQueue<byte[]> commandQueue = new ConcurrentQueue<byte[]>();
        

        public string IP { get; set; }
        public string ControlerType { get; set; }
        public string Version { get; set; }
        public int DoorCount { get; set; }
        public bool DoorOneWay { get; set; }
        public int InputNb { get; set; }
        public int OutputNb { get; set; }
        /// <summary>
        /// Both parameterized constructors set this to 50000.
        /// </summary>
        public int PortNb { get; set; }
        /// <summary>
        /// Passed to GetEnterMonitoringMode in CheckIfCardSent.
        /// </summary>
        public virtual int Address { get; set; }
        /// <summary>
        /// GetVersionFromLAN converts this to a KaDeContTypeIP enum value and compares its name
        /// with the type the controller reports.
        /// </summary>
        public long ControllerTypeDB { get; set; }

        /// <summary>
        /// Port defaults to 50000; the database lists stay empty.
        /// </summary>
        public KaDeControlerBase(string name, string ip, long parentId)
            : base(name, parentId)
        {
            IP = ip;
            PortNb = 50000;
        }

        /// <summary>
        /// The five lists are taken by reference from dbCont, so later changes to dbCont's lists
        /// show here too. ContType becomes ControllerTypeDB, which Connect checks against the live
        /// controller.
        /// </summary>
        public KaDeControlerBase(DbController dbCont, long parentId, long ContType) : base(dbCont.Name, parentId)
        {
            IP = dbCont.IP;
            PortNb = 50000;
            LDbDoors = dbCont.LDbDoors;
            LDbDetectors = dbCont.LDbDetectors;
            LDbOutputs = dbCont.LDbOutptus;
            LDbExInputs = dbCont.LDbExInputs;
            LDbExOutptus = dbCont.LDbExOutputs;
            ControllerTypeDB = ContType;
        }

        /// <summary>
        /// Lock for Connect, kept separate from syncObj so a connection attempt and socket traffic
        /// use different locks.
        /// </summary>
        private object SyncRoot
        {
            get
            {
                return GenericStatic.EnsureObject(ref syncRoot);
            }
        }

        /// <summary>
        /// Holds SyncRoot for the whole attempt, so concurrent callers wait and then see
        /// IsConnected. Returns true only after the ping succeeds and the version check passes. A
        /// version mismatch or any exception calls OnCantConnect and returns false.
        /// </summary>
        public virtual bool Connect()
        {
            lock (SyncRoot)
            {
                if (IsConnected)
                {
                    return true;
                }

                if (CheckConnection())
                {
                    try
                    {
                        // This exchange closes its connection afterwards, so the clock command
                        // below opens a fresh socket.
                        if (GetVersionFromLAN())
                        {
                            Kernel.Instance.AddLog(new DeviceLog(LogType.connection, this, Name, Translation.dictionary.Instance["Connected"], DateTime.Now));
                            // The controller is marked connected before the devices are refreshed,
                            // and the refresh can still throw into the catch below.
                            Kernel.Instance.SetState(this, State.connected, true);

                            ActualiseDevices();

                            // Sent with closeConnection false, so the socket stays open after the
                            // clock is set.
                            SendAndReadAswer(KaDeProtocol.GetAdjustTime(0, DateTime.Now, Password), 2000, false);

                            // Starts a new Ask thread on each successful connection.
                            ReadAlarmsEventsAndStartAsking();

                            // Re-arms the once-per-outage logs for the next failure.
                            evPing = true;
                            evConnectionError = true;
                            firstLostConnection = true;

                            return true;
                        }
                        else
                        {
                            OnCantConnect();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions from the device refresh or from logging also land here and
                        // force a Disconnect.
                        LogsTools.AddLogToFile("KaDe Connect : " + Name + " " + ex.Message);
                        OnCantConnect();
                    }
                }
                else
                {
                    // A failed ping skips Disconnect entirely; it only writes the no-ping log
                    // once.
                    if (evPing)
                    {
                        Kernel.Instance.AddLog(new DeviceLog(LogType.noPingAnswer, this, Name, Translation.dictionary.Instance["No ping answer"] + ": " + IP, DateTime.Now));
                        evPing = false;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Reads and drops bytes only while some are already buffered; it never waits for more to
        /// arrive.
        /// </summary>
        protected void Clean(NetworkStream ns)
        {
            if (ns.DataAvailable)
            {
                while (ns.DataAvailable)
                {
                    ns.ReadByte();
                }
            }
        }

        /// <summary>
        /// Disconnect does nothing unless IsConnected, so this can safely follow a partial connect.
        /// The error log is written once until Connect succeeds.
        /// </summary>
        protected void OnCantConnect()
        {
            Disconnect();

            if (evConnectionError)
            {
                Kernel.Instance.AddLog(new DeviceLog(LogType.noPingAnswer, this, Name, Translation.dictionary.Instance["Can't connect to KaDe controler"] + ": " + IP, DateTime.Now));
                evConnectionError = false;
            }
        }

        /// <summary>
        /// Records the operation and card data for ProcessSendingCardToController, then queues the
        /// delete command for controller address 0.
        /// </summary>
        public void SendingDeleteCard(int employeeCode, string cardNumber)
        {
            cardOperation = 0;
            this.employeeCode = employeeCode;
            this.cardNumber = cardNumber;
            commandQueue.Enqueue(KaDeProtocol.DeleteCard(0, employeeCode, Password));
        }

        /// <summary>
        /// Throws FormatException or OverflowException if the employee id, card number or keypad
        /// code is not a valid number. Flags add 16 for PermitDismissSecurity and 1 when
        /// UsingEndDate is "1", so both together give 17. Without keypad waiting, the fixed
        /// 0xFFFFFF is sent as the keypad value.
        /// </summary>
        public void SendingAddModifyCard(CardParameters cardParams, byte operation)
        {
            cardOperation = operation;
            cardNumber = cardParams.CardNumber;
            Int32 employee_id = Int32.Parse(cardParams.EmployeeId);
            Int64 card_nb = Int64.Parse(cardParams.CardNumber);
            byte kaDeAcessGroup = (byte)cardParams.CardAccessGroupId;
            byte first_card_flag = cardParams.FirstCard ? (byte)1 : (byte)0;
            int keypad_password = cardParams.WaitForKeypad == "1" ? Int32.Parse(cardParams.KeypadCode) : 0xFFFFFF;
            byte flags = (byte)(((cardParams.PermitDismissSecurity) ? 16 : 0) + (cardParams.UsingEndDate == "1" ? 1 : 0));

            // Keeps the text before the first ':' and removes '-' and ' ', so "YYYY-MM-DD HH:mm"
            // becomes YYYYMMDDHH as an integer. With no ':', IndexOf returns -1 and Substring
            // throws. A result above Int32.MaxValue makes Parse throw.
            int index = cardParams.EndDate.IndexOf(":");
            Int32 validTimeEnd = Int32.Parse(cardParams.EndDate.Substring(0, index).Replace("-", "").Replace(" ", ""));

            commandQueue.Enqueue(KaDeProtocol.AddModifyCard(0, employee_id, card_nb, kaDeAcessGroup, first_card_flag, flags, validTimeEnd, keypad_password, Password));
            ReadersAllowed = false;
        }

        /// <summary>
        /// Only starts a background thread running Ask; the name says otherwise. Being a background
        /// thread, it does not keep the process alive.
        /// </summary>
        private void ReadAlarmsEventsAndStartAsking()
        {
            Thread t = new Thread(Ask);
            t.Name = "KaDe asker " + IP;
            t.IsBackground = true;
            t.Start();
        }

        /// <summary>
        /// Empty here; it is the body of the thread started after each successful connection.
        /// </summary>
        protected virtual void Ask()
        {
        }

        /// <summary>
        /// Sends queued commands one at a time, each with a 2000 ms wait for the answer. If
        /// TryDequeue loses a race, the loop simply checks again. Every answer goes to
        /// ProcessSendingCardToController, which ignores commands whose fifth byte is not 188.
        /// </summary>
        protected void SendAllCommands(bool closseConnection)
        {
            while (!commandQueue.IsEmpty)
            {
                byte[] cmd;
                if (commandQueue.TryDequeue(out cmd))
                {
                    byte[] ans = SendAndReadAswer(cmd, 2000, closseConnection);
                    ProcessSendingCardToController(cmd, ans, employeeCode, cardNumber);
                }
            }
            
        }

        /// <summary>
        /// Acts only on commands whose fifth byte is 188. An answer with 0 in its fifth byte logs
        /// the operation recorded in cardOperation. A null answer logs nothing, but asking is still
        /// turned back on. cont is cast with `as` to KaDeControllerConverterTCPIP, and a
        /// monitoring-mode command is queued on that controller's own queue.
        /// </summary>
        internal void CheckIfCardSent(byte[] answer, byte[] cmmnd, int employeeCode, string cardNb, AppObject cont)
        {
            if (cmmnd[4] == 188)
            {
                if (answer != null && answer[4] == 0)
                {
                    if (cardOperation == 1)
                        AddCardLog(cont.Id, LogType.cardAddedToController, "card added to contorller", cardNb);
                    if (cardOperation == 0)
                        AddCardLog(cont.Id, LogType.cardDeleteFromController, "card deleted from controller", cardNb);
                    if (cardOperation == 2)
                        AddCardLog(cont.Id, LogType.cardModifyOnController, "card modify on controller", cardNb);
                }
                if (!(cont as KaDeControllerConverterTCPIP).AllowAsk)
                {
                    (cont as KaDeControllerConverterTCPIP).AllowAsk = true;
                    (cont as KaDeControllerConverterTCPIP).commandQueue.Enqueue(KaDeProtocol.GetEnterMonitoringMode((cont as KaDeControllerConverterTCPIP).Address));
                }
            }
        }

        /// <summary>
        /// Updates the person database from cardOperation without checking any controller answer.
        /// Returns true when byte 4 is 188 and the parent KaDe exists, including when no person
        /// holds the card. A parent of another type makes the cast throw.
        /// </summary>
        internal bool PreSendModifyDatabase(byte[] cmnd, int employeeCode, string cardNb)
        {
            if (cmnd[4] == 188)
            {
                KaDe kade = (KaDe)AppObjects.Instance.GetAppObjectById(ParentId);

                if (kade != null)
                {
                    // Deleting removes the person record and saves Persons only if kade.DeleteCard
                    // reports success.
                    Person per = Persons.Instance.GetPersonByCard(ParentId, cardNb);

                    if (per != null)
                    {
                        if (cardOperation == 0)
                        {
                            if (kade.DeleteCard(per, employeeCode.ToString()))
                            {
                                AddCardLog(ParentId, LogType.cardDeleteFromController, Translation.dictionary.Instance["Card deleted"], cardNb);
                                Persons.Instance.RemovePerson(per);
                                Persons.Instance.Save();
                            }
                            else
                            {
                                AddCardLog(ParentId, LogType.cardDeleteFromControllerWithError, Translation.dictionary.Instance["Card cannot be deleted from database"], cardNb);
                            }
                        }
                        else if (cardOperation == 1)
                        {
                            AddCardLog(ParentId, LogType.cardAddedToController, Translation.dictionary.Instance["Card added"], cardNb);
                        }
                        else if (cardOperation == 2)
                            AddCardLog(ParentId, LogType.cardModifyOnController, Translation.dictionary.Instance["Card modified"], cardNb);
                    }

                    kade.ActualiseKaDeCards();
                    return true;
                }
                else
                    return false;
            }
            else
                return false;
        }

        /// <summary>
        /// Records this controller's outcome in SendCardOK and TryToSendCard, then reads the same
        /// flags on every controller sharing ParentId, including this one. The database changes
        /// only when this controller succeeded and every sibling's SendCardOK is true. For example,
        /// with three controllers where two succeed and the third fails, the third logs "cannot be
        /// sent"; once all three have tried, a "cannot … all controllers" log follows.
        /// </summary>
        internal void ProcessSendingCardToController(byte[] commandMsg, byte[] ans, int employeeCode, string cardNumber)
        {
            if (commandMsg[4] == 188)
            {
                SendCardOK = ans == null ? false : ans[4] == 0;
                TryToSendCard = true;

                KaDe kade = AppObjects.Instance.GetAppObjectById(ParentId) as KaDe;

                // Sibling flags are read as they stand; this class never resets them between card
                // requests.
                List<AppObject> lco = AppObjects.Instance.GetAppObjectsForParentId(ParentId).Where(c => c is KaDeControlerBase).ToList();

                bool allTried = true, allOK = true;

                foreach (AppObject cont in lco)
                {
                    if (!(cont as KaDeControlerBase).TryToSendCard)
                        allTried = false;
                    if (!(cont as KaDeControlerBase).SendCardOK)
                        allOK = false;
                }

                if (!SendCardOK)
                {
                    Kernel.Instance.AddLog(new DeviceLog(LogType.cardNotSentWithError, this, Name, Translation.dictionary.Instance["Card cannot be sent to controller"] + " : " + Name, DateTime.Now));
                }
                else if (allOK && kade != null)
                {
                    Person per = Persons.Instance.GetPersonByCard(ParentId, cardNumber);

                    if (per != null)
                    {
                        if (cardOperation == 0)
                        {
                            if (kade.DeleteCard(per, employeeCode.ToString()))
                            {
                                AddCardLog(ParentId, LogType.cardDeleteFromController, Translation.dictionary.Instance["Card deleted"], cardNumber);
                                Persons.Instance.RemovePerson(per);
                                Persons.Instance.Save();
                            }
                            else
                            {
                                AddCardLog(ParentId, LogType.cardDeleteFromControllerWithError, Translation.dictionary.Instance["Card cannot be deleted from database"], cardNumber);
                            }
                        }
                        else if (cardOperation == 1)
                        {
                            AddCardLog(ParentId, LogType.cardAddedToController, Translation.dictionary.Instance["Card added"], cardNumber);
                        }
                        else if (cardOperation == 2)
                            AddCardLog(ParentId, LogType.cardModifyOnController, Translation.dictionary.Instance["Card modified"], cardNumber);
                    }
                    kade.ActualiseKaDeCards();
                }

                // Reached on any controller whose call finds every sibling tried and at least one
                // failed, so more than one controller can write this log.
                if (allTried && !allOK)
                {
                    if (cardOperation == 1)
                        AddCardLog(ParentId, LogType.cardAddedToControllerWithError, Translation.dictionary.Instance["Card cannot be added to all controllers"], cardNumber);
                    else if (cardOperation == 2)
                        AddCardLog(ParentId, LogType.cardModifyOnControllerWithError, Translation.dictionary.Instance["Card cannot be modified on all controllers"], cardNumber);
                    else if (cardOperation == 0)
                        AddCardLog(ParentId, LogType.cardDeleteFromControllerWithError, Translation.dictionary.Instance["Card cannot be deleted from all controllers"], cardNumber);
                }
            }
        }

        /// <summary>
        /// Looks up the person by deviceId and card number. Without a match, it logs person id 0,
        /// an empty name and a default DateTime. If deviceId names no app object, nothing is
        /// logged.
        /// </summary>
        protected void AddCardLog(long deviceId, LogType logType, string descr, string cardNumber)
        {
            Person per = Persons.Instance.GetPersonByCard(deviceId, cardNumber);

            long personId = 0;
            string name = "";
            DateTime DateTimeForInsert = new DateTime();

            if (per != null)
            {
                personId = per.Id;
                name = per.Name;
                DateTimeForInsert = Persons.Instance.GetUpdateDateTime(per, cardNumber);
            }

            AppObject cont = AppObjects.Instance.GetAppObjectById(deviceId);

            if (cont != null)
            {
                ACLog log = new ACLog(logType, personId, name, cardNumber, DateTimeForInsert, cont, cont.Name, descr, DateTime.Now);
                Kernel.Instance.AddLog(log);
            }
        }

        /// <summary>
        /// Marks every door in ListDoor connected and not opened by the exit button. KaDeDoorD
        /// doors are set locked; all others have access granted cleared.
        /// </summary>
        protected void SetDoorDefaultState()
        {
            foreach (KaDeDoorBase door in ListDoor)
            {
                Kernel.Instance.SetState(door, State.connected, true);
                Kernel.Instance.SetState(door, State.openByExitButton, false);

                if (door is KaDeDoorD)
                {
                    Kernel.Instance.SetState(door, State.locked, true);
                }
                else
                    Kernel.Instance.SetState(door, State.accessGranted, false);
            }
        }

        /// <summary>
        /// Marks connected only detectors under the same parent whose ContId is this controller.
        /// </summary>
        protected void SetDetectorDefaultState()
        {
            foreach (KaDeDetectorBase detector in AppObjects.Instance.GetAppObjectsForParentId(ParentId).Where(d => d is KaDeDetectorBase && (d as KaDeDetectorBase).ContId == Id))
            {
                Kernel.Instance.SetState(detector, State.connected, true);
            }
        }

        protected void SetOutputDefaultState()
        {
            foreach (KaDeOutputD output in AppObjects.Instance.GetAllChildrenForLogicalParentOfType<KaDeOutputD>(Id))
            {
                Kernel.Instance.SetState(output, State.connected, true);
            }
        }

        /// <summary>
        /// Resyncs the controller clock when an event's time is more than 30 s off the local clock
        /// in either direction. For example, an event stamped 45 s ahead triggers a resync, while
        /// one 20 s behind does not. The adjust command keeps the connection open.
        /// </summary>
        protected void CheckIfNeedToSynchronizeTime(KaDeEventBase ev)
        {
            if (ev.EventTime < DateTime.Now.AddSeconds(-30) || DateTime.Now.AddSeconds(30) < ev.EventTime)
            {
                SendAndReadAswer(KaDeProtocol.GetAdjustTime(0, DateTime.Now, Password), 2000, false);
            }
        }

        /// <summary>
        /// Each database row is matched to an existing door by DoorNb. Missing doors are created,
        /// registered and sent to clients, while existing ones only take the new name. Doors with
        /// no matching row are not removed here; DeleteOldDoors handles removal by number range.
        /// </summary>
        protected void AddDoors()
        {
            List<KaDeDoorBase> LdoorOld = AppObjects.Instance.GetAllChildrenForLogicalParentOfType<KaDeDoorBase>(Id);

            foreach (DbDoor dbDoor in LDbDoors)
            {
                KaDeDoorBase door = null;
                if (LdoorOld != null && LdoorOld.Count > 0)
                {
                    door = LdoorOld.FirstOrDefault(d => d.DoorNb == dbDoor.DoorNb);
                }

                if (door == null)
                {
                    door = MakeDoor(dbDoor);

                    AppObjects.Instance.AddAppObject(door);
                    CommonSystem.SendNewDeviceToClients(door);
                }
                else
                {
                    if (door.Name != dbDoor.Name)
                        devicesChanged = true;

                    door.Name = dbDoor.Name;
                }
            }
        }

        /// <summary>
        /// Subclasses override this to build their own door type.
        /// </summary>
        protected virtual KaDeDoorBase MakeDoor(DbDoor dbDoor)
        {
            return new KaDeDoor(dbDoor.Name, dbDoor.DoorNb, Id, ParentId);
        }

        /// <summary>
        /// The order matters: doors are captured before AddDoors so DeleteOldDoors judges only
        /// doors that existed before, and ListDoor is read last so it includes new doors and
        /// excludes removed ones.
        /// </summary>
        protected void ActualiseDoors()
        {
            List<KaDeDoorBase> oldDoorList = new List<KaDeDoorBase>();
            GetDoors(ref oldDoorList);

            AddDoors();

            DeleteOldDoors(oldDoorList);

            GetDoors(ref ListDoor);
        }

        protected void GetDoors(ref List<KaDeDoorBase> doorList)
        {
            doorList = AppObjects.Instance.GetAllChildrenForLogicalParentOfType<KaDeDoorBase>(Id);
        }

        /// <summary>
        /// Keeps doors numbered 1 to DoorCount and removes the rest. For example, with DoorCount 2
        /// and doors 1, 2 and 4, door 4 is removed and devicesChanged is set. With DoorCount 0 or
        /// less, nothing is removed.
        /// </summary>
        protected void DeleteOldDoors(List<KaDeDoorBase> oldDoors)
        {
            if (DoorCount > 0)
            {
                List<AppObject> oldAOpp = new List<AppObject>();

                for (int i = 0; i < oldDoors.Count; i++)
                {
                    bool toDelete = true;
                    for (int j = 1; j <= DoorCount; j++)
                    {
                        if (oldDoors[i].DoorNb == j)
                        {
                            toDelete = false;
                            break;
                        }
                    }

                    if (toDelete)
                    {
                        devicesChanged = true;
                        oldAOpp.Add(oldDoors[i]);
                    }
                }

                if (oldAOpp != null && oldAOpp.Count > 0)
                {
                    AppObjects.Instance.RemoveAppObjects(oldAOpp);
                }
            }
        }

        protected virtual void AddOutputs()
        {
        }

        protected virtual void AddExInputs()
        {
        }

        protected virtual void AddExOutputs()
        {
        }

        /// <summary>
        /// dCount counts every database row, whether matched or not, so only rows at positions
        /// below InputNb can create detectors. With InputNb 4 and six rows, rows five and six never
        /// create one. Renaming and schedule updates are exclusive in one pass: if both differ,
        /// only the name is updated until the next refresh.
        /// </summary>
        protected void AddDetectors()
        {
            List<KaDeDetectorBase> detectorOld = AppObjects.Instance.GetAllChildrenForLogicalParentOfType<KaDeDetectorBase>(Id);

            int dCount = 0;
            foreach (DbDetector dbDetector in LDbDetectors)
            {
                KaDeDetectorBase detector = null;

                if (detectorOld != null && detectorOld.Count > 0)
                {
                    detector = detectorOld.FirstOrDefault(d => d.DetectorNb == dbDetector.DetectorNb);
                }

                if (detector == null)
                {
                    if (dCount < InputNb)
                    {
                        detector = MakeDetector(dbDetector);

                        AppObjects.Instance.AddAppObject(detector);
                        CommonSystem.SendNewDeviceToClients(detector);
                    }
                }
                else
                {
                    if (detector.Name != dbDetector.Name)
                    {
                        devicesChanged = true;
                        detector.Name = dbDetector.Name;
                    }
                    else if (detector.WeekScheduleDBId != dbDetector.WeekDbId)
                    {
                        devicesChanged = true;
                        detector.WeekScheduleDBId = dbDetector.WeekDbId;
                    }
                }

                dCount++;
            }
        }

        /// <summary>
        /// Subclasses override this to build their own detector type.
        /// </summary>
        protected virtual KaDeDetectorBase MakeDetector(DbDetector dbDetector)
        {
            return new KaDeDetector(dbDetector.Name, ParentId, Id, dbDetector.DetectorNb, dbDetector.WeekDbId);
        }

        protected void ActualiseDetectors()
        {
            AddDetectors();
        }

        /// <summary>
        /// Runs doors, detectors, outputs, extension inputs and extension outputs, then saves all
        /// app objects once. Connect calls this after each successful version check.
        /// </summary>
        public virtual void ActualiseDevices()
        {
            ActualiseDoors();
            ActualiseDetectors();
            AddOutputs();
            AddExInputs();
            AddExOutputs();

            AppObjects.Instance.Save();
        }

        /// <summary>
        /// Returns false on no answer or when the reported packet type's name differs from
        /// ControllerTypeDB's enum name. Version, type, one-way flag and output count are stored
        /// even on a mismatch. The exchange closes the socket afterwards.
        /// </summary>
        private bool GetVersionFromLAN()
        {
            byte[] ans = SendAndReadAswer(KaDeProtocol.GetControlerVersion(0), 2000, true);

            if (ans != null)
            {
                KaDeVersion version = new KaDeVersion(ans);

                if (version != null)
                {
                    Version = version.SoftwareVersion;
                    ControlerType = version.ContTypePacket.ToString();
                    DoorOneWay = version.DoorOneWay;
                    OutputNb = version.OutputNb;

                    // An undefined ControllerTypeDB value turns into its numeric string, which
                    // will not match any enum name.
                    if (ControlerType != ((StaticToolsProtocol.KaDeContTypeIP)Enum.ToObject(typeof(StaticToolsProtocol.KaDeContTypeIP), (long)ControllerTypeDB)).ToString())
                        return false;
                    else
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Fills type and counts from the stored type instead of the device. DoorCount comes from
        /// the number of database door rows, which DeleteOldDoors uses as the range of doors to
        /// keep.
        /// </summary>
        public virtual void GetVersionFromDB(long contType)
        {
            KaDeVersion version = new KaDeVersion(contType);

            if (version != null)
            {
                ControlerType = version.ContType.ToString();
                InputNb = version.InputNb;
                OutputNb = version.OutputNb;
                DoorCount = LDbDoors.Count;
            }
        }

        /// <summary>
        /// Opens the TCP connection on first use, writes msg and reads one framed answer. Any
        /// exception marks the controller disconnected and returns null. When closeConnection is
        /// true, the socket is closed in finally even after success, so the next call reconnects.
        /// </summary>
        protected byte[] SendAndReadAswer(byte[] msg, int readTimeout, bool closeConnection)
        {
            lock (syncObj)
            {
                byte[] ans = null;

                try
                {
                    if (tcpClient == null)
                    {
                        tcpClient = new TcpClient(IP, PortNb);
                        // This socket read timeout limits each blocking ReadByte once data has
                        // started; readTimeout only limits the wait for the first byte.
                        tcpClient.Client.ReceiveTimeout = 2000;
                    }

                    if (networkStream == null)
                    {
                        networkStream = tcpClient.GetStream();
                    }

                    // If the stream cannot be written, no answer is read and null is returned.
                    if (networkStream != null && networkStream.CanWrite)
                    {
                        networkStream.Write(msg, 0, msg.Length);

                        ans = ReadPacket(readTimeout);
                    }
                }
                catch (Exception)
                {
                    SetDisconnectedState();
                }
                finally
                {
                    if (closeConnection)
                        CloseConnectionWithController();
                }
                return ans;
            }
        }

        /// <summary>
        /// Closes and clears both objects so SendAndReadAswer builds new ones on the next call.
        /// </summary>
        protected virtual void CloseConnectionWithController()
        {
            if (networkStream != null)
            {
                networkStream.Close();
                networkStream = null;
            }
            if (tcpClient != null)
            {
                tcpClient.Close();
                tcpClient = null;
            }
        }

        /// <summary>
        /// Polls every 30 ms for the first byte, then reads until the frame end. Returns null on no
        /// data, end of stream or any exception, which is logged to file.
        /// </summary>
        protected byte[] ReadPacket(int timeout)
        {
            try
            {
                lock (syncObj)
                {
                    byte[] ans = null;

                    // With a timeout of 2000, c runs from 1 to 66 (66 × 30 = 1980 < 2000), so the
                    // wait is about 1980 ms before giving up.
                    for (int c = 1; networkStream != null && (!networkStream.DataAvailable && c * 30 < timeout); c++)
                    {
                        Thread.Sleep(30);
                    }

                    if (networkStream != null && networkStream.DataAvailable)
                    {

                        int rez = 0;
                        List<byte> ansList = new List<byte>();
                        // Reads one byte at a time until the buffer ends with 0x45 0x0D and holds
                        // at least three bytes; ReadByte returns -1 at end of stream, and then no
                        // answer is returned.
                        while (ansList.Count <= 2 || (ansList[ansList.Count - 2] != 0x45 || ansList[ansList.Count - 1] != 0x0D))
                        {
                            if (networkStream != null)
                            {
                                rez = networkStream.ReadByte();
                                if (rez != -1)
                                {
                                    ansList.Add((byte)rez);
                                }
                                else
                                {
                                    return null;
                                }
                            }
                        }

                        ans = ansList.ToArray();
                    }

                    return ans;
                }
            }
            catch (Exception ex)
            {
                LogsTools.AddLogToFile("KaDeControler.ReadPacket: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// One ICMP ping with a 1000 ms timeout; any exception, such as an unresolvable IP, counts
        /// as offline.
        /// </summary>
        protected bool CheckConnection()
        {
            bool isOnline = false;
            try
            {
                System.Net.NetworkInformation.Ping p = new System.Net.NetworkInformation.Ping();
                System.Net.NetworkInformation.PingReply reply = p.Send(IP, 1000);
                if (reply.Status == System.Net.NetworkInformation.IPStatus.Success)
                {
                    isOnline = true;
                }
            }
            catch
            { }

            return isOnline;
        }

        /// <summary>
        /// Disconnects and logs the loss once until Connect succeeds again.
        /// </summary>
        public void SetDisconnectedState()
        {
            Disconnect();
            if (firstLostConnection)
            {
                var log = new DeviceLog(LogType.disconnection, this, Name, Translation.dictionary.Instance["ConnectionLost"], DateTime.Now);

                Kernel.Instance.AddLog(log);
                firstLostConnection = false;
            }
        }

        /// <summary>
        /// Acts only while IsConnected. It closes the socket, then marks this controller and every
        /// logical child disconnected.
        /// </summary>
        public virtual void Disconnect()
        {
            if (IsConnected)
            {
                ask = false;

                CloseConnectionWithController();
                Kernel.Instance.SetState(this, State.connected, false);
                SetDisconnectedStateForAllDependent();
            }
        }

        /// <summary>
        /// Children are found by logical parent, the same relation AddDoors and the output lookups
        /// use.
        /// </summary>
        protected void SetDisconnectedStateForAllDependent()
        {
            List<AppObject> lo = AppObjects.Instance.GetAllChildrenForLogicalParent(Id);

            if (lo != null && lo.Count > 0)
            {
                foreach (AppObject ao in lo)
                {
                    Kernel.Instance.SetState(ao, State.connected, false);
                }
            }
        }

        /// <summary>
        /// Reads the parent KaDe's decrypted password as hex through HexToDec. A missing parent, an
        /// empty password or any exception gives 0xFFFF instead.
        /// </summary>
        public int Password
        {
            get
            {
                try
                {
                    int password = 0xFFFF;
                    KaDe kade = AppObjects.Instance.GetAppObjectById(ParentId) as KaDe;
                    if (kade != null && kade.DecryptedPassword != "")
                    {
                        password = kade.DecryptedPassword.HexToDec();
                    }

                    return password;
                }
                catch (Exception ex)
                {
                    LogsTools.AddLogToFile("KaDeControler.Password : " + ex.Message);
                    return 0xFFFF;
                }
            }
        }

        /// <summary>
        /// Alarms are read before events, and each reader pages through the controller on its own
        /// connections; the 50 ms pause follows both.
        /// </summary>
        protected void ReadAlarmsAndEvents()
        {
            List<Log> currentLogs = new List<Log>();

            ReadAlarms(currentLogs);
            ReadEvents(currentLogs);

            foreach (Log log in currentLogs)
            {
                Kernel.Instance.AddLog(log);
            }

            Thread.Sleep(50);
        }

        /// <summary>
        /// Returns null in this class.
        /// </summary>
        protected virtual Log GetNewEventOrAlarm(bool saveLatest = true)
        {
            return null;
        }

        /// <summary>
        /// Keeps asking while a page returns exactly 10 alarms, which means more may follow. A bad
        /// CRC or missing answer disconnects and ends the paging.
        /// </summary>
        private void ReadAlarms(List<Log> currentEvents)
        {
            List<KaDeAlarmBase> ALev = new List<KaDeAlarmBase>();
            List<KaDeAlarmBase> evList = new List<KaDeAlarmBase>();

            // evId is passed by reference to every page, so the parser can continue numbering
            // across pages.
            int evId = 1;
            do
            {
                // Each page opens and closes its own connection and allows 4000 ms for the answer.
                byte[] ansBuf = SendAndReadAswer(KaDeProtocol.GetAlarmQuestion(0, Password), 4000, true);

                if (ansBuf != null && StaticToolsProtocol.EventCheckCRC(ansBuf))
                {
                    evList = GetAlarmsFromPacket(ansBuf, ref evId);
                    ALev.AddRange(evList);
                }
                else
                {
                    // Clearing evList ends the paging loop; alarms already gathered are still
                    // passed to AddNewAlarms.
                    Disconnect();
                    evList.Clear();
                }

                Thread.Sleep(50);
            }
            while (evList.Count == 10);

            AddNewAlarms(ALev);
        }

        protected virtual List<KaDeAlarmBase> GetAlarmsFromPacket(byte[] ansBuf, ref int evId)
        {
            return new List<KaDeAlarmBase>();
        }

        /// <summary>
        /// Sorting oldest first lets LastAlarm move forward in time, so each later alarm is
        /// compared against the one just logged. Each accepted alarm is written to
        /// LastAlarmFileName through the setter.
        /// </summary>
        public void AddNewAlarms(List<KaDeAlarmBase> evList)
        {
            evList.Sort((x, y) => DateTime.Compare(x.EventTime, y.EventTime));

            foreach (KaDeAlarmBase ev in evList)
            {
                if (IsNewAlarm(ev))
                {
                    LastAlarm = ev;
                    Kernel.Instance.AddLog(GetAlarm(ev));
                }
            }
        }

        /// <summary>
        /// Input alarms go to GetInputLog. Any other alarm needs a door at its position, where door
        /// mode is not considered; without one, null is returned and no state changes.
        /// </summary>
        public Log GetAlarm(KaDeAlarmBase alarm)
        {
            Log log = null;
            if (alarm.AlarmType == (int)StaticToolsProtocol.KaDeAlarmType.alarmInput || alarm.AlarmType == (int)StaticToolsProtocol.KaDeAlarmType.alarmInputEx)
            {
                log = GetInputLog(alarm, (StaticToolsProtocol.KaDeAlarmType)alarm.AlarmType);
            }
            else
            {
                KaDeDoorBase door = GetDoor(alarm.AlarmPosition, false);
                if (door != null)
                {
                    log = SetLogFromAlarmEvent(alarm, door);
                    SetStateFromEvent(alarm, door);
                }
                else
                {
                    log = null;
                }
            }

            return log;
        }

        protected virtual Log SetLogFromAlarmEvent(KaDeAlarmBase alarm, KaDeDoorBase door)
        {
            return null;
        }

        /// <summary>
        /// Positions 1 to 4 map to the same detector number, and any other position leaves 0.
        /// Returns null when the detector is found but not armed; only its open state changes then.
        /// </summary>
        protected Log GetInputLog(KaDeAlarmBase alarm, StaticToolsProtocol.KaDeAlarmType at)
        {
            Log log = null;

            int detector_nb = 0;
            switch (alarm.AlarmPosition)
            {
                case 1:
                    detector_nb = 1;
                    break;
                case 2:
                    detector_nb = 2;
                    break;
                case 3:
                    detector_nb = 3;
                    break;
                case 4:
                    detector_nb = 4;
                    break;
            }

            KaDeDetectorBase detector = null;
            if (at == StaticToolsProtocol.KaDeAlarmType.alarmInput)
            {
                // Plain input alarms look for detectors and extension alarms for
                // KaDeExtensionInputD, both limited to this controller's ContId under the same
                // parent.
                detector = AppObjects.Instance.GetAppObjectsForParentId(ParentId).FirstOrDefault(ob => ob is KaDeDetectorBase && ((KaDeDetectorBase)ob).ContId == Id && ((KaDeDetectorBase)ob).DetectorNb == detector_nb) as KaDeDetectorBase;
            }
            else if (at == StaticToolsProtocol.KaDeAlarmType.alarmInputEx)
            {
                detector = AppObjects.Instance.GetAppObjectsForParentId(ParentId).FirstOrDefault(ob => ob is KaDeExtensionInputD && ((KaDeExtensionInputD)ob).ContId == Id && ((KaDeExtensionInputD)ob).DetectorNb == detector_nb) as KaDeDetectorBase;
            }

            if (detector != null)
            {
                bool state = alarm.AlarmState;
                if (detector.HasActive(State.armed))
                {
                    // When armed, the alarm state follows the alarm's state, and alarmProgram is
                    // also set when it turns on.
                    Kernel.Instance.SetState(detector, State.alarm, state);
                    LogType logType = LogType.alarmInputRemove;

                    if (state)
                    {
                        Kernel.Instance.SetState(detector, State.alarmProgram, state);
                        logType = LogType.alarmInput;

                        log = new Alarm(logType, detector, detector.Name, Log.GetTypeDescription(logType), alarm.EventTime);
                    }
                    else
                    {
                        log = new DeviceLog(logType, detector, detector.Name, Log.GetTypeDescription(logType), alarm.EventTime);
                    }
                }
                else
                {
                    Kernel.Instance.SetState(detector, State.open, state);
                }
            }
            else
            {
                // With no matching detector, the log is written against the controller itself with
                // the position number.
                log = new DeviceLog(LogType.input, this, Name, Translation.dictionary.Instance["open"] + " " + detector_nb, alarm.EventTime);
            }

            return log;
        }

        /// <summary>
        /// An alarm is new when strictly later than LastAlarm, or at the same time but with a
        /// different card, position or type. For example, two alarms in the same second differing
        /// only by position both count as new, while an older alarm is dropped.
        /// </summary>
        protected bool IsNewAlarm(KaDeAlarmBase alarm)
        {
            bool rez = false;
            if (alarm.EventTime > LastAlarm.EventTime)
            {
                rez = true;
            }
            else if (alarm.EventTime == LastAlarm.EventTime)
            {
                if (alarm.CardNb != LastAlarm.CardNb || alarm.AlarmPosition != LastAlarm.AlarmPosition || alarm.AlarmType != LastAlarm.AlarmType)
                {
                    rez = true;
                }
            }
            return rez;
        }

        /// <summary>
        /// Pages events exactly like ReadAlarms, 10 per full page, with a 4000 ms wait. Any bad or
        /// missing answer disconnects and ends paging.
        /// </summary>
        private void ReadEvents(List<Log> currentLogs)
        {
            List<KaDeEventBase> ALev = new List<KaDeEventBase>();
            List<KaDeEventBase> evList = new List<KaDeEventBase>();

            int evId = 1;
            do
            {
                byte[] ansBuf = SendAndReadAswer(KaDeProtocol.GetEventQuestion(0, Password), 4000, true);

                if (ansBuf != null && StaticToolsProtocol.EventCheckCRC(ansBuf))
                {
                    evList = GetEventsFromPacket(ansBuf, ref evId);
                    ALev.AddRange(evList);
                }
                else
                {
                    Disconnect();
                    evList.Clear();
                }

                Thread.Sleep(50);
            }
            while (evList.Count == 10);

            AddNewEvents(ALev);
        }

        protected virtual List<KaDeEventBase> GetEventsFromPacket(byte[] answer, ref int evId)
        {
            return new List<KaDeEventBase>();
        }

        /// <summary>
        /// Events whose AppType is none are skipped entirely and do not advance LastEvent. Each
        /// accepted event is saved through the LastEvent setter.
        /// </summary>
        public void AddNewEvents(List<KaDeEventBase> evList)
        {
            evList.Sort((x, y) => DateTime.Compare(x.EventTime, y.EventTime));

            foreach (KaDeEventBase ev in evList)
            {
                if (IsNewEvent(ev))
                {
                    if (ev.AppType != LogType.none)
                    {
                        LastEvent = ev;
                        Kernel.Instance.AddLog(GetEvent(ev));
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same rule as IsNewAlarm but compares card, position and KaDe event type against
        /// LastEvent.
        /// </summary>
        protected bool IsNewEvent(KaDeEventBase ev)
        {
            bool rez = false;
            if (ev.EventTime > LastEvent.EventTime)
            {
                rez = true;
            }
            else if (ev.EventTime == LastEvent.EventTime)
            {
                if (ev.CardNb != LastEvent.CardNb || ev.EventPosition != LastEvent.EventPosition || ev.GetKaDeType != LastEvent.GetKaDeType)
                {
                    rez = true;
                }
            }
            return rez;
        }

        /// <summary>
        /// Output and extension-output events update their output state first and look up the door
        /// without door mode. Any event with a matching door updates the door state, even when its
        /// type produces no log. Without a door, null is returned.
        /// </summary>
        public Log GetEvent(KaDeEventBase ev)
        {
            Log log = null;

            bool considerDoorMode = true;
            if (ev.eventType == (int)StaticToolsProtocol.KaDeEventType.Output)
            {
                SetOutputStateFromEvent(ev);
                considerDoorMode = false;
            }

            if (ev.eventType == (int)StaticToolsProtocol.KaDeEventType.ExOutput)
            {
                SetExOutputStateFromEvent(ev);
                considerDoorMode = false;
            }

            KaDeDoorBase door = GetDoor(ev.EventPosition, considerDoorMode);
            if (door != null)
            {
                switch (ev.GetKaDeType)
                {
                    case StaticToolsProtocol.KaDeEventType.cardIsAntipassback:
                    case StaticToolsProtocol.KaDeEventType.illegalCard:
                    case StaticToolsProtocol.KaDeEventType.legalCard:
                        log = GetACLog(ev, door);
                        break;
                    case StaticToolsProtocol.KaDeEventType.openByPassword:
                    case StaticToolsProtocol.KaDeEventType.illegalPassword:
                        log = GetDeviceLog(ev, door);
                        break;
                    case StaticToolsProtocol.KaDeEventType.openByExitButton:
                        log = GetDeviceLog(ev, door);
                        break;
                    case StaticToolsProtocol.KaDeEventType.openByThreatenCode:
                        log = GetAlarm(ev, door);
                        break;
                    default:
                        break;
                }

                SetStateFromEvent(ev, door);
            }

            return log;
        }

        protected virtual void SetOutputStateFromEvent(KaDeEventBase ev)
        {
        }

        protected virtual void SetExOutputStateFromEvent(KaDeEventBase ev)
        {
        }

        /// <summary>
        /// Builds a DeviceLog against the door; returns null when the door is null.
        /// </summary>
        private Log GetDeviceLog(KaDeEventBase ev, KaDeDoorBase ob)
        {
            if (ob != null)
                return new DeviceLog(ev.AppType, ob, ob.Name, ev.Description, ev.EventTime);
            else
                return null;
        }

        /// <summary>
        /// Builds an Alarm against the door; returns null when the door is null.
        /// </summary>
        private Log GetAlarm(KaDeEventBase ev, KaDeDoorBase ob)
        {
            if (ob != null)
                return new Alarm(ev.AppType, ob, ob.Name, ev.Description, ev.EventTime);
            else
                return null;
        }

        /// <summary>
        /// When no person holds the card under this parent, returns an access log with person id 0,
        /// an empty name and a default insert time. A known person adds name, id and the card's
        /// update time. notListedACCard events then get the "Invalid card" description.
        /// </summary>
        protected Log GetACLog(KaDeEventBase ev, KaDeDoorBase door)
        {
            Person person = Persons.Instance.GetPersonByCard(ParentId, ev.CardNb.ToString());

            if (person == null)
            {
                //if card does not exist, get card from database, as it can be not linked to person anymore
                ACCard ac = new ACCard() { ACId = ev.CardNb };
                ac.Name = ev.CardNb.ToString();
                ac.CardNb = ev.CardNb.ToString();
                ac.ACParentId = ParentId;
                person = Persons.Instance.GetPersonByCard(ac);

                if (door == null)
                {
                    return null;
                }
                else
                {
                    return new ACLog(ev.AppType, 0, string.Empty, ev.CardNb.ToString(), new DateTime(), door, door.Name, ev.Description, ev.EventTime);
                }
            }

            DateTime dateTimeForInsert = Persons.Instance.GetUpdateDateTime(person, ev.CardNb.ToString());

            if (door == null)
            {
                return null;
            }
            else
            {
                string name;
                long personId;
                string description = ev.Description;

                if (person != null)
                {
                    name = person.Name;
                    personId = person.Id;

                    if (ev.AppType == LogType.notListedACCard)
                    {
                        description = Translation.dictionary.Instance["Access denied - Invalid card"];
                    }
                }
                else
                {
                    name = string.Empty;
                    personId = 0;
                }

                return new ACLog(ev.AppType, personId, name, ev.CardNb.ToString(), dateTimeForInsert, door, door.Name, description, ev.EventTime);
            }
        }

        /// <summary>
        /// Maps the raw position through GetDoorNumber and searches ListDoor. The base
        /// GetDoorNumber returns 0, so only a door numbered 0 would match here.
        /// </summary>
        protected KaDeDoorBase GetDoor(int p, bool considerDoorMode)
        {
            var doorNb = GetDoorNumber(p, considerDoorMode);

            return ListDoor.FirstOrDefault(x => x.DoorNb == doorNb);
        }

        /// <summary>
        /// Returns 0 here; subclasses map event and alarm positions to door numbers.
        /// </summary>
        protected virtual int GetDoorNumber(int p, bool considerDoorMode)
        {
            return 0;
        }

        protected virtual void SetStateFromEvent(KaDeEventBase ev, KaDeDoorBase door)
        {
        }

        protected virtual void SetStateFromEvent(KaDeAlarmBase ev, KaDeDoorBase door)
        {
        }

        protected virtual void SetStateFromEvent(KaDeAlarmBase alarm)
        {
        }

        /// <summary>
        /// Queues the command with the literal 0xFFFF in the place where the door commands pass
        /// Password.
        /// </summary>
        internal virtual void ToggleExtensionRelayON(int relayNb)
        {
            commandQueue.Enqueue(KaDeProtocol.GetToogleExtensionOutputOn(relayNb, 0, 0xFFFF));
        }

        internal virtual void ToggleExtensionRelayOFF(int relayNb)
        {
            commandQueue.Enqueue(KaDeProtocol.GetToogleExtensionOutputOff(relayNb, 0, 0xFFFF));
        }

        /// <summary>
        /// The configuration directory, then "KaDeIdx" and the Id with no separator or extension;
        /// Id 12 gives "KaDeIdx12".
        /// </summary>
        protected string LastEventFileName
        {
            get
            {
                return Loader.ConfigurationDirectory + "KaDeIdx" + Id;
            }
        }

        /// <summary>
        /// Loads from file on first read, or falls back to a new KaDeEventBase when the file is
        /// missing or loads as null. The setter ignores null and saves the file on every
        /// assignment.
        /// </summary>
        [XmlIgnore]
        public KaDeEventBase LastEvent
        {
            get
            {
                if (lastEvent == null)
                {
                    if (System.IO.File.Exists(LastEventFileName))
                    {
                        lastEvent = Loader.Load<KaDeEventBase>(LastEventFileName);
                    }
                    if (lastEvent == null)
                    {
                        lastEvent = new KaDeEventBase();
                    }
                }

                return lastEvent;
            }
            set
            {
                if (value != null)
                {
                    lastEvent = value;
                    Loader.Save<KaDeEventBase>(LastEventFileName, lastEvent, null);
                }
            }
        }

        protected string LastAlarmFileName
        {
            get
            {
                return Loader.ConfigurationDirectory + "KaDeAlarmIdx" + Id;
            }
        }

        /// <summary>
        /// Unlike LastEvent, the setter also accepts and saves null. The next read then reloads
        /// from the file, or creates a new KaDeAlarmBase.
        /// </summary>
        [XmlIgnore]
        public KaDeAlarmBase LastAlarm
        {
            get
            {
                if (lastAlarm == null)
                {
                    if (System.IO.File.Exists(LastAlarmFileName))
                    {
                        lastAlarm = Loader.Load<KaDeAlarmBase>(LastAlarmFileName);
                    }
                    if (lastAlarm == null)
                    {
                        lastAlarm = new KaDeAlarmBase();
                    }
                }

                return lastAlarm;
            }
            set
            {
                lastAlarm = value;
                Loader.Save<KaDeAlarmBase>(LastAlarmFileName, lastAlarm, null);
            }
        }

        /// <summary>
        /// Adds the five controller-level log types to those of the base class.
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                List<LogType> lt = new List<LogType>{
                    LogType.disconnection,
                    LogType.noPingAnswer,
                    LogType.cardNotSentWithError,
                    LogType.alarmInput,
                    LogType.alarmInputRemove,
                    };
                lt.AddRange(base.PossibleLogTypes);
                return lt;
            }
        }

        /// <summary>
        /// Queued for controller address 0 with the current Password; it is sent only when
        /// SendAllCommands next runs.
        /// </summary>
        internal virtual void ForceUnlock(int doorNb)
        {
            commandQueue.Enqueue(KaDeProtocol.GetForceOpenDoor(0, doorNb, Password));
        }

        internal virtual void ForceLock(int doorNb)
        {
            commandQueue.Enqueue(KaDeProtocol.GetForceCloseDoor(0, doorNb, Password));
        }

        /// <summary>
        /// Queues a door-open command; as with the other door commands, it waits for
        /// SendAllCommands.
        /// </summary>
        internal virtual void UnlockTemp(int doorNb)
        {
            commandQueue.Enqueue(KaDeProtocol.GetOpenDoor(0, doorNb, Password));
        }

        internal virtual void ResetToNormal(int doorNb)
        {
            commandQueue.Enqueue(KaDeProtocol.GetForceRecoverDoor(0, doorNb, Password));
        }

        /// <summary>
        /// Uses output number outputNb, address 0 and the literal 0xFFFF, as the extension relay
        /// commands do.
        /// </summary>
        internal virtual void ToggleOnOutput(int outputNb)
        {
            commandQueue.Enqueue(KaDeProtocol.GetToggleOutputOn(outputNb, 0, 0xFFFF));
        }

        internal virtual void ToggleOffOutput(int outputNb)
        {
            commandQueue.Enqueue(KaDeProtocol.GetToggleOutputOff(outputNb, 0, 0xFFFF));
        }
    }
}
