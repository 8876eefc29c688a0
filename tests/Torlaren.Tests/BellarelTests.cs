using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Bellarel.Common;
using Bellarel.Comunication;
using Bellarel.Comunication.Encryption;
using Bellarel.Comunication.TCPFrame;
using Bellarel.Comunication.TCPFrame.Locations;
using Bellarel.Enums;
using BellarelManager;
using Xunit;

namespace Torlaren.Tests
{
    /// <summary>A driver client joined to the network-manager stand-in as the server joins it.</summary>
    public sealed class BellarelSession : IBellarelLogger, IDisposable
    {
        public ManagerStandIn Manager { get; }
        public BellarelTcp Client { get; }
        public BlockingCollection<BellarelConnectionResult> Results { get; } = new BlockingCollection<BellarelConnectionResult>();
        public BlockingCollection<TCPFrameBase> Frames { get; } = new BlockingCollection<TCPFrameBase>();

        public BellarelSession() : this(BellarelTests.Nodes(), false, null)
        {
            Assert.Equal(BellarelConnectionResult.Connected, BellarelTests.Take(Results));
        }

        internal BellarelSession(IEnumerable<ManagerNode> nodes, bool tls, Func<ManagerStandIn, BellarelConnectionParams> makeParams)
        {
            Manager = new ManagerStandIn(nodes, tls);
            Client = new BellarelTcp(this);
            Client.OnConnectionResult += (s, e) => Results.Add(e.ConnectionResult);
            Client.MessageReceived += (s, e) => Frames.Add(e.Frame);
            Client.ConnectTo(makeParams?.Invoke(Manager) ?? new BellarelConnectionParams("127.0.0.1", 1) { Port = Manager.Port });
        }

        public T Next<T>() where T : TCPFrameBase
        {
            var until = DateTime.Now.AddSeconds(5);
            while (Frames.TryTake(out var f, Math.Max(0, (int)(until - DateTime.Now).TotalMilliseconds)))
                if (f is T t)
                    return t;
            throw new TimeoutException("no " + typeof(T).Name);
        }

        public T Answer<T>(Task<BellarelSendingTaskResult> ask) where T : TCPFrameBase
        {
            Assert.True(ask.Result.IsCempleted, ask.Result.Desc);
            return Next<T>();
        }

        public void Error(BellarelEventArgs ev) { }
        public void Information(BellarelEventArgs ev) { }
        public void Error(string text, BellarelExceptionEventArgs ev) { }

        public void Dispose()
        {
            Client.Disconnect();
            Manager.Dispose();
        }
    }

    public class BellarelTests : IClassFixture<BellarelSession>
    {
        private readonly BellarelSession s;

        public BellarelTests(BellarelSession session)
        {
            s = session;
        }

        internal static ManagerNode[] Nodes()
        {
            var fence = new ManagerNode(3, (int)BellarelDeviceType.SilverOmniTrax, "North fence",
                new[] { "Gate", "Fence A", "Fence B" }, new[] { "Siren", "Light" }, 4)
            {
                Ranges = new List<int[]> { new[] { 1, 0, 0, 120 }, new[] { 2, 1, 120, 300 } },
                GpsPath = { new[] { 52.25f, 21.0f, 90.5f }, new[] { 52.5f, 21.25f, 91f } }
            };
            var dish = new ManagerNode(7, (int)BellarelDeviceType.KryptonSU_G2, "Roof", new[] { "Dish" }, new string[0], 2);
            return new[] { fence, dish };
        }

        internal static BellarelConnectionResult Take(BlockingCollection<BellarelConnectionResult> results)
        {
            Assert.True(results.TryTake(out var r, 20000), "no connection result");
            return r;
        }

        private static bool WaitFor(Func<bool> condition)
        {
            var until = DateTime.Now.AddSeconds(5);
            while (!condition() && DateTime.Now < until)
                Thread.Sleep(20);
            return condition();
        }

        [Fact]
        public async Task Connect_DeviceTypesGiveTheAvailableNodesAndTheirPoints()
        {
            Assert.True(WaitFor(() => s.Client.CheckIfDeviceExists(7)));
            Assert.True(s.Client.CheckIfDeviceTypeIsOk(3, (int)BellarelDeviceType.SilverOmniTrax));
            Assert.False(s.Client.CheckIfDeviceExists(9));

            Assert.True(await s.Client.GetAllElements(out var nodes));
            var fence = nodes.Single(n => n.DeviceAddress == 3);
            Assert.True(fence.IsSilverDevice);
            Assert.Equal("North fence", fence.Name);
            Assert.Equal(new[] { "Gate", "Fence A", "Fence B" }, fence.ZonesOrInputs.Select(z => z.Name));
            Assert.Equal(new[] { "Siren", "Light" }, fence.ControlsAndOutputs.Select(o => o.Name));
            var gate = fence.ZonesOrInputs[0];
            Assert.Equal(RangeSide.SideA, gate.Ranges.Single().Side);
            Assert.Equal(120, gate.Ranges.Single().End);
            Assert.Equal(new[] { 52.25f, 52.5f }, gate.Positions.Select(p => p.Latitude));
            Assert.Equal(RangeSide.SideB, fence.ZonesOrInputs[1].Ranges.Single().Side);
            Assert.True(nodes.Single(n => n.DeviceAddress == 7).IsKryptonDevice);
        }

        [Fact]
        public void Queries_EachAnswerArrivesParsed()
        {
            while (s.Frames.TryTake(out _)) { }
            var node = s.Manager.Nodes[0];
            node.Diagnostics[1] = true;
            node.SensorStates = new byte[] { 1, 0, 2 };
            node.Shunts = new byte[] { 0, 1, 0 };
            node.PreAlarms[1] = true;
            node.Troubles[2] = true;
            node.SensorUse[1] = 0x08;
            node.OutputsInUse[0] = false;
            node.Summary = 0x11;
            node.DataBaseVersion = 42;

            var version = s.Answer<VersionFrame>(s.Client.AskForVersion());
            Assert.Equal(new byte?[] { 3, 1, 4, 15 }, new[] { version.Xnum, version.Ynum, version.Znum, version.Buildnum });
            Assert.True(s.Answer<CommunicationStatusFrame>(s.Client.GetCommStatus(3)).Elements.Single().IsConnected);
            Assert.Equal(new[] { false, true, false, false }, s.Answer<DiagAlarmsFrame>(s.Client.GetDiagAlarm(3)).Elements.Select(e => e.Exists));
            Assert.True(s.Answer<SensorAlarmFrame>(s.Client.GetSensorAlarm(3, 1)).IsAlarm);
            var alarms = s.Answer<SensorAlarmListFrame>(s.Client.GetSensorAlarmList(3)).Elements;
            Assert.Equal(new[] { true, false, false }, alarms.Select(e => e.IsAlarm));
            Assert.True(alarms[2].IsTamper);
            Assert.True(s.Answer<FilterAlarmFrame>(s.Client.GetFilterAlarm(3, 3)).IsTamper);
            Assert.Equal(new[] { 1, 0, 2 }, s.Answer<FilterAlarmListFrame>(s.Client.GetFilterAlarms(3)).Elements.Select(e => e.Status));

            var shunt = s.Answer<ShuntFrame>(s.Client.GetShunt(3, 2));
            Assert.True(shunt.IsAlarmDisable && !shunt.IsTamperDisable);
            shunt = s.Answer<ShuntFrame>(s.Client.SetShunt(3, 3, ShuntMonitoringSource.VIOLATION, ShuntMonitoringSource.VIOLATION));
            Assert.True(shunt.IsTamperDisable && !shunt.IsAlarmDisable);
            Assert.Equal(new[] { 0, 1, 2 }, s.Answer<ShuntListFrame>(s.Client.GetShuntList(3)).Elements.Select(e => e.Status));
            var shunts = new List<ShuntListElement> { new ShuntListElement(1, 2), new ShuntListElement(2, 0), new ShuntListElement(3, 1) };
            Assert.Equal(new[] { 2, 0, 1 }, s.Answer<ShuntListFrame>(s.Client.SetShuntList(3, shunts)).Elements.Select(e => e.Status));

            Assert.Equal(1, s.Answer<ControlOutputFrame>(s.Client.GetControlOutput(3, 2, true)).State);
            var outputs = new List<PointListElement> { new PointListElement(1, 1), new PointListElement(2, 0) };
            Assert.Equal(new[] { true, false }, s.Answer<ControlOutputsFrame>(s.Client.SetControlOutputs(3, outputs)).Elements.Select(e => e.IsActive));
            Assert.Equal(new[] { true, false }, s.Answer<ControlOutputsFrame>(s.Client.GetControlOutputs(3)).Elements.Select(e => e.IsActive));
            Assert.Equal(new[] { false, true }, s.Answer<ControlInUseFrame>(s.Client.GetControlInUse(3)).Elements.Select(e => e.IsInUse));

            s.Answer<StandByFrame>(s.Client.GetStandBy());
            Assert.True(s.Answer<MateStatFrame>(s.Client.GetMateState()).IsActive);
            Assert.Equal(new[] { false, true, false }, s.Answer<PreAlarmsFrame>(s.Client.GetPreAlarms(3)).Elements.Select(e => e.IsPreAlarm));
            var inUse = s.Answer<SensorInUseFrame>(s.Client.GetSensorInUse(3)).Elements;
            Assert.True(inUse[1].IsInUse && !inUse[1].IsAlarmSupport && inUse[0].IsAlarmSupport);
            Assert.Equal(new[] { false, false, true }, s.Answer<SensorTroubleFrame>(s.Client.GetSensorTrouble(3)).Elements.Select(e => e.HasTrouble));
            var summary = s.Answer<SummaryDeviceFrame>(s.Client.GetSummaryDevice(3));
            Assert.True(summary.IsCommunicationFail && summary.IsTamperAlarm && !summary.IsAnySiteFault);
            Assert.True(s.Answer<SummaryInUseFrame>(s.Client.GetSummaryDeviceInUse(3)).IsTamper);
            Assert.Equal(42, s.Answer<DataBaseVersionFrame>(s.Client.GetDataBaseVersion(3)).DataBaseVersion);

            Assert.Equal(new[] { 0, 120 }, s.Client.GetRangeAlarms(3).Elements.Select(e => e.RangeStart));
            Assert.Equal(new[] { 90.5f, 91f }, s.Client.GetGraphAlarms(3).GetElemsByNum(1).Select(e => e.Altitude));
            Assert.Equal("Fence A", s.Client.GetDescription(3, 2, BellarelDescriptionEnum.SensorPoint).Desc);
        }

        [Fact]
        public void Unsolicited_FramesRaiseMessageReceived()
        {
            Assert.True(WaitFor(() => s.Client.CheckIfDeviceExists(3)));
            while (s.Frames.TryTake(out _)) { }

            s.Manager.SetSensorState(3, 2, 1);
            var alarm = s.Next<SensorAlarmFrame>();
            Assert.True(alarm.DeviceAddress == 3 && alarm.SensorAlarmNumber == 2 && alarm.IsAlarm);

            // An OmniTrax device's alarm carries its location: 0xC00A is 10 m on side B.
            s.Manager.Send(6, new byte[] { 3, 0, 1, 0, 1, 1, 0, 0x0a, 0xc0 });
            var location = Assert.IsType<OmniTraxLocationItem>(s.Next<SensorAlarmFrame>().LocationItem);
            Assert.True(location.Meter == 10 && location.Side == 1);

            s.Manager.Send(4, new byte[] { 3, 0, 2, 0, 1 });
            var diag = s.Next<DiagAlarmFrame>();
            Assert.True(diag.PointAddress == 2 && diag.AlarmState == true);

            s.Manager.Send(28, new byte[] { 1, 2 });
            Assert.True(s.Next<UnknownMessage>().IsUnexpectedMessage);
        }

        [Fact]
        public void Shunt_TwoByteAddressAndSensorAbove255AreDecoded()
        {
            Assert.True(WaitFor(() => s.Client.CheckIfDeviceExists(3)));
            while (s.Frames.TryTake(out _)) { }

            s.Manager.Send((int)MessageType.NM_MT_SHUNT, new byte[] { 0x2c, 0x01, 0x01, 0x02, 3, 1 });
            var shunt = s.Next<ShuntFrame>();
            Assert.True(shunt.DeviceAddress == 300 && shunt.SensorAlarmNumber == 513 && shunt.IsAlarmDisable);
        }

        [Fact]
        public void ConnectionLoss_IsReported()
        {
            using (var own = new BellarelSession(Nodes(), false, null))
            {
                Assert.Equal(BellarelConnectionResult.Connected, Take(own.Results));
                own.Manager.DropClients();
                Assert.Equal(BellarelConnectionResult.ServerDisconnected, Take(own.Results));
                Assert.False(own.Client.IsConnected);
            }
        }

        [Fact]
        public void Connect_NoManagerListening_ReportsCantConnect()
        {
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            var results = new BlockingCollection<BellarelConnectionResult>();
            var client = new BellarelTcp(s);
            client.OnConnectionResult += (o, e) => results.Add(e.ConnectionResult);
            client.ConnectTo(new BellarelConnectionParams("127.0.0.1", 1) { Port = port });
            Assert.Equal(BellarelConnectionResult.CantConnect, Take(results));
            Assert.False(client.IsConnected);
        }

        [Fact]
        public void Tls_ClientCertificateAndPkcs8KeyFile()
        {
            string folder = Path.Combine(Path.GetTempPath(), "bellarel-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            ClientCredentials files = null;
            // On Windows the driver reads the key from the PKCS#8 file and sets it on the bare
            // certificate; Mono cannot set a certificate's private key, so there the certificate
            // file carries the key (PKCS#12) and the PKCS#8 file is checked against it below.
            bool mono = Type.GetType("Mono.Runtime") != null;
            using (var tls = new BellarelSession(Nodes(), true, m =>
            {
                files = m.ExportClientCredentials(folder);
                return new BellarelConnectionParams("127.0.0.1", 1, SslProtocols.Tls12, mono ? files.PfxFile : files.CertificateFile, files.KeyFile) { Port = m.Port };
            }))
            {
                Assert.Equal(BellarelConnectionResult.Connected, Take(tls.Results));
                Assert.Equal("CN=Bellarel client", tls.Manager.ClientCertificateSubject);
                Assert.True(tls.Answer<MateStatFrame>(tls.Client.GetMateState()).IsActive);
            }

            RSA key = RSAPKCS8Provider.GetProviderFromPrivateKey(files.KeyFile);
            var data = new byte[] { 1, 2, 3 };
            var certificateKey = (RSA)new X509Certificate2(files.CertificateFile).PublicKey.Key;
            Assert.True(certificateKey.VerifyData(data, key.SignData(data, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1),
                HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
            Directory.Delete(folder, true);
        }

        [Fact]
        public void PrivateKeyOfADsaCertificateIsNoNewRsaKey()
        {
            string folder = Path.Combine(Path.GetTempPath(), "bellarel-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            using (var manager = new ManagerStandIn(Nodes(), true))
            {
                var files = manager.ExportClientCredentials(folder);
                var get = typeof(PrivateKeyCryptoProvider).GetMethod("GetAlgorithmProvider", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                Assert.Null(get.Invoke(new PrivateKeyCryptoProvider(null), new object[] { "1.2.840.10040.4.1", files.KeyFile }));
            }
            Directory.Delete(folder, true);
        }

        [Fact]
        public void LM1000Location_PositionBitsAreNoAlarmOrTamper()
        {
            // 7 m, no alarm or tamper.
            var location = new LM1000Location((int)DevicesTypes.LM1000, new byte[] { 0x07, 0x00 });
            typeof(LocationItem).GetMethod("DecodeLocation", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(location, null);
            Assert.True(location.HeadPosition == 7 && !location.IsAlarm && !location.IsTamper);
        }
    }
}
