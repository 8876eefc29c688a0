// Stand-in for an "Ambient" PA/VA server (UDP), for tests and tries of the NorroTor driver; not the
// maker's server. It holds a small configuration (devices, zones, control and virtual inputs and
// outputs, audio inputs) and answers the session, procedure-call and get-parameter frames from it.
// Commands change that configuration and come back as asynchronous notifications; every
// established session gets a heartbeat notification.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace NorroTorServer
{
    public class AmbientElement
    {
        public uint Id { get; set; }
        public string Name { get; set; }
        public uint ParentId { get; set; }
        public uint State { get; set; }
    }

    public class AmbientZone : AmbientElement
    {
        public uint AudioInputId { get; set; }
    }

    public class AmbientAudioInput : AmbientElement
    {
        public uint Type { get; set; } = 1;
        public uint AlarmType { get; set; }
        public uint Priority { get; set; }
    }

    public class AmbientServerStandIn : IDisposable
    {
        // Frame: 34 FA B8 71, flag, 11 bytes (6-7: total length, LE), 16-byte session id, body.
        // Body: protocol 0, function, request id (u16), 0B, name length + 1, name, 0, tagged values.
        private const byte Ascii = 11, UInt16 = 4, SInt32 = 5, UInt32 = 6, UInt64 = 8;
        private const byte GetParameter = 1, GetParameterError = 4, Call = 20, CallResponse = 21, CallError = 22, Notification = 30;

        private class Session
        {
            public byte[] Id;
            public IPEndPoint EndPoint;
            public bool Established;
        }

        private readonly UdpClient _udp;
        private readonly List<Session> _sessions = new List<Session>();
        private readonly object _lock = new object();
        private readonly DateTime _started = DateTime.UtcNow;
        private Thread _receiver;
        private Thread _heartbeat;
        private volatile bool _running;
        private readonly List<KeyValuePair<uint, List<byte>>> _pending = new List<KeyValuePair<uint, List<byte>>>();
        private ushort _notificationId;
        private uint _connectionNumber;

        public AmbientServerStandIn(int port = 0)
        {
            _udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, port));
        }

        public int Port => ((IPEndPoint)_udp.Client.LocalEndPoint).Port;

        /// <summary>Empty login: the server asks for no authentication.</summary>
        public string Login { get; set; } = "";
        public string Password { get; set; } = "";
        public string Security { get; set; } = "";

        public List<AmbientElement> Devices { get; } = new List<AmbientElement>();
        public List<AmbientZone> Zones { get; } = new List<AmbientZone>();
        public List<AmbientElement> ControlIns { get; } = new List<AmbientElement>();
        public List<AmbientElement> ControlOuts { get; } = new List<AmbientElement>();
        public List<AmbientElement> VirtualIns { get; } = new List<AmbientElement>();
        public List<AmbientElement> VirtualOuts { get; } = new List<AmbientElement>();
        public List<AmbientAudioInput> AudioIns { get; } = new List<AmbientAudioInput>();

        /// <summary>Most entries one list reply carries; the client pages with a start offset.</summary>
        public int PageSize { get; set; } = 16;

        public TimeSpan HeartbeatInterval { get; set; } = TimeSpan.FromSeconds(5);

        public int EstablishedSessions
        {
            get { lock (_lock) return _sessions.Count(s => s.Established); }
        }

        public void Start()
        {
            _running = true;
            _receiver = new Thread(Receive) { IsBackground = true, Name = "AmbientStandInReceiver" };
            _receiver.Start();
            _heartbeat = new Thread(Heartbeat) { IsBackground = true, Name = "AmbientStandInHeartbeat" };
            _heartbeat.Start();
        }

        public void Dispose()
        {
            _running = false;
            _udp.Close();
        }

        private void Receive()
        {
            while (_running)
            {
                try
                {
                    IPEndPoint from = null;
                    byte[] frame = _udp.Receive(ref from);
                    lock (_lock)
                    {
                        Handle(frame, from);
                    }
                }
                catch (SocketException)
                {
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
            }
        }

        private void Heartbeat()
        {
            while (_running)
            {
                Thread.Sleep(HeartbeatInterval);
                if (!_running)
                    return;
                var data = new List<byte>();
                AddU64(data, (ulong)(DateTime.UtcNow - _started).TotalMilliseconds);
                AddAscii(data, "HEARTBEAT");
                lock (_lock)
                {
                    Notify(1, data);
                }
            }
        }

        private void Handle(byte[] frame, IPEndPoint from)
        {
            if (frame.Length < 32 || frame[0] != 0x34 || frame[1] != 0xFA || frame[2] != 0xB8 || frame[3] != 0x71
                || BitConverter.ToUInt16(frame, 6) != frame.Length)
                return;

            byte[] sessionId = frame.Skip(16).Take(16).ToArray();
            Session session = _sessions.FirstOrDefault(s => s.Id.SequenceEqual(sessionId));
            byte[] body = frame.Skip(32).ToArray();

            switch (frame[4])
            {
                case 0x01:
                    session = new Session { Id = Guid.NewGuid().ToByteArray(), EndPoint = from };
                    _sessions.Add(session);
                    byte level = (byte)(string.IsNullOrEmpty(Login) ? 0 : string.IsNullOrEmpty(Security) ? 1 : 2);
                    Send(session, 0x81, new List<byte> { level });
                    break;
                case 0x04:
                    if (session == null)
                        return;
                    string credentials = Encoding.ASCII.GetString(body).TrimEnd('\0');
                    string expected = string.IsNullOrEmpty(Login) ? "" : Login + "/" + Password + Security;
                    if (credentials == expected)
                    {
                        session.Established = true;
                        Send(session, 0x84, new List<byte>());
                    }
                    else
                    {
                        _sessions.Remove(session);
                        Send(session, 0x82, new List<byte>());
                    }
                    break;
                case 0x02:
                    if (session == null)
                        return;
                    _sessions.Remove(session);
                    Send(session, 0x82, new List<byte>());
                    break;
                case 0x00:
                    if (session != null && session.Established && body.Length > 6 && body[4] == Ascii)
                        Answer(session, body);
                    break;
            }
        }

        private void Answer(Session session, byte[] body)
        {
            int headerLength = 6 + body[5];
            if (body.Length < headerLength)
                return;
            string name = Encoding.ASCII.GetString(body, 6, body[5] - 1);
            List<uint> args = ReadArguments(body, headerLength);

            var values = new List<byte>();
            byte function;
            if (body[1] == Call)
            {
                AddInt(values, 0);
                function = Procedure(name, args, values) ? CallResponse : CallError;
                if (function == CallError)
                {
                    values.Clear();
                    AddInt(values, -1);
                }
            }
            else if (body[1] == GetParameter)
            {
                // A get is answered with the request echoed as it came, the value appended.
                function = Parameter(name, values) ? GetParameter : GetParameterError;
            }
            else
            {
                return;
            }

            var reply = body.Take(headerLength).ToList();
            reply[1] = function;
            reply.AddRange(values);
            Send(session, 0x00, reply);

            // What a command changed follows its answer as notifications.
            foreach (KeyValuePair<uint, List<byte>> pending in _pending)
                Notify(pending.Key, pending.Value);
            _pending.Clear();
        }

        /// <summary>The call's arguments: type-tagged 32-bit values.</summary>
        private static List<uint> ReadArguments(byte[] body, int index)
        {
            var args = new List<uint>();
            for (; index + 5 <= body.Length && body[index] == UInt32; index += 5)
                args.Add(BitConverter.ToUInt32(body, index + 1));
            return args;
        }

        private List<AmbientElement> Kind(string name)
        {
            switch (name)
            {
                case "Devices": return Devices;
                case "Zones": return Zones.Cast<AmbientElement>().ToList();
                case "ControlIns": return ControlIns;
                case "ControlOuts": return ControlOuts;
                case "VirtualIns": return VirtualIns;
                case "VirtualOuts": return VirtualOuts;
                case "AudioIns": return AudioIns.Cast<AmbientElement>().ToList();
                default: return null;
            }
        }

        private List<AmbientElement> StateKind(string name)
        {
            switch (name)
            {
                case "ControlInput": return ControlIns;
                case "ControlOutput": return ControlOuts;
                case "VirtualInput": return VirtualIns;
                case "VirtualOutput": return VirtualOuts;
                default: return null;
            }
        }

        /// <summary>Fills the values after the status; false for an unknown call or element.</summary>
        private bool Procedure(string name, List<uint> args, List<byte> values)
        {
            uint first = args.Count > 0 ? args[0] : 0;
            uint second = args.Count > 1 ? args[1] : 0;

            Match list = Regex.Match(name, "^Get(\\w+?)(Count|Names|Ids|Parents)$");
            List<AmbientElement> elements = list.Success ? Kind(list.Groups[1].Value) : null;
            if (elements != null)
            {
                if (list.Groups[2].Value == "Count")
                {
                    AddU32(values, (uint)elements.Count);
                    return true;
                }

                List<AmbientElement> page = elements.Skip((int)first).Take(PageSize).ToList();
                AddU32(values, first);
                AddU16(values, (ushort)page.Count);
                foreach (AmbientElement element in page)
                {
                    if (list.Groups[2].Value == "Names")
                        AddAscii(values, element.Name);
                    else
                        AddU32(values, list.Groups[2].Value == "Ids" ? element.Id : element.ParentId);
                }
                return true;
            }

            Match state = Regex.Match(name, "^Get(\\w+)State$");
            if (state.Success && state.Groups[1].Value == "Zone")
            {
                AmbientZone zone = Zones.FirstOrDefault(z => z.Id == first);
                if (zone == null)
                    return false;
                AmbientAudioInput audio = AudioIns.FirstOrDefault(a => a.Id == zone.AudioInputId);
                AddU32(values, zone.Id);
                AddU32(values, zone.State);
                AddU32(values, zone.AudioInputId);
                AddU32(values, audio?.Priority ?? 0);
                return true;
            }
            if (state.Success && StateKind(state.Groups[1].Value) != null)
            {
                AmbientElement element = StateKind(state.Groups[1].Value).FirstOrDefault(e => e.Id == first);
                if (element == null)
                    return false;
                AddU32(values, element.Id);
                AddU32(values, element.State);
                return true;
            }

            switch (name)
            {
                case "GetAudioInInfo":
                    {
                        AmbientAudioInput audio = AudioIns.FirstOrDefault(a => a.Id == first);
                        if (audio == null)
                            return false;
                        AddU32(values, audio.Id);
                        AddU32(values, audio.Type);
                        AddAscii(values, audio.Name);
                        AddU32(values, audio.AlarmType);
                        AddU32(values, audio.Priority);
                        AddU32(values, audio.ParentId);
                        return true;
                    }
                case "SetControlInputState":
                case "SetVirtualInputState":
                    {
                        AmbientElement input = (name == "SetControlInputState" ? ControlIns : VirtualIns).FirstOrDefault(e => e.Id == first);
                        if (input == null || second > 2)
                            return false;
                        // 0 deactivates, 1 activates, 2 toggles.
                        input.State = second == 2 ? (input.State == 0 ? 1u : 0u) : second;
                        if (name == "SetControlInputState")
                        {
                            var data = new List<byte>();
                            AddU32(data, input.ParentId);
                            AddU32(data, input.Id);
                            AddU32(data, input.State);
                            _pending.Add(new KeyValuePair<uint, List<byte>>(70, data));
                        }
                        return true;
                    }
                case "StartAudioConnection":
                case "StopAudioConnection":
                    {
                        AmbientZone zone = Zones.FirstOrDefault(z => z.Id == second);
                        if (zone == null || AudioIns.All(a => a.Id != first))
                            return false;
                        bool start = name == "StartAudioConnection";
                        zone.AudioInputId = start ? first : (zone.AudioInputId == first ? 0 : zone.AudioInputId);
                        var data = new List<byte>();
                        AddU32(data, zone.ParentId);
                        AddU32(data, first);
                        AddU32(data, zone.Id);
                        if (start)
                            AddU32(data, ++_connectionNumber);
                        _pending.Add(new KeyValuePair<uint, List<byte>>(start ? 20u : 21u, data));
                        return true;
                    }
                default:
                    return false;
            }
        }

        private bool Parameter(string name, List<byte> values)
        {
            Match type = Regex.Match(name, "^Audio/Inputs/Entry/Type\\[(\\d+)\\]$");
            if (!type.Success)
                return false;
            int index = int.Parse(type.Groups[1].Value);
            if (index < 1 || index > AudioIns.Count)
                return false;
            AddU32(values, AudioIns[index - 1].Type);
            return true;
        }

        /// <summary>Sends a notification of the given kind to every established session.</summary>
        private void Notify(uint kind, List<byte> data)
        {
            var body = new List<byte> { 0, Notification };
            body.AddRange(BitConverter.GetBytes(++_notificationId));
            AddU32(body, kind);
            AddU64(body, (ulong)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds);
            body.AddRange(data);
            foreach (Session session in _sessions.Where(s => s.Established).ToList())
                Send(session, 0x00, body);
        }

        private void Send(Session session, byte flag, List<byte> body)
        {
            var frame = new List<byte> { 0x34, 0xFA, 0xB8, 0x71, flag };
            frame.AddRange(new byte[11]);
            frame.AddRange(session.Id);
            frame.AddRange(body);
            byte[] length = BitConverter.GetBytes((ushort)frame.Count);
            frame[6] = length[0];
            frame[7] = length[1];
            try
            {
                _udp.Send(frame.ToArray(), frame.Count, session.EndPoint);
            }
            catch (SocketException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private static void AddInt(List<byte> data, int value)
        {
            data.Add(SInt32);
            data.AddRange(BitConverter.GetBytes(value));
        }

        private static void AddU16(List<byte> data, ushort value)
        {
            data.Add(UInt16);
            data.AddRange(BitConverter.GetBytes(value));
        }

        private static void AddU32(List<byte> data, uint value)
        {
            data.Add(UInt32);
            data.AddRange(BitConverter.GetBytes(value));
        }

        private static void AddU64(List<byte> data, ulong value)
        {
            data.Add(UInt64);
            data.AddRange(BitConverter.GetBytes(value));
        }

        private static void AddAscii(List<byte> data, string text)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            data.Add(Ascii);
            data.Add((byte)(bytes.Length + 1));
            data.AddRange(bytes);
            data.Add(0);
        }
    }
}
