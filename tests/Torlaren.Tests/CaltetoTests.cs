using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Calteto;
using Calteto.CaltetoDB;
using Calteto.CaltetoDB.AccessPermissions;
using Calteto.CaltetoDB.Users;
using Calteto.Enums;
using Calteto.Events;
using CaltetoHost;
using Xunit;

namespace Torlaren.Tests
{
    public class CaltetoTests : IDisposable
    {
        readonly CaltetoHostStandIn host = new CaltetoHostStandIn();
        CaltetoServer server;

        public void Dispose()
        {
            server?.Disconnect();
            host.Dispose();
        }

        static XElement E(string name, object value) => new XElement(name, value);

        static object[] DoorBase(string id, params object[] more) => new object[]
        {
            E("ExtDoorID", id), E("Name", "Door " + id), E("Description", ""), E("GPF1", ""), E("GPF2", ""),
            E("OpenTime", 6), E("OpenTimeADA", 20), E("AuditOnKeys", 1), E("UpdateRequired", 0), E("BatteryStatus", 0)
        }.Concat(more).ToArray();

        static XElement Members(string list, string item, string field, params string[] ids) =>
            new XElement(list, ids.Select(id => new XElement(item, E(field, id))));

        void AddDoor(string id) => host.AddRecord("CaltetoDBDoorList", "CaltetoDBDoor", DoorBase(id, E("OpeningMode", 0),
            E("TimedPeriodsTableID", 0), E("AutomaticChangesTableID", 0), E("KeypadCode", 0), E("AntipassbackEnabled", 0), E("OutwardAntipassback", 0)));

        CaltetoServer Connect(int lastEventId = 0, bool firstUpdate = true)
        {
            server = new CaltetoServer("127.0.0.1", host.Port, lastEventId, firstUpdate);
            return server;
        }

        static T Next<T>(BlockingCollection<T> queue)
        {
            Assert.True(queue.TryTake(out T item, 8000), "nothing arrived from the host");
            return item;
        }

        [Fact]
        public void ConnectReadsTheWholeConfigurationThroughPagedListQueries()
        {
            AddDoor("D1");
            AddDoor("D2");
            host.AddRecord("CaltetoDBHotelRoomList", "CaltetoDBHotelRoom", DoorBase("R1", E("ExtParentHotelSuiteID", "S1")));
            host.AddRecord("CaltetoDBHotelSuiteList", "CaltetoDBHotelSuite", DoorBase("S1"));
            host.AddRecord("CaltetoDBLockerList", "CaltetoDBLocker", DoorBase("L1", E("OpeningMode", 2), E("TimedPeriodsTableID", 0), E("IsFreeAssignment", 1)));
            for (int i = 1; i <= 300; i++)
                host.AddRecord("CaltetoDBZoneList", "CaltetoDBZone", E("ExtZoneID", "Z" + i.ToString("000")), E("Name", "Zone " + i), E("Description", ""),
                    E("IsLow", 0), E("IsFreeAssignment", 0), E("FreeAssignmentGroup", 0),
                    Members("CaltetoDB.MembershipList.Door_Zone", "CaltetoDB.Membership.Door_Zone", "ExtDoorID", i == 1 ? new[] { "D1", "D2" } : new string[0]));
            host.AddRecord("CaltetoDBLocationList", "CaltetoDBLocation", E("LocationID", 5), E("Name", "Floor 1"), E("Description", ""),
                Members("CaltetoDB.MembershipList.Door_Location", "CaltetoDB.Membership.Door_Location", "ExtDoorID", "D2"),
                Members("CaltetoDB.AccessPermissionList.User_Location", "CaltetoDB.AccessPermission.User_Location", "ExtUserID", "U1"));
            host.AddRecord("CaltetoDBFunctionList", "CaltetoDBFunction", E("FunctionID", 9), E("Name", "Cleaning"), E("Description", ""),
                Members("CaltetoDB.MembershipList.Door_Function", "CaltetoDB.Membership.Door_Function", "ExtDoorID", "R1"),
                Members("CaltetoDB.AccessPermissionList.User_Function", "CaltetoDB.AccessPermission.User_Function", "ExtUserID"));
            host.SetDoorState("D1");
            var configurations = new BlockingCollection<CaltetoConfiguration>();
            Connect().IsConfigurationChanged += (s, e) => configurations.Add(e.CaltetoConf);

            Assert.True(server.Connect());
            var conf = Next(configurations);

            Assert.Equal(new[] { "D1", "D2", "R1", "S1" }, conf.Doors.Select(d => d.Id));
            Assert.Equal(new[] { false, true, true, true }, conf.Doors.Select(d => d.OfflineDoor));
            Assert.Equal("S1", ((CaltetoDBHotelRoom)conf.Doors[2].DBDoor).ExtParentHotelSuiteID);
            Assert.True(Assert.Single(conf.Lockers).IsFreeAssignment);
            Assert.Equal(300, conf.Zones.Select(z => z.ExtZoneID).Distinct().Count());
            Assert.Equal(2, host.Requests.Count(r => r == "CaltetoDBZoneList.Read"));
            Assert.Equal(new[] { "D1", "D2" }, conf.Zones[0].ListOfDoors);
            var location = Assert.Single(conf.Locations);
            Assert.Equal(5, location.LocationID);
            Assert.Equal(new[] { "D2" }, location.DoorLocations);
            Assert.Equal(new[] { "U1" }, location.UserLocations);
            Assert.Equal(new[] { "R1" }, Assert.Single(conf.Functions).DoorFunctions);
            Assert.Equal("GetInfo", host.Requests[0]);
        }

        [Fact]
        public void DoorOrderAndTamperChangesComeBackThroughTheOnlineStatusPoll()
        {
            AddDoor("D1");
            host.SetDoorState("D1", d => d.DoorStatus = (int)DoorStatus.closed);
            var changes = new BlockingCollection<EventDoorsArgs>();
            var configurations = new BlockingCollection<CaltetoConfiguration>();
            Connect().IsDoorsStatusChanged += (s, e) => changes.Add(e);
            server.IsConfigurationChanged += (s, e) => configurations.Add(e.CaltetoConf);
            Assert.True(server.Connect());
            Next(configurations);

            server.CaltetoEmergencyOpenDoors(false, new List<string> { "D1" });
            var change = Next(changes);
            Assert.Equal("D1", change.Id);
            Assert.Equal(DoorStatus.emergency_open, change.enu);

            host.SetDoorState("D1", d => d.TamperStatus = (int)TamperStatus.alarmed);
            change = Next(changes);
            Assert.Equal(TamperStatus.alarmed, change.enu);
            Assert.True(change.Value);
        }

        [Fact]
        public void ReloadedDoorListHandedBackKeepsItsDoors()
        {
            AddDoor("D1");
            var configurations = new BlockingCollection<CaltetoConfiguration>();
            Connect().IsConfigurationChanged += (s, e) => configurations.Add(e.CaltetoConf);
            Assert.True(server.Connect());
            Next(configurations);

            Assert.True(server.EqualSetDoorList(server.GetCaltetoConfiguration().Doors));
            Assert.Equal(new[] { "D1" }, server.DoorList.Select(d => d.Id));
        }

        [Fact]
        public void ConfigurationReadWithTheLinkDownEndsEmpty()
        {
            var read = System.Threading.Tasks.Task.Run(() => Connect().GetCaltetoConfiguration());

            Assert.True(read.Wait(5000), "the paged reads never ended");
            Assert.Empty(read.Result.Doors);
        }

        [Fact]
        public void AuditTrailIsReadFromTheLastEventOnwards()
        {
            AddDoor("D1");
            var time = new DateTime(2024, 3, 7, 10, 15, 0);
            host.AddAuditEvent(time, 17, "D1", 1, "U1");
            host.AddAuditEvent(time.AddMinutes(1), 18, "D1", 1, "U2", 1);
            var batches = new BlockingCollection<EventLogsArgs>();
            Connect(0, false).IsLogsUpdated += (s, e) => batches.Add(e);
            Assert.True(server.Connect());

            var first = Next(batches);
            Assert.Equal(new[] { 1, 2 }, first.ListOfEvents.Select(e => e.EventID));
            Assert.Equal(time, first.FirstEventDateTime);
            Assert.Equal(1, first.ListOfEvents[1].IsExit);

            host.AddAuditEvent(time.AddMinutes(2), 19, "D2", 1, "U3");
            var second = Next(batches);
            Assert.Equal(3, Assert.Single(second.ListOfEvents).EventID);
            Assert.Equal("U2", server.GetCaltetoEventCardNumber(2));
        }

        [Fact]
        public void UserInsertUpdateAndDeleteChangeTheHostsUserTable()
        {
            AddDoor("D1");
            Assert.True(Connect().Connect());
            var user = new CaltetoDBUser
            {
                ExtUserID = "U1", FirstName = "Anna", LastName = "Nowak", Title = "Dr", Office = true,
                AutoKeyEditROMCode = "A1B2", KeyRevalidationUpdatePeriod = 7, UserExpirationEnabled = true,
                UserExpiration = new DateTime(2030, 1, 31, 8, 0, 0), PhoneNumber = "123"
            };
            user.CaltetoDBAccPermListUserDoor.Add(new UserDoor { ExtUserID = "U1", ExtDoorID = "D1", TimezoneTableID = 2 });

            Assert.Null(server.CaltetoDBUserInsert(user));
            Assert.StartsWith("Calteto Error Code: 3,", server.CaltetoDBUserInsert(user));

            var read = server.GetCaltetoUser("U1");
            Assert.Equal("Nowak", read.LastName);
            Assert.True(read.Office);
            Assert.Equal("A1B2", read.AutoKeyEditROMCode);
            Assert.Equal(7, read.KeyRevalidationUpdatePeriod);
            Assert.True(read.UserExpirationEnabled);
            Assert.Equal(user.UserExpiration, read.UserExpiration);
            var permission = Assert.Single(read.CaltetoDBAccPermListUserDoor);
            Assert.Equal("D1", permission.ExtDoorID);
            Assert.Equal(2, permission.TimezoneTableID);

            var changed = server.GetCaltetoUser("U1");
            changed.LastName = "Kowalska";
            changed.Title = "";
            Assert.Null(server.CaltetoDBUserUpdate(changed, read));
            read = server.GetCaltetoUsers().Single(u => u.ExtUserID == "U1");
            Assert.Equal("Kowalska", read.LastName);
            Assert.Equal("", read.Title);
            Assert.Equal("Anna", read.FirstName);

            Assert.Null(server.CaltetoDBUserDelete(read));
            Assert.Empty(server.GetCaltetoUsers());
            Assert.StartsWith("Calteto Error Code: 4,", server.CaltetoDBUserDelete(read));

            Assert.Null(server.CaltetoDBUserInsert(new CaltetoDBUser { ExtUserID = "U2", LastName = "Smith & <Sons>" }));
            Assert.Equal("Smith & <Sons>", (string)host.GetUser("U2").Element("LastName"));
        }

        [Fact]
        public void KeyCallsChangeTheUsersKeyAndReportRefusals()
        {
            AddDoor("D1");
            host.AddUser("U2");
            host.KeyOnEncoder = new EncoderKey { ROMCode = "0A1B2C3D" };
            Assert.True(Connect().Connect());

            Assert.StartsWith("Calteto Error Code: 11,", server.EncoderCaltetoDBUserUpdateCurrentKey("U2", "Encoder 1"));
            Assert.Null(server.EncoderCaltetoDBUserAssignNewKey("U2", "Encoder 1"));
            var user = server.GetCaltetoUser("U2");
            Assert.True(user.CurrentKeyExists);
            Assert.Equal(0x0A1B2C3DL, user.GetCurrentROMCode());
            Assert.Null(server.EncoderCaltetoDBUserUpdateCurrentKey("U2", "Encoder 1"));

            Assert.StartsWith("Calteto Error Code: 13,", server.CaltetoDBUserAssignNewMobileKey("U2"));
            Assert.Null(server.CaltetoDBUserCancelKey("U2"));
            Assert.False(server.GetCaltetoUser("U2").CurrentKeyExists);
            Assert.StartsWith("Calteto Error Code: 12,", server.CaltetoDBUserCancelKey("U2"));
            Assert.StartsWith("Calteto Error Code: 4,", server.EncoderCaltetoDBUserAssignNewKey("U9", "Encoder 1"));

            host.AddUser("U3", E("PhoneNumber", "600100200"));
            Assert.Null(server.CaltetoDBUserAssignNewMobileKey("U3"));
            Assert.Equal("1", (string)host.GetUser("U3").Element("MobileAppType"));
        }

        [Fact]
        public void ReadKeyReturnsTheKeyOnTheEncoderWithItsLockerData()
        {
            AddDoor("D1");
            host.KeyOnEncoder = new EncoderKey { ROMCode = "11223344", LockerStatus = (int)LockerStatus.opened, LockerID = "L7" };
            Assert.True(Connect().Connect());

            var key = server.GetReadKey();

            Assert.Equal("11223344", key.ROMCode);
            Assert.Equal(LockerStatus.opened, key.LockerData.LockerStatus);
            Assert.Equal("L7", key.LockerData.LockerID);
            Assert.Equal(LockerStatus.unknown, key.LockerData.LockerStatus2);
            Assert.Null(key.LockerData.LockerID2);
        }

        [Fact]
        public void GroupCalendarAndTimezoneTableListsAreParsed()
        {
            AddDoor("D1");
            host.AddRecord("CaltetoDBGroupList", "CaltetoDBGroup", E("ExtGroupID", "G1"), E("Name", "Staff"), E("Description", "All staff"));
            host.AddRecord("CaltetoDBCalendarList", "CaltetoDBCalendar", E("CalendarID", 1), E("Name", "Default"));
            host.AddRecord("CaltetoDBTimezoneTableList", "CaltetoDBTimezoneTable", E("TimezoneTableID", 4), E("Name", "Office hours"),
                E("CaltetoDBTimezoneList", new XElement("CaltetoDBTimezone", E("TimezoneTableID", 4), E("TimezoneID", 1),
                    E("StartTime", "2000-01-01T08:00:00"), E("EndTime", "2000-01-01T16:00:00"), E("Monday", "true"), E("Tuesday", "true"),
                    E("Wednesday", "true"), E("Thursday", "true"), E("Friday", "true"), E("Saturday", "false"), E("Sunday", "false"),
                    E("Special1", "false"), E("Special2", "false"))));
            Assert.True(Connect().Connect());

            var group = Assert.Single(server.GetCaltetoUserGroups());
            Assert.Equal("Staff", group.Name);
            var calendar = Assert.Single(server.GetCalendars());
            Assert.Equal(1, calendar.CalendarID);
            Assert.Null(calendar.Description);
            var table = Assert.Single(server.GetTimezoneTables());
            Assert.Equal("Office hours", table.Name);
            var zone = Assert.Single(table.CaltetoDBTimezoneList);
            Assert.Equal(8, zone.StartTime.Hour);
            Assert.True(zone.Friday);
            Assert.False(zone.Saturday);
        }
    }
}
