// Device stand-in for tests: an intruder alarm panel on a serial stream (for example one end of a
// socat pty pair), answering the simple protocol requests that 020's Texecom driver sends. A
// request is '\', a command letter, its parameters, '/' and a checksum (byte sum XOR 0xFF); a reply
// is its payload, the same checksum over the payload, and CR LF. It knows the UDL password login
// (W), the identification (I), zone status (Z) and zone query (Q), all computed from a small zone
// table; before a login, or for anything else, it answers ERROR. Written from the driver's code only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace TexecomPanel
{
    public sealed class SerialPanel : IDisposable
    {
        private readonly string _udlPassword;
        private Stream _serial;
        private bool _loggedIn;

        /// <param name="areas">Number of areas; a zone query gives one area byte per eight areas.</param>
        public SerialPanel(string udlPassword, int zones, int areas, int firmwareVersion)
        {
            _udlPassword = udlPassword;
            Areas = areas;
            FirmwareVersion = firmwareVersion;
            Zones = Enumerable.Range(0, zones).Select(i => new Zone()).ToArray();
        }

        public int Areas { get; private set; }

        public int FirmwareVersion { get; private set; }

        /// <summary>Zone 1 is Zones[0].</summary>
        public Zone[] Zones { get; private set; }

        public void Start(Stream serial)
        {
            _serial = serial;
            new Thread(Loop) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            _serial?.Dispose();
        }

        private void Loop()
        {
            var request = new List<byte>();
            var buffer = new byte[256];
            try
            {
                while (true)
                {
                    int n = _serial.Read(buffer, 0, buffer.Length);
                    if (n <= 0)
                    {
                        return;
                    }
                    for (int i = 0; i < n; i++)
                    {
                        if (request.Count == 0 && buffer[i] != '\\')
                        {
                            continue;
                        }
                        request.Add(buffer[i]);
                        int count = request.Count;
                        if (count >= 4 && request[count - 2] == '/' && Checksum(request.Take(count - 1)) == request[count - 1])
                        {
                            byte[] reply = Frame(Answer((char)request[1], request.Skip(2).Take(count - 4).ToArray()));
                            _serial.Write(reply, 0, reply.Length);
                            _serial.Flush();
                            request.Clear();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>The reply payload to a command and its parameters.</summary>
        private byte[] Answer(char command, byte[] parameters)
        {
            if (command == 'W')
            {
                _loggedIn = Encoding.ASCII.GetString(parameters) == _udlPassword;
                return Text(_loggedIn ? "OK" : "ERROR");
            }
            if (!_loggedIn)
            {
                return Text("ERROR");
            }
            switch (command)
            {
                case 'I':
                    return Text(string.Format("Elite {0} SW V{1}.00", Zones.Length, FirmwareVersion).PadRight(32));
                case 'Z':
                case 'Q':
                    if (parameters.Length < 2)
                    {
                        return Text("ERROR");
                    }
                    // Zones counted from 0: the first zone (one byte, or two low byte first), then how many.
                    int first = parameters.Take(parameters.Length - 1).Select((b, i) => b << (8 * i)).Sum();
                    int number = parameters[parameters.Length - 1];
                    if (first + number > Zones.Length)
                    {
                        return Text("ERROR");
                    }
                    return Zones.Skip(first).Take(number).SelectMany(z => command == 'Z' ? z.StatusBytes() : z.QueryBytes(Math.Max(1, Areas / 8))).ToArray();
                default:
                    return Text("ERROR");
            }
        }

        private static byte[] Text(string text)
        {
            return Encoding.ASCII.GetBytes(text);
        }

        private static byte[] Frame(byte[] payload)
        {
            return payload.Concat(new[] { Checksum(payload), (byte)'\r', (byte)'\n' }).ToArray();
        }

        private static byte Checksum(IEnumerable<byte> bytes)
        {
            return (byte)(bytes.Sum(b => (int)b) ^ 0xFF);
        }

        public class Zone
        {
            /// <summary>Zone type number; 0 is a zone not used.</summary>
            public byte Type { get; set; }

            /// <summary>Bit n is area n + 1.</summary>
            public ulong AreaMask { get; set; }

            /// <summary>0 healthy, 1 alarm, 2 tamper, 3 shorted.</summary>
            public int State { get; set; }

            public bool Bypassed { get; set; }

            /// <summary>Low byte: the state in bits 0-1 and 0x20 while bypassed; high byte 0.</summary>
            internal byte[] StatusBytes()
            {
                int low = State | (Bypassed ? 0x20 : 0);
                return new[] { (byte)low, (byte)0 };
            }

            /// <summary>The type, then the area bytes, the one of areas 1-8 last.</summary>
            internal byte[] QueryBytes(int areaBytes)
            {
                return new[] { Type }.Concat(Enumerable.Range(0, areaBytes).Reverse().Select(i => (byte)(AreaMask >> (8 * i)))).ToArray();
            }
        }
    }
}
