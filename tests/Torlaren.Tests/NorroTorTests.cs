using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NorroTor;
using NorroTor.Enums;
using NorroTor.Messages;
using NorroTorServer;
using Xunit;

namespace Torlaren.Tests
{
    /// <summary>One established session against a stand-in Ambient server, its configuration read.</summary>
    public sealed class AmbientSessionFixture : IDisposable
    {
        public AmbientServerStandIn Server { get; } = new AmbientServerStandIn
        {
            Login = "operator", Password = "secret", PageSize = 2, HeartbeatInterval = TimeSpan.FromSeconds(1)
        };

        public AmbientUdpComEngine Engine { get; }

        public AmbientSessionFixture()
        {
            Server.Devices.Add(new AmbientElement { Id = 1, Name = "Rack A" });
            Server.Devices.Add(new AmbientElement { Id = 2, Name = "Rack B" });
            Server.Zones.Add(new AmbientZone { Id = 11, Name = "Hall", ParentId = 1, State = 1 });
            Server.Zones.Add(new AmbientZone { Id = 12, Name = "Office", ParentId = 1 });
            Server.Zones.Add(new AmbientZone { Id = 13, Name = "Yard", ParentId = 2 });
            Server.ControlIns.Add(new AmbientElement { Id = 21, Name = "Fire", ParentId = 1 });
            Server.ControlIns.Add(new AmbientElement { Id = 22, Name = "Door", ParentId = 2, State = 1 });
            Server.ControlIns.Add(new AmbientElement { Id = 23, Name = "Reset", ParentId = 2 });
            Server.ControlOuts.Add(new AmbientElement { Id = 31, Name = "Siren", ParentId = 1, State = 1 });
            Server.ControlOuts.Add(new AmbientElement { Id = 32, Name = "Lamp", ParentId = 2 });
            Server.VirtualIns.Add(new AmbientElement { Id = 41, Name = "Evacuate" });
            Server.VirtualOuts.Add(new AmbientElement { Id = 51, Name = "Ack" });
            Server.AudioIns.Add(new AmbientAudioInput { Id = 61, Name = "Mic", ParentId = 1, Type = 1, Priority = 10 });
            Server.AudioIns.Add(new AmbientAudioInput { Id = 62, Name = "Message", ParentId = 2, Type = 2, Priority = 50 });
            Server.Start();

            Engine = new AmbientUdpComEngine("127.0.0.1", Server.Port, "operator", "secret");
            Engine.StartThread();
            Assert.True(NorroTorTests.WaitFor(() => Engine.IsEstablished && Engine.IsAllElements != null, 5000));
            Assert.True(Engine.IsAllElements.Result);
        }

        public void Dispose()
        {
            Engine.Disconnect();
            Engine.StopThread();
            Server.Dispose();
        }
    }

    public class NorroTorTests : IClassFixture<AmbientSessionFixture>
    {
        private readonly AmbientSessionFixture _session;

        public NorroTorTests(AmbientSessionFixture session)
        {
            _session = session;
        }

        internal static bool WaitFor(Func<bool> condition, int milliseconds)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > milliseconds)
                    return false;
                Thread.Sleep(50);
            }
            return true;
        }

        private T Read<T>() where T : AmbientBuilidFrame => (T)_session.Engine.ServerParameters.Find(x => x is T);

        private T NextNotification<T>(NotifiTypesMssg type) where T : NotificationDataBase, new()
        {
            var watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < 3000)
            {
                if (_session.Engine.CollectionNotificationData.TryTake(out byte[] data, 200)
                    && new NotificationDataBase().GetDecodeNotificationType(data) == type)
                {
                    var notification = new T();
                    Assert.True(notification.DecodeResponseFrame(data));
                    return notification;
                }
            }
            throw new TimeoutException(type.ToString());
        }

        [Fact]
        public void ConfigurationIsReadIntoServerParametersAcrossPages()
        {
            Assert.Equal(new[] { "Rack A", "Rack B" }, Read<DevicesNames>().Parameters);
            Assert.Equal(new uint[] { 1, 2 }, Read<DevicesIds>().Parameters);
            Assert.Equal(3u, Read<ZonesCount>().Count);
            Assert.Equal(new[] { "Hall", "Office", "Yard" }, Read<ZonesNames>().Parameters);
            Assert.Equal(new uint[] { 11, 12, 13 }, Read<ZonesIds>().Parameters);
            Assert.Equal(new uint[] { 1, 1, 2 }, Read<ZonesParents>().Parameters);
            Assert.Equal(new[] { "Fire", "Door", "Reset" }, Read<ControlInsNames>().Parameters);
            Assert.Equal(new uint[] { 1, 2, 2 }, Read<ControlInsParents>().Parameters);
            Assert.Equal(new uint[] { 31, 32 }, Read<ControlOutsIds>().Parameters);
            Assert.Equal(new[] { "Evacuate" }, Read<VirtualInsNames>().Parameters);
            Assert.Equal(new uint[] { 51 }, Read<VirtualOutsIds>().Parameters);
            Assert.Equal(new uint[] { 61, 62 }, Read<AudioInsIds>().Parameters);

            var audio = _session.Engine.ServerParameters.OfType<AudioInInfo>().OrderBy(a => a.Id).ToList();
            Assert.Equal(new[] { "Mic", "Message" }, audio.Select(a => a.Name));
            Assert.Equal(new uint[] { 10, 50 }, audio.Select(a => a.Priority));
            Assert.Equal(new uint[] { 1, 2 }, audio.Select(a => a.ParentId));
            var types = _session.Engine.ServerParameters.OfType<AudioType>().OrderBy(t => t.IndexElem);
            Assert.Equal(new uint[] { 1, 2 }, types.Select(t => t.Type));
        }

        [Fact]
        public void PollingReportsZoneInputAndOutputStates()
        {
            _session.Server.ControlOuts[1].State = 1;
            var seen = new Dictionary<string, uint>();
            var expected = new[] { "ZoneState11", "ZoneState12", "ControlInputState22", "ControlInputState23", "ControlOutputState31" };
            Assert.True(WaitFor(() =>
            {
                while (_session.Engine.CollectionElementsStates.TryTake(out AmbientBuilidFrame frame))
                {
                    var state = (NorroTor.Interfaces.IAmbientStateElem)frame;
                    seen[frame.GetType().Name + state.Id] = state.State;
                }
                return expected.All(seen.ContainsKey) && seen.TryGetValue("ControlOutputState32", out uint lamp) && lamp == 1;
            }, 12000));
            Assert.Equal(1u, seen["ZoneState11"]);
            Assert.Equal(0u, seen["ZoneState12"]);
            Assert.Equal(1u, seen["ControlInputState22"]);
            Assert.Equal(0u, seen["ControlInputState23"]);
            Assert.Equal(1u, seen["ControlOutputState31"]);
        }

        [Fact]
        public void CommandsChangeTheServerAndComeBackAsNotifications()
        {
            var engine = _session.Engine;
            engine.AddRequest(new SetControlInputState(21, StateInputOutput.Activate));
            var input = NextNotification<ControlInputStateNotifi>(NotifiTypesMssg.ControlInputState);
            Assert.Equal(new uint[] { 1, 21, 1 }, new[] { input.DeviceID, input.InputID, input.InputState });

            engine.AddRequest(new SetControlInputState(21, StateInputOutput.Toggle));
            Assert.Equal(0u, NextNotification<ControlInputStateNotifi>(NotifiTypesMssg.ControlInputState).InputState);
            Assert.Equal(0u, _session.Server.ControlIns[0].State);

            engine.AddRequest(new SetVirtualInputState(41, StateInputOutput.Activate));
            Assert.True(WaitFor(() => _session.Server.VirtualIns[0].State == 1, 3000));

            engine.AddRequest(new StartAudioConnection(62, 13));
            var start = NextNotification<AudioConnectionStart>(NotifiTypesMssg.AudioConnectionStart);
            Assert.Equal(new uint[] { 2, 62, 13 }, new[] { start.DeviceID, start.AudioInputID, start.ZoneID });
            Assert.Equal(62u, _session.Server.Zones[2].AudioInputId);

            engine.AddRequest(new StopAudioConnection(62, 13));
            var stop = NextNotification<AudioConnectionStop>(NotifiTypesMssg.AudioConnectionStop);
            Assert.Equal(new uint[] { 62, 13 }, new[] { stop.AudioInputID, stop.ZoneID });
            Assert.Equal(0u, _session.Server.Zones[2].AudioInputId);
        }

        [Fact]
        public async Task WrongPasswordIsRefusedAndLostHeartbeatsDisconnect()
        {
            using (var server = new AmbientServerStandIn { Login = "operator", Password = "secret", HeartbeatInterval = TimeSpan.FromSeconds(1) })
            {
                server.Start();
                var refused = new AmbientUdpComEngine("127.0.0.1", server.Port, "operator", "wrong");
                refused.StartThread();
                Thread.Sleep(1500);
                Assert.False(refused.IsEstablished);
                Assert.Equal(0, server.EstablishedSessions);
                refused.Disconnect();
                refused.StopThread();

                var engine = new AmbientUdpComEngine("127.0.0.1", server.Port, "operator", "secret");
                var disconnected = new ManualResetEventSlim();
                engine.OnDisconnect += (s, e) => disconnected.Set();
                engine.StartThread();
                Assert.True(WaitFor(() => engine.IsEstablished && engine.IsAllElements != null, 5000));
                Assert.True(await engine.IsAllElements);
                await Task.Delay(3000);
                Assert.True(engine.IsEstablished);

                server.Dispose();
                Assert.True(disconnected.Wait(TimeSpan.FromSeconds(20)));
                Assert.False(engine.IsEstablished);
                engine.Disconnect();
                engine.StopThread();
            }
        }
    }
}
