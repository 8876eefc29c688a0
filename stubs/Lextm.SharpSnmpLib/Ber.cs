// Stand-in for Lextm.SharpSnmpLib (not served by the registry): BER encoding and decoding
// (ITU-T X.690) of the SNMP types that this replacement knows.
using System;
using System.Collections.Generic;
using System.IO;

namespace Lextm.SharpSnmpLib
{
    internal static class Ber
    {
        public static byte[] Tlv(byte tag, byte[] content)
        {
            var stream = new MemoryStream();
            stream.WriteByte(tag);
            int length = content.Length;
            if (length < 0x80)
            {
                stream.WriteByte((byte)length);
            }
            else
            {
                var bytes = new List<byte>();
                for (int rest = length; rest > 0; rest >>= 8)
                {
                    bytes.Insert(0, (byte)(rest & 0xFF));
                }
                stream.WriteByte((byte)(0x80 | bytes.Count));
                stream.Write(bytes.ToArray(), 0, bytes.Count);
            }
            stream.Write(content, 0, length);
            return stream.ToArray();
        }

        public static byte[] Constructed(byte tag, IEnumerable<byte[]> parts)
        {
            var stream = new MemoryStream();
            foreach (byte[] part in parts)
            {
                stream.Write(part, 0, part.Length);
            }
            return Tlv(tag, stream.ToArray());
        }

        /// <summary>Two's complement, shortest form.</summary>
        public static byte[] Integer(byte tag, long value)
        {
            var bytes = new List<byte>();
            do
            {
                bytes.Insert(0, (byte)(value & 0xFF));
                value >>= 8;
            }
            while (!(value == 0 && (bytes[0] & 0x80) == 0) && !(value == -1 && (bytes[0] & 0x80) != 0));
            return Tlv(tag, bytes.ToArray());
        }

        public static byte[] Encode(ISnmpData data)
        {
            switch (data)
            {
                case Integer32 i:
                    return Integer((byte)SnmpType.Integer32, i.ToInt32());
                case OctetString s:
                    return Tlv((byte)SnmpType.OctetString, s.GetRaw());
                case ObjectIdentifier o:
                    return Tlv((byte)SnmpType.ObjectIdentifier, EncodeOid(o.ToNumerical()));
                case RawData r:
                    return Tlv((byte)r.TypeCode, r.GetRaw());
                default:
                    return Tlv((byte)SnmpType.Null, new byte[0]);
            }
        }

        public static byte[] EncodeVariables(IEnumerable<Variable> variables)
        {
            var items = new List<byte[]>();
            foreach (Variable v in variables)
            {
                items.Add(Constructed((byte)SnmpType.Sequence, new[] { Encode(v.Id), Encode(v.Data ?? new Null()) }));
            }
            return Constructed((byte)SnmpType.Sequence, items);
        }

        private static byte[] EncodeOid(uint[] arcs)
        {
            if (arcs.Length < 2)
            {
                throw new SnmpException("an object identifier needs at least two arcs");
            }
            var stream = new MemoryStream();
            WriteBase128(stream, arcs[0] * 40 + arcs[1]);
            for (int i = 2; i < arcs.Length; i++)
            {
                WriteBase128(stream, arcs[i]);
            }
            return stream.ToArray();
        }

        private static void WriteBase128(Stream stream, uint value)
        {
            var bytes = new List<byte> { (byte)(value & 0x7F) };
            for (value >>= 7; value > 0; value >>= 7)
            {
                bytes.Insert(0, (byte)(0x80 | (value & 0x7F)));
            }
            stream.Write(bytes.ToArray(), 0, bytes.Count);
        }

        public static uint[] DecodeOid(byte[] content)
        {
            var arcs = new List<uint>();
            uint value = 0;
            foreach (byte b in content)
            {
                value = (value << 7) | (uint)(b & 0x7F);
                if ((b & 0x80) != 0)
                {
                    continue;
                }
                if (arcs.Count == 0)
                {
                    uint first = Math.Min(value / 40, 2);
                    arcs.Add(first);
                    arcs.Add(value - first * 40);
                }
                else
                {
                    arcs.Add(value);
                }
                value = 0;
            }
            return arcs.ToArray();
        }

        public static long DecodeInteger(byte[] content)
        {
            if (content.Length == 0)
            {
                throw new SnmpException("empty integer");
            }
            long value = (content[0] & 0x80) != 0 ? -1 : 0;
            foreach (byte b in content)
            {
                value = (value << 8) | b;
            }
            return value;
        }

        public static ISnmpData Decode(byte tag, byte[] content)
        {
            switch ((SnmpType)tag)
            {
                case SnmpType.Integer32:
                    return new Integer32((int)DecodeInteger(content));
                case SnmpType.OctetString:
                    return new OctetString(content);
                case SnmpType.Null:
                    return new Null();
                case SnmpType.ObjectIdentifier:
                    return new ObjectIdentifier(DecodeOid(content));
                default:
                    return new RawData((SnmpType)tag, content);
            }
        }
    }

    /// <summary>Reads consecutive TLVs from one buffer.</summary>
    internal sealed class BerReader
    {
        private readonly byte[] _buffer;
        private int _position;
        private readonly int _end;

        public BerReader(byte[] buffer, int offset, int count)
        {
            _buffer = buffer;
            _position = offset;
            _end = offset + count;
        }

        public bool HasMore
        {
            get { return _position < _end; }
        }

        public byte Read(out byte[] content)
        {
            if (_position + 2 > _end)
            {
                throw new SnmpException("truncated BER data");
            }
            byte tag = _buffer[_position++];
            int length = _buffer[_position++];
            if ((length & 0x80) != 0)
            {
                int count = length & 0x7F;
                if (count == 0 || count > 4 || _position + count > _end)
                {
                    throw new SnmpException("bad BER length");
                }
                length = 0;
                for (int i = 0; i < count; i++)
                {
                    length = (length << 8) | _buffer[_position++];
                }
            }
            if (length < 0 || _position + length > _end)
            {
                throw new SnmpException("truncated BER data");
            }
            content = new byte[length];
            Buffer.BlockCopy(_buffer, _position, content, 0, length);
            _position += length;
            return tag;
        }

        public byte[] Read(SnmpType expected)
        {
            byte[] content;
            byte tag = Read(out content);
            if (tag != (byte)expected)
            {
                throw new SnmpException(string.Format("expected BER tag 0x{0:X2}, found 0x{1:X2}", (byte)expected, tag));
            }
            return content;
        }

        public BerReader ReadSequence(SnmpType expected)
        {
            byte[] content = Read(expected);
            return new BerReader(content, 0, content.Length);
        }

        public long ReadInteger(SnmpType expected = SnmpType.Integer32)
        {
            return Ber.DecodeInteger(Read(expected));
        }

        public ISnmpData ReadData()
        {
            byte[] content;
            byte tag = Read(out content);
            return Ber.Decode(tag, content);
        }

        public IList<Variable> ReadVariables()
        {
            var list = new List<Variable>();
            BerReader bindings = ReadSequence(SnmpType.Sequence);
            while (bindings.HasMore)
            {
                BerReader binding = bindings.ReadSequence(SnmpType.Sequence);
                var id = new ObjectIdentifier(Ber.DecodeOid(binding.Read(SnmpType.ObjectIdentifier)));
                list.Add(new Variable(id, binding.ReadData()));
            }
            return list;
        }
    }
}
