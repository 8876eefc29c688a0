using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Seldelor.Utilities.Serializers;
using Utilities;
using Utilities.Communication;
using Utilities.Enums;
using Utilities.WorkingQueue;
using Xunit;

namespace Torlaren.Tests
{
    public class UtilitiesTests
    {
        /// <summary>One end of the wire layer; it answers a request with the request's value reversed.</summary>
        class Peer : ConnectionBase
        {
            public Peer(TcpClient tcp) { name = "peer"; InitStream(tcp, new SessionCipher()); Activate(); }

            public Message Ask(Message msg) => SendAndWait(msg);

            protected override IHandleMessage ObtainMessagesHandling() => new Handling(this);

            protected override void Disconnect() => CloseTcpStream();

            class Handling : HandlingMessagesBase<Peer>
            {
                public Handling(Peer parent) : base(parent)
                {
                    Add(MessageType.GetSaikPersonnel, msg => handledParent.Send(msg.ObtainResponseMessage(Enumerable.Reverse((int[])msg.Value).ToArray())));
                }
            }
        }

        /// <summary>The session layer the program sets after login, here plain AES.</summary>
        class SessionCipher : IEncryptDecrypt
        {
            readonly Aes aes = Aes.Create();
            public SessionCipher() { aes.Key = new byte[32]; aes.IV = new byte[16]; }
            public byte[] Encrypt(byte[] plainMsg) { lock (aes) return aes.CreateEncryptor().TransformFinalBlock(plainMsg, 0, plainMsg.Length); }
            public byte[] Decrypt(byte[] cipherMsg) { lock (aes) return aes.CreateDecryptor().TransformFinalBlock(cipherMsg, 0, cipherMsg.Length); }
        }

        static (TcpClient client, TcpClient server) Pair()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var accept = listener.AcceptTcpClientAsync();
            var client = new TcpClientWithAttempts("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port, 3).Connect();
            var server = accept.Result;
            listener.Stop();
            return (client, server);
        }

        [Fact]
        public void MessagesCrossTheSocketAndAnswersPairByGuid()
        {
            var (clientTcp, serverTcp) = Pair();
            var server = new Peer(serverTcp);
            var client = new Peer(clientTcp);

            var answers = Enumerable.Range(0, 4).Select(i => Task.Run(() => client.Ask(new Message(MessageType.GetSaikPersonnel, new[] { i, i + 1, i + 2 })))).ToArray();

            for (int i = 0; i < answers.Length; i++)
            {
                var answer = answers[i].Result;
                Assert.Equal(MessageType.GetSaikPersonnel, answer.Type);
                Assert.Equal(new[] { i + 2, i + 1, i }, (int[])answer.Value);
            }
            clientTcp.Close();
        }

        [Fact]
        public void AFrameWithBrokenMarkersDropsTheConnection()
        {
            var (clientTcp, serverTcp) = Pair();
            var server = new Peer(serverTcp);
            var lost = new ManualResetEventSlim();
            server.ConnectionLost += (s, e) => lost.Set();

            var garbage = new byte[] { 1, 2, 3, 4, 4, 0, 0, 0, 9, 9, 9, 9, 252, 253, 254, 255 };
            clientTcp.GetStream().Write(garbage, 0, garbage.Length);

            Assert.True(lost.Wait(5000));
        }

        [Serializable]
        public class Sample
        {
            public string Name { get; set; }
            public List<int> Values { get; set; }
        }

        [Theory]
        [InlineData(SerializationMethod.DotNetBinary)]
        [InlineData(SerializationMethod.DotNetXml)]
        [InlineData(SerializationMethod.Json)]
        [InlineData(SerializationMethod.Bson)]
        public void SerializerRoundTrips(SerializationMethod method)
        {
            var serializer = new Serializer(method);
            var bytes = serializer.SerializeToArray(new Sample { Name = "zone", Values = new List<int> { 3, 1 } });

            var read = serializer.Deserialize<Sample>(new MemoryStream(bytes));

            Assert.Equal("zone", read.Name);
            Assert.Equal(new[] { 3, 1 }, read.Values);
        }

        [Fact]
        public void SimpleEncryptorRoundTrips()
        {
            var text = Seldelor.Utilities.SimpleEncryptor.EncryptToString("secret");
            Assert.NotEqual("secret", text);
            Assert.Equal("secret", Seldelor.Utilities.SimpleEncryptor.DecryptFromString(text));
            // Only strings are stored this way: an object of a named type is not read back.
            var list = Seldelor.Utilities.SimpleEncryptor.EncryptToString(new List<int> { 1 });
            Assert.Throws<System.Runtime.Serialization.SerializationException>(() => Seldelor.Utilities.SimpleEncryptor.DecryptFromString<List<int>>(list));
            Assert.Equal(42, Seldelor.Utilities.Security.SimpleEncryptor.DecryptNumeric(Seldelor.Utilities.Security.SimpleEncryptor.EncryptNumeric(42)));
            // Values whose encrypted form wraps past int.MaxValue decode too.
            Assert.Equal(200000000, Seldelor.Utilities.SimpleEncryptor.DecryptNumeric(Seldelor.Utilities.SimpleEncryptor.EncryptNumeric(200000000)));
            Assert.Equal(200000000, Seldelor.Utilities.Security.SimpleEncryptor.DecryptNumeric(Seldelor.Utilities.Security.SimpleEncryptor.EncryptNumeric(200000000)));
        }

        [Fact]
        public void LogsToolsWritesTaggedLinesIntoTheLogFolder()
        {
            var mark = Guid.NewGuid().ToString();
            LogsTools.AddLog(mark, LogSectionType.Communication, LogsType.Warning);

            var file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log", "log.txt");
            Assert.Contains(File.ReadAllLines(file), l => l.EndsWith("[Communication][Warning] " + mark));
        }

        [Fact]
        public void WorkingQueueServesHighBeforeMediumBeforeLow()
        {
            var order = new BlockingCollection<string>();
            var busy = new ManualResetEventSlim();
            var gate = new ManualResetEventSlim();
            var queue = new ActionWorkingQueue<string>(s => { if (s == "first") { busy.Set(); gate.Wait(); } order.Add(s); });

            queue.Enqueue("first");
            Assert.True(busy.Wait(5000));
            queue.Enqueue("low", PriorityQueue.Low);
            queue.Enqueue("medium", PriorityQueue.Medium);
            queue.Enqueue("high", PriorityQueue.IceAlarm);
            gate.Set();

            var seen = Enumerable.Range(0, 4).Select(_ => { Assert.True(order.TryTake(out var s, 5000)); return s; }).ToArray();
            Assert.Equal(new[] { "first", "high", "medium", "low" }, seen);
            queue.Stop();
        }

        [Fact]
        public void WorkingQueueKeepsServingAfterAnItemThrows()
        {
            var done = new ManualResetEventSlim();
            var queue = new ActionWorkingQueue<string>(s => { if (s == "bad") throw new InvalidOperationException(); done.Set(); });
            queue.Enqueue("bad");
            queue.Enqueue("good");
            Assert.True(done.Wait(5000));
            queue.Stop();
        }

        enum TroubleKind { Ac = 1, Battery = 2 }

        [Fact]
        public void AByteMapsToItsEnumMemberAndAnUndefinedOneIsRefused()
        {
            Assert.Equal(TroubleKind.Battery, EnumUtilities.GetEnumFromByte<TroubleKind>(2));
            Assert.Throws<ArgumentException>(() => EnumUtilities.GetEnumFromByte<TroubleKind>(7));
        }
    }
}
