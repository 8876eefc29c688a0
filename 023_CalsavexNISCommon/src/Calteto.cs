/*
 * Integrates one remote access-control server with the local device tree, tracking connection
 * state, mirroring the server's configuration and forwarding door and user commands. ForceConnect
 * builds a fresh CaltetoServer, subscribes to its events and, if connecting succeeds, creates the
 * status, user and log helpers. Later calls rely on those helpers, so they should follow a
 * successful connect. Configuration and door-status events drive GetConfiguration and user
 * synchronisation, gated by the firstConnection, firstUpdate and firstDoorList flags. Child groups
 * for doors, rooms, suites, lockers, zones, locations and functions live in the shared AppObjects
 * store under this object's Id and are created on first request.
 */
using Calsavex.NIS.Common;
using Calteto;
using Calteto.Elements;
using Calteto.Events;
using Calteto.CaltetoDB;
using Calteto.CaltetoDB.Users;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Only the non-runtime fields are serialized: IP, Port, EncoderID, LastLogID and the
    /// firstConnection and firstUpdate flags. The server connection, the helpers, firstDoorList and
    /// the cached child flag are marked NonSerialized and are rebuilt after ForceConnect or on
    /// first use.
    /// </summary>
    [Serializable]
    public class Calteto : CommonSystem, IUpdateConfiguration, IPermission
    {
        #region fields
        /// <summary>
        /// Replaced with a new instance on every ForceConnect; the event handlers below are
        /// attached to each new instance.
        /// </summary>
        [NonSerialized]
        CaltetoServer caltetoServer;

        /// <summary>
        /// Stays null until the first successful connect, which is why
        /// SetAllChildrenConnectionState checks it before use.
        /// </summary>
        [NonSerialized]
        CaltetoStatusManager ssm;

        [NonSerialized]
        CaltetoUsersSynchronizer sus;

        [NonSerialized]
        CaltetoLogsManager slm;

        /// <summary>
        /// True from the parameterised constructor until the first configuration-changed event.
        /// While it is true, door status events are ignored and GetConfiguration skips comparing
        /// local doors with the server's list.
        /// </summary>
        bool firstConnection;
        /// <summary>
        /// Stays true until the first successful user synchronisation. It is passed to each new
        /// CaltetoServer and copied to the server once synchronisation succeeds.
        /// </summary>
        bool firstUpdate;

        /// <summary>
        /// Set again on every ForceConnect. While it is true, GetConfiguration reports the
        /// configuration as current without comparing counts.
        /// </summary>
        [NonSerialized]
        bool firstDoorList;

        /// <summary>
        /// Cache for HasChildrens; null means it has not been computed yet, including after
        /// deserialization.
        /// </summary>
        [NonSerialized]
        bool? hasChildrens;
        #endregion

        #region consructori
        /// <summary>
        /// Leaves firstConnection and firstUpdate false, unlike the constructor that takes
        /// connection details.
        /// </summary>
        public Calteto() : base() { }

        public Calteto(string name, string ip, int port, string encoderID) : base(name)
        {
            // Both flags start true so that a newly created integration first goes through the
            // initial configuration read and user synchronisation.
            this.firstConnection = firstUpdate = true;
            IP = ip;
            Port = port;
            EncoderID = encoderID;
        }
        #endregion

        #region proprieta'
        public string IP { get; set; }

        public int Port { get; set; }

        /// <summary>
        /// Set only by GetConfiguration, from CheckConfiguration or forced true while firstDoorList
        /// is set.
        /// </summary>
        [PropertyNotSettable]
        public bool IsConfigActual { get; set; }

        public string EncoderID { get; set; }

        /// <summary>
        /// Handed to each new CaltetoServer when ForceConnect runs.
        /// </summary>
        [PropertyNotSettable]
        public int LastLogID { get; set; }
        #endregion

        #region connect
        /// <summary>
        /// Returns true only if the server connection opens. The three handlers are attached before
        /// Connect, so events raised while connecting are already delivered. The status, user and
        /// log helpers are created only after a successful Connect. Any exception is written to the
        /// file log and reported as false.
        /// </summary>
        protected override bool ForceConnect()
        {
            firstDoorList = true;
            caltetoServer = new CaltetoServer(IP, Port, LastLogID, firstUpdate);
            caltetoServer.IsConfigurationChanged += OnConfigurationChanged;
            caltetoServer.IsDoorsStatusChanged += OnDoorStatusChanged;
            caltetoServer.IsChangedConnectedState += OnConnectionChanged;

            try
            {
                bool ret = caltetoServer.Connect();
                if (ret)
                {
                    ssm = new CaltetoStatusManager();
                    sus = new CaltetoUsersSynchronizer(Id, caltetoServer);
                    slm = new CaltetoLogsManager(this, caltetoServer);
                    AddLogAndSetDeviceState(Logs.Enum.LogType.CONNECTION);
                }

                return ret;
            }
            catch (Exception ex)
            {
                Utilities.LogsTools.AddLogToFile("Calteto.ForceConnect :" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Reacts only when the server reports that it is no longer connected; a change to
        /// connected does nothing here.
        /// </summary>
        void OnConnectionChanged(object sender, EventArgs e)
        {
            if (sender != null)
            {
                if (!caltetoServer.Connected)
                    SetIntegrationDisconnected();
            }
        }

        /// <summary>
        /// Asks the server to disconnect and then polls once a second until its Connected flag
        /// clears, so the call blocks until then. The connection handler is removed first, so
        /// marking the integration disconnected happens once, directly, rather than again through
        /// the event.
        /// </summary>
        public override bool Disconnect()
        {
            caltetoServer.Disconnect();
            while (caltetoServer.Connected)
                Thread.Sleep(1000);
            caltetoServer.IsChangedConnectedState -= OnConnectionChanged;
            SetIntegrationDisconnected();
            return base.Disconnect();
        }

        /// <summary>
        /// Clears the connected state in the kernel, writes a disconnection log unless
        /// ifPermanentConnection is set, and marks every child door as disconnected.
        /// </summary>
        private void SetIntegrationDisconnected()
        {
            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.connected, false);
            if (!ifPermanentConnection)
                AddLogAndSetDeviceState(Logs.Enum.LogType.DISCONNECTION);
            SetAllChildrenConnectionState(false);
        }
        #endregion

        #region configuration management
        /// <summary>
        /// Rebuilds the user-group, calendar and timezone-table lists from the server each time it
        /// runs. Once firstConnection is cleared, it also compares the local doors with the
        /// server's door list and logs the result. It then sets IsConfigActual.
        /// </summary>
        void GetConfiguration()
        {
            UserGroupList = new List<Tuple<string, string>>();
            CalendarList = new List<string>();
            TimezoneTableList = new List<string>();

            if (!firstConnection)
            {
                // Lockers are gathered as CaltetoDoor so that a single loop can handle every
                // door-like child.
                List<CaltetoDoor> doorsFromCaltetoServer = GetGroupDoors().GetElementsOfType<CaltetoDoor>();
                doorsFromCaltetoServer.AddRange(GetGroupLockers().GetElementsOfType<CaltetoLocker>());
                doorsFromCaltetoServer.AddRange(GetGroupRooms().GetElementsOfType<CaltetoDoor>());
                doorsFromCaltetoServer.AddRange(GetGroupSuits().GetElementsOfType<CaltetoDoor>());
                List<SDoor> doors = new List<SDoor>();
                foreach (CaltetoDoor sd in doorsFromCaltetoServer)
                {
                    // Lockers are always marked offline and are left out of the list compared with
                    // the server. Other doors are compared and are marked offline only when their
                    // Door reports OfflineDoor.
                    if (sd.GetType() != typeof(CaltetoLocker))
                    {
                        doors.Add(sd.Door);
                        if (sd.Door.OfflineDoor)
                            ssm.SetOffline(sd, true);
                    }
                    else
                        ssm.SetOffline(sd, true);
                }

                // A mismatch is only logged as a warning; it does not change IsConfigActual.
                if (!caltetoServer.EqualSetDoorList(doors))
                    Utilities.LogsTools.AddLog("CALTETO Integration: " + Name + " - incompatible configuration.", Utilities.Enums.LogSectionType.DEVICE, Utilities.Enums.LogsType.WARNING);
                else
                    Utilities.LogsTools.AddLog("CALTETO Integration: " + Name + " - compatible configuration.", Utilities.Enums.LogSectionType.DEVICE, Utilities.Enums.LogsType.GENERIC);
            }

            List<CaltetoDBGroup> groups = caltetoServer.GetCaltetoUserGroups();
            foreach (var item in groups)
            {
                UserGroupList.Add(new Tuple<string, string>(item.ExtGroupID, item.Name));
            }

            var calendars = caltetoServer.GetCalendars();
            foreach (var item in calendars)
            {
                CalendarList.Add(item.Name);
            }

            var timezones = caltetoServer.GetTimezoneTables();
            foreach (var item in timezones)
            {
                TimezoneTableList.Add(item.Name);
            }

            // Immediately after a connect, firstDoorList is still true, so the first read is
            // accepted as current without counting.
            if (!firstDoorList)
                IsConfigActual = CheckConfiguration();
            else
                IsConfigActual = true;
        }

        /// <summary>
        /// Returns true when disconnected. When connected, it returns false if any category count
        /// differs from the server's configuration. Doors, hotel rooms and suites are counted
        /// together against the server's single Doors list. For example, 3 doors, 2 rooms and 1
        /// suite locally give 6, which must equal the server's Doors count. Lockers, zones,
        /// locations and functions are each compared on their own.
        /// </summary>
        private bool CheckConfiguration()
        {
            bool ret = true;
            if (IsConnected)
            {
                var actualCaltetoServerConfiguration = GetActualCaltetoServerConfiguration();

                List<CaltetoDoor> pDoors = GetGroupDoors().GetElementsOfType<CaltetoDoor>();
                pDoors.AddRange(GetGroupRooms().GetElementsOfType<CaltetoHotelRoom>());
                pDoors.AddRange(GetGroupSuits().GetElementsOfType<CaltetoHotelSuite>());

                if (pDoors.Count != actualCaltetoServerConfiguration.Doors.Count
                ||
                    GetGroupLockers().GetElementsOfType<CaltetoLocker>().Count !=
                    actualCaltetoServerConfiguration.Lockers.Count
                ||
                    GetGroupZones().GetElementsOfType<CaltetoZone>().Count !=
                    actualCaltetoServerConfiguration.Zones.Count
                ||
                    GetGroupLocations().GetElementsOfType<CaltetoLocation>().Count !=
                    actualCaltetoServerConfiguration.Locations.Count
                ||
                    GetGroupFunctions().GetElementsOfType<CaltetoFunction>().Count !=
                    actualCaltetoServerConfiguration.Functions.Count)
                    ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Each GetGroup method returns the first child of its group type under this Id. If none
        /// exists, it creates one with a translated name, registers it in AppObjects and announces
        /// it to clients. Calling any of them therefore has the side effect of creating an empty
        /// group.
        /// </summary>
        internal CaltetoDoors GetGroupDoors()
        {
            CaltetoDoors group = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(Id).OfType<CaltetoDoors>().FirstOrDefault();
            if (group == null)
            {
                group = new CaltetoDoors(Translation.dictionary.Instance["Doors"], Id, Owner);
                SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.AddAppObject(group);
                SendNewDeviceToClients(group);
            }
            return group;
        }

        /// <summary>
        /// Same find-or-create pattern as GetGroupDoors, for zones.
        /// </summary>
        internal CaltetoZones GetGroupZones()
        {
            CaltetoZones group = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(Id).OfType<CaltetoZones>().FirstOrDefault();
            if (group == null)
            {
                group = new CaltetoZones(Translation.dictionary.Instance["Zones"], Id, Owner);
                SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.AddAppObject(group);
                SendNewDeviceToClients(group);
            }
            return group;
        }

        /// <summary>
        /// Same find-or-create pattern, for locations.
        /// </summary>
        internal CaltetoLocations GetGroupLocations()
        {
            CaltetoLocations group = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(Id).OfType<CaltetoLocations>().FirstOrDefault();
            if (group == null)
            {
                group = new CaltetoLocations(Translation.dictionary.Instance["Locations"], Id, Owner);
                SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.AddAppObject(group);
                SendNewDeviceToClients(group);
            }
            return group;
        }

        /// <summary>
        /// Same find-or-create pattern, for functions.
        /// </summary>
        internal CaltetoFunctions GetGroupFunctions()
        {
            CaltetoFunctions group = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(Id).OfType<CaltetoFunctions>().FirstOrDefault();
            if (group == null)
            {
                group = new CaltetoFunctions(Translation.dictionary.Instance["Functions"], Id, Owner);
                SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.AddAppObject(group);
                SendNewDeviceToClients(group);
            }
            return group;
        }

        /// <summary>
        /// Same find-or-create pattern, for lockers.
        /// </summary>
        internal CaltetoLockers GetGroupLockers()
        {
            CaltetoLockers group = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(Id).OfType<CaltetoLockers>().FirstOrDefault();
            if (group == null)
            {
                group = new CaltetoLockers(Translation.dictionary.Instance["Lockers"], Id, Owner);
                SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.AddAppObject(group);
                SendNewDeviceToClients(group);
            }
            return group;
        }

        /// <summary>
        /// Same find-or-create pattern, for hotel rooms.
        /// </summary>
        internal CaltetoHotelRooms GetGroupRooms()
        {
            CaltetoHotelRooms group = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(Id).OfType<CaltetoHotelRooms>().FirstOrDefault();
            if (group == null)
            {
                group = new CaltetoHotelRooms(Translation.dictionary.Instance["HotelRooms"], Id, Owner);
                SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.AddAppObject(group);
                SendNewDeviceToClients(group);
            }
            return group;
        }

        /// <summary>
        /// Same find-or-create pattern, for hotel suites.
        /// </summary>
        internal CaltetoHotelSuits GetGroupSuits()
        {
            CaltetoHotelSuits group = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(Id).OfType<CaltetoHotelSuits>().FirstOrDefault();
            if (group == null)
            {
                group = new CaltetoHotelSuits(Translation.dictionary.Instance["HotelSuits"], Id, Owner);
                SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.AddAppObject(group);
                SendNewDeviceToClients(group);
            }
            return group;
        }

        /// <summary>
        /// Flags the server as updating its configuration and then runs the updater. The updater
        /// merges the server's current doors, zones, locations, functions and lockers into
        /// newElements.
        /// </summary>
        public bool UpdateConfiguration(List<AppObject> newElements, progressReportDel progressReporter, ref bool isActive, ref string message)
        {
            CaltetoConfigurationUpdater ocu = new CaltetoConfigurationUpdater(newElements, progressReporter, Id, this);
            caltetoServer.IsUpdatingConfiguration = true;
            return ocu.Update(ref isActive, ref message);
        }

        /// <summary>
        /// Both overloads delegate to the user synchronizer, which exists only after a successful
        /// connect.
        /// </summary>
        public bool SynchronizeUsers()
        {
            return sus.Synchronize();
        }

        public string SynchronizeUsers(List<CaltetoPerson> persons)
        {
            return sus.Synchronize(persons);
        }

        /// <summary>
        /// Chooses the group from the runtime type of DBDoor: door, hotel room or hotel suite. It
        /// then clears the online state, registers and announces the element, and marks it offline
        /// in the status manager when its Door is offline.
        /// </summary>
        private void UpdateDoors(List<SDoor> doors)
        {
            foreach (SDoor door in doors)
            {
                CaltetoDoor group = null;
                if (door.DBDoor is CaltetoDBDoor)
                    group = GetGroupDoors().AddDoor(door);
                else if (door.DBDoor is CaltetoDBHotelRoom)
                    group = GetGroupRooms().AddRoom(door);
                else if (door.DBDoor is CaltetoDBHotelSuite)
                    group = GetGroupSuits().AddSuite(door);
                group.Door.OnlineDoor = null;
                SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.AddAppObject(group);
                SendNewDeviceToClients(group);
                if (group.Door.OfflineDoor)
                    ssm.SetOffline(group, true);

            }
        }

        private void UpdateZones(List<CaltetoDBZone> zones)
        {
            foreach (CaltetoDBZone item in zones)
            {
                CaltetoZone group = GetGroupZones().AddZone(item);
                SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.AddAppObject(group);
                SendNewDeviceToClients(group);
            }
        }

        private void UpdateLocations(List<CaltetoDBLocation> locations)
        {
            foreach (CaltetoDBLocation item in locations)
            {
                CaltetoLocation group = GetGroupLocations().AddLocation(item);
                SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.AddAppObject(group);
                SendNewDeviceToClients(group);
            }
        }

        private void UpdateFunctions(List<CaltetoDBFunction> functions)
        {
            foreach (CaltetoDBFunction item in functions)
            {
                CaltetoFunction group = GetGroupFunctions().AddFunction(item);
                SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.AddAppObject(group);
                SendNewDeviceToClients(group);
            }
        }

        /// <summary>
        /// Every locker added here is marked offline in the status manager, matching how
        /// GetConfiguration treats lockers.
        /// </summary>
        private void UpdateLockers(List<CaltetoDBLocker> lockers)
        {
            foreach (CaltetoDBLocker item in lockers)
            {
                CaltetoLocker group = GetGroupLockers().AddLocker(item);
                SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.AddAppObject(group);
                SendNewDeviceToClients(group);
                ssm.SetOffline(group, true);
            }
        }

        /// <summary>
        /// The first event clears firstConnection, which enables door-status handling. On the first
        /// event after a connect, and only once the initial user synchronisation has finished, the
        /// configuration is read once and firstDoorList is cleared.
        /// </summary>
        void OnConfigurationChanged(object sender, EventConfArgs e)
        {
            if (sender != null)
            {
                if (firstConnection)
                    firstConnection = false;

                if (firstDoorList && !firstUpdate)
                {
                    GetConfiguration();
                    firstDoorList = false;
                }
            }
        }

        public CaltetoConfiguration GetActualCaltetoServerConfiguration()
        {
            return caltetoServer.GetCaltetoConfiguration();
        }

        /// <summary>
        /// Re-reads the configuration. If it is current and user synchronisation has not yet
        /// succeeded, it runs synchronisation. On success it clears firstUpdate, waits two seconds,
        /// passes the cleared flag to the server and marks that children now exist. If
        /// synchronisation fails, firstUpdate stays true and the next event tries again.
        /// </summary>
        protected override void OnConfigurationHasChangedEvent(object sender, ConfigurationHasChangedEventArgs e)
        {
            if (sender != null)
            {
                GetConfiguration();
                if (IsConfigActual)
                {
                    if (firstUpdate)
                    {
                        if (SynchronizeUsers())
                        {
                            firstUpdate = false;
                            Thread.Sleep(2000);
                            caltetoServer.FirstUpdate = firstUpdate;
                            hasChildrens = !firstUpdate;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Computed on first read from AppObjects and then cached. It is forced to true after the
        /// first successful user synchronisation.
        /// </summary>
        [PropertyNotSettable]
        public bool HasChildrens
        {
            get
            {
                if (!hasChildrens.HasValue)
                    hasChildrens = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAllChildrenForParentId(Id).Count > 0;
                return hasChildrens.Value;
            }
        }

        /// <summary>
        /// Runs only when children exist and the status manager has been created. It sets the
        /// connection state of every door, locker, hotel room and suite.
        /// </summary>
        void SetAllChildrenConnectionState(bool state)
        {
            if (HasChildrens && ssm != null)
            {
                List<CaltetoDoor> pDoors = GetGroupDoors().GetElementsOfType<CaltetoDoor>();
                pDoors.AddRange(GetGroupLockers().GetElementsOfType<CaltetoLocker>());
                pDoors.AddRange(GetGroupRooms().GetElementsOfType<CaltetoHotelRoom>());
                pDoors.AddRange(GetGroupSuits().GetElementsOfType<CaltetoHotelSuite>());

                foreach (CaltetoDoor item in pDoors)
                {
                    ssm.SetConnected(item, state);
                }
            }
        }

        /// <summary>
        /// Ignored until firstConnection is cleared. Otherwise the event's Id is matched against
        /// the Door.Id of the online doors, and the status value is passed to the status manager.
        /// </summary>
        void OnDoorStatusChanged(object sender, EventDoorsArgs e)
        {
            if (sender != null)
            {
                if (!firstConnection)
                {
                    CaltetoDoor sp = GetOnlineDoors().Find(x => x.Door.Id == e.Id);
                    ssm.SetStatus(sp, e.enu, e.Value);
                }
            }
        }

        /// <summary>
        /// Includes doors, hotel rooms and suites but not lockers, and drops any whose Door is
        /// marked offline.
        /// </summary>
        List<CaltetoDoor> GetOnlineDoors()
        {
            List<CaltetoDoor> doors = GetGroupDoors().GetElementsOfType<CaltetoDoor>();
            doors.AddRange(GetGroupRooms().GetElementsOfType<CaltetoDoor>());
            doors.AddRange(GetGroupSuits().GetElementsOfType<CaltetoDoor>());
            return doors.Where(x => !x.Door.OfflineDoor).ToList();
        }

        /// <summary>
        /// Filled by GetConfiguration with names read from the server; these lists are not written
        /// to XML.
        /// </summary>
        [XmlIgnore]
        public List<string> CalendarList { get; private set; }
        [XmlIgnore]
        public List<string> TimezoneTableList { get; private set; }
        [XmlIgnore]
        public List<Tuple<string, string>> UserGroupList { get; private set; }

        #endregion

        #region persons management
        /// <summary>
        /// Selects the persons in the shared person store whose CaltetoId equals this integration's
        /// Id.
        /// </summary>
        public List<CaltetoPerson> GetLocalPersons()
        {
            return SingletonBase<Persons, ManagerLoader<Persons>>.Instance.LPersons.OfType<CaltetoPerson>().Where(x => x.CaltetoId == Id).ToList();
        }

        /// <summary>
        /// Removes every person in the shared store that belongs to this integration and returns
        /// true only if at least one was removed.
        /// </summary>
        public bool RemovePersonel()
        {
            return SingletonBase<Persons, ManagerLoader<Persons>>.Instance.LPersons.RemoveAll(x => x is CaltetoPerson && (x as CaltetoPerson).CaltetoId == Id) > 0;
        }

        /// <summary>
        /// Each door command passes its flag and door identifiers straight to the server.
        /// </summary>
        public void OpenDoor(bool name, List<string> doors)
        {
            caltetoServer.CaltetoOpenDoors(name, doors);
        }

        public void EmergencyOpenDoor(bool name, List<string> doors)
        {
            caltetoServer.CaltetoEmergencyOpenDoors(name, doors);
        }

        public void EmergencyCloseDoor(bool name, List<string> doors)
        {
            caltetoServer.CaltetoEmergencyCloseDoors(name, doors);
        }

        public void EndOfEmergencyCloseDoor(bool name, List<string> doors)
        {
            caltetoServer.CaltetoEndOfEmergencyDoors(name, doors);
        }

        public void StartOfficeModeDoor(bool name, List<string> doors)
        {
            caltetoServer.CaltetoStartOfficeModeDoors(name, doors);
        }

        public void EndOfficeModeDoor(bool name, List<string> doors)
        {
            caltetoServer.CaltetoEndOfficeModeDoors(name, doors);
        }

        /// <summary>
        /// A non-empty error is written to the device log. An empty error together with a person
        /// re-reads that user from the server, copies the data into the stored person and saves the
        /// person store. An empty error with no person does nothing.
        /// </summary>
        private void LogCaltetoError(string error, CaltetoPerson sp = null)
        {
            if (!string.IsNullOrEmpty(error))
            {
                Utilities.LogsTools.AddLog("CALTETO Integration: " + Name + " - " + error + "; ", Utilities.Enums.LogSectionType.DEVICE, Utilities.Enums.LogsType.ERROR);
            }
            else if (sp != null)
            {
                CaltetoDBUser sdbu = caltetoServer.GetCaltetoUser(sp.ExtUserID);
                (SingletonBase<Persons, ManagerLoader<Persons>>.Instance.LPersons.Find(x => x.Id == sp.Id) as CaltetoPerson).SetPerson(sdbu);
                SingletonBase<Persons, ManagerLoader<Persons>>.Instance.Save();
            }
        }

        public string AddUser(CaltetoDBUser user)
        {
            string error = caltetoServer.CaltetoDBUserInsert(user);
            LogCaltetoError(error);
            return error;
        }

        public string UserUpdate(CaltetoDBUser newUser, CaltetoDBUser oldUser)
        {
            string error = caltetoServer.CaltetoDBUserUpdate(newUser, oldUser);
            LogCaltetoError(error);
            return error;
        }

        public string UserDelete(CaltetoDBUser user)
        {
            string error = caltetoServer.CaltetoDBUserDelete(user);
            LogCaltetoError(error);
            return error;
        }

        /// <summary>
        /// When MobileAppType is non-zero, a mobile key is assigned. Otherwise a key is issued
        /// through the encoder named by EncoderID. In both cases the stored person is refreshed
        /// from the server when no error comes back.
        /// </summary>
        public string UserAddKey(CaltetoPerson sp)
        {
            string error = "";
            if (sp.MobileAppType != 0)
                error = caltetoServer.CaltetoDBUserAssignNewMobileKey(sp.ExtUserID);
            else
                error = caltetoServer.EncoderCaltetoDBUserAssignNewKey(sp.ExtUserID, EncoderID);
            LogCaltetoError(error, sp);
            return error;
        }

        /// <summary>
        /// Updates the current key through the configured encoder and refreshes the stored person
        /// on success.
        /// </summary>
        public string UserUpdateKey(CaltetoPerson sp)
        {
            string error = caltetoServer.EncoderCaltetoDBUserUpdateCurrentKey(sp.ExtUserID, EncoderID);
            LogCaltetoError(error, sp);
            return error;
        }

        /// <summary>
        /// Cancels the user's key on the server and refreshes the stored person on success.
        /// </summary>
        public string UserCancelKey(CaltetoPerson sp)
        {
            string error = caltetoServer.CaltetoDBUserCancelKey(sp.ExtUserID);
            LogCaltetoError(error, sp);
            return error;
        }
        #endregion
    }
}
