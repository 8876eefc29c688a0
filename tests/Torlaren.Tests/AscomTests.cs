using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Ascom.Ascom;
using Ascom.Communication;
using Ascom.Xmls;
using Xunit;

namespace Torlaren.Tests
{
    /// <summary>
    /// The NISM host is Debian's openssh-server, started here on a free 127.0.0.1 port with its own
    /// host key; a password user (created for the host and removed after it, needs root) gets a
    /// forced command that prints the host's XML lines.
    /// </summary>
    public sealed class NismSshHost : IDisposable
    {
        public const string User = "ascomnism", Password = "Nism-test-1";
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "nism-" + Guid.NewGuid().ToString("N"));
        private readonly Process _sshd;
        private readonly bool _userAdded;
        public int Port { get; }

        public NismSshHost(params string[] lines)
        {
            Directory.CreateDirectory(_dir);
            Directory.CreateDirectory("/run/sshd");
            _userAdded = Run("id", "-u " + User) != 0;
            if (_userAdded)
                Assert.Equal(0, Run("useradd", "--system --home-dir / --shell /bin/sh " + User));
            Assert.Equal(0, Run("chpasswd", "", User + ":" + Password));
            Assert.Equal(0, Run("ssh-keygen", $"-q -t ed25519 -N \"\" -f {_dir}/host_key"));

            // One line per chunk: the host pauses between lines.
            File.WriteAllText(_dir + "/nism.sh", "sleep 1\n" + string.Concat(lines.Select(l => $"printf '%s\\n' '{l}'\nsleep 0.4\n")) + "sleep 60\n");
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            File.WriteAllText(_dir + "/sshd_config", string.Join("\n",
                "Port " + Port, "ListenAddress 127.0.0.1", $"HostKey {_dir}/host_key", "PidFile none", "UsePAM no",
                "PasswordAuthentication yes", "KbdInteractiveAuthentication no", "PubkeyAuthentication no",
                "AllowUsers " + User, "PrintMotd no", "PrintLastLog no", $"ForceCommand /bin/sh {_dir}/nism.sh") + "\n");

            _sshd = Process.Start(new ProcessStartInfo("/usr/sbin/sshd", $"-D -e -f {_dir}/sshd_config") { UseShellExecute = false });
            var watch = Stopwatch.StartNew();
            while (!Listening())
            {
                Assert.True(watch.ElapsedMilliseconds < 5000 && !_sshd.HasExited, "sshd did not start");
                Thread.Sleep(100);
            }
        }

        private bool Listening()
        {
            try
            {
                using (new TcpClient("127.0.0.1", Port))
                    return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        private static int Run(string file, string args, string input = null)
        {
            var start = new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true };
            using (var process = Process.Start(start))
            {
                if (input != null)
                    process.StandardInput.WriteLine(input);
                process.StandardInput.Close();
                process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        public void Dispose()
        {
            if (!_sshd.HasExited)
                _sshd.Kill();
            _sshd.WaitForExit();
            Directory.Delete(_dir, true);
            // The user's session ends when its connection closes; userdel refuses while it runs.
            for (int i = 0; _userAdded && i < 50 && Run("userdel", User) != 0; i++)
                Thread.Sleep(100);
        }
    }

    public class AscomTests
    {
        [Fact]
        public void ShellLinesArriveAsTypedMessages()
        {
            const string time = "time=\"2024-01-31 14:05:09\"";
            using (var host = new NismSshHost(
                $"<Call {time} tracelogid=\"7\" location=\"R1\" device=\"B1\" category=\"3\" eventtext=\"Help\"/>",
                $"<CallCancel {time} location=\"R1\" device=\"B1\" category=\"11\"/>",
                $"<NursePresent {time} location=\"R1\" device=\"B1\" level=\"2\" reference=\"9\"/>",
                $"<NursePresentCancel {time} location=\"R1\"/>",
                $"<RemoteCancel {time} location=\"R2\" device=\"B2\"/>",
                $"<IM {time} callid=\"C5\"/>",
                $"<IMResponse {time} callid=\"C5\" response=\"4\"/>",
                "<Card location=\"R1\" device=\"D1\" username=\"anna\" state=\"in\"/>",
                "<Status ok=\"1\"/>",
                "\a"))
            {
                var service = new AscomService("127.0.0.1", host.Port, NismSshHost.User, NismSshHost.Password, TimeSpan.FromSeconds(10));
                var received = new BlockingCollection<ISSHMessage>();
                service._queueWorker.MessageReceived += (s, e) => received.Add(e.Message);
                Assert.False(service.Connect().HasError);

                var messages = Enumerable.Range(0, 10).Select(i => received.TryTake(out ISSHMessage m, 10000) ? m : null).ToList();
                service.Disconnect();

                var call = Assert.IsType<AscomCallMessage>(messages[0]);
                Assert.Equal(new[] { "7", "R1", "B1", "Help" }, new[] { call.TraceLogId, call.Location, call.Device, call.Text });
                Assert.Equal(AscomCategory.Emergency, call.Category);
                Assert.Equal(new DateTime(2024, 1, 31, 14, 5, 9), call.GetTime());
                Assert.Equal(AscomCategory.Service, Assert.IsType<AscomCallCancelMessage>(messages[1]).Category);
                Assert.Equal("2", Assert.IsType<AscomNursePresent>(messages[2]).Level);
                Assert.IsType<AscomNursePresentCancel>(messages[3]);
                Assert.Equal("R2", Assert.IsType<AscomRemoteCancel>(messages[4]).Location);
                Assert.Equal("C5", Assert.IsType<AscomInteractiveMessage>(messages[5]).CallId);
                Assert.Equal(AscomInteractiveMessageResponseType.Park, Assert.IsType<AscomInteractiveMessageResponse>(messages[6]).ResponseType);
                Assert.Equal("anna", Assert.IsType<AscomCard>(messages[7]).Username);
                Assert.Contains("<Status ok=\"1\"/>", Assert.IsType<UnexpectedMessage>(messages[8]).XmlData);
                Assert.Contains((byte)0x07, Assert.IsType<SSHMessage>(messages[9]).DataMessage);
            }
        }

        [Fact]
        public void AdjacentElementsOfOneChunkAreAllDelivered()
        {
            const string time = "time=\"2024-01-31 14:05:09\"";
            var worker = new AscomQueueWorker(System.Text.Encoding.UTF8);
            var received = new System.Collections.Generic.List<ISSHMessage>();
            worker.MessageReceived += (s, e) => received.Add(e.Message);
            worker.DeserializeMessage(System.Text.Encoding.UTF8.GetBytes(
                $"<RemoteCancel {time} location=\"R1\" device=\"B1\"/><RemoteCancel {time} location=\"R2\" device=\"B2\"/>"), out ISSHMessage last);
            received.Add(last);
            Assert.Equal(new[] { "R1", "R2" }, received.Select(m => Assert.IsType<AscomRemoteCancel>(m).Location));
        }
    }
}
