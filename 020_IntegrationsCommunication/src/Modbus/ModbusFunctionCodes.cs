namespace IntegrationsCommunication.Modbus
{
    /// <summary>
    /// The function codes of ModbusConst.FunctionCode, as an enum for the message classes.
    /// </summary>
    public enum ModbusFunctionCodes : byte
    {
        ReadCoils = ModbusConst.FunctionCode.ReadCoils,
        ReadDiscreteInputs = ModbusConst.FunctionCode.ReadDiscreteInputs,
        ReadHoldingRegisters = ModbusConst.FunctionCode.ReadHoldingRegisters,
        ReadInputRegisters = ModbusConst.FunctionCode.ReadInputRegisters,
        WriteSingleCoil = ModbusConst.FunctionCode.WriteSingleCoil,
        WriteSingleRegister = ModbusConst.FunctionCode.WriteSingleRegister,
        WriteMultipleRegisters = ModbusConst.FunctionCode.WriteMultipleRegisters
    }

    /// <summary>
    /// The function codes ModbusMaster passes to the read requests.
    /// </summary>
    public static class ModbusFunctionCODE
    {
        public const byte ReadCoils = ModbusConst.FunctionCode.ReadCoils;
        public const byte ReadHoldingRegister = ModbusConst.FunctionCode.ReadHoldingRegisters;
        public const byte ReadInputRegister = ModbusConst.FunctionCode.ReadInputRegisters;
    }
}
