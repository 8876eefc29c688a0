// Stand-in for Lextm.SharpSnmpLib (not served by the registry): the protocol data units of
// SNMP v1/v2c (RFC 1157 section 4, RFC 3416 section 3).
using System.Collections.Generic;
using System.Linq;

namespace Lextm.SharpSnmpLib
{
    public interface ISnmpPdu
    {
        SnmpType TypeCode { get; }

        IList<Variable> Variables { get; }
    }

    /// <summary>Get, set and response PDUs: request-id, error-status, error-index, bindings.</summary>
    internal sealed class Pdu : ISnmpPdu
    {
        public Pdu(SnmpType type, int requestId, ErrorCode errorStatus, int errorIndex, IList<Variable> variables)
        {
            TypeCode = type;
            RequestId = requestId;
            ErrorStatus = errorStatus;
            ErrorIndex = errorIndex;
            Variables = variables;
        }

        internal Pdu(SnmpType type, BerReader reader)
            : this(type, (int)reader.ReadInteger(), (ErrorCode)reader.ReadInteger(), (int)reader.ReadInteger(), reader.ReadVariables())
        {
        }

        public SnmpType TypeCode { get; private set; }

        public int RequestId { get; private set; }

        public ErrorCode ErrorStatus { get; private set; }

        public int ErrorIndex { get; private set; }

        public IList<Variable> Variables { get; private set; }

        public byte[] ToBytes()
        {
            return Ber.Constructed((byte)TypeCode, new[]
            {
                Ber.Integer((byte)SnmpType.Integer32, RequestId),
                Ber.Integer((byte)SnmpType.Integer32, (int)ErrorStatus),
                Ber.Integer((byte)SnmpType.Integer32, ErrorIndex),
                Ber.EncodeVariables(Variables)
            });
        }
    }

    /// <summary>
    /// SNMPv1 trap: enterprise, agent-addr, generic-trap, specific-trap, time-stamp, bindings.
    /// </summary>
    public sealed class TrapV1Pdu : ISnmpPdu
    {
        internal TrapV1Pdu(BerReader reader)
        {
            Enterprise = new ObjectIdentifier(Ber.DecodeOid(reader.Read(SnmpType.ObjectIdentifier)));
            reader.Read(SnmpType.IPAddress);
            reader.ReadInteger();
            reader.ReadInteger();
            reader.ReadInteger(SnmpType.TimeTicks);
            Variables = reader.ReadVariables();
        }

        public SnmpType TypeCode
        {
            get { return SnmpType.TrapV1Pdu; }
        }

        public ObjectIdentifier Enterprise { get; private set; }

        public IList<Variable> Variables { get; private set; }
    }

    /// <summary>
    /// SNMPv2 trap: the bindings start with sysUpTime.0 and snmpTrapOID.0 (RFC 3416 4.2.6).
    /// Enterprise is the value of snmpTrapOID.0; Variables are the bindings after those two.
    /// </summary>
    public sealed class TrapV2Pdu : ISnmpPdu
    {
        private static readonly ObjectIdentifier SnmpTrapOid = new ObjectIdentifier("1.3.6.1.6.3.1.1.4.1.0");

        internal TrapV2Pdu(BerReader reader)
        {
            var pdu = new Pdu(SnmpType.TrapV2Pdu, reader);
            Variable trapOid = pdu.Variables.FirstOrDefault(v => SnmpTrapOid.Equals(v.Id));
            if (trapOid == null || !(trapOid.Data is ObjectIdentifier))
            {
                throw new SnmpException("SNMPv2 trap without snmpTrapOID.0");
            }
            Enterprise = (ObjectIdentifier)trapOid.Data;
            Variables = pdu.Variables.Skip(pdu.Variables.IndexOf(trapOid) + 1).ToList();
        }

        public SnmpType TypeCode
        {
            get { return SnmpType.TrapV2Pdu; }
        }

        public ObjectIdentifier Enterprise { get; private set; }

        public IList<Variable> Variables { get; private set; }
    }
}
