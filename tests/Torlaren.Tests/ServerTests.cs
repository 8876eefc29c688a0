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
using Server.Core.AccessGroups;
using Server.Core.AccessGroups.Repositories;
using Server.Core.Cards;
using Server.Core.Cards.Repositories;
using Server.Core.Communication;
using Server.Core.Devices.ValbeBex;
using Server.Core.Repositories;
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

        private static readonly Lazy<ushort> s_port = new Lazy<ushort>(() =>
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            SingletonServerSetting.Instance.Port = (ushort)port;
            Connections.Instance.StartListener();
            return (ushort)port;
        });

        /// <summary>
        /// Starts the server's listeners once for all tests, the client port on a free port.
        /// </summary>
        internal static ushort StartListeners()
        {
            return s_port.Value;
        }

        [Fact]
        public void WrongPasswordIsRefused()
        {
            var group = new GroupWithUsers { Users = new List<User> { new User { Id = 7, Login = "operator", EncodedPass = "secret" } } };
            GroupsWithUsers.Instance.LGroupsWithUsersList = new List<GroupWithUsers> { group };
            TorlarenLicense.updateKeyPolicy();
            ushort port = StartListeners();

            var station = new Station { sServerIP = "127.0.0.1", ConfigurationPort = port };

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

        [Fact]
        public void WeekScheduleMatchesItsHoursOnlyOnTheirWeekday()
        {
            var core = new ValbeBexWeekScheduleCore();
            core.WeekSpan[6][0] = new HourMinuteSpan(new HourMinute(8, 0), new HourMinute(16, 30));
            var common = new Calsavex.NIS.Common.WeekSchedules.ValbeBexWeekSchedule(core);

            // 2024-01-07 is a Sunday (index 6), 2024-01-08 a Monday.
            Assert.True(core.Contains(new DateTime(2024, 1, 7, 12, 15, 0)));
            Assert.False(core.Contains(new DateTime(2024, 1, 8, 12, 15, 0)));
            Assert.True(common.Contains(new DateTime(2024, 1, 7, 12, 15, 0)));
            Assert.False(common.Contains(new DateTime(2024, 1, 8, 12, 15, 0)));
        }

        [Fact]
        public void GroupStoredMeanwhileByAnotherWriterIsNotPassedOnAsUpdated()
        {
            var groups = new AccessGroupRepository(_config);
            var fullAccess = new AccessGroupCore { Id = 307, Name = "Full access" };
            groups.TrySet(new[] { new AccessGroupCore { Id = 306, Name = "No access" }, fullAccess });
            var repositories = new RepositoryGroup(null, null, null, null, null, null, groups, null, null, null, null);
            // Another writer stores its own group 306 while the step walks the added objects.
            var added = new[] { 0 }.Select(_ => { groups.TrySet(new[] { new AccessGroupCore { Id = 306, Name = "Edited" }, fullAccess }); return (AppObject)null; });
            var context = new ChangeContext(new IntegrationChangeState(repositories, new RepositoryChangedEventArgs<AppObject>(new Tuple<AppObject, AppObject>[0], added, new AppObject[0])));

            Assert.True(context.Process());
            Assert.Equal(new[] { 307L }, ((AreaChangeState)context.State).GroupChange.Changed.Select(c => c.Item2.Id));
            Assert.Equal("Edited", groups.Get(306L).Name);
        }
    }
}

namespace Torlaren.Tests
{
    using System.IO.Compression;
    using System.Reflection;
    using System.Threading;
    using Calsavex.NIS.Common.Comunication;
    using Server.Core;
    using Server.Core.ConfigurationUpdater;

    /// <summary>
    /// S7: backup and restore of the server folder, with BackupEngine joined to the configuration
    /// updaters as TorlarenServer.Start joins them. A station restores a backup as BackupWindow
    /// does: it asks the server for a temporary file (getUniqeNameFromTempFile), sends the archive
    /// there in parts (sendPartFile) and has the server load that path. Under Mono handleConfig
    /// cannot be compiled (it writes the WPF-coloured Log BackupStart), so the tests call the save
    /// and the load beneath it, the load with the path the station got; the load ends by starting
    /// restore.cmd, which only Windows runs, so they read the folder it unpacked and updated.
    /// </summary>
    public class ServerBackupTests : IDisposable
    {
        private static readonly string Base = AppDomain.CurrentDomain.BaseDirectory;
        private static readonly string Temp = Path.Combine(Base, "tempFile");
        private readonly string[] _folders = { "Panels", "Audio", "VisualElements", "VisualElementsCombined", "tempFile" };
        private readonly string[] _existing;
        private readonly string[] _tempBefore;
        private readonly string _old = Path.Combine(Path.GetTempPath(), "backup-" + Guid.NewGuid().ToString("N"));
        private readonly string _ownConfigFile = Path.Combine(Base, "Config", "Backup-" + Guid.NewGuid().ToString("N") + ".xml");

        public ServerBackupTests()
        {
            _existing = _folders.Where(f => Directory.Exists(Path.Combine(Base, f))).ToArray();
            Directory.CreateDirectory(Temp);
            _tempBefore = Directory.GetFileSystemEntries(Temp);
            BackupEngine.Instance.updateGeneratorFabric = new ServerConfigurationFabric();
            Kernel.Instance.Initialize(new TorlarenServer(), null);
        }

        public void Dispose()
        {
            foreach (var entry in Directory.GetFileSystemEntries(Temp).Except(_tempBefore))
            {
                if (Directory.Exists(entry)) Directory.Delete(entry, true); else File.Delete(entry);
            }
            foreach (var folder in _folders.Except(_existing).Where(f => Directory.Exists(Path.Combine(Base, f))))
            {
                Directory.Delete(Path.Combine(Base, folder), true);
            }
            File.Delete(_ownConfigFile);
            if (Directory.Exists(_old)) Directory.Delete(_old, true);
            File.Delete(_old + ".torlaren");
        }

        private static object Run(string method, object[] args)
        {
            return typeof(BackupEngine).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(BackupEngine.Instance, args);
        }

        /// <summary>
        /// Restores the archive, uploaded under the given original name, and returns the folder the
        /// restore unpacked it into.
        /// </summary>
        private static string Restore(string archive, string originalName, out string error)
        {
            var before = Directory.GetDirectories(Temp);
            var args = new object[] { new BackupSettings { Command = BackupCommandOption.Load, Path = archive, OriginalFileName = originalName }, null, null };
            Run("loadBackup", args);
            error = (string)args[2];
            return Directory.GetDirectories(Temp).Except(before).Single();
        }

        private static IEnumerable<string> Files(string folder)
        {
            return Directory.GetFiles(folder, "*", SearchOption.AllDirectories).Select(f => f.Substring(folder.Length) + "|" + File.ReadAllText(f)).OrderBy(f => f);
        }

        private string OldBackup(string appObjects)
        {
            Directory.CreateDirectory(Path.Combine(_old, "Config"));
            File.WriteAllText(Path.Combine(_old, "Config", "Calsavex.NIS.Common.AppObjects.xml"), appObjects);
            File.WriteAllText(Path.Combine(_old, "Config", "DorsaTor.Essential.GroupsWithUsers.xml"),
                "<GroupsWithUsers><LGroupsWithUsersList><GroupWithUsers><Id>1</Id><Name>Operators</Name></GroupWithUsers></LGroupsWithUsersList></GroupsWithUsers>");
            ZipFile.CreateFromDirectory(_old, _old + ".torlaren");
            return _old + ".torlaren";
        }

        [Fact]
        public void BackupSentFromAStationInPartsRestoresTheSameFiles()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_ownConfigFile));
            // A comment of random text makes the archive span several parts.
            var random = new byte[1200 * 1024];
            new Random(22).NextBytes(random);
            File.WriteAllText(_ownConfigFile, "<Variables><!--" + Convert.ToBase64String(random) + "--><VariableList /></Variables>");
            var config = Files(Path.Combine(Base, "Config")).ToList();
            var args = new object[] { new BackupSettings { Command = BackupCommandOption.Save }, null, BackupEngine.Instance.createUniqeBackupFolder(), null };
            Assert.True((bool)Run("saveBackup", args));
            var name = (string)args[3];
            // The station holds the archive (as after its download); the server keeps none.
            var archive = File.ReadAllBytes(Path.Combine(Temp, name));
            File.Delete(Path.Combine(Temp, name));

            var answers = new List<Message>();
            var handling = new HandlingMessages(answers.Add, new Server.Core.Communication.Client());
            handling.Handle(new Message(MessageType.getUniqeNameFromTempFile, null));
            var destination = (string)answers.Single().Value;
            int parts = 0;
            for (; parts * Tools.bufferSize < archive.Length; parts++)
            {
                var buffer = archive.Skip(parts * Tools.bufferSize).Take(Tools.bufferSize).ToArray();
                handling.Handle(new Message(MessageType.sendPartFile, new PartFileTransfer { buffer = buffer, filePart = parts, filePath = destination }));
            }
            var restored = Restore(destination, name, out _);

            Assert.True(parts > 1);
            Assert.All(answers.Skip(1), a => Assert.True((bool)a.Value));
            Assert.Equal(parts + 1, answers.Count);
            Assert.Equal(archive, File.ReadAllBytes(destination));
            Assert.Equal(config, Files(Path.Combine(restored, "Config")));
        }

        [Fact]
        public void OlderBackupNamedWithItsVersionIsUpdatedToTheCurrentConfiguration()
        {
            // As 1.15.99 wrote it: a Kantech REST server whose timeout was never set.
            var archive = OldBackup("<AppObjects xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"><LAppObjects>" +
                "<AppObject xsi:type=\"KantechRestServer\"><Id>5</Id><Name>EntraPass</Name><Timeout>0</Timeout></AppObject></LAppObjects></AppObjects>");

            var restored = Restore(archive, "backup_1_15_99.torlaren", out _);

            var kantech = (KantechRestServer)Loader.LoadCore<AppObjects>(Path.Combine(restored, "Config", "Calsavex.NIS.Common.AppObjects.xml")).LAppObjects.Single();
            Assert.Equal(kantech.GetDefaultTimeout(), kantech.Timeout);
            Assert.NotEqual(0, kantech.Timeout);
        }

        [Fact]
        public void BackupWhoseNameCarriesNoVersionIsRefused()
        {
            var archive = OldBackup("<AppObjects><LAppObjects /></AppObjects>");

            string error;
            Restore(archive, "backup.torlaren", out error);

            Assert.StartsWith("Unknown version of the backup.", error);
        }
    }

    /// <summary>
    /// S6: a rule of ActionTriggers, started as Kernel.Running starts it, reacting to a variable.
    /// </summary>
    public class ServerRulesTests
    {
        [Fact]
        public void TriggerOnVariableConditionRunsItsVariableChange()
        {
            Kernel.Instance.Initialize(new TorlarenServer(), null);
            Kernel.Instance.Connections = Connections.Instance;
            var level = new LongVariable { Id = 1701, Name = "level" };
            var count = new LongVariable { Id = 1702, Name = "count" };
            var variables = Variables.Instance.VariableList;
            var triggers = ActionTriggers.Instance.TriggerList;
            Variables.Instance.VariableList = new List<NumericVariableBase> { level, count };
            ActionTriggers.Instance.TriggerList = new List<ActionTrigger>
            {
                new ActionTrigger
                {
                    Id = 1703, Name = "level reached", IsEnabled = true,
                    Conditions = new List<ConditionToken> { new LongVariableCondition(level.Id, 3) { Comparison = VariableConditionBase.ValueComparison.GreaterEqual } },
                    Commands = new List<CommandReaction> { new ChangeLongVariable(count, VariableReactionBase.ChangeType.AddValue, 1) }
                }
            };
            try
            {
                ActionTriggers.Instance.Init();

                new ChangeLongVariable(level, VariableReactionBase.ChangeType.SetValue, 2).Execute(null);
                new ChangeLongVariable(level, VariableReactionBase.ChangeType.SetValue, 3).Execute(null);

                for (int i = 0; i < 50 && count.Value == 0; i++)
                {
                    Thread.Sleep(100);
                }
                Thread.Sleep(300);
                Assert.Equal(1, count.Value);
            }
            finally
            {
                Variables.Instance.VariableList = variables;
                ActionTriggers.Instance.TriggerList = triggers;
            }
        }
    }
}

namespace Torlaren.Tests
{
    using System.Reflection;
    using Client.Core.ClientUpdater;

    /// <summary>
    /// A station whose version differs downloads the server's from its update port
    /// (Kernel.UpdatingPort), as LoginWindow.askIfUpdate does after the login answer.
    /// ClientUpdaterBase takes the server's address and version from ClientSide, whose WPF parts
    /// Mono cannot load, so the test runs the UpdaterConnection it opens beneath it.
    /// </summary>
    public class ServerUpdateTests : IDisposable
    {
        private static readonly string Folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Update");
        private readonly bool _folderExisted = Directory.Exists(Folder);
        private readonly string _name = "Torlaren " + Kernel.Version + ".bin";
        private readonly string _downloaded = Path.Combine(Path.GetTempPath(), "update-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            File.Delete(Path.Combine(Folder, _name));
            if (!_folderExisted)
                Directory.Delete(Folder, true);
            File.Delete(_downloaded);
        }

        [Fact]
        public void StationListsTheUpdateFolderAndDownloadsTheFileInParts()
        {
            var content = new byte[1300 * 1024];
            new Random(10).NextBytes(content);
            Directory.CreateDirectory(Folder);
            File.WriteAllBytes(Path.Combine(Folder, _name), content);
            ServerLoginTests.StartListeners();
            var type = typeof(ClientUpdaterBase).Assembly.GetType("Client.Core.ClientUpdater.UpdaterConnection");
            var connection = Activator.CreateInstance(type, BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { IPAddress.Loopback }, null);
            Func<string, object[], object> call = (method, args) => type.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(connection, args);

            var names = (List<string>)call("ObtainUpdateFilesNames", new object[] { "Update" });
            call("DownloadFile", new object[] { "Update", _name, _downloaded });

            Assert.Equal(Directory.GetFiles(Folder).Select(Path.GetFileName).OrderBy(n => n), names.OrderBy(n => n));
            Assert.Equal(content, File.ReadAllBytes(_downloaded));
        }

        [Fact]
        public void DownloadEndingOnAnErrorStatusFails()
        {
            Directory.CreateDirectory(Folder);
            ServerLoginTests.StartListeners();
            var type = typeof(ClientUpdaterBase).Assembly.GetType("Client.Core.ClientUpdater.UpdaterConnection");
            var connection = Activator.CreateInstance(type, BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { IPAddress.Loopback }, null);

            // The server answers notExists, not the last part: ClientUpdaterBase must not run the file.
            var error = Assert.Throws<TargetInvocationException>(() => type.GetMethod("DownloadFile", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(connection, new object[] { "Update", _name, _downloaded }));
            Assert.IsType<IOException>(error.InnerException);
        }
    }

    /// <summary>
    /// The card number formats the card editors keep on the server (FormatCard, kantechrestformatcard).
    /// </summary>
    public class ServerCardFormatTests : IDisposable
    {
        private readonly string _file = Loader.GetFileName(typeof(MyKantechRestCardNumberPINFormat));
        private readonly byte[] _before;

        public ServerCardFormatTests()
        {
            _before = File.Exists(_file) ? File.ReadAllBytes(_file) : null;
        }

        public void Dispose()
        {
            if (_before == null)
                File.Delete(_file);
            else
                File.WriteAllBytes(_file, _before);
        }

        [Fact]
        public void KantechRestFormatSavedThroughTheServerIsReadBack()
        {
            var answers = new List<Message>();
            var handling = new HandlingMessages(answers.Add, new Server.Core.Communication.Client());
            var format = new MyKantechRestCardNumberPINFormat("000000", "0000:0000:0000:0000", CardsPINFormats.CARD_HEX_64, GlobalCardsFormats.CARD_HEX_24_64);

            // The save answers after its journal entry (CardFormatChanged), a WPF-coloured Log that
            // Mono cannot load: the saved format is read back instead.
            handling.Handle(new Message(MessageType.saveKantechRestCardFormat, format));
            handling.Handle(new Message(MessageType.getKantechRestCardFormat, null));

            var read = (MyKantechRestCardNumberPINFormat)answers.Last().Value;
            Assert.Equal("000000", read.StrPINFormat);
            Assert.Equal(GlobalCardsFormats.CARD_HEX_24_64, read.GlobalCardFormat);
            Assert.Equal(Enumerable.Range(1, 5).Select(i => i + " 0000:0000:0000:0000 " + CardsPINFormats.CARD_HEX_64),
                read.AdditionalCardFormats.Select(f => f.AdditionalCardOrdinalNumber + " " + f.StrCardNumberFormat + " " + f.CardNumberFormat));
        }
    }
}
