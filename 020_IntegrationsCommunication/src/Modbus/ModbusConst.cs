/*
 * Modbus protocol numbers: the standard function codes, the words that switch a coil, and the
 * exception offset.
 */
namespace IntegrationsCommunication.Modbus
{
    public static class ModbusConst
    {
        /// <summary>
        /// This is added to a request's function code in an exception reply, so
        /// ReadHoldingRegisters (3) comes back as 131.
        /// </summary>
        public const byte ExceptionOffset = 128;

        /// <summary>
        /// WriteSingleCoil sends this word to turn a coil on and CoilOff to turn it off.
        /// </summary>
        public const ushort CoilOn = 0xFF00;

        public const ushort CoilOff = 0x0000;


        public static class FunctionCode
        {
            public const byte ReadCoils = 1;

            public const byte ReadDiscreteInputs = 2;

            /// <summary>
            /// This is a Diagnostics (8) sub-function and not a function code, which is why it is a
            /// ushort.
            /// </summary>
            public const ushort DiagnosticsReturnQueryData = 0x0000;

            public const byte WriteMultipleCoils = 15;

            public const byte WriteMultipleRegisters = 16;

            public const byte ReadWriteMultipleRegisters = 23;

            public const byte Diagnostics = 8;

            /// <summary>
            /// This has the same value as the outer ExceptionOffset.
            /// </summary>
            public const byte ExceptionOffset = 128;

            /// <summary>
            /// Read registers.
            /// </summary>
            public const byte ReadHoldingRegisters = 3;

            public const byte ReadInputRegisters = 4;

            public const byte WriteSingleCoil = 5;

            /// <summary>
            /// Write single Write HoldingRegister.
            /// </summary>
            public const byte WriteSingleRegister = 6;
        }
    }
}
