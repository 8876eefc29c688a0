using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Calsavex.NIS.Common;
using Calsavex.NIS.Simulator;
using Translation;
using Xunit;

namespace Torlaren.Tests
{
    /// <summary>
    /// M1: the server's SimulatorServer device (023) against a simulated access-control panel (044)
    /// listening on 127.0.0.1.
    /// </summary>
    public class SimulatorTests : IDisposable
    {
        private static long s_lastId = 910000;
        private readonly KaDeCentralInSim _panel;
        private readonly KaDeDoorSim _door;

        public SimulatorTests()
        {
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            // New ids each time, so a connection left from an earlier test finds none of them.
            _panel = new KaDeCentralInSim { Id = ++s_lastId, Name = "KD", IP = "127.0.0.1", Port = port, simulatorType = "KD" };
            _door = new KaDeDoorSim("Door 1", 0, _panel.Id, 1) { Id = ++s_lastId };
            DeviceSims.Instance.AddDeviceSim(_panel);
            DeviceSims.Instance.AddDeviceSim(_door);
        }

        public void Dispose()
        {
            DeviceSims.Instance.RemoveDeviceSim(_panel);
        }

        [Fact]
        public void ServerOfThePanelsTypeIsAcceptedAndAnotherRefused()
        {
            Assert.False(Connect("CCTV").IsConnected);
            Assert.False(_panel.IsConnected);

            Assert.True(Connect("KD").IsConnected);
            Assert.True(_panel.IsConnected);
            Assert.True(_door.IsConnected);
        }

        [Fact]
        public void StateChangedOnTheSimulatorReachesTheServerUnderItsIds()
        {
            var server = Connect("KD");
            _panel.SetState(State.alarm, 1);
            _door.SetState(State.accessGranted, 1);

            var answer = server.Send(new MessageSim(MessageTypeSim.changeState, new List<IdAndStateTable>
            {
                new IdAndStateTable(server.Id, server.States),
                new IdAndStateTable(_door.Id, new StateTable()),
            }));

            var changes = Assert.IsType<List<ChangeStateSim>>(answer.Value).Select(x => $"{x.IdSim} {x.State} {x.Val}");
            Assert.Equal(new[] { $"{server.Id} alarm 1", $"{_door.Id} accessGranted 1", $"{_door.Id} connected 1" }, changes.OrderBy(x => x));
        }

        [Fact]
        public void CommandFromTheServerChangesTheSimulatorsState()
        {
            var server = Connect("KD");

            var answer = server.Send(new MessageSim(MessageTypeSim.doCommand, new ChangeStateSim(_door.Id, State.locked, 1)));

            Assert.True(_door.HasActive(State.locked));
            var change = Assert.Single(Assert.IsType<List<ChangeStateSim>>(answer.Value));
            Assert.Equal((_door.Id, State.locked, 1), (change.IdSim, change.State, change.Val));
        }

        [Fact]
        public void ElementsListedForTheServerHangUnderItsDevice()
        {
            var server = Connect("KD");

            var answer = server.Send(new MessageSim(MessageTypeSim.getList, new TypeSimulator(server.Id, "KD")));

            var door = Assert.IsType<KaDeDoorSim>(Assert.Single(Assert.IsType<List<AppObject>>(answer.Value)));
            Assert.Equal((_door.Id, server.Id), (door.Id, door.ParentId));
            Assert.Equal(_panel.Id, _door.ParentId);
        }

        [Fact]
        public void MessageCarryingATypeOffTheListIsRefused()
        {
            // The simulator answers a plain message, refuses one holding a Version and lets the server go.
            var server = Connect("KD");
            Assert.NotNull(server.Send(new MessageSim(MessageTypeSim.setActualId, null)));
            Assert.Null(server.Send(new MessageSim(MessageTypeSim.setActualId, new Version(1, 0))));

            // The server refuses a list holding an element of a type from outside the simulator messages.
            DeviceSims.Instance.AddDeviceSim(new OtherElement { Id = ++s_lastId, ParentId = _panel.Id });
            Assert.Null(Connect("KD").Send(new MessageSim(MessageTypeSim.getList, new TypeSimulator(5, "KD"))));
        }

        [Fact]
        public void AnAnswerArrivingInPiecesIsReadWholeAndTheNextRequestArrivesClean()
        {
            // A stand-in panel that reads each request straight from the stream and sends its answer in two pieces.
            var panel = new TcpListener(IPAddress.Loopback, 0);
            panel.Start();
            var served = System.Threading.Tasks.Task.Run(() =>
            {
                using (var client = panel.AcceptTcpClient())
                {
                    var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter { Binder = new MessageSimBinder() };
                    for (int i = 0; i < 2; i++)
                    {
                        formatter.Deserialize(client.GetStream());
                        var answer = new MemoryStream();
                        formatter.Serialize(answer, new MessageSim(MessageTypeSim.checkType, true));
                        client.GetStream().Write(answer.ToArray(), 0, 20);
                        System.Threading.Thread.Sleep(200);
                        client.GetStream().Write(answer.ToArray(), 20, (int)answer.Length - 20);
                    }
                }
            });

            var server = new ServerDevice(((IPEndPoint)panel.LocalEndpoint).Port, "KD");
            server.Open();
            Assert.True(server.IsConnected);
            Assert.Equal(true, server.Send(new MessageSim(MessageTypeSim.checkType, null))?.Value);
            served.Wait();
            panel.Stop();
        }

        [Fact]
        public void SavedPanelsComeBackWithTheirElementsAndLanguage()
        {
            var folder = Path.Combine(Path.GetTempPath(), "simulator-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            var sims = new DeviceSims { ApplicationLang = LanguageName.en };
            sims.LDeviceSims.AddRange(new AppObject[] { _panel, _door });
            try
            {
                Assert.True(sims.Save(folder));
                var read = Loader.Load<DeviceSims>(Loader.GetFileName(typeof(DeviceSims), folder));

                Assert.Equal(LanguageName.en, read.ApplicationLang);
                var panel = Assert.IsType<KaDeCentralInSim>(read.LDeviceSims[0]);
                Assert.Equal((_panel.Id, _panel.Port, "KD"), (panel.Id, panel.Port, panel.simulatorType));
                var door = Assert.IsType<KaDeDoorSim>(read.LDeviceSims[1]);
                Assert.Equal((_door.Id, _panel.Id), (door.Id, door.ParentId));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// The server's own connect pass. Under Mono it stops after the panel's answer, where the
        /// connected state is logged through the WPF-coloured journal, so the state tells the answer.
        /// </summary>
        private ServerDevice Connect(string type)
        {
            var server = new ServerDevice(_panel.Port, type);
            server.Open();
            return server;
        }

        private class ServerDevice : KaDeCentral
        {
            public ServerDevice(int port, string type) : base("Simulator", "127.0.0.1", port, type)
            {
                Id = 5;
            }

            public bool Open() => Connect();

            public MessageSim Send(MessageSim message) => SendAndRead(message);
        }

        [Serializable]
        private class OtherElement : SystemElem
        {
        }
    }
}
