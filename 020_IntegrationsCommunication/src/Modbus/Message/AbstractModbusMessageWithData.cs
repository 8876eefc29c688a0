/*
 * Adds a typed Data collection, constrained to IModbusDataCollection, to the message base for
 * messages that carry a payload; the internal constructor sets address and function code.
 */
using IntegrationsCommunication.Modbus.Data;

namespace IntegrationsCommunication.Modbus.Message
{
    public abstract class AbstractModbusMessageWithData<T> : AbstractModbusMessage where T : IModbusDataCollection
    {
        #region Contractors
        public AbstractModbusMessageWithData() : base() { }

        internal AbstractModbusMessageWithData(byte slaveAddress, byte functionCode) : base(slaveAddress, functionCode) { }
        #endregion

        #region methods
        public abstract T Data { get; }        
        #endregion

    }
}
