using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using Quasaren.Common;
using Quasaren.Common.Base;
using Quasaren.Common.Base.Accounts;
using Quasaren.Common.Base.DataStream;
using Quasaren.Common.Base.Net;
using Quasaren.Common.Crypt;
using Quasaren.Common.Enums;
using Quasaren.Common.Enums.Devices;
using Quasaren.Common.Interfaces;
using Quasaren.Common.Interfaces.Devices;
using Quasaren.Common.Interfaces.Devices.IP;
using Quasaren.Common.Interfaces.NBuffer;
using Quasaren.Net.Firewall;
using Quasaren.Common.Base.Time;
using Quasaren.Common.Net;
using Quasaren.Net.PlaybackServer.PlaybackCamera;
using Quasaren.Net.PlaybackServer.PlayBackClient;
using Quasaren.Net.PlaybackServer.PlaybackServer_Common;
using Quasaren.Net.PlaybackServer.PlaybackServer_Common.Command;
using Quasaren.Net.PlaybackServer.PlaybackServer_Common.Interface;
using Quasaren.Net.Server.Configure;
using Seldelor.Utilities.Serializers;
using Xunit;

namespace Torlaren.Tests
{
    /// <summary>
    /// The recording server's side of the playback link, for the tests: it asks for the login and
    /// the password, then answers the client's requests from a recording of frames 40 ms apart.
    /// Values go out as numbers, as the client reads them.
    /// </summary>
    public sealed class RecordingPeer : IRecivePlayback
    {
        public static readonly DateTime Start = new DateTime(2024, 5, 6, 10, 0, 0);
        private PlaybackSession session;
        private int sent;

        public string Login { get; set; }
        public bool IsLogged { get; set; }
        public string SelectPath { get; private set; }
        public DateTime LastSetStartStamp { get; private set; }
        public User User => null;
        public ICamera LiveStream => null;
        public int FramesAsked;

        public void SetSession(PlaybackSession s) => session = s;
        public bool NewSourceData(byte[] data) => false;
        public bool Dispose() => true;

        public bool NewConnection() => Send(CommandType.Command, CommandParameters.Login, null);

        public bool NewCommand(Command cmd)
        {
            switch (cmd.Parameter)
            {
                case CommandParameters.Login:
                    Login = cmd.ParameterValue as string;
                    return Send(CommandType.Command, CommandParameters.Password, null);
                case CommandParameters.Password:
                    IsLogged = Login == "root" && (string)cmd.ParameterValue == N_MD5.EncodePassword("pass");
                    return Send(CommandType.Response, CommandParameters.Login, (int)(IsLogged ? CommandValue.Success : CommandValue.Failed));
                case CommandParameters.Share_Media_File:
                    SelectPath = (string)cmd.ParameterValue;
                    return Send(CommandType.Response, CommandParameters.Share_Media_File, (int)CommandValue.Success);
                case CommandParameters.GetAvailableDates:
                    return Send(CommandType.Response, CommandParameters.GetAvailableDates, new List<DateTimeAndCount> { new DateTimeAndCount(Start) });
                case CommandParameters.SetShareMediaStream:
                    return Send(CommandType.Response, CommandParameters.SetShareMediaStream, new Day { DayStamp = (DateTime)cmd.ParameterValue });
                case CommandParameters.GetRecordInfo:
                    return Send(CommandType.Response, CommandParameters.GetRecordInfo, new RecordInfo { IsRecord = true, RecordFrom = Start, RecordTo = Start.AddHours(2) });
                case CommandParameters.ShareMediaTimeStamp:
                    LastSetStartStamp = (DateTime)cmd.ParameterValue;
                    sent = 0;
                    return Send(CommandType.Response, CommandParameters.ShareMediaTimeStamp, (int)CommandValue.Success);
                case CommandParameters.GetNextFrame:
                    int count = Convert.ToInt32(cmd.ParameterValue);
                    Interlocked.Add(ref FramesAsked, count);
                    for (int i = 0; i < count; i++, sent++)
                    {
                        DateTime stamp = LastSetStartStamp.AddMilliseconds(40 * sent);
                        byte[] frame = new DataFrame(new HeadFrameVideo { FrameType = FrameType.vH264_I, TimeStamp = stamp }, new byte[] { 1, 2, 3, (byte)sent }).ToArray();
                        byte[] packet = new byte[frame.Length + 8];
                        frame.CopyTo(packet, 0);
                        BitConverter.GetBytes(stamp.ToBinary()).CopyTo(packet, frame.Length);
                        session.SendSourceData(packet);
                    }
                    return true;
            }
            return false;
        }

        private bool Send(CommandType type, CommandParameters parameter, object value)
        {
            return session.SendCommand(new Command(type, parameter, value));
        }
    }

    /// <summary>
    /// A playback server on the TCP server base: each connection gets a playback session with a
    /// RecordingPeer.
    /// </summary>
    public sealed class TestPlaybackServer : Quasaren.Net.Server.Server
    {
        private readonly ManualResetEventSlim running = new ManualResetEventSlim();
        public readonly List<RecordingPeer> Peers = new List<RecordingPeer>();

        public TestPlaybackServer()
        {
            if (Root.BaseQuasarenRoot == null)
                Root.BaseQuasarenRoot = new QuasarenRootBase();
            ServerRunSuccess += (s, e) => running.Set();
        }

        public override string ServerType => "Playback";
        protected override ServerConfigure GetDefaultConfig() => new ServerConfigure { Port = 0 };

        protected override IServerSession CreateSession(TcpClient client)
        {
            var peer = new RecordingPeer();
            lock (Peers)
                Peers.Add(peer);
            return new PlaybackSession(client, peer, SerializationMethod.NJSON);
        }

        public int Start()
        {
            Open();
            Assert.True(running.Wait(5000), "the server did not start");
            return ((IPEndPoint)listner.LocalEndpoint).Port;
        }
    }

    /// <summary>
    /// Answers every member of the interfaces it stands for from a table (properties by name),
    /// with the default value for the rest.
    /// </summary>
    public sealed class TableProxy : RealProxy, IRemotingTypeInfo
    {
        private readonly Dictionary<string, object> values;

        private TableProxy(Type type, Dictionary<string, object> values) : base(type)
        {
            this.values = values;
        }

        public static T Of<T>(Dictionary<string, object> values) => (T)new TableProxy(typeof(T), values).GetTransparentProxy();

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            string name = call.MethodName.StartsWith("get_") ? call.MethodName.Substring(4) : call.MethodName;
            Type returns = ((System.Reflection.MethodInfo)call.MethodBase).ReturnType;
            if (!values.TryGetValue(name, out object value) && returns.IsValueType && returns != typeof(void))
                value = Activator.CreateInstance(returns);
            return new ReturnMessage(value, null, 0, call.LogicalCallContext, call);
        }

        public string TypeName { get; set; }
        public bool CanCastTo(Type fromType, object o) => true;
    }

    public class PlaybackTests
    {
        private static IVirtualCamera PlayingCamera()
        {
            var device = TableProxy.Of<IDeviceIP>(new Dictionary<string, object> { ["IsConnected"] = true });
            return TableProxy.Of<IVirtualCamera>(new Dictionary<string, object>
            {
                ["Device"] = device, ["State"] = ECameraState.Playing, ["Speed"] = 1.0
            });
        }

        private static void WaitFor(Func<bool> condition, string what)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.ElapsedMilliseconds < 10000, what);
                Thread.Sleep(20);
            }
        }

        [Fact]
        public void ClientLogsInSharesTheRecordingAndPlaysItsFrames()
        {
            var server = new TestPlaybackServer();
            int port = server.Start();
            try
            {
                var client = new PlaybackClient(new AddressIP("127.0.0.1"), port, "cam-7", "root", "pass", PlayingCamera(), false);
                WaitFor(() => client.AvailableDatesList != null, "no recorded dates came");

                RecordingPeer peer = server.Peers[0];
                Assert.True(client.IsLogged);
                Assert.Equal("cam-7", peer.SelectPath);
                Assert.Equal(RecordingPeer.Start.Date, client.AvailableDatesList[0].Stamp);
                Assert.Equal(1, server.GetAcctuallyConnectionCount());

                DateTime from = RecordingPeer.Start.AddMinutes(5);
                client.Initialize(from, 0, 0, 0);
                Assert.True(((IReader)client).IsInitialize);
                Assert.Equal(from, peer.LastSetStartStamp);

                IDataItem first = client.GetNextFrame(from);
                IDataItem second = client.GetNextFrame(from);
                Assert.Equal(from, first.DataTimeStamp);
                Assert.Equal(from.AddMilliseconds(40), second.DataTimeStamp);
                Assert.True(first.IsFullFrame);
                // The client asks in batches of five, and may already have asked for the next batch.
                Assert.True(peer.FramesAsked > 0 && peer.FramesAsked % 5 == 0, "frames asked: " + peer.FramesAsked);

                ((IReader)client).Release();
                WaitFor(() => server.GetAcctuallyConnectionCount() == 0, "the closed session stayed on the server");
            }
            finally
            {
                server.Close();
            }
        }

        [Fact]
        public void PlaybackChannelOfARemoteCameraShowsTheServersCalendarAndRecordRange()
        {
            var server = new TestPlaybackServer();
            int port = server.Start();
            try
            {
                var device = TableProxy.Of<IDradeRa>(new Dictionary<string, object>
                {
                    ["IsConnected"] = true, ["Address"] = new AddressIP("127.0.0.1"), ["QuasarenPlaybackPort"] = port,
                    ["Login"] = "root", ["Password"] = "pass", ["ServerVersion"] = new Version(1, 30, 0)
                });
                var stream = TableProxy.Of<ICamera>(new Dictionary<string, object> { ["Device"] = device });
                var camera = TableProxy.Of<ICamera>(new Dictionary<string, object>
                {
                    ["Device"] = device, ["StreamMain"] = stream, ["Path"] = "cam-9", ["QuasarenId"] = 9, ["Name"] = "Gate"
                });

                var channel = new PlaybackChannel(camera, 100, false);
                channel.CurrentUser = new User { Name = "operator", OwnerGroup = new Group { GroupType = GroupType.Admin } };
                WaitFor(() => channel.AvailableDatesList != null, "no recorded dates came");
                Assert.Equal("cam-9", server.Peers[0].SelectPath);
                Assert.Equal(RecordingPeer.Start.Date, channel.GetRecordedDate()[0].Stamp);

                Assert.Equal(0, channel.PlayableFillDay(RecordingPeer.Start, false));
                Assert.Equal(RecordingPeer.Start.Date, channel.CurrentDay.DayStamp);
                WaitFor(() => channel.GetTimeBeginRecord() == RecordingPeer.Start, "no record range came");
                Assert.Equal(RecordingPeer.Start.AddHours(2), channel.GetTimeEndRecord());
            }
            finally
            {
                server.Close();
            }
        }

        [Fact]
        public void WrongPasswordIsRefusedAndTheClientTakesNoFurtherStep()
        {
            var server = new TestPlaybackServer();
            int port = server.Start();
            try
            {
                var client = new PlaybackClient(new AddressIP("127.0.0.1"), port, "cam-7", "root", "wrong", PlayingCamera(), false);
                WaitFor(() => client.AccessDenied, "the refusal was not seen");
                Assert.False(client.IsLogged);
                Assert.Null(server.Peers[0].SelectPath);
            }
            finally
            {
                server.Close();
            }
        }

        [Fact]
        public void SessionFindsTheFrameHeaderAfterNoiseAndSplitsCommandsFromData()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var raw = new TcpClient("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
            var peer = new CollectingPeer();
            var session = new PlaybackSession(listener.AcceptTcpClient(), peer, SerializationMethod.NJSON);
            try
            {
                var sender = new Serializer(SerializationMethod.Json);
                byte[] json = sender.SerializeToArray(new Command(CommandType.Command, CommandParameters.Share_Media_File, "cam-3"));
                var wire = new List<byte>(new byte[] { 78, 79, 86, 1, 2 });
                wire.AddRange(Frame(PlaybackData.PlaybackHeaderControlBytes.Json, json));
                wire.AddRange(Frame(PlaybackData.PlaybackHeaderControlBytes.Data, new byte[] { 7, 7, 7 }));
                raw.GetStream().Write(wire.ToArray(), 0, wire.Count);

                WaitFor(() => peer.Data != null, "the data frame was not delivered");
                Assert.Equal(CommandParameters.Share_Media_File, peer.Command.Parameter);
                Assert.Equal("cam-3", peer.Command.ParameterValue);
                Assert.Equal(new byte[] { 7, 7, 7 }, peer.Data);
            }
            finally
            {
                session.CloseSession();
                raw.Close();
                listener.Stop();
            }
        }

        private static byte[] Frame(byte control, byte[] payload)
        {
            var frame = new List<byte>(ConstInfo.NOVUSHEADER);
            frame.AddRange(BitConverter.GetBytes(payload.Length));
            frame.Add(control);
            frame.AddRange(payload);
            frame.AddRange(ConstInfo.NOVUSEND);
            return frame.ToArray();
        }

        private sealed class CollectingPeer : IRecivePlayback
        {
            public volatile Command Command;
            public volatile byte[] Data;
            public bool NewCommand(Command cmd) { Command = cmd; return true; }
            public bool NewSourceData(byte[] data) { Data = data; return true; }
            public void SetSession(PlaybackSession session) { }
            public bool NewConnection() => true;
            public bool Dispose() => true;
            public string Login { get; set; }
            public bool IsLogged { get; set; } = true;
            public DateTime LastSetStartStamp => DateTime.MinValue;
            public string SelectPath => "";
            public User User => null;
            public ICamera LiveStream => null;
        }

        [Fact]
        public void ServerRefusesDeniedAddressesDropsSilentSessionsAndKeepsItsConfig()
        {
            var server = new TestPlaybackServer();
            int port = server.Start();
            FirewallConfig rules = Firewall.Instance.Config;
            try
            {
                Assert.Same(Firewall.Instance, Root.Firewall);
                Firewall.Instance.Config = new FirewallConfig { IpMode = IpModeFiltring.UseDenyList, KeepAliveConnection = 1 };
                Assert.True(server.AddAddressToDenyList("127.0.0.1:4000"));
                Assert.False(server.AddAddressToDenyList("127.0.0.1"));
                using (var denied = new TcpClient("127.0.0.1", port))
                {
                    denied.ReceiveTimeout = 5000;
                    Assert.Equal(0, denied.GetStream().Read(new byte[64], 0, 64));
                }
                Assert.Empty(server.Peers);

                Firewall.Instance.Config = new FirewallConfig { KeepAliveConnection = 1 };
                using (var silent = new TcpClient("127.0.0.1", port))
                {
                    WaitFor(() => server.GetAcctuallyConnectionCount() == 1, "the connection got no session");
                    var watch = Stopwatch.StartNew();
                    WaitFor(() => server.GetAcctuallyConnectionCount() == 0, "the silent session was kept");
                    Assert.True(watch.ElapsedMilliseconds < 3500, "dropped only by the login timeout");
                }

                Firewall.Instance.Config = new FirewallConfig { IpMode = IpModeFiltring.UseAllowList };
                Assert.False(Root.Firewall.TestIpAddress(IPAddress.Loopback));
                Assert.True(server.AddAddressToAllowList("127.0.0.1"));
                Assert.True(Root.Firewall.TestIpAddress(IPAddress.Loopback));

                server.Configure.Port = 5599;
                Assert.True(server.SaveConfig());
                var again = new TestPlaybackServer();
                Assert.True(again.LoadConfig());
                Assert.Equal(5599, again.Configure.Port);
            }
            finally
            {
                Firewall.Instance.Config = rules;
                server.Close();
            }
        }
    }
}
