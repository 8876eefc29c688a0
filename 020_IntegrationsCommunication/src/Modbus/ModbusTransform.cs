/*
 * Turns a ushort into two bytes, high byte first on little-endian hosts: 0x1234 gives 12, 34.
 */
using System;
namespace IntegrationsCommunication.Modbus
{
    public static class ModbusTransform
    {
        public static byte[] ToNetBytes(ushort value)
        {
            byte[] bytes = BitConverter.GetBytes(value);
           return new byte[] { bytes[1], bytes[0] };


        }
    }
}
