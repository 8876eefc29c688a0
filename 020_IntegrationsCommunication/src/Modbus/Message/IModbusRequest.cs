/*
 * A Modbus message that can check a response against itself.
 */
namespace IntegrationsCommunication.Modbus.Message
{
    public interface IModbusRequest : IModbusMessage
    {
        void ValidateResponse(IModbusMessage response);
    }
}
