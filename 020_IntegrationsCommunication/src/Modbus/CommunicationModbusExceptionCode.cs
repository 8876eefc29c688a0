/*
 * Integer Modbus outcome codes: NoError follows ModbusExceptionCode.NoError, while -1 and 0xFD to
 * 0xFF mark outcomes outside the protocol.
 */
namespace IntegrationsCommunication.Modbus
{
    public enum CommunicationModbusExceptionCode
    {
        ModbusOtherError = -1,
        NoError = (int)ModbusExceptionCode.NoError,
        NoValidResult = 0xFD,
        NoResponse = 0xFE,
        NewTemporatyExeption = 0xFF, // 255
        /// <summary>
        /// Each name from here on is an alias that shares an earlier value, so a switch cannot list
        /// two of them as cases, and ToString may return either name.
        /// </summary>
        OTHER_PROTOCOL_ERROR = ModbusOtherError,
        ModbusTransactionSucceeded = NoError,
        Nothing = NoError,
        ModbusError = ModbusOtherError,
        Exception = NoResponse,
        Unknown = ModbusOtherError,
        fineResponse = NoError,
        isConnectedError = NoResponse,
        othertError = ModbusOtherError
    }
}
