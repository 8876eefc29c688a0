/*
 * Contract for Modbus data exposed as one byte array ready to send.
 */
namespace IntegrationsCommunication.Modbus.Data
{
    public interface IModbusDataCollection
    {
        byte[] DataAsNetworkBytes { get; }
    }
}
