using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using DorteZa.Command;
using DorteZa.Interface;
using Quasaren.Common.Base;
using Quasaren.Common.Base.Accounts;
using Quasaren.Common.Base.DIO;
using Quasaren.Common.Base.Net;
using Quasaren.Common.Crypt;
using Quasaren.Common.Enums;
using Quasaren.Common.Net;
using Quasaren.Common.Structs;
using Quasaren.Devices.DradeRa;
using Quasaren.Net.QuasarenServer.QuasarenServer_Engine;
using Xunit;

namespace Torlaren.Tests
{
    public class DradeRaTests : IDisposable
    {
        // The server runs DradeRa devices with no video root object; other tests leave one set.
        private readonly Quasaren.Common.QuasarenRootBase previousRoot = Quasaren.Common.Root.BaseQuasarenRoot;

        public DradeRaTests()
        {
            Quasaren.Common.Root.BaseQuasarenRoot = null;
        }

        public void Dispose()
        {
            Quasaren.Common.Root.BaseQuasarenRoot = previousRoot;
        }

        /// <summary>
        /// The remote server's end of the command link, on 127.0.0.1: it answers the driver's
        /// questions from what they ask (login against its user, its info, stream and I/O lists)
        /// and keeps every command it reads.
        /// </summary>
        private class ServerPeer : IReciveElementServer, IDisposable
        {
            private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            private DradeRaSession session;
            private string userName;

            public string Login = "root";
            public string Password = "pass";
            public readonly List<ServerStreamInfo> Streams = new List<ServerStreamInfo>();
            public readonly List<ServerIOInfo> IOs = new List<ServerIOInfo>();
            public readonly BlockingCollection<Command> Received = new BlockingCollection<Command>();

            public ServerPeer()
            {
                listener.Start();
                listener.BeginAcceptTcpClient(ar =>
                {
                    session = new QuasarenServerSession(listener.EndAcceptTcpClient(ar), this);
                    session.Run();
                }, null);
            }

            public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;
            public bool IsAuthorized { get; private set; }
            public User User => null;

            public void NewMessage(Command cmd)
            {
                Received.Add(cmd);
                CommandParameters parameter = cmd.Parameter;
                object answer;
                switch (cmd.Parameter)
                {
                    case CommandParameters.UserName:
                        userName = cmd.ParameterValue as string;
                        return;
                    case CommandParameters.Password:
                        IsAuthorized = userName == Login && cmd.ParameterValue as string == N_MD5.EncodePassword(Password);
                        parameter = CommandParameters.Login;
                        answer = IsAuthorized;
                        break;
                    case CommandParameters.ServerInfo:
                        answer = new ServerInfo { Name = "Remote " + Port, Version = "1.30.2", StartupTime = DateTime.Now };
                        break;
                    case CommandParameters.DeviceList:
                        answer = new ServerDeviceList { StreamsInfo = Streams, QuasarenVersion = 1, QuasarenSubVersion = 30, RevisionNr = 2 };
                        break;
                    case CommandParameters.IOList:
                        answer = new ServerIOList { ListIOInfo = IOs };
                        break;
                    case CommandParameters.TimeServer:
                        answer = DateTime.Now;
                        break;
                    default:
                        return;
                }
                session.SendCommand(Command.CreateAnswer(parameter, answer), cmd);
            }

            public void Send(Command cmd) { Assert.True(session.SendCommand(cmd)); }

            public Command Next(CommandParameters parameter)
            {
                Command cmd;
                while (Received.TryTake(out cmd, 5000))
                    if (cmd.Parameter == parameter)
                        return cmd;
                throw new Xunit.Sdk.XunitException("no " + parameter + " arrived");
            }

            public void SendEvent(CurrentLog log) { }
            public void SendCountersUpdateList(object o) { }
            public void SendPosUpdate() { }
            public void SendPosTextUpdate(object o) { }
            public void SendAnalyticsUpdate(object o) { }
            public void SendThermalUpdate(object o) { }
            public void SendActionCountersValueUpdate(object o) { }
            public void SendIOStateChange(DIO io) { }

            public void Dispose()
            {
                // The server session disposes its element when it closes: close it only once.
                DradeRaSession closing = session;
                session = null;
                listener.Stop();
                closing?.CloseSession();
            }
        }

        private static DradeRa Device(ServerPeer peer)
        {
            var device = new DradeRa();
            device.Address = new AddressIP(IPAddress.Loopback) { Port = peer.Port };
            return device;
        }

        private static void WaitFor(Func<bool> condition, string what)
        {
            DateTime until = DateTime.Now.AddSeconds(10);
            while (!condition())
            {
                Assert.True(DateTime.Now < until, "timed out waiting for " + what);
                Thread.Sleep(20);
            }
        }

        [Fact]
        public void ConnectLogsInAndMirrorsTheServersStreamsAndIOs()
        {
            using (var peer = new ServerPeer())
            {
                peer.Streams.Add(new ServerStreamInfo { Path = "cam1", Description = "Gate", QUASARENId = 11 });
                peer.Streams.Add(new ServerStreamInfo { Path = "cam2", QUASARENId = 12 });
                peer.IOs.Add(new ServerIOInfo { Path = "7/I1", Type = DIOType.Input, OwnerQUASARENId = 7, Value = true });
                peer.IOs.Add(new ServerIOInfo { Path = "7/O1", Type = DIOType.Output, OwnerQUASARENId = 7 });
                DradeRa device = Device(peer);
                try
                {
                    Assert.Equal(ReturnCode.OK, device.Connect());
                    Assert.True(device.IsConnected);
                    Assert.Equal("root", peer.Next(CommandParameters.UserName).ParameterValue);
                    Assert.Equal(N_MD5.EncodePassword("pass"), peer.Next(CommandParameters.Password).ParameterValue);

                    WaitFor(() => device.Channels.Count == 2 && device.DIO.Outputs.Count == 1, "the stream and I/O lists");
                    var streams = device.Channels.Cast<QuasarenStream>().ToList();
                    Assert.Equal(new[] { "cam1", "cam2" }, streams.Select(s => s.Path));
                    Assert.Equal(new[] { "Gate", "cam2" }, streams.Select(s => s.Name));
                    Assert.Equal(new[] { 11, 12 }, streams.Select(s => s.RemoteNMSid));
                    var input = (RemoteDI)device.DIO.Inputs[0];
                    Assert.Equal("7/I1", input.RemotePath);
                    Assert.True(input.Value);
                    Assert.Equal("7/O1", ((RemoteDO)device.DIO.Outputs[0]).RemotePath);
                    WaitFor(() => device.Name == "Remote " + peer.Port, "the server's name");
                    Assert.Equal(new Version(1, 30, 2), device.ServerVersion);
                }
                finally
                {
                    device.Disconnect();
                }
            }
        }

        [Fact]
        public void AWrongPasswordIsRefused()
        {
            using (var peer = new ServerPeer { Password = "other" })
            {
                DradeRa device = Device(peer);
                try
                {
                    Assert.Equal(ReturnCode.ConnectError, device.Connect());
                    Assert.False(device.IsConnected);
                    Assert.Null(peer.Received.FirstOrDefault(c => c.Parameter == CommandParameters.DeviceList));
                }
                finally
                {
                    device.Disconnect();
                }
            }
        }

        [Fact]
        public void RemoteInputsFollowTheServerAndOutputsAreSwitchedOnIt()
        {
            using (var peer = new ServerPeer())
            {
                peer.IOs.Add(new ServerIOInfo { Path = "7/I1", Type = DIOType.Input, OwnerQUASARENId = 7 });
                peer.IOs.Add(new ServerIOInfo { Path = "7/O1", Type = DIOType.Output, OwnerQUASARENId = 7 });
                DradeRa device = Device(peer);
                try
                {
                    Assert.Equal(ReturnCode.OK, device.Connect());
                    WaitFor(() => device.DIO.Outputs.Count == 1, "the I/O list");

                    peer.Send(Command.CreateQuestion(CommandParameters.IOStateChange, new DIO { IOType = DIOType.Input, Path = "7/I1", Value = true }));
                    WaitFor(() => device.DIO.Inputs[0].Value, "the input to follow the server");

                    device.SetOutput(0, true);
                    var package = (IOStateChangePackage)peer.Next(CommandParameters.IOStateUpdate).ParameterValue;
                    Assert.Equal("7/O1", package.Path);
                    Assert.True(package.On);
                    Assert.Equal(7, package.OwnerId);
                }
                finally
                {
                    device.Disconnect();
                }
            }
        }
    }
}
