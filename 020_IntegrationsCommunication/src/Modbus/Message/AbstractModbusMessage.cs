/*
 * Base for Modbus messages: subclasses supply the function-specific PDU bytes, and MessageFrame
 * puts the slave address in front of them. A received frame goes through Initialize, which stores
 * the raw bytes, reads the address from byte 0 and the function code from byte 1, then passes the
 * whole frame to the subclass parser.
 */
using System;
using System.Collections.Generic;

namespace IntegrationsCommunication.Modbus.Message
{
    [Serializable()]
    public abstract class AbstractModbusMessage
    {
        protected ModbusExceptionCode exceptionCode;
        public byte SlaveAddress { get; set; }

        public byte FunctionCode { get; set; }
        public ushort TransactionId { get; set; }

        public byte[] ReceivedFrame { get;  private set; }

        public ModbusExceptionCode ExceptionCode {  get { return exceptionCode; } }
        #region Contractors
        public AbstractModbusMessage() { }
        public AbstractModbusMessage(byte slaveAddress, byte functionCode)
        {
            SlaveAddress = slaveAddress;
            FunctionCode = functionCode;
        }
        #endregion

        #region methods
        /// <summary>
        /// Null in this base, and AddRange throws on null, so MessageFrame throws for any subclass
        /// that does not override it.
        /// </summary>
        public virtual byte[] ProtocolDataUnit => null;
        public byte[] MessageFrame
        {
            get
            {
                List<byte> messageFrame = new List<byte> { SlaveAddress };
                messageFrame.AddRange(ProtocolDataUnit);
                return messageFrame.ToArray();
            }
        }

        public void Initialize(byte[] frame)
        {
            ReceivedFrame = frame;
            SlaveAddress = frame[0];
            FunctionCode = frame[1];
            InitializeFromCommunicationFrame(frame);
        }

        protected abstract void InitializeFromCommunicationFrame(byte[] frame);
        #endregion
    }
}
