namespace Calsavex.NIS.Common.CDG
{
    /// <summary>
    /// Represents interface in device with modbus register
    /// </summary>
    public interface IRegisterData : IData
    {
        /// <summary>
        /// Adds a settable Modbus register address to the IData parse.
        /// </summary>
        int ModbusRegisterAddress { get; set; }
    }
}
