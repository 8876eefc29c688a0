/*
 * Contract for a Modbus message: header fields, the PDU, and the full frame as bytes, with
 * Initialize loading everything from a received frame.
 */
namespace IntegrationsCommunication.Modbus.Message
{
    public interface IModbusMessage
    {
        byte SlaveAddress { get; set; }

        ushort ByteCount { get; set; }

        byte FunctionCode { get; set; }

        /// <summary>
        /// This is read-only, so the value comes from the frame and cannot be set.
        /// </summary>
        ModbusExceptionCode ExceptionCode { get; }

        ushort PointsNumber { get; set; }

        byte[] ProtocolDataUnit { get; }

        byte[] MessageFrame { get; }

        ushort TransactionId { get; set; }

        void Initialize(byte[] frame);
    }
}
