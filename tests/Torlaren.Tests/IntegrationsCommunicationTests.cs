using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Calsavex.NIS.Common.Essential.Integrations.KaDe;
using Calsavex.NIS.Common.Essential.Integrations.KaDe.LocalSearch;
using IntegrationsCommunication.FTP.Polon6000;
using IntegrationsCommunication.Modbus;
using IntegrationsCommunication.Modbus.Commonn;
using IntegrationsCommunication.REST.KantechCommunication;
using IntegrationsCommunication.REST.KantechCommunication.Components;
using IntegrationsCommunication.REST.Saik;
using IntegrationsCommunication.SNMP;
using IntegrationsCommunication.SNMP.Obvaria;
using IntegrationsCommunication.Stentofon;
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;
using ModbusDevice;
using Xunit;

namespace Torlaren.Tests
{
    /// <summary>
    /// The communication stacks of 020 against peers on this machine: Debian snmpd, vsftpd and
    /// the Modbus slave stand-in, and small peers in this file.
    /// </summary>
    public class IntegrationsCommunicationTests
    {
        private static readonly string Work = Path.Combine(Path.GetTempPath(), "torlaren-ic-" + Process.GetCurrentProcess().Id);

        private static int FreePort(SocketType type)
        {
            using (var s = new Socket(AddressFamily.InterNetwork, type, type == SocketType.Dgram ? ProtocolType.Udp : ProtocolType.Tcp))
            {
                s.Bind(new IPEndPoint(IPAddress.Loopback, 0));
                return ((IPEndPoint)s.LocalEndPoint).Port;
            }
        }

        private static Process Start(string file, string args)
        {
            var p = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            p.OutputDataReceived += (s, e) => { };
            p.ErrorDataReceived += (s, e) => { };
            p.BeginOutputReadLine();
            p.BeginErrorReadLine();
            return p;
        }

        private static void Stop(Process p)
        {
            if (!p.HasExited) p.Kill();
            p.WaitForExit(5000);
        }

        [Fact]
        public void Snmp_SetAndGetAgainstSnmpd_AndAnAgentErrorIsReported()
        {
            string dir = Path.Combine(Work, "snmpd");
            Directory.CreateDirectory(dir);
            int port = FreePort(SocketType.Dgram);
            File.WriteAllText(dir + "/snmpd.conf", $"agentAddress udp:127.0.0.1:{port}\nrwcommunity private 127.0.0.1\nrocommunity public 127.0.0.1\nsysName torlaren-test\n");
            var info = new ProcessStartInfo("snmpd", $"-f -Lo -C -c {dir}/snmpd.conf -I -smux") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            info.EnvironmentVariables["SNMP_PERSISTENT_DIR"] = dir;
            var snmpd = Process.Start(info);
            try
            {
                var writer = new SNMPClient("127.0.0.1", port, 2000, "private") { SNMPVersion = VersionCode.V2 };
                var reader = new ObvariaSNMPCommnication("127.0.0.1", port, 2000, "public") { SNMPVersion = VersionCode.V1 };
                SNMPResponse name = null;
                for (int i = 0; i < 30 && (name == null || name.HasError); i++)
                {
                    Thread.Sleep(200);
                    name = reader.Get(new List<Variable> { new Variable(new ObjectIdentifier("1.3.6.1.2.1.1.5.0")) });
                }
                Assert.False(name.HasError, name.ErrorException?.ToString());
                Assert.Equal("torlaren-test", name.Data.Single().Data.ToString());

                var set = writer.Set(new List<Variable> { new Variable(new ObjectIdentifier("1.3.6.1.2.1.1.4.0"), new OctetString("control room")) });
                Assert.False(set.HasError, set.ErrorException?.ToString());
                var contact = reader.Get(new List<Variable> { new Variable(new ObjectIdentifier(".1.3.6.1.2.1.1.4.0")) });
                Assert.Equal("control room", contact.Data.Single().Data.ToString());

                var missing = reader.Get(new List<Variable> { new Variable(new ObjectIdentifier("1.3.6.1.2.1.1.99.0")) });
                Assert.True(missing.HasError);
                Assert.False(missing.IsAnyNetworkException());
                var body = Assert.IsType<ResponseMessage>(Assert.IsType<ErrorException>(missing.ErrorException).Body);
                Assert.Equal(ErrorCode.NoSuchName, body.ErrorStatus);

                var readOnly = reader.Set(new List<Variable> { new Variable(new ObjectIdentifier("1.3.6.1.2.1.1.4.0"), new OctetString("x")) });
                Assert.True(readOnly.HasError);
            }
            finally
            {
                Stop(snmpd);
            }

            var silent = new SNMPClient("127.0.0.1", port, 300, "public").Get(new List<Variable> { new Variable(new ObjectIdentifier("1.3.6.1.2.1.1.5.0")) });
            Assert.True(silent.IsAnyNetworkException());
        }

        [Fact]
        public void Modbus_TcpReadsAndWritesTheSlaveTable_AndASlaveExceptionIsTranslated()
        {
            using (var slave = new ModbusSlave(1))
            {
                int port = slave.StartTcp();
                var master = ModbusTCPMaster.CreateIp(new TcpClient("127.0.0.1", port), null);
                var code = CommunicationModbusExceptionCode.NoResponse;

                master.WriteSingleCoil(1, 5, true, ref code);
                Assert.Equal(CommunicationModbusExceptionCode.NoError, code);
                Assert.True(slave.Coils[5]);
                Assert.Equal(new ushort[] { 0, 0, 0, 0, 0, 1, 0, 0 }, master.ReadDataFromCoils(1, 0, 8, ref code));

                master.WriteSingleRegister(1, 10, 1234, ref code);
                master.WriteMultipleRegister(1, 20, new ushort[] { 7, 0x8001, 9 }, ref code);
                Assert.Equal(1234, slave.HoldingRegisters[10]);
                Assert.Equal(new ushort[] { 7, 0x8001, 9 }, master.ReadDataFromHoldingInputRegisters(1, 20, 3, ref code));

                slave.InputRegisters[3] = 42;
                Assert.Equal(new ushort[] { 42 }, master.ReadDataFromInputRegisters(1, 3, 1, ref code));
                Assert.Equal(CommunicationModbusExceptionCode.NoError, code);

                var error = Assert.Throws<ModbusSlaveException>(() => master.ReadHoldingInputRegisters(1, 98, 5, ref code));
                Assert.Equal((byte)ModbusExceptionCode.IllegalDataAddress, error.SlaveExceptionCode);
                Assert.Equal(CommunicationModbusExceptionCode.ModbusOtherError, code);
                master.Close();
            }
        }

        [Fact]
        public void Ftp_ListDownloadAndUploadAgainstVsftpd()
        {
            string dir = Path.Combine(Work, "ftp");
            Directory.CreateDirectory(dir + "/empty");
            Directory.CreateDirectory(dir + "/root/pub");
            File.WriteAllText(dir + "/root/pub/events.csv", "1;fire\n");
            Start("chmod", $"555 {dir}/root").WaitForExit();
            Start("chmod", $"777 {dir}/root/pub").WaitForExit();
            int port = FreePort(SocketType.Stream);
            File.WriteAllText(dir + "/vsftpd.conf", $"listen=YES\nlisten_address=127.0.0.1\nlisten_port={port}\nanonymous_enable=YES\nlocal_enable=NO\nwrite_enable=YES\n" +
                $"anon_upload_enable=YES\nanon_other_write_enable=YES\nanon_root={dir}/root\nno_anon_password=YES\npasv_address=127.0.0.1\n" +
                $"seccomp_sandbox=NO\nsecure_chroot_dir={dir}/empty\nbackground=NO\nnopriv_user=ftp\n");
            var vsftpd = Start("vsftpd", dir + "/vsftpd.conf");
            try
            {
                var client = new Polon6000FTPClient();
                var login = new NetworkCredential("anonymous", "nis@");
                var list = client.GetFileList(new Uri($"ftp://127.0.0.1:{port}/pub/"), login);
                for (int i = 0; i < 20 && list.HasError; i++)
                {
                    Thread.Sleep(200);
                    list = client.GetFileList(new Uri($"ftp://127.0.0.1:{port}/pub/"), login);
                }
                Assert.False(list.HasError, list.ErrorMessage);
                Assert.Contains("events.csv", ((IEnumerable<IntegrationsCommunication.FTP.Elements.FTPElement>)list.Data).Select(e => e.Name));

                var download = client.DownloadFile(new Uri($"ftp://127.0.0.1:{port}/pub/events.csv"), login, dir + "/events.csv");
                Assert.False(download.HasError, download.ErrorMessage);
                Assert.Equal("1;fire\n", File.ReadAllText(dir + "/events.csv"));

                File.WriteAllText(dir + "/config.txt", "zones=24");
                var upload = client.UploadFile(new Uri($"ftp://127.0.0.1:{port}/pub/config.txt"), login, dir + "/config.txt");
                Assert.False(upload.HasError, upload.ErrorMessage);
                Assert.Equal("zones=24", File.ReadAllText(dir + "/root/pub/config.txt"));

                Assert.True(client.DownloadFile(new Uri($"ftp://127.0.0.1:{port}/pub/none.csv"), login, dir + "/none.csv").HasError);
            }
            finally
            {
                Stop(vsftpd);
            }
        }

        [Fact]
        public void Udp_KaDeLanSearchKeepsTheIpControllersThatAnswer()
        {
            using (var controllers = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                int port = ((IPEndPoint)controllers.Client.LocalEndPoint).Port;
                new Thread(() =>
                {
                    IPEndPoint from = null;
                    if (!controllers.Receive(ref from).SequenceEqual(new byte[] { 0x53, 0x0D, 0x01, 0x02, 0xDF, 0xDF, 0x45, 0x0D }))
                        return;
                    // Two answers (MAC at 3, IP, gateway, mask, type at 21): an RS controller, which the
                    // search drops, and a KS2012IP.
                    foreach (byte type in new byte[] { 3, 140 })
                    {
                        byte[] answer = new byte[26];
                        new byte[] { 0, 0x1B, 2, 3, 4, type, 10, 0, 0, type, 10, 0, 0, 1, 255, 255, 255, 0, type }.CopyTo(answer, 3);
                        answer[24] = 0x45;
                        answer[25] = 0x0D;
                        controllers.Send(answer, answer.Length, from);
                    }
                }) { IsBackground = true }.Start();

                var search = new KaDeControllerSearchEngine("127.0.0.1", port, 1000);
                var found = (IEnumerable<KaDeControllerDetails>)typeof(KaDeControllerSearchEngine)
                    .GetMethod("Search", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(search, null);
                var controller = Assert.Single(found);
                Assert.Equal(StaticToolsProtocol.KaDeContTypePacket.KS2012IP, controller.ContType);
                Assert.Equal(new byte[] { 0, 0x1B, 2, 3, 4, 140 }, controller.MACAddr);
                Assert.Equal(new[] { "10.0.0.140", "10.0.0.1", "255.255.255.0" }, new[] { controller.IPAddress, controller.Gateway, controller.Mask });
                Assert.True(search.isStop);
            }
        }

        [Fact]
        public void KaDe_AShorterFrameAfterTheFirstIsKept()
        {
            var tail = new byte[] { 0xA6, 0xF0, 1, 0xCA, 0x45, 0x0D };
            var buffer = new byte[] { 0xA6, 0xF0, 4, 0xB2, 1, 2, 3, 0x45, 0x0D }.Concat(tail).ToArray();
            Assert.True(StaticToolsProtocol.CheckResponseRead(ref buffer, out var next));
            Assert.Equal(9, buffer.Length);
            Assert.Equal(tail, next);

            buffer = new byte[] { 0xA6, 0xF0, 4, 0xB2, 1, 2, 3, 0x45, 0x0D }.Concat(tail).ToArray();
            Assert.True(Calsavex.NIS.Common.Essential.Integrations.AccessControl.Devices.ValbeBex.ValbeBexStaticProtocol.CheckResponseRead(ref buffer, out next));
            Assert.Equal(tail, next);
        }

        /// <summary>Serves each request with the answer of the first route whose path matches.</summary>
        private static HttpListener HttpPeer(int port, Func<HttpListenerRequest, Tuple<int, string, string>> route)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var context = listener.GetContext();
                        var answer = route(context.Request);
                        context.Response.StatusCode = answer.Item1;
                        context.Response.ContentType = answer.Item2;
                        byte[] body = Encoding.UTF8.GetBytes(answer.Item3);
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                }
                catch (Exception)
                {
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        private static string Row(params string[] pairs)
        {
            var xml = new StringBuilder("<SmartLinkDataRow>");
            for (int i = 0; i < pairs.Length; i += 2)
                xml.Append($"<item><key><string>{pairs[i]}</string></key><value><SmartLinkDataValue><Value>{pairs[i + 1]}</Value></SmartLinkDataValue></value></item>");
            return xml.Append("</SmartLinkDataRow>").ToString();
        }

        [Fact]
        public void Kantech_LoginListsDoorCommandAndEvents()
        {
            int port = FreePort(SocketType.Stream);
            var requests = new List<string>();
            const string xml = "application/xml";
            var peer = HttpPeer(port, r =>
            {
                requests.Add(r.Url.PathAndQuery);
                string key = r.QueryString["sdKey"];
                if (r.Url.AbsolutePath == "/SmartService/Login")
                    return r.QueryString["userName"] == "operator" && r.QueryString["password"] == "secret"
                        ? Tuple.Create(200, xml, "<Operator><SessionKey>S-1</SessionKey><ConnectionName>nis</ConnectionName></Operator>")
                        : Tuple.Create(200, xml, "<StandardFault><Message>Error 10: invalid user name or password</Message></StandardFault>");
                if (key != "S-1")
                    return Tuple.Create(200, xml, "<StandardFault><Message>Error 4: session expired</Message></StandardFault>");
                switch (r.Url.AbsolutePath)
                {
                    case "/SmartService/Doors":
                        return Tuple.Create(200, xml, "<ArrayOfLightComponentOfDoor><LightComponentOfDoor><Session>S-1</Session><ID>12</ID><Description>Main entrance</Description>"
                            + "<item><key><string>KTTYPE</string></key><value><SmartLinkDataValue><Value>5</Value></SmartLinkDataValue></value></item></LightComponentOfDoor></ArrayOfLightComponentOfDoor>");
                    case "/SmartService/LockDoor":
                        return Tuple.Create(200, xml, "<ServiceCommandResult><ResultCode>0</ResultCode><StatusMessage>Door " + r.QueryString["id"] + " locked</StatusMessage></ServiceCommandResult>");
                    case "/SmartService/GetFriendlyErrorCodeText":
                        return Tuple.Create(200, xml, "<FriendlyErrorCodeText><ErrorSmartlinkCode>Door in manual mode</ErrorSmartlinkCode></FriendlyErrorCodeText>");
                    case "/SmartService/EventsNoWaitAndStayAlive":
                        return Tuple.Create(200, xml, "<SmartLinkDataTable>" + Row("EVENTID", "84", "DESCRIPTION", "Access granted") + Row("NOTIFICATION", "1") + "</SmartLinkDataTable>");
                    default:
                        return Tuple.Create(404, "text/plain", "");
                }
            });
            try
            {
                var parameters = new KantechBaseRestParam(KantechConnectBy.IP, "127.0.0.1", "", port) { Login = "Operator", Password = "secret" };
                var kantech = new KantechRestCommunication(parameters);
                var version = new KantechRestSmartlinkVersion("7.11");

                var login = kantech.Login(version);
                Assert.False(login.HasError, login.ErrorMessage + login.RestResponse?.ErrorException);
                Assert.Equal("S-1", login.ResultData.SessionKey);

                var doors = kantech.GetDoors("S-1");
                Assert.False(doors.HasError, doors.ErrorMessage + doors.RestResponse?.ErrorException);
                var door = doors.ResultData.Single();
                Assert.Equal(12, door.ID);
                Assert.Equal("Main entrance", door.Description);
                Assert.Equal(KantechRestKTTypes.KT400, door.KTType);

                var locked = kantech.LockDoor("S-1", 12);
                Assert.False(locked.HasError, locked.ErrorMessage);
                Assert.Equal("Door 12 locked", locked.ResultData.StatusMessage);

                var events = kantech.GetEvents("S-1");
                Assert.False(events.HasError, events.ErrorMessage);
                Assert.Equal("Access granted", events.ResultData[0]["DESCRIPTION"].Value);
                Assert.True(events.ResultData[1].ContainsKey("NOTIFICATION"));

                var expired = kantech.LockDoor("S-2", 12);
                Assert.True(expired.HasError);
                Assert.Equal(4, expired.ErrorNumber);
                var reason = kantech.GetFriendlyErrorText("S-1", 4);
                Assert.False(reason.HasError, reason.ErrorMessage);
                Assert.StartsWith("Door in manual mode", reason.ErrorMessage);
                Assert.Contains("/SmartService/Login?userName=operator&password=secret", requests);
            }
            finally
            {
                peer.Stop();
            }
        }

        [Fact]
        public void Saik_AuthorizeListsAndEventQuery()
        {
            int port = FreePort(SocketType.Stream);
            const string json = "application/json";
            string eventsQuery = null;
            var peer = HttpPeer(port, r =>
            {
                if (r.Url.AbsolutePath == "/v1/authorize")
                {
                    string body = new StreamReader(r.InputStream).ReadToEnd();
                    return (string)Newtonsoft.Json.Linq.JObject.Parse(body)["password"] == "pass"
                        ? Tuple.Create(200, json, "{\"token\":\"T0K\",\"user_name\":\"admin\",\"access\":1}")
                        : Tuple.Create(401, json, "{\"detail\":\"bad credentials\"}");
                }
                if (r.Headers["Authorization"] != "Token T0K")
                    return Tuple.Create(401, json, "{\"detail\":\"Invalid token.\"}");
                switch (r.Url.AbsolutePath)
                {
                    case "/v1/tab/devices":
                        return Tuple.Create(200, json, "[{\"device_id\":3,\"device_ext_id\":30,\"device_type\":1}]");
                    case "/v1/tab/events":
                        eventsQuery = r.Url.Query;
                        return Tuple.Create(200, json, "[{\"description\":\"key taken\",\"device_id\":3,\"employee_id\":8,\"event_date\":\"2024-01-31T14:05:09\",\"event_type\":2,\"key_id\":11}]");
                    default:
                        return Tuple.Create(404, json, "{}");
                }
            });
            try
            {
                var saik = new SaikRestCommunication(new SaikBaseRestParam("127.0.0.1", port));
                Assert.True(saik.Login("admin", "wrong").HasError);
                var login = saik.Login("admin", "pass");
                Assert.False(login.HasError, login.ErrorMessage + login.RestResponse?.ErrorException + login.RestResponse?.Content);
                string token = login.ResultData.Token;
                Assert.Equal("T0K", token);

                var devices = saik.GetDevices(token);
                Assert.False(devices.HasError, devices.ErrorMessage);
                Assert.Equal(3, devices.ResultData.Single().DeviceId);

                var events = saik.GetEvents(token, new DateTime(2024, 1, 31, 8, 0, 0), new DateTime(2024, 1, 31, 16, 0, 0));
                Assert.False(events.HasError, events.ErrorMessage);
                Assert.Equal("key taken", events.ResultData.Single().Description);
                Assert.Equal("?date_from=2024-01-31T08:00:00&date_to=2024-01-31T16:00:00", eventsQuery);

                Assert.True(saik.GetDevices("stale").HasError);
            }
            finally
            {
                peer.Stop();
            }
        }

        [Fact]
        public void Stentofon_ConnectsToTheExchangeAndDisconnects()
        {
            var exchange = new TcpListener(IPAddress.Loopback, 0);
            exchange.Start();
            int port = ((IPEndPoint)exchange.LocalEndpoint).Port;
            try
            {
                var connection = new StentofonConnection();
                int ups = 0, downs = 0;
                connection.OnTCPConnectionUp += (s, e) => ups++;
                connection.OnTCPConnectionDown += (s, e) => downs++;
                Assert.False(connection.IsConnected);
                Assert.True(connection.Connect("127.0.0.1", port));
                Assert.True(connection.IsConnected);
                Assert.Equal(1, ups);
                Assert.True(connection.Disconnect());
                Assert.False(connection.IsConnected);
                Assert.Equal(1, downs);
            }
            finally
            {
                exchange.Stop();
            }
            Assert.False(new StentofonConnection().Connect("127.0.0.1", port));
        }
    }
}
