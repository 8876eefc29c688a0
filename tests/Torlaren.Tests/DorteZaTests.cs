using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using DorteZa.Command;
using DorteZa.Interface;
using Quasaren.Common.Base.Accounts;
using Quasaren.Common.Base.DIO;
using Quasaren.Common.Enums.Devices;
using Quasaren.Common.Structs;
using Quasaren.Net.QuasarenServer.QuasarenServer_Engine;
using Seldelor.Utilities.Serializers;
using Xunit;

namespace Torlaren.Tests
{
    public class DorteZaTests
    {
        /// <summary>
        /// The test's end of a session: it keeps the commands the session reads.
        /// </summary>
        private class Peer : IReciveElementServer
        {
            public readonly BlockingCollection<Command> Received = new BlockingCollection<Command>();
            public bool IsAuthorized { get; set; }
            public User User { get; set; }
            public void NewMessage(Command cmd) { Received.Add(cmd); }
            public void SendEvent(CurrentLog log) { }
            public void SendCountersUpdateList(object o) { }
            public void SendPosUpdate() { }
            public void SendPosTextUpdate(object o) { }
            public void SendAnalyticsUpdate(object o) { }
            public void SendThermalUpdate(object o) { }
            public void SendActionCountersValueUpdate(object o) { }
            public void SendIOStateChange(DIO io) { }

            public Command Next()
            {
                Command cmd;
                Assert.True(Received.TryTake(out cmd, 5000), "no command arrived");
                return cmd;
            }
        }

        private static void Link(Action<DradeRaSession, Peer, DradeRaSession, Peer> test, SerializationMethod clientMethod)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var clientTcp = new TcpClient();
            clientTcp.Connect(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
            TcpClient serverTcp = listener.AcceptTcpClient();
            listener.Stop();

            var serverPeer = new Peer { IsAuthorized = true };
            var clientPeer = new Peer();
            var server = new QuasarenServerSession(serverTcp, serverPeer);
            var client = new DradeRaSession(clientTcp, clientPeer);
            client.SetSerializationType(clientMethod);
            server.Run();
            client.Run();
            try
            {
                test(client, clientPeer, server, serverPeer);
            }
            finally
            {
                client.CloseSession();
                server.CloseSession();
            }
        }

        [Fact]
        public void AQuestionCrossesTheLinkAndItsAnswerComesBackWithTheSameId()
        {
            Link((client, clientPeer, server, serverPeer) =>
            {
                var question = Command.CreateQuestion(CommandParameters.PlaybackRecordExists, new PlaybackRecordExistsRequest("cam1", new DateTime(2024, 5, 1, 8, 0, 0)));
                question.Id = 41;
                Assert.True(client.SendCommand(question));

                Command got = serverPeer.Next();
                Assert.Equal(CommandType.Question, got.CommandType);
                Assert.Equal(CommandParameters.PlaybackRecordExists, got.Parameter);
                var request = (PlaybackRecordExistsRequest)got.ParameterValue;
                Assert.Equal("cam1", request.Path);
                Assert.Equal(new DateTime(2024, 5, 1, 8, 0, 0), request.Time);

                var answer = Command.CreateAnswer(CommandParameters.PlaybackRecordExists, new PlaybackResponse { Path = "cam1", Code = PlaybackResponseCode.NoData, State = ECameraState.Alive });
                Assert.True(server.SendCommand(answer, got));

                Command back = clientPeer.Next();
                Assert.Equal(CommandType.Answer, back.CommandType);
                Assert.Equal(41, back.Id);
                Assert.Equal(PlaybackResponseCode.NoData, ((PlaybackResponse)back.ParameterValue).Code);
                Assert.True(server.SendTotal > 0, "sent " + server.SendTotal);
                Assert.True(client.ReciveTotal > 0, "received " + client.ReciveTotal);
            }, SerializationMethod.Binary);
        }

        [Fact]
        public void TheServerTakesTheClientsSerializationFromItsFirstCommand()
        {
            Link((client, clientPeer, server, serverPeer) =>
            {
                Assert.True(client.SendCommand(Command.CreateQuestion(CommandParameters.StreamDescribe, "cam7")));
                Command got = serverPeer.Next();
                Assert.Equal(SerializationMethod.Bson, server.SerializationType);
                Assert.Equal(CommandParameters.StreamDescribe, got.Parameter);
                Assert.Equal("cam7", got.ParameterValue);

                Assert.True(server.SendCommand(Command.CreateAnswer(CommandParameters.ServerVersion, "2.4"), got));
                Command back = clientPeer.Next();
                Assert.Equal(CommandParameters.ServerVersion, back.Parameter);
                Assert.Equal("2.4", back.ParameterValue);
            }, SerializationMethod.Bson);
        }
    }
}
