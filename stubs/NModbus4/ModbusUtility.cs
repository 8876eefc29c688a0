// Stand-in for NModbus4 (not served by the registry): the Modbus ASCII helpers that 020's
// ModbusSerialAsciiCommunication calls (Modbus over serial line, V1.02, section 2.5.2).
using System;
using System.Text;

namespace Modbus.Utility
{
    public static class ModbusUtility
    {
        /// <summary>"0103A0" gives { 0x01, 0x03, 0xA0 }; an odd length throws FormatException.</summary>
        public static byte[] HexToBytes(string hex)
        {
            if (hex == null)
            {
                throw new ArgumentNullException("hex");
            }
            if (hex.Length % 2 != 0)
            {
                throw new FormatException("Hex string must have an even number of characters.");
            }
            var bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }
            return bytes;
        }

        /// <summary>Each byte as two upper-case hex characters, in ASCII.</summary>
        public static byte[] GetAsciiBytes(params byte[] numbers)
        {
            var text = new StringBuilder(numbers.Length * 2);
            foreach (byte b in numbers)
            {
                text.Append(b.ToString("X2"));
            }
            return Encoding.ASCII.GetBytes(text.ToString());
        }

        /// <summary>Longitudinal redundancy check: the two's complement of the byte sum.</summary>
        public static byte CalculateLrc(byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            byte sum = 0;
            foreach (byte b in data)
            {
                sum += b;
            }
            return (byte)(-sum);
        }
    }
}
