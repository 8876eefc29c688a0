/*
 * Standard Modbus exception codes, as the byte a device returns after an exception function code,
 * with 0 meaning no error.
 */
namespace IntegrationsCommunication.Modbus
{
    public enum ModbusExceptionCode : byte
    {
        NoError = 0x0,
        IllegalFunction = 0x01,
        IllegalDataAddress = 0x02,
        IllegalDataValue = 0x03,

        Slave_ServerDeviceFailure = 0x04,
        Acknowledge = 0x05,
        /// <summary>
        /// This equals Modbus.SlaveDeviceBusy (6).
        /// </summary>
        Slave_ServerDeviceBusy = 0x06,
        NegativeAcknowledge = 0x07,
        MemoryParityError = 0x08,

        GatewayPathUnavailable = 0x0A,
        GatewayTargedDeviceFailed = 0x0B,
    }
}
