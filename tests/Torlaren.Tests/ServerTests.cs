using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.Cards;
using Calsavex.NIS.Common.ClientSide;
using DorsaTor.Essential;
using User = DorsaTor.Essential.User;
using Seldelor.Utilities.Date;
using Server.Core.Cards;
using Server.Core.Cards.Repositories;
using Server.Core.Communication;
using Server.Core.WeekSchedules;
using Server.Core.WeekSchedules.Repositories;
using Utilities.Communication;
using Xunit;

namespace Torlaren.Tests
{
    /// <summary>
    /// S2: a station logs in to the server's client port (Connections) as ClientSideBase.TryLogin
    /// does. Under Mono an accepted login stops at the server's Client, whose lock log is a
    /// WPF-coloured Log; the refusals run before it.
    /// </summary>
    public class ServerLoginTests
    {
        private class Station : ClientSideBase
        {
        }

        [Fact]
        public void WrongPasswordIsRefused()
        {
            var group = new GroupWithUsers { Users = new List<User> { new User { Id = 7, Login = "operator", EncodedPass = "secret" } } };
            GroupsWithUsers.Instance.LGroupsWithUsersList = new List<GroupWithUsers> { group };
            TorlarenLicense.updateKeyPolicy();
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            SingletonServerSetting.Instance.Port = (ushort)port;
            Connections.Instance.StartListener();

            var station = new Station { sServerIP = "127.0.0.1", ConfigurationPort = (ushort)port };

            Assert.Equal(LoginResult.BadLoginOrPassword, station.TryLogin("operator", "wrong"));
            Assert.Equal(LoginResult.BadLoginOrPassword, station.TryLogin("nobody", "secret"));
        }
    }

    /// <summary>
    /// The access-control stores as the server's XML repositories write and read them.
    /// </summary>
    public class ServerAccessControlTests : IDisposable
    {
        private readonly string _config = Path.Combine(Path.GetTempPath(), "server-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;

        public ServerAccessControlTests()
        {
            Directory.CreateDirectory(_config);
        }

        public void Dispose()
        {
            Directory.Delete(_config, true);
        }

        [Fact]
        public void WeekScheduleKeepsItsHoursThroughTheFileAndMatchesTimesInsideThem()
        {
            var valbeBex = new ValbeBexWeekScheduleCore();
            valbeBex.WeekSpan[0][0] = new HourMinuteSpan(new HourMinute(8, 0), new HourMinute(16, 30));
            var composite = new CompositeWeekScheduleCore { Id = 5, Name = "Office" };
            composite.Schedules.Add(valbeBex);
            var container = new WeekScheduleContainer();
            container.TrySet(new[] { composite });

            Assert.True(Loader.Save<WeekScheduleContainer>(_config + "WeekSchedules.xml", container));
            var read = Loader.Load<WeekScheduleContainer>(_config + "WeekSchedules.xml").GetAll().Single();

            Assert.True(read.Equals(composite));
            var schedule = read.GetWeekSchedule<ValbeBexWeekScheduleCore>();
            Assert.True(schedule.Contains(new DateTime(2024, 1, 1, 12, 15, 0)));
            Assert.False(schedule.Contains(new DateTime(2024, 1, 1, 17, 0, 0)));
            Assert.Equal(new[] { 8, 0, 16, 30 }, schedule.ConvertToArray().Take(4));
        }

        [Fact]
        public void CardKeepsItsValbeBexNumberThroughTheFileAndToTheStations()
        {
            var card = new CompositeCardCore { Id = 11, GroupId = 307, HolderId = 3, Description = "visitor, blue" };
            card.Cards.Add(new ValbeBexCardCore { Number = 123456, Code = 4321, ExpirationDate = new DateTime(2030, 5, 1) });
            var container = new CardContainer();
            container.TrySet(new[] { card });

            Assert.True(Loader.Save<CardContainer>(_config + "Cards.xml", container));
            var read = Loader.Load<CardContainer>(_config + "Cards.xml").GetAll().Single();
            var sent = new CompositeCard(read);

            Assert.True(read.Equals(card));
            Assert.Equal(123456, sent.Number);
            Assert.Equal(4321, sent.Code);
            Assert.True(sent.GetCard<IValbeBexCard>().CanExpire);
            Assert.Equal(307, sent.GroupId);
        }
    }
}
