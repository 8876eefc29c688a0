// Device stand-in for tests: a Modbus slave (Modbus application protocol V1.1b3) that keeps a
// table of coils, holding and input registers and answers function codes 1, 3, 4, 5, 6 and 16,
// over TCP with the MBAP header on 127.0.0.1, or over a serial stream in RTU (CRC-16) or ASCII
// (LRC) framing. An address outside the table gets exception 2 (illegal data address).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace ModbusDevice
{
    public sealed class ModbusSlave : IDisposable
    {
        public const int TableSize = 100;

        private TcpListener _listener;
        private Stream _serial;

        public ModbusSlave(byte unitId)
        {
            UnitId = unitId;
            Coils = new bool[TableSize];
            HoldingRegisters = new ushort[TableSize];
            InputRegisters = new ushort[TableSize];
        }

        public byte UnitId { get; private set; }

        public bool[] Coils { get; private set; }

        public ushort[] HoldingRegisters { get; private set; }

        public ushort[] InputRegisters { get; private set; }

        /// <summary>Listens on 127.0.0.1 and a free port; returns the port.</summary>
        public int StartTcp()
        {
            _listener = new TcpListener(IPAddress.Loopback, 0);
            _listener.Start();
            new Thread(AcceptLoop) { IsBackground = true }.Start();
            return ((IPEndPoint)_listener.LocalEndpoint).Port;
        }

        /// <summary>Answers requests read from the serial stream (for example one end of a pty pair).</summary>
        public void StartSerial(Stream serial, bool ascii)
        {
            _serial = serial;
            new Thread(() => SerialLoop(serial, ascii)) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            _listener?.Stop();
            _serial?.Dispose();
        }

        private void AcceptLoop()
        {
            try
            {
                while (true)
                {
                    TcpClient client = _listener.AcceptTcpClient();
                    new Thread(() => ServeTcp(client)) { IsBackground = true }.Start();
                }
            }
            catch (Exception)
            {
            }
        }

        private void ServeTcp(TcpClient client)
        {
            using (client)
            {
                NetworkStream stream = client.GetStream();
                try
                {
                    while (true)
                    {
                        byte[] header = ReadExactly(stream, 7);
                        int length = (header[4] << 8) | header[5];
                        byte[] pdu = ReadExactly(stream, length - 1);
                        byte[] reply = Process(pdu);
                        var frame = new List<byte> { header[0], header[1], 0, 0, (byte)((reply.Length + 1) >> 8), (byte)(reply.Length + 1), header[6] };
                        frame.AddRange(reply);
                        stream.Write(frame.ToArray(), 0, frame.Count);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        private void SerialLoop(Stream serial, bool ascii)
        {
            try
            {
                while (true)
                {
                    byte[] adu = ascii ? ReadAscii(serial) : ReadRtu(serial);
                    if (adu == null || adu[0] != UnitId)
                    {
                        continue;
                    }
                    byte[] reply = new[] { UnitId }.Concat(Process(adu.Skip(1).ToArray())).ToArray();
                    byte[] frame = ascii ? AsciiFrame(reply) : reply.Concat(Crc(reply)).ToArray();
                    serial.Write(frame, 0, frame.Length);
                    serial.Flush();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>Address and PDU of one RTU request, or null when its CRC is wrong.</summary>
        private static byte[] ReadRtu(Stream serial)
        {
            byte[] head = ReadExactly(serial, 2);
            int rest = head[1] == 16 ? 5 : 4;
            byte[] body = ReadExactly(serial, rest);
            if (head[1] == 16)
            {
                body = body.Concat(ReadExactly(serial, body[4])).ToArray();
            }
            byte[] adu = head.Concat(body).ToArray();
            byte[] crc = ReadExactly(serial, 2);
            return Crc(adu).SequenceEqual(crc) ? adu : null;
        }

        /// <summary>Address and PDU of one ASCII request, or null when its LRC is wrong.</summary>
        private static byte[] ReadAscii(Stream serial)
        {
            var line = new StringBuilder();
            while (!line.ToString().EndsWith("\r\n"))
            {
                int b = serial.ReadByte();
                if (b < 0)
                {
                    throw new EndOfStreamException();
                }
                line.Append((char)b);
            }
            string hex = line.ToString().Trim().TrimStart(':');
            byte[] bytes = Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
            byte[] adu = bytes.Take(bytes.Length - 1).ToArray();
            return Lrc(adu) == bytes[bytes.Length - 1] ? adu : null;
        }

        private static byte[] AsciiFrame(byte[] adu)
        {
            string hex = string.Concat(adu.Concat(new[] { Lrc(adu) }).Select(b => b.ToString("X2")));
            return Encoding.ASCII.GetBytes(":" + hex + "\r\n");
        }

        internal static byte[] Crc(byte[] data)
        {
            int crc = 0xFFFF;
            foreach (byte b in data)
            {
                crc ^= b;
                for (int i = 0; i < 8; i++)
                {
                    crc = (crc & 1) == 1 ? (crc >> 1) ^ 0xA001 : crc >> 1;
                }
            }
            return new[] { (byte)crc, (byte)(crc >> 8) };
        }

        internal static byte Lrc(byte[] data)
        {
            int sum = data.Sum(b => (int)b);
            return (byte)((-sum) & 0xFF);
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            var buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n <= 0)
                {
                    throw new EndOfStreamException();
                }
                read += n;
            }
            return buffer;
        }

        /// <summary>The reply PDU to a request PDU.</summary>
        private byte[] Process(byte[] pdu)
        {
            byte function = pdu[0];
            int address = (pdu[1] << 8) | pdu[2];
            int value = (pdu[3] << 8) | pdu[4];
            lock (this)
            {
                switch (function)
                {
                    case 1:
                        if (address + value > TableSize)
                        {
                            return Exception(function, 2);
                        }
                        var packed = new byte[(value + 7) / 8];
                        for (int i = 0; i < value; i++)
                        {
                            if (Coils[address + i])
                            {
                                packed[i / 8] |= (byte)(1 << (i % 8));
                            }
                        }
                        return new[] { function, (byte)packed.Length }.Concat(packed).ToArray();
                    case 3:
                    case 4:
                        ushort[] table = function == 3 ? HoldingRegisters : InputRegisters;
                        if (address + value > TableSize)
                        {
                            return Exception(function, 2);
                        }
                        var data = new List<byte> { function, (byte)(value * 2) };
                        for (int i = 0; i < value; i++)
                        {
                            data.Add((byte)(table[address + i] >> 8));
                            data.Add((byte)table[address + i]);
                        }
                        return data.ToArray();
                    case 5:
                        if (address >= TableSize || (value != 0xFF00 && value != 0))
                        {
                            return Exception(function, address >= TableSize ? (byte)2 : (byte)3);
                        }
                        Coils[address] = value == 0xFF00;
                        return pdu.Take(5).ToArray();
                    case 6:
                        if (address >= TableSize)
                        {
                            return Exception(function, 2);
                        }
                        HoldingRegisters[address] = (ushort)value;
                        return pdu.Take(5).ToArray();
                    case 16:
                        if (address + value > TableSize || pdu[5] != value * 2)
                        {
                            return Exception(function, 2);
                        }
                        for (int i = 0; i < value; i++)
                        {
                            HoldingRegisters[address + i] = (ushort)((pdu[6 + i * 2] << 8) | pdu[7 + i * 2]);
                        }
                        return pdu.Take(5).ToArray();
                    default:
                        return Exception(function, 1);
                }
            }
        }

        private static byte[] Exception(byte function, byte code)
        {
            return new[] { (byte)(function | 0x80), code };
        }
    }
}
