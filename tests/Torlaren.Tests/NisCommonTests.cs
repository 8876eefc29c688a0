using System;
using System.Collections.Generic;
using System.IO;
using Calsavex.NIS.Common;
using Xunit;

namespace Torlaren.Tests
{
    /// <summary>
    /// S4: the XML configuration files as Loader writes and reads them in a Config folder.
    /// </summary>
    public class NisCommonLoaderTests : IDisposable
    {
        private readonly string _config = Path.Combine(Path.GetTempPath(), "niscommon-" + Guid.NewGuid().ToString("N"), "Config") + Path.DirectorySeparatorChar;

        public void Dispose()
        {
            Directory.Delete(Path.GetDirectoryName(Path.GetDirectoryName(_config)), true);
        }

        [Fact]
        public void SettingsSavedIntoConfigFolderReadBackEqual()
        {
            var settings = new BackupSettings { IncludeLogs = true, Path = @"Backup\today", ServerPath = "srv", OriginalFileName = "a.torlaren" };

            Assert.True(Loader.Save(settings, null, _config));
            var read = Loader.Load<BackupSettings>(Loader.GetFileName(typeof(BackupSettings), _config));

            Assert.True(File.Exists(_config + "Calsavex.NIS.Common.BackupSettings.xml"));
            Assert.Equal(settings.IncludeLogs, read.IncludeLogs);
            Assert.Equal(settings.IncludeReports, read.IncludeReports);
            Assert.Equal(settings.Path, read.Path);
            Assert.Equal(settings.ServerPath, read.ServerPath);
            Assert.Equal(settings.OriginalFileName, read.OriginalFileName);
        }

        [Fact]
        public void MissingOrBrokenFileGivesNothingAndMissingValueTypeGivesDefault()
        {
            Assert.Null(Loader.Load<BackupSettings>(_config + "Missing.xml"));
            Assert.Equal(0L, Loader.LoadCore<long>(_config + "Missing.xml"));

            Directory.CreateDirectory(_config);
            File.WriteAllText(_config + "Broken.xml", "<BackupSettings><IncludeLogs>");
            Assert.Null(Loader.Load<BackupSettings>(_config + "Broken.xml"));
            Assert.ThrowsAny<Exception>(() => Loader.LoadCore<BackupSettings>(_config + "Broken.xml"));
        }

        [Fact]
        public void DerivedItemsSavedWithTheirTypesAreFoundAgainOnLoad()
        {
            var items = new List<object> { new BackupSettings { ServerPath = "srv" }, 5 };

            Assert.True(Loader.Save(items, new[] { typeof(BackupSettings) }, null, _config));
            var read = Loader.Load<List<object>>(Loader.GetFileName(typeof(List<object>), _config));

            var item = Assert.IsType<BackupSettings>(read[0]);
            Assert.Equal("srv", item.ServerPath);
            Assert.Equal(5, read[1]);
        }
    }

    /// <summary>
    /// Rules under the server's drivers: schedules, shunting, stored values, transferred files and event times.
    /// </summary>
    public class NisCommonRulesTests
    {
        [Fact]
        public void AnIntegraUserWithAChangedTimeComparesAsChangedAndUnsetArraysAsEqual()
        {
            var stored = new Personnel { Name = "Anna", number = 3, typePerson = 2, time = 5 };
            Assert.Equal(0, stored.CompareTo(new Personnel { Name = "Anna", number = 3, typePerson = 2, time = 5 }));
            Assert.Equal(1, stored.CompareTo(new Personnel { Name = "Anna", number = 3, typePerson = 2, time = 6 }));
        }

        [Fact]
        public void AKaDeWeekScheduleReadsEachDaysOwnPeriodsAndAnEmptyDayIsInactive()
        {
            var now = DateTime.Now.TimeOfDay;
            if (now < TimeSpan.FromMinutes(1) || now >= new TimeSpan(23, 58, 0))
                return; // the period's bounds are exclusive
            // The row as KadeDatabase reads it: WeekID, WeekName, then three periods a day.
            var table = new System.Data.DataTable();
            table.Columns.Add("WeekID", typeof(long));
            table.Columns.Add("WeekName", typeof(string));
            for (int column = 0; column < 21; column++)
                table.Columns.Add("P" + column, typeof(int));
            var values = new object[23];
            values[0] = 1L;
            values[1] = "week";
            for (int column = 2; column < 23; column++)
                values[column] = 0;
            values[20] = BitConverter.ToInt32(new byte[] { 0, 0, 23, 59 }, 0); // day 6, 00:00 to 23:59
            var schedule = new DbWeekSchedule(table.Rows.Add(values));

            Assert.False(schedule.IsActive(5));
            Assert.True(schedule.IsActive(6));
            Assert.False(schedule.IsActive(0));
        }

        [Fact]
        public void ShuntingAllBellarelInputsSetsBothDisableBitsAndUnshuntingClearsThem()
        {
            var sensor = new BellarelSensor();
            Assert.Equal(3, sensor.GetCalculatedStatus(OrderKind.shuntAllInputs));
            Assert.Equal(0, sensor.GetCalculatedStatus(OrderKind.unshuntAllInputs));
        }

        [Fact]
        public void ANaNStoredInAnAtomicDoubleBecomesZero()
        {
            var value = new AtomicDouble();
            value.SetValue(double.NaN, out _);
            Assert.Equal(0d, value.Value);
        }

        [Fact]
        public void ATransferredFileIsSavedWithExactlyItsBytes()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory, source = "transfer-source.bin", copy = "transfer-copy.bin";
            var data = new byte[] { 1, 2, 3, 4, 5 };
            File.WriteAllBytes(dir + source, data);
            try
            {
                var file = new Calsavex.NIS.Common.ClientSide.TransferedFile();
                file.BufferFromFile(dir + source);
                Assert.True(file.SaveAs(copy));
                Assert.Equal(data, File.ReadAllBytes(dir + copy));

                var stream = new MemoryStream();
                stream.Write(data, 0, data.Length);
                file.BufferFromMemoryStream(stream);
                Assert.True(file.SaveAs(copy));
                Assert.Equal(data, File.ReadAllBytes(dir + copy));
            }
            finally
            {
                File.Delete(dir + source);
                File.Delete(dir + copy);
            }
        }

        [Fact]
        public void AnIntegraEventIsStampedWithItsOwnTime()
        {
            var ev = new IntegraEvent { Year = 2024, Month = 3, Day = 5, Hour = 9, Minute = 30 };
            Assert.Equal(new DateTime(2024, 3, 5, 9, 30, 0), ev.EvDateTime);
        }

        [Fact]
        public void ALanControllerSendsThePwmStateItIsAskedFor()
        {
            var device = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            device.Start();
            var controller = new LanControllerV4("LK", "127.0.0.1", ((System.Net.IPEndPoint)device.LocalEndpoint).Port, "admin", "admin");
            var sent = System.Threading.Tasks.Task.Run(() => controller.SetPWMOutputOnDevice(2, true));
            using (var connection = device.AcceptTcpClient())
                Assert.StartsWith("GET /api/v1/save/?pwm2=1 ", new StreamReader(connection.GetStream()).ReadLine());
            sent.Wait();
            device.Stop();
        }

        [Fact]
        public void ATcpServerReaderReportsAClientsResetAndTakesTheNextClient()
        {
            var free = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            free.Start();
            int port = ((System.Net.IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            var data = new System.Collections.Concurrent.BlockingCollection<byte[]>();
            var errors = new System.Collections.Concurrent.BlockingCollection<Exception>();
            var reader = new Calsavex.NIS.Common.Essential.Integrations.DataReader.Communication.TcpServerCommunication { Port = port };
            Assert.True(reader.Connect(data.Add, errors.Add));
            try
            {
                // A zero linger makes the close a reset.
                using (var client = new System.Net.Sockets.Socket(System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp) { LingerState = new System.Net.Sockets.LingerOption(true, 0) })
                {
                    client.Connect(System.Net.IPAddress.Loopback, port);
                    client.Send(new byte[] { 1 });
                    Assert.True(data.TryTake(out _, 5000));
                }
                Assert.True(errors.TryTake(out _, 5000));
                using (var next = new System.Net.Sockets.TcpClient("127.0.0.1", port))
                {
                    next.GetStream().Write(new byte[] { 2 }, 0, 1);
                    Assert.True(data.TryTake(out var bytes, 5000));
                    Assert.Equal(new byte[] { 2 }, bytes);
                }
            }
            finally
            {
                reader.Disconnect();
            }
        }

        private class GatedSource : Calsavex.NIS.Common.Repositories.SynchronizedRepository<int, string>, Calsavex.NIS.Common.Helpers.IIdReader<int, string>
        {
            public readonly System.Threading.ManualResetEvent Entered = new System.Threading.ManualResetEvent(false), Release = new System.Threading.ManualResetEvent(false);
            private int _reads;
            public int ReadId(string item) => item.Length;
            protected override IEnumerable<string> GetAllCore()
            {
                if (System.Threading.Interlocked.Increment(ref _reads) == 1) { Entered.Set(); Release.WaitOne(5000); }
                return new[] { "a" };
            }
            protected override bool TrySetCore(IEnumerable<string> items) => true;
        }

        [Fact]
        public void ARepositoryReadWhileAnotherThreadFirstLoadsItSeesTheSourceItems()
        {
            var source = new GatedSource();
            var repo = new Calsavex.NIS.Common.Repositories.ConcurrentRepository<int, string>(source, source);
            var first = System.Threading.Tasks.Task.Run(() => repo.Get(1));
            Assert.True(source.Entered.WaitOne(5000));
            var second = repo.Get(1);
            source.Release.Set();
            Assert.Equal("a", second);
            Assert.Equal("a", first.Result);
        }

        private class ConnectingJunsonServer : JunsonServer
        {
            public bool TryConnect() => Connect();
        }

        [Fact]
        public void AJunsonServerWhoseControllersDoNotConnectReportsTheConnectFailed()
        {
            Assert.False(new ConnectingJunsonServer().TryConnect());
        }

        private class UpJunsonController : JunsonController
        {
            public override bool Connect() => true;
        }

        [Fact]
        public void AJunsonServerIsMarkedConnectedWhenItsTimerReconnectsAController()
        {
            var server = new JunsonServer { Id = 900301 };
            var controller = new UpJunsonController { Id = 900302, ParentId = server.Id };
            var flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
            var connections = Kernel.Instance.Connections;
            Kernel.Instance.Connections = Server.Core.Communication.Connections.Instance;
            AppObjects.Instance.AddAppObject(controller);
            try
            {
                typeof(JunsonServer).GetMethod("OnTimedEvent", flags).Invoke(server, new object[] { null, null });
                Assert.True(server.IsConnected);
            }
            finally
            {
                ((System.Timers.Timer)typeof(JunsonServer).GetField("connectTimer", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null)).Enabled = false;
                ((System.Collections.Concurrent.ConcurrentDictionary<long, AppObject>)typeof(AppObjects).GetField("concurrentDictionaryAppObjects", flags).GetValue(AppObjects.Instance)).TryRemove(controller.Id, out _);
                Kernel.Instance.Connections = connections;
            }
        }

        [Fact]
        public void AKantechRestServerWhoseCardListCannotBeReadKeepsItsPersons()
        {
            var file = Loader.GetFileName(typeof(Persons));
            var saved = File.Exists(file) ? File.ReadAllBytes(file) : null;
            var server = new KantechRestServer { Id = 900303 };
            var person = new KantechRestPerson { DeviceId = server.Id };
            Persons.Instance.AddPerson(person);
            try
            {
                var info = new KantechRestPersonnelInfo();
                server.ActualisePersonnel(true, ref info);
                Assert.Contains(person, Persons.Instance.LPersons);
            }
            finally
            {
                Persons.Instance.RemovePerson(person);
                if (saved == null) File.Delete(file); else File.WriteAllBytes(file, saved);
            }
        }

        [Fact]
        public void AListecSerialLineThatCannotOpenIsNotHandedBack()
        {
            var manager = typeof(ListecCentral).Assembly.GetType("Calsavex.NIS.Common.Essential.Integrations.Listec.ListecModbusCommunicationManager");
            var args = new object[] { new ListecConnectionParams(ListecModbusConnectionType.RTU) { Com = 97 }, (byte)1, null, null };
            manager.GetMethod("AddSerialDevice").Invoke(manager.GetProperty("Instance").GetValue(null), args);
            Assert.Null(args[2]);
        }

        [Fact]
        public void AKantechServerReconnectedWhileItsPollersSleepKeepsOnlyTheNewPollers()
        {
            var server = new KantechRestServer { AskPeriod = 100, AskEventPeriod = 100 };
            var flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
            var old = new List<System.Threading.Thread>();
            foreach (var start in new[] { "StartAskingProcedure", "StartAskingForEventsProcedure" })
                typeof(KantechRestServer).GetMethod(start, flags).Invoke(server, null);
            foreach (var thread in new[] { "askThread", "askEvThread" })
                old.Add((System.Threading.Thread)typeof(KantechRestServer).GetField(thread, flags).GetValue(server));
            // The reconnect sets both loop flags true again before the old pollers wake.
            foreach (var start in new[] { "StartAskingProcedure", "StartAskingForEventsProcedure" })
                typeof(KantechRestServer).GetMethod(start, flags).Invoke(server, null);
            try
            {
                Assert.All(old, thread => Assert.True(thread.Join(5000)));
            }
            finally
            {
                typeof(KantechRestServer).GetField("ask", flags).SetValue(server, false);
                typeof(KantechRestServer).GetField("eventAsk", flags).SetValue(server, false);
            }
        }
    }
}
