using IntegrationsCommunication.Modbus.Message;
using System;

namespace IntegrationsCommunication.Modbus.Commonn
{
    /// <summary>
    /// The slave answered with an exception reply, or a caller reports a failed command.
    /// SlaveExceptionCode is the slave's exception code (0 when a caller raised it).
    /// </summary>
    [Serializable]
    public class ModbusSlaveException : Exception
    {
        public ModbusSlaveException(string message) : base(message)
        {
        }

        internal ModbusSlaveException(IModbusMessage response)
            : base(string.Format("Modbus slave {0}: function code {1}, exception code {2} ({3}).",
                response.SlaveAddress, response.FunctionCode, (byte)response.ExceptionCode, response.ExceptionCode))
        {
            SlaveExceptionCode = (byte)response.ExceptionCode;
        }

        public byte SlaveExceptionCode { get; private set; }
    }
}
