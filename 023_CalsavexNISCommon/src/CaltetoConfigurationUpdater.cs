/*
 * Merges the server's current configuration into the list of new elements for one integration.
 * Update fetches the server configuration once and then runs the steps in a fixed order: doors,
 * zones, locations, functions, lockers. Each step adds its group and then one element per server
 * item, reusing an existing child with the same identifier or creating a new one.
 */
using Calteto;
using Calteto.Elements;
using Calteto.CaltetoDB;
using System.Collections.Generic;
using System.Linq;

namespace Calsavex.NIS.Common
{
    internal class CaltetoConfigurationUpdater : DeviceConfigurationUpdater
    {
        /// <summary>
        /// The integration that supplies the connection state, the server configuration and the
        /// find-or-create group accessors.
        /// </summary>
        Calteto calteto;
        /// <summary>
        /// The server configuration fetched at the start of Update; every step reads from this same
        /// snapshot.
        /// </summary>
        CaltetoConfiguration sc;

        internal CaltetoConfigurationUpdater(List<AppObject> newElements, progressReportDel progressReporter, long id, Calteto calteto)
            : base(newElements, progressReporter, id)
        {
            this.calteto = calteto;
        }

        /// <summary>
        /// Returns false when the integration is disconnected or the server returns no
        /// configuration. Otherwise the steps run in order and stop at the first one that returns
        /// false. A step returns false only when isActive is false as it starts, so clearing
        /// isActive skips that step and all later ones.
        /// </summary>
        public override bool Update(ref bool isActive, ref string message)
        {
            if (calteto.IsConnected)
            {
                bool ret = false;
                sc = calteto.GetActualCaltetoServerConfiguration();
                if (sc != null)
                {
                    ret = UpdateDoors(ref isActive);
                    if (ret)
                        ret = UpdateZones(ref isActive);
                    if (ret)
                        ret = UpdateLocations(ref isActive);
                    if (ret)
                        ret = UpdateFunctions(ref isActive);
                    if (ret)
                        ret = UpdateLockers(ref isActive);
                }
                return ret;
            }
            return false;
        }

        /// <summary>
        /// Items are sorted by the runtime type of DBDoor: doors and hotel rooms go to their own
        /// groups, and anything else goes to suites. A child is matched on Door.Id, and a new one
        /// is added when there is no match. Name, description and Door data are refreshed for both
        /// matched and new children, and the online state is cleared.
        /// </summary>
        private bool UpdateDoors(ref bool isActive)
        {
            bool ret = false;
            if (isActive)
            {
                List<SDoor> doors = sc.Doors;
                var doorGroup = calteto.GetGroupDoors();
                NewElements.Add(doorGroup);

                var roomGroup = calteto.GetGroupRooms();
                NewElements.Add(roomGroup);

                var suiteGroup = calteto.GetGroupSuits();
                NewElements.Add(suiteGroup);

                foreach (var door in doors)
                {
                    AppObject ao;
                    if (door.DBDoor is CaltetoDBDoor)
                    {
                        ao = doorGroup.GetElementsOfType<CaltetoDoor>().Where(d => d.Door.Id == door.Id).FirstOrDefault();
                        if (ao == null)
                            ao = doorGroup.AddDoor(door);
                    }
                    else if (door.DBDoor is CaltetoDBHotelRoom)
                    {
                        ao = roomGroup.GetElementsOfType<CaltetoHotelRoom>().Where(d => d.Door.Id == door.Id).FirstOrDefault();
                        if (ao == null)
                            ao = roomGroup.AddRoom(door);
                    }
                    else
                    {
                        ao = suiteGroup.GetElementsOfType<CaltetoHotelSuite>().Where(d => d.Door.Id == door.Id).FirstOrDefault();
                        if (ao == null)
                            ao = suiteGroup.AddSuite(door);
                    }
                    if (ao != null)
                    {
                        ao.Name = door.Name;
                        ao.DeviceElementInformation = door.DBDoor.Description;
                        (ao as CaltetoDoor).Door = door;
                    }
                    DoorStatusClear(ao);
                    NewElements.Add(ao);

                }
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Clears the Door's online state so that a refreshed element starts with no online status.
        /// </summary>
        private void DoorStatusClear(AppObject ao)
        {
            var door = ao as CaltetoDoor;
            if (door.Door.OnlineDoor != null)
                door.Door.OnlineDoor = null;
        }

        /// <summary>
        /// Matches zones on ExtZoneID. Only existing zones get name, description and Zone data
        /// refreshed, because new ones are built from the server item.
        /// </summary>
        private bool UpdateZones(ref bool isActive)
        {
            bool ret = false;
            if (isActive)
            {
                var zones = sc.Zones;
                var zoneGroup = calteto.GetGroupZones();
                NewElements.Add(zoneGroup);
                foreach (var zone in zones)
                {
                    AppObject ao = zoneGroup.GetElementsOfType<CaltetoZone>().Where(z => z.Zone.ExtZoneID == zone.ExtZoneID).FirstOrDefault();
                    if (ao == null)
                        ao = zoneGroup.AddZone(zone);
                    else
                    {
                        ao.Name = zone.Name;
                        ao.DeviceElementInformation = zone.Description;
                        (ao as CaltetoZone).Zone = zone;
                    }
                    NewElements.Add(ao);
                }
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Matches locations on LocationID, refreshing existing ones and adding the rest.
        /// </summary>
        private bool UpdateLocations(ref bool isActive)
        {
            bool ret = false;
            if (isActive)
            {
                var locations = sc.Locations;
                var locationsGroup = calteto.GetGroupLocations();
                NewElements.Add(locationsGroup);
                foreach (var location in locations)
                {
                    AppObject ao = locationsGroup.GetElementsOfType<CaltetoLocation>().Where(l => l.Location.LocationID == location.LocationID).FirstOrDefault();
                    if (ao == null)
                        ao = locationsGroup.AddLocation(location);
                    else
                    {
                        ao.Name = location.Name;
                        ao.DeviceElementInformation = location.Description;
                        (ao as CaltetoLocation).Location = location;
                    }
                    NewElements.Add(ao);
                }
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Matches functions on FunctionID, refreshing existing ones and adding the rest.
        /// </summary>
        private bool UpdateFunctions(ref bool isActive)
        {
            bool ret = false;
            if (isActive)
            {
                var functions = sc.Functions;
                var functionsGroup = calteto.GetGroupFunctions();
                NewElements.Add(functionsGroup);
                foreach (var function in functions)
                {
                    AppObject ao = functionsGroup.GetElementsOfType<CaltetoFunction>().Where(f => f.Function.FunctionID == function.FunctionID).FirstOrDefault();
                    if (ao == null)
                        ao = functionsGroup.AddFunction(function);
                    else
                    {
                        ao.Name = function.Name;
                        ao.DeviceElementInformation = function.Description;
                        (ao as CaltetoFunction).Function = function;
                    }
                    NewElements.Add(ao);
                }
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Matches lockers on ExtDoorID, refreshing existing ones and adding the rest; this is the
        /// last step that Update runs.
        /// </summary>
        private bool UpdateLockers(ref bool isActive)
        {
            bool ret = false;
            if (isActive)
            {
                var lockers = sc.Lockers;
                var lockerGroup = calteto.GetGroupLockers();
                NewElements.Add(lockerGroup);
                foreach (var locker in lockers)
                {
                    AppObject ao = lockerGroup.GetElementsOfType<CaltetoLocker>().Where(l => l.Locker.ExtDoorID == locker.ExtDoorID).FirstOrDefault();
                    if (ao == null)
                        ao = lockerGroup.AddLocker(locker);
                    else
                    {
                        ao.Name = locker.Name;
                        ao.DeviceElementInformation = locker.Description;
                        (ao as CaltetoLocker).Locker = locker;
                    }
                    NewElements.Add(ao);
                }
                ret = true;
            }
            return ret;
        }
    }
}
