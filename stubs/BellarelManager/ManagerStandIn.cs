// Stand-in for a perimeter-sensor network manager (TCP, optionally TLS with client certificates),
// for tests and tries of the Bellarel driver; not the maker's product. It holds a small node table
// (devices with their sensor, control and diagnostic points and their states) and answers each
// request frame (E0 31, length, type, data) with a frame of the same type computed from the request
// and the table; set requests change the table first. State changes made through it are reported
// to the connected clients as unsolicited frames.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;

namespace BellarelManager
{
    /// <summary>
    /// One device of the manager's network and the states of its points (point n is index n-1).
    /// </summary>
    public class ManagerNode
    {
        public int Address { get; set; }
        public int Type { get; set; }
        public string Name { get; set; }
        public string[] Sensors { get; set; }
        public string[] Controls { get; set; }
        public bool Connected { get; set; } = true;
        public bool[] Diagnostics { get; set; }
        /// <summary>Per sensor: bit 0 alarm, bit 1 tamper.</summary>
        public byte[] SensorStates { get; set; }
        /// <summary>Per sensor: bit 0 alarm reporting disabled, bit 1 tamper reporting disabled.</summary>
        public byte[] Shunts { get; set; }
        public bool[] PreAlarms { get; set; }
        public bool[] Troubles { get; set; }
        /// <summary>Per sensor, 4 bits: 3 in use, 2 pre-alarm, 1 tamper and 0 alarm supported.</summary>
        public byte[] SensorUse { get; set; }
        public bool[] Outputs { get; set; }
        public bool[] OutputsInUse { get; set; }
        /// <summary>Bit 0 communication fail, 1 site fault, 2 critical, 3 warning diagnostic, 4 tamper.</summary>
        public byte Summary { get; set; }
        public int DataBaseVersion { get; set; } = 1;
        /// <summary>Long-range zones (point, side, start, stop); null for a sensor without ranging.</summary>
        public List<int[]> Ranges { get; set; }
        public int GpsPoint { get; set; } = 1;
        /// <summary>GPS path of GpsPoint: latitude, longitude, altitude.</summary>
        public List<float[]> GpsPath { get; set; } = new List<float[]>();

        public ManagerNode(int address, int type, string name, string[] sensors, string[] controls, int diagnostics)
        {
            Address = address;
            Type = type;
            Name = name;
            Sensors = sensors;
            Controls = controls;
            Diagnostics = new bool[diagnostics];
            SensorStates = new byte[sensors.Length];
            Shunts = new byte[sensors.Length];
            PreAlarms = new bool[sensors.Length];
            Troubles = new bool[sensors.Length];
            SensorUse = Enumerable.Repeat((byte)0x0f, sensors.Length).ToArray();
            Outputs = new bool[controls.Length];
            OutputsInUse = Enumerable.Repeat(true, controls.Length).ToArray();
        }
    }

    public class ClientCredentials
    {
        /// <summary>Certificate and key in one PKCS#12 file with an empty password.</summary>
        public string PfxFile { get; set; }
        /// <summary>Certificate alone (DER).</summary>
        public string CertificateFile { get; set; }
        /// <summary>Private key, unencrypted PKCS#8 PEM.</summary>
        public string KeyFile { get; set; }
    }

    public sealed class ManagerStandIn : IDisposable
    {
        public const string ManagerName = "Bellarel manager";

        private readonly TcpListener listener;
        private readonly List<Stream> clients = new List<Stream>();
        private readonly X509Certificate2 certificate;
        private readonly ManagerCertificates pki;
        private volatile bool stopped;

        public List<ManagerNode> Nodes { get; }
        public int Port { get; }
        public byte[] Version { get; set; } = { 3, 1, 4, 15 };
        public bool MateActive { get; set; } = true;
        /// <summary>Subject of the certificate the last TLS client presented.</summary>
        public string ClientCertificateSubject { get; private set; }

        /// <summary>
        /// Listens on 127.0.0.1 on a free port. With tls, it makes its own certificate and asks
        /// every client for a certificate that it issued (see ExportClientCredentials).
        /// </summary>
        public ManagerStandIn(IEnumerable<ManagerNode> nodes, bool tls = false)
        {
            Nodes = nodes.ToList();
            if (tls)
            {
                pki = new ManagerCertificates(ManagerName);
                certificate = pki.ManagerCertificate;
            }
            listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(Accept) { IsBackground = true, Name = "Bellarel manager" }.Start();
        }

        /// <summary>
        /// Writes a client certificate issued by this manager, with its key, into folder.
        /// </summary>
        public ClientCredentials ExportClientCredentials(string folder)
        {
            var c = new ClientCredentials
            {
                PfxFile = Path.Combine(folder, "client.pfx"),
                CertificateFile = Path.Combine(folder, "client.cer"),
                KeyFile = Path.Combine(folder, "client.key")
            };
            File.WriteAllBytes(c.PfxFile, pki.ClientPfx);
            File.WriteAllBytes(c.CertificateFile, pki.ClientCertificate);
            File.WriteAllText(c.KeyFile, pki.ClientKeyPem);
            return c;
        }

        /// <summary>
        /// Changes a sensor's alarm state and reports it to the clients (a sensor-alarm frame).
        /// </summary>
        public void SetSensorState(int address, int sensor, byte state)
        {
            var node = Nodes.First(n => n.Address == address);
            node.SensorStates[sensor - 1] = state;
            Send(6, Answer(6, Concat(U16(address), U16(sensor))));
        }

        /// <summary>
        /// Sends one frame to every connected client.
        /// </summary>
        public void Send(int type, byte[] body)
        {
            lock (clients)
                foreach (var c in clients.ToList())
                    Write(c, type, body);
        }

        /// <summary>
        /// Closes every client connection, as a manager that goes away does.
        /// </summary>
        public void DropClients()
        {
            lock (clients)
            {
                foreach (var c in clients)
                    c.Dispose();
                clients.Clear();
            }
        }

        public void Dispose()
        {
            stopped = true;
            listener.Stop();
            DropClients();
        }

        private void Accept()
        {
            while (!stopped)
            {
                TcpClient tcp;
                try { tcp = listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                new Thread(() => Serve(tcp)) { IsBackground = true }.Start();
            }
        }

        private void Serve(TcpClient tcp)
        {
            Stream stream = tcp.GetStream();
            try
            {
                if (certificate != null)
                {
                    var ssl = new SslStream(stream, false, ValidateClient);
                    ssl.AuthenticateAsServer(certificate, true, SslProtocols.Tls12, false);
                    stream = ssl;
                }
                lock (clients)
                    clients.Add(stream);
                while (!stopped)
                {
                    byte[] header = ReadExactly(stream, 4);
                    if (header == null || header[0] != 0xe0 || header[1] != 0x31)
                        break;
                    byte[] rest = ReadExactly(stream, header[2] | header[3] << 8);
                    if (rest == null || rest.Length == 0)
                        break;
                    int type = rest[0];
                    byte[] answer;
                    try { answer = Answer(type, rest.Skip(1).ToArray()); }
                    catch (IndexOutOfRangeException) { answer = null; }     // a point the node has not
                    if (answer != null)
                        lock (clients)
                            Write(stream, type, answer);
                }
            }
            catch (Exception)
            {
            }
            lock (clients)
                clients.Remove(stream);
            stream.Dispose();
            tcp.Close();
        }

        private bool ValidateClient(object sender, X509Certificate cert, X509Chain chain, SslPolicyErrors errors)
        {
            if (cert == null)
                return false;
            ClientCertificateSubject = cert.Subject;
            return cert.Issuer == certificate.Subject;
        }

        private static byte[] ReadExactly(Stream s, int count)
        {
            var buffer = new byte[count];
            for (int done = 0; done < count;)
            {
                int n = s.Read(buffer, done, count - done);
                if (n <= 0)
                    return null;
                done += n;
            }
            return buffer;
        }

        private static void Write(Stream s, int type, byte[] body)
        {
            var frame = Concat(new byte[] { 0xe0, 0x31 }, U16(body.Length + 1), new[] { (byte)type }, body);
            try { s.Write(frame, 0, frame.Length); s.Flush(); }
            catch (Exception) { }
        }

        /// <summary>
        /// The reply body to a request, or null when there is none (an unknown type or device).
        /// </summary>
        private byte[] Answer(int type, byte[] body)
        {
            switch (type)
            {
                case 1: return body;                                            // loopback
                case 2: return Selected(body).SelectMany(DeviceRecord).ToArray();     // device types
                case 3: return Selected(body).SelectMany(StatusRecord).ToArray();     // communication status
                case 10: return new byte[0];                                    // standby
                case 11: return new[] { (byte)(MateActive ? 1 : 0) };           // mate
                case 24: return Version;                                        // version
            }

            var node = body.Length >= 2 ? Nodes.FirstOrDefault(n => n.Address == U16(body, 0)) : null;
            if (node == null)
                return null;
            byte[] addr = U16(node.Address);
            int point = body.Length >= 4 ? U16(body, 2) : 0;
            switch (type)
            {
                case 5: return Concat(addr, U16(node.Diagnostics.Length), Bits(node.Diagnostics));
                case 6:                                                         // sensor alarm
                case 16: return Concat(addr, U16(point), new[] { node.SensorStates[point - 1] }, U16(0));
                case 7:                                                         // sensor alarms
                case 17: return Concat(addr, U16(node.Sensors.Length), Pairs(node.SensorStates));
                case 8:                                                         // one output
                    if (body.Length >= 5)
                        node.Outputs[point - 1] = body[4] == 1;
                    return Concat(addr, U16(point), new[] { (byte)(node.Outputs[point - 1] ? 1 : 0) });
                case 9:                                                         // all outputs
                    for (int i = 0; body.Length > 4 && i < Math.Min(point, node.Outputs.Length); i++)
                        node.Outputs[i] = (body[4 + i / 8] >> (i % 8) & 1) == 1;
                    return Concat(addr, U16(node.Outputs.Length), Bits(node.Outputs));
                case 14:                                                        // one shunt
                    if (body.Length >= 6)
                        node.Shunts[point - 1] = (byte)((node.Shunts[point - 1] & ~body[4]) | (body[5] & body[4]));
                    return Concat(addr, U16(point), new byte[] { 3, node.Shunts[point - 1] });
                case 15:                                                        // all shunts
                    for (int i = 0; body.Length > 4 && i < Math.Min(point, node.Shunts.Length); i++)
                        node.Shunts[i] = (byte)(body[4 + i / 4] >> (i % 4 * 2) & 3);
                    return Concat(addr, U16(node.Shunts.Length), Pairs(node.Shunts));
                case 18:                                                        // description
                    int kind = body[4];
                    string text = kind == 0 ? node.Name : kind == 3 ? node.Sensors[point - 1] : kind == 4 ? node.Controls[point - 1] : "";
                    return Concat(addr, U16(point), new[] { (byte)kind }, Encoding.ASCII.GetBytes(text), new byte[] { 0 });
                case 19:                                                        // device summary
                case 23: return Concat(addr, new[] { node.Summary });
                case 20: return Concat(addr, U16(node.Troubles.Length), Bits(node.Troubles));
                case 21: return Concat(addr, U16(node.PreAlarms.Length), Bits(node.PreAlarms));
                case 22:                                                        // sensors in use
                    var nibbles = new byte[(node.SensorUse.Length + 1) / 2];
                    for (int i = 0; i < node.SensorUse.Length; i++)
                        nibbles[i / 2] |= (byte)((node.SensorUse[i] & 0x0f) << (i % 2 * 4));
                    return Concat(addr, U16(node.SensorUse.Length), nibbles);
                case 25: return Concat(addr, U16(node.OutputsInUse.Length), Bits(node.OutputsInUse));
                case 26:                                                        // long-range zones
                    if (node.Ranges == null)
                        return Concat(addr, U16(0xffff));
                    return Concat(addr, U16(node.Ranges.Count), node.Ranges.SelectMany(r =>
                        Concat(U16(r[0]), new[] { (byte)r[1] }, BitConverter.GetBytes(r[2]), BitConverter.GetBytes(r[3]))).ToArray());
                case 29:                                                        // GPS path
                    return Concat(addr, U16(node.GpsPoint), U16(node.GpsPath.Count),
                        node.GpsPath.SelectMany(p => p.SelectMany(BitConverter.GetBytes)).ToArray());
                case 30: return Concat(addr, U16(node.DataBaseVersion));
            }
            return null;
        }

        /// <summary>
        /// The nodes a device-list request names; FF FF names all of them. A device that is not
        /// in the table is answered as a placeholder (see DeviceRecord and StatusRecord).
        /// </summary>
        private IEnumerable<object> Selected(byte[] body)
        {
            for (int i = 0; i + 1 < body.Length; i += 2)
            {
                int address = U16(body, i);
                if (address == 0xffff)
                    foreach (var n in Nodes)
                        yield return n;
                else
                    yield return (object)Nodes.FirstOrDefault(n => n.Address == address) ?? address;
            }
        }

        private static byte[] DeviceRecord(object o)
        {
            if (o is ManagerNode n)
                return Concat(U16(n.Address), U16(n.Type), U16(n.Diagnostics.Length), U16(n.Sensors.Length), U16(n.Controls.Length));
            return Concat(U16((int)o), U16(0xffff), U16(0), U16(0), U16(0));
        }

        private static byte[] StatusRecord(object o)
        {
            if (o is ManagerNode n)
                return Concat(U16(n.Address), new byte[] { (byte)(n.Connected ? 1 : 0), 0 });
            return Concat(U16((int)o), new byte[] { 0, 0 });
        }

        private static byte[] Bits(bool[] values)
        {
            var result = new byte[(values.Length + 7) / 8];
            for (int i = 0; i < values.Length; i++)
                if (values[i])
                    result[i / 8] |= (byte)(1 << (i % 8));
            return result;
        }

        private static byte[] Pairs(byte[] values)
        {
            var result = new byte[(values.Length + 3) / 4];
            for (int i = 0; i < values.Length; i++)
                result[i / 4] |= (byte)((values[i] & 3) << (i % 4 * 2));
            return result;
        }

        private static int U16(byte[] b, int i) => b[i] | b[i + 1] << 8;

        private static byte[] U16(int v) => new[] { (byte)v, (byte)(v >> 8) };

        private static byte[] Concat(params byte[][] parts) => parts.SelectMany(p => p).ToArray();
    }
}
