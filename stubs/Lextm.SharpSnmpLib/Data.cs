// Stand-in for Lextm.SharpSnmpLib (not served by the registry): the SNMP data types, variable
// bindings, version and error codes that the callers use (RFC 1157, RFC 3416).
using System;
using System.Linq;
using System.Text;

namespace Lextm.SharpSnmpLib
{
    /// <summary>BER tags (universal, application and context-specific PDU tags).</summary>
    public enum SnmpType : byte
    {
        Integer32 = 0x02,
        OctetString = 0x04,
        Null = 0x05,
        ObjectIdentifier = 0x06,
        Sequence = 0x30,
        IPAddress = 0x40,
        TimeTicks = 0x43,
        GetRequestPdu = 0xA0,
        ResponsePdu = 0xA2,
        SetRequestPdu = 0xA3,
        TrapV1Pdu = 0xA4,
        TrapV2Pdu = 0xA7
    }

    public enum VersionCode
    {
        V1 = 0,
        V2 = 1
    }

    /// <summary>The error-status values of RFC 3416.</summary>
    public enum ErrorCode
    {
        NoError = 0,
        TooBig = 1,
        NoSuchName = 2,
        BadValue = 3,
        ReadOnly = 4,
        GenError = 5,
        NoAccess = 6,
        WrongType = 7,
        WrongLength = 8,
        WrongEncoding = 9,
        WrongValue = 10,
        NoCreation = 11,
        InconsistentValue = 12,
        ResourceUnavailable = 13,
        CommitFailed = 14,
        UndoFailed = 15,
        AuthorizationError = 16,
        NotWritable = 17,
        InconsistentName = 18
    }

    public class SnmpException : Exception
    {
        public SnmpException(string message) : base(message)
        {
        }
    }

    public interface ISnmpData
    {
        SnmpType TypeCode { get; }
    }

    public sealed class Integer32 : ISnmpData
    {
        private readonly int _value;

        public Integer32(int value)
        {
            _value = value;
        }

        public SnmpType TypeCode
        {
            get { return SnmpType.Integer32; }
        }

        public int ToInt32()
        {
            return _value;
        }

        public override string ToString()
        {
            return _value.ToString();
        }
    }

    public sealed class OctetString : ISnmpData
    {
        private readonly byte[] _raw;

        public OctetString(string text)
        {
            _raw = Encoding.UTF8.GetBytes(text ?? string.Empty);
        }

        internal OctetString(byte[] raw)
        {
            _raw = raw;
        }

        public SnmpType TypeCode
        {
            get { return SnmpType.OctetString; }
        }

        internal byte[] GetRaw()
        {
            return _raw;
        }

        public override string ToString()
        {
            return Encoding.UTF8.GetString(_raw);
        }
    }

    public sealed class Null : ISnmpData
    {
        public SnmpType TypeCode
        {
            get { return SnmpType.Null; }
        }

        public override string ToString()
        {
            return "Null";
        }
    }

    /// <summary>
    /// Any other value an agent returns (counters, time ticks, addresses, the v2 exceptions
    /// noSuchObject/noSuchInstance/endOfMibView): its tag and content octets, kept as received.
    /// </summary>
    public sealed class RawData : ISnmpData
    {
        private readonly byte[] _raw;

        internal RawData(SnmpType type, byte[] raw)
        {
            TypeCode = type;
            _raw = raw;
        }

        public SnmpType TypeCode { get; private set; }

        internal byte[] GetRaw()
        {
            return _raw;
        }

        public override string ToString()
        {
            return string.Format("0x{0:X2}:{1}", (byte)TypeCode, BitConverter.ToString(_raw));
        }
    }

    public sealed class ObjectIdentifier : ISnmpData, IEquatable<ObjectIdentifier>
    {
        private readonly uint[] _arcs;

        /// <summary>Dotted decimal, for example "1.3.6.1.2.1.1.5.0"; a leading dot is allowed.</summary>
        public ObjectIdentifier(string text)
        {
            if (text == null)
            {
                throw new ArgumentNullException("text");
            }
            _arcs = text.Trim().TrimStart('.').Split('.').Select(uint.Parse).ToArray();
        }

        public ObjectIdentifier(uint[] arcs)
        {
            _arcs = (uint[])arcs.Clone();
        }

        public SnmpType TypeCode
        {
            get { return SnmpType.ObjectIdentifier; }
        }

        public uint[] ToNumerical()
        {
            return _arcs;
        }

        public override string ToString()
        {
            return string.Join(".", _arcs);
        }

        public bool Equals(ObjectIdentifier other)
        {
            return other != null && _arcs.SequenceEqual(other._arcs);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ObjectIdentifier);
        }

        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }
    }

    /// <summary>One variable binding: an object identifier and its value.</summary>
    public sealed class Variable
    {
        /// <summary>A binding with a Null value, as a get request carries it.</summary>
        public Variable(ObjectIdentifier id) : this(id, new Null())
        {
        }

        public Variable(ObjectIdentifier id, ISnmpData data)
        {
            Id = id;
            Data = data;
        }

        public ObjectIdentifier Id { get; private set; }

        public ISnmpData Data { get; private set; }

        public override string ToString()
        {
            return Id + " = " + Data;
        }
    }
}
