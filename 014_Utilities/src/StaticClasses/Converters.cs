/*
 * Byte conversions: a lowercase hex dump of an array, and big-endian assembly of two bytes into a
 * ushort.
 */
using System;
using System.Text;
using Utilities;

namespace Utilities.StaticClasses
{
    public static class Converters
    {
        public static string ByteArrayToString(byte[] ba)
        {
            if (ba != null)
            {
                StringBuilder hex = new StringBuilder(ba.Length * 2);
                foreach (byte b in ba)
                    hex.AppendFormat("{0:x2}- ", b);
                return hex.ToString();
            }
            else
                return "null";
        }

        public static ushort GetNumber(byte b1, byte b2)
        {
            ushort number = 0;
            // The byte order is swapped on little-endian machines so that b1 is always the high
            // byte: GetNumber(0x12, 0x34) returns 0x1234.
            if (BitConverter.IsLittleEndian)
                number = (BitConverter.ToUInt16(new byte[] { b2, b1 }, 0));
            else
                number = (BitConverter.ToUInt16(new byte[] { b1, b2 }, 0));
            return number;
        }
    }
}
