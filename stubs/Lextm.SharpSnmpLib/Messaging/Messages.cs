// Stand-in for Lextm.SharpSnmpLib (not served by the registry): community-based SNMP messages
// (RFC 1157 section 4, RFC 1901): version, community, PDU.
using System.Net.Sockets;

namespace Lextm.SharpSnmpLib.Messaging
{
    public interface ISnmpMessage
    {
        VersionCode Version { get; }

        Scope Scope { get; }
    }

    public sealed class Scope
    {
        internal Scope(ISnmpPdu pdu)
        {
            Pdu = pdu;
        }

        public ISnmpPdu Pdu { get; private set; }
    }

    /// <summary>A message received from an agent that is not a response (a trap).</summary>
    internal sealed class SnmpMessage : ISnmpMessage
    {
        public SnmpMessage(VersionCode version, ISnmpPdu pdu)
        {
            Version = version;
            Scope = new Scope(pdu);
        }

        public VersionCode Version { get; private set; }

        public Scope Scope { get; private set; }
    }

    public sealed class ResponseMessage : ISnmpMessage
    {
        internal ResponseMessage(VersionCode version, Pdu pdu)
        {
            Version = version;
            Scope = new Scope(pdu);
        }

        public VersionCode Version { get; private set; }

        public Scope Scope { get; private set; }

        internal int RequestId
        {
            get { return ((Pdu)Scope.Pdu).RequestId; }
        }

        public ErrorCode ErrorStatus
        {
            get { return ((Pdu)Scope.Pdu).ErrorStatus; }
        }
    }

    internal static class MessageFactory
    {
        public static byte[] Encode(VersionCode version, OctetString community, Pdu pdu)
        {
            return Ber.Constructed((byte)SnmpType.Sequence, new[]
            {
                Ber.Integer((byte)SnmpType.Integer32, (int)version),
                Ber.Encode(community),
                pdu.ToBytes()
            });
        }

        public static ISnmpMessage Parse(byte[] buffer, int count)
        {
            BerReader message = new BerReader(buffer, 0, count).ReadSequence(SnmpType.Sequence);
            long version = message.ReadInteger();
            if (version != (long)VersionCode.V1 && version != (long)VersionCode.V2)
            {
                throw new SnmpException("unsupported SNMP version " + version);
            }
            message.Read(SnmpType.OctetString);
            byte[] content;
            byte tag = message.Read(out content);
            var reader = new BerReader(content, 0, content.Length);
            switch ((SnmpType)tag)
            {
                case SnmpType.ResponsePdu:
                    return new ResponseMessage((VersionCode)version, new Pdu(SnmpType.ResponsePdu, reader));
                case SnmpType.TrapV1Pdu:
                    return new SnmpMessage((VersionCode)version, new TrapV1Pdu(reader));
                case SnmpType.TrapV2Pdu:
                    return new SnmpMessage((VersionCode)version, new TrapV2Pdu(reader));
                default:
                    return new SnmpMessage((VersionCode)version, new Pdu((SnmpType)tag, reader));
            }
        }
    }
}
