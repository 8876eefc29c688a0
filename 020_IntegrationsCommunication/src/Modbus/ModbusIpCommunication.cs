/*
 * Modbus TCP transport over a ModbusTcpAdapter. Writing assigns a new transaction id, puts a
 * 7-byte MBAP header (transaction id, zero protocol id, length, unit id) in front of the PDU and
 * sends it. Reading takes the header-and-body frame from the adapter and drops the first six
 * bytes. It passes the unit id and PDU to the response parser, then copies the header's
 * transaction id onto the message. OnShouldRetryResponse compares those ids.
 */
using IntegrationsCommunication.Modbus.Message;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Utilities.Enums;
using Utilities.Tools;
using Utilities.Tools.Logs;
namespace IntegrationsCommunication.Modbus
{
 public class ModbusIpCommunication: ModbusCommunication
    {
        #region contractors
        /// <summary>
        /// Constructor
        /// </summary>
        public ModbusIpCommunication()
        {
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="modbusTcpAdapter"></param>
        public ModbusIpCommunication(ModbusTcpAdapter modbusTcpAdapter)
        {
            communicationAdapter = modbusTcpAdapter;
            // The adapter's exception reporter is reused, so both layers report through the same
            // delegate.
            OnReportLogException= modbusTcpAdapter.OnReportLogException;
        }
        #endregion

        #region overrides
        protected override void Write(IModbusMessage message, IModbusLogger Logger)
        {
            // The id is set before BuildModbusFrame because the header embeds it.
            message.TransactionId = GetNewTransactionId(Logger);

            byte[] frame = BuildModbusFrame(message);
            if (Logger != null) Logger.Information("Build write frame " + string.Join(",", frame));

            communicationAdapter.Write(frame, 0, frame.Length);
        }
        public override bool CheckIfConnected()
        {
            // False when no adapter was supplied, as with the parameterless constructor.
            return communicationAdapter != null && communicationAdapter.IsConnected;
        }
        protected override void ClearStream()
        {
            if (communicationAdapter != null)
                communicationAdapter.ClearStream();
        }
        protected override IModbusMessage ReadResponce(IModbusLogger Logger)
        {
            byte[] frame = ReadFrameResponce();
            if (Logger != null) Logger.Information("read frame response " + string.Join(",", frame));

            return CreateModbusMessage(frame, Logger);

        }
        public byte[] BuildModbusFrame(IModbusMessage msg)
        {
            List<byte> list = new List<byte>();
            list.AddRange(GetMBAPHeader(msg));
            list.AddRange(msg.ProtocolDataUnit);
            return list.ToArray();
        }
        #endregion

        #region methood

        /// <summary>
        /// Length counts the unit id plus the PDU, so a 5-byte read request gives length 6 and the
        /// header tid-hi, tid-lo, 0, 0, 0, 6, unit. The unit id is carried here, so
        /// BuildModbusFrame appends ProtocolDataUnit rather than MessageFrame.
        /// </summary>
        protected byte[] GetMBAPHeader(IModbusMessage msg)
        {
            byte[] transactionIdBytes = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((short)msg.TransactionId));
            byte[] protocol = new byte[2];
            byte[] length = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((short)(msg.ProtocolDataUnit.Length + 1)));
            return transactionIdBytes
                .Concat(protocol)
                .Concat(length)
                .Concat(new byte[] { msg.SlaveAddress }).ToArray();
        }

        protected ushort GetNewTransactionId(IModbusLogger Logger)
        {
            lock (transactionIdLock)
            {
                // Counts 1, 2 … 65535 and then restarts at 0. The lock is static, so it serialises
                // id allocation across all instances even though each one holds its own counter.
                transactionId = transactionId == UInt16.MaxValue ? (ushort)0 : transactionId = (ushort)(transactionId + 1);

                if (Logger != null) Logger.Information("get new transaction id ");

                return transactionId;
            }
        }

        protected override IModbusMessage CreateModbusMessage(byte[] frame, IModbusLogger Logger)
        {
            try
            {
                if (frame != null)
                {

                    // Six bytes runs up to the length field; the unit id at byte 6 stays in
                    // messageFrame, so the parser finds the address at index 0 and the function
                    // code at index 1.
                    byte[] mbapHeader = frame.Take(6).ToArray();
                    if (Logger != null) Logger.Information("read mbap header " + string.Join(",", mbapHeader));

                    byte[] messageFrame = frame.Skip(6).Take(frame.Length - 6).ToArray();
                    if (Logger != null) Logger.Information("read frame " + string.Join(",", messageFrame));


                    IModbusMessage message = CreateModbusResponse(messageFrame, Logger);
                    if (message != null) { if (Logger != null) Logger.Information("Message was created ok"); }
                    else { if (Logger != null) Logger.Information("Message was created with error"); };

                    if (message != null)
                        message.TransactionId = (ushort)IPAddress.NetworkToHostOrder((short)BitConverter.ToUInt16(mbapHeader, 0));
                    return message;

               }

            }
            catch (IOException) {
                DiagnosticLogTools.Instance.AddLog(LogSectionType.ModbusCommunication, LogsType.Error, "CreateModbusMessage - error");
                return new ModbusExceptionResponce();
            }

            return null;

        }

        protected byte[] ReadFrameResponce()
        {
            var frame = communicationAdapter.ReadResponse();

            if (frame != null)
            {
                _ = frame.Take(6).ToArray();
               _ = frame.Skip(6).Take(frame.Length - 6).ToArray();
            }

            return frame;

        }
        #endregion

        #region attributes
        protected static readonly object transactionIdLock = new object();

        protected ModbusTcpAdapter communicationAdapter;

        protected ushort transactionId;

        #endregion

        internal override bool OnShouldRetryResponse(IModbusMessage request, IModbusMessage response)
        {
            // True when the response id is one or two below the request's, e.g. request 10 with
            // response 8. Other cases, including a request id of 0 against 65535, go to the base
            // rule.
            if ((request.TransactionId > response.TransactionId) && (request.TransactionId - response.TransactionId < 3)) return true;
            return base.OnShouldRetryResponse(request, response);
        }

        public override void Close()
        {
            if (communicationAdapter != null)
                communicationAdapter.CloseCommunicationPort();
        }

    }
}
