using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using CalreVan;
using CalreVan.Encryption;
using CalreVan.OAXMLMessages;
using CalreVan.Request.Client;
using CalreVan.Response;
using Seldelor.Utilities.Logger.Implementation;
using UniteStandIn;
using Xunit;

namespace Torlaren.Tests
{
    /// <summary>
    /// The Unite OAP client against the stand-in Unite server on 127.0.0.1.
    /// </summary>
    public class CalreVanTests
    {
        private const string Key = "0123456789abcdef0123456789ABCDEF";

        private static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        private static OAPClient Connect(StandInUniteServer server, BlockingCollection<MessageReceiveResult> results, IAlgorithmPacket algorithm = null)
        {
            var parameters = new OAPConnectionParameters("127.0.0.1", server.Port, OAPProtocolVersion.V4,
                algorithm ?? new OAPAlgorithmPacket(OAPEncryptionType.None), "NIS", 3) { ClientPort = FreePort() };
            var client = new OAPClient(parameters, new SimpleLogger()) { CommandIntervalTime = 10 };
            client.InitSubscriptions();
            var connected = new ManualResetEventSlim();
            client.OnConnectClient += (s, e) => connected.Set();
            if (results != null)
                client.OnDataReceived += (s, e) => results.Add(e);
            client.ConnectAndRegisterClient();
            Assert.True(connected.Wait(5000), "not registered");
            return client;
        }

        private static MessageReceiveResult Next(BlockingCollection<MessageReceiveResult> results, Func<MessageReceiveResult, bool> match)
        {
            var end = DateTime.Now.AddSeconds(5);
            while (results.TryTake(out var r, Math.Max(1, (int)(end - DateTime.Now).TotalMilliseconds)))
                if (match(r))
                    return r;
            throw new TimeoutException("no matching message");
        }

        private static OAPClientRequestHeader To(OAPClient client, string number) =>
            new OAPClientRequestHeader(client.Parameters.ClientPort) { CallID = number };

        [Fact]
        public void ConnectAndRegisterSendsAddClientAndSupervisionThenRemoveClient()
        {
            using (var server = new StandInUniteServer())
            {
                var client = Connect(server, null);
                Assert.Equal(OAPClientState.Connected, client.ClientState);
                var add = server.WaitForRequest(r => StandInUniteServer.ServiceOf(r) == "addClient");
                Assert.Equal("3", add.Element("Body").Element("UpdTime").Value);
                Assert.Equal(client.Parameters.ClientPort.ToString(), add.Element("Header").Element("Port").Value);
                // One supervision right after addClient, the next SupervisionTime - 2 s later.
                Assert.NotNull(server.WaitForRequest(r => server.Requests.Count(x => StandInUniteServer.ServiceOf(x) == "supervision") >= 2, 4000));

                var disconnected = new ManualResetEventSlim();
                client.OnDisconnectClient += (s, e) => disconnected.Set();
                client.DisconnectClient();
                Assert.True(disconnected.Wait(5000));
                Assert.NotNull(server.WaitForRequest(r => StandInUniteServer.ServiceOf(r) == "removeClient"));
                Assert.Equal(OAPClientState.Disconnected, client.ClientState);
            }
        }

        [Fact]
        public void SubscriptionStartAndStopChangeTheSubscriptionState()
        {
            using (var server = new StandInUniteServer())
            {
                var client = Connect(server, null);
                var changes = new BlockingCollection<OAPSubscriptionItem>();
                client.OnSubscriptionChange += (s, e) => changes.Add(e);

                client.StartSimpleService("subscriptionStart", To(client, "100"), new OAPClientRequestBody("Message", SubscriptionState.Start));
                Assert.True(changes.TryTake(out var started, 5000));
                Assert.Equal("Message", started.Key);
                Assert.True(started.State);
                var request = server.WaitForRequest(r => StandInUniteServer.ServiceOf(r) == "subscriptionStart");
                Assert.Equal("Message", request.Element("Body").Element("Service").Value);

                client.StopSimpleService("subscriptionStop", To(client, "100"), new OAPClientRequestBody("Message", SubscriptionState.Stop));
                Assert.True(changes.TryTake(out var stopped, 5000));
                Assert.False(stopped.State);
                client.DisconnectClient();
            }
        }

        [Fact]
        public void MessagesAndAvailabilityQueryReachTheHandsetAndRepliesMatchTheirRequests()
        {
            using (var server = new StandInUniteServer())
            {
                var results = new BlockingCollection<MessageReceiveResult>();
                var client = Connect(server, results);

                var header = To(client, "201");
                header.Delivery = new DeliveryStatus();
                client.SendNormalMessage(header, new Message { Subject = "Call", Body = "Room 12", Priority = 5 });
                var sent = server.WaitForRequest(r => r.Descendants("Message").Any());
                Assert.Equal("201", sent.Element("Header").Element("To").Value);
                Assert.Equal("Room 12", sent.Descendants("Message").Single().Element("Body").Value);
                var delivered = Next(results, r => r.IsResponse && r.MessageFromServer.ResponseStatus.IsDelivery);
                Assert.Equal(OAPMessageAction.Message, delivered.ActionToServer);
                Assert.False(delivered.HasError);

                client.SendMessageWithConfirmationRequest(To(client, "202"),
                    new MessageWithConfirmationRequest { Message = new Message { Subject = "Check", Body = "Door 4" } });
                var confirmed = Next(results, r => r.ActionFromServer == OAPMessageAction.MessageConfirmationResponse);
                Assert.Equal(OAPMessageAction.Message_With_Confirmation_Request, confirmed.ActionToServer);
                Assert.Equal("202", confirmed.SenderNumber);
                Assert.Equal(MCResponseStatus.confirmed, ((MessageConfirmationResponse)confirmed.MessageFromServer.Body.OAService.MessageBody).Status);

                var interactive = new InteractiveMessage { Message = new Message { Subject = "Help", Body = "Bed 7" } };
                var option = new Option { ID = 1, Text = "Accept", OnSelection = new System.Collections.Generic.List<OptionOn_selection>() };
                option.OnSelection.Add(new OptionOn_selection { DataResponse = "Accepted" });
                interactive.Options.Add(option);
                client.SendInteractiveMessage(To(client, "203"), interactive);
                var answer = Next(results, r => r.ActionFromServer == OAPMessageAction.InteractiveMessageResponse);
                Assert.Equal(OAPMessageAction.Interactive_Message, answer.ActionToServer);
                Assert.Equal("Accepted", ((InteractiveMessageResponse)answer.MessageFromServer.Body.OAService.MessageBody).DataResponse);

                client.AskForAvailabilityQuery(To(client, "204"));
                var availability = Next(results, r => r.ActionFromServer == OAPMessageAction.OAXMLAvailabilityResponse);
                Assert.Equal(OAPMessageAction.OAXMLAvailabilityQuery, availability.ActionToServer);
                Assert.Equal(StatusCode.phonePresent, ((AvailabilityResponse)availability.MessageFromServer.Body.OAService.MessageBody).Code);
                client.DisconnectClient();
            }
        }

        [Fact]
        public void MessagesFromHandsetsAreReceivedAndAccepted()
        {
            using (var server = new StandInUniteServer())
            {
                var results = new BlockingCollection<MessageReceiveResult>();
                var client = Connect(server, results);

                var id = server.Push("123", "<Message><Subject>Help</Subject><Body>Room 12</Body><Priority>2</Priority></Message>");
                var message = Next(results, r => r.ActionFromServer == OAPMessageAction.Message);
                Assert.Equal("123", message.SenderNumber);
                Assert.False(message.HasError);
                Assert.Equal("Room 12", ((Message)message.MessageFromServer.Body.OAService.MessageBody).Body);
                var accepted = server.WaitForResponse(r => (string)r.Attribute("id") == id);
                Assert.Equal("200", accepted.Element("Status").Element("Code").Value);

                server.Push("124", "<Alarm><Type>fire</Type><Description>Ward 3</Description></Alarm>");
                var alarm = Next(results, r => r.ActionFromServer == OAPMessageAction.OAXMLAlarm);
                Assert.Equal(AlarmType.fire, ((Alarm)alarm.MessageFromServer.Body.OAService.MessageBody).Type);
                client.DisconnectClient();
            }
        }

        [Fact]
        public void AesEncryptsTheTrafficAndAWrongKeyEndsTheRegistration()
        {
            using (var server = new StandInUniteServer(Key))
            {
                var results = new BlockingCollection<MessageReceiveResult>();
                var client = Connect(server, results, new OAPAesAlgorithmPacket(Key));
                Assert.NotNull(server.WaitForRequest(r => StandInUniteServer.ServiceOf(r) == "addClient"));
                lock (server.Raw)
                    Assert.All(server.Raw, raw => Assert.DoesNotContain("<Header", raw));
                server.Push("125", "<Message><Body>Encrypted</Body></Message>");
                Assert.Equal("125", Next(results, r => r.ActionFromServer == OAPMessageAction.Message).SenderNumber);
                client.DisconnectClient();
            }

            using (var server = new StandInUniteServer(Key.ToUpper()))
            {
                var parameters = new OAPConnectionParameters("127.0.0.1", server.Port, OAPProtocolVersion.V4,
                    new OAPAesAlgorithmPacket(Key), "NIS", 3) { ClientPort = FreePort() };
                var client = new OAPClient(parameters, new SimpleLogger()) { CommandIntervalTime = 10 };
                client.InitSubscriptions();
                var reasons = new BlockingCollection<string>();
                var connected = false;
                client.OnConnectClient += (s, e) => connected = true;
                client.OnConnectionLostClient += (s, e) => reasons.Add(e.Descritption);
                client.ConnectAndRegisterClient();
                // The server cannot decrypt addClient and refuses it (401).
                string reason;
                do
                    Assert.True(reasons.TryTake(out reason, 5000), "registration not refused");
                while (reason != "Communication error");
                Assert.False(connected);
            }
        }

        [Fact]
        public void ResponseStatusRules()
        {
            var licence = new ResponseStatus { StatusType = 1, StatusCode = 402 };
            Assert.True(licence.IsError);
            Assert.True(licence.IsErrorRequireRestart);
            Assert.Equal("Licence error", licence.Desc);
            var absent = new ResponseStatus { StatusType = 2, StatusCode = 403 };
            Assert.False(absent.IsError);
            Assert.Equal("On meeting", absent.Desc);
            // A generic text gives way to the server's own text.
            var unknown = new ResponseStatus { StatusType = 3, StatusCode = 1000, Text = "Handset out of range" };
            Assert.True(unknown.IsError);
            Assert.Equal("Handset out of range", unknown.Desc);
        }
    }
}
