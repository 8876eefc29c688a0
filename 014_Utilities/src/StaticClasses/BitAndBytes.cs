/*
 * Byte helpers: single-bit set and clear as extension methods on byte, decimal and hex text for
 * byte arrays, and concatenation of several arrays into one.
 */
using System;
using System.Collections.Generic;

namespace Utilities.StaticClasses
{
    public static class BitAndBytes
    {
        public static byte unSetBitOnPosition(this byte b, int position)
        {
            // Position 0 is the least significant bit, so clearing position 1 of 0b0111 gives
            // 0b0101.
            var mask = (byte)(1 << position);
            return (byte)(b & ~mask);
        }

        public static byte setBitOnPosition(this byte b, int position)
        {
            var mask = (byte)(1 << position);
            return (byte)(b | mask);
        }

        public static string GetDecimalString(byte[] byteArray, string seperator = " ")
        {
            if (byteArray != null)
            {
                return string.Join(seperator, byteArray);
            }
            return string.Empty;
        }
        public static string GetHexString(byte[] byteArray, string seperator = "-")
        {
            if (byteArray != null)
            {
                // BitConverter.ToString emits uppercase pairs joined by '-', which are then
                // swapped for the separator: {0x0A, 0xFF} with ":" gives "0A:FF".
                return BitConverter.ToString(byteArray).Replace("-", seperator);
            }
            return string.Empty;
        }

        /// <summary>
        /// Sizes the result in a first pass and copies in a second. A null array, outer or inner,
        /// throws inside the try, is logged, and makes the method return null.
        /// </summary>
        public static byte[] concanateArray(params byte[][] arrays)
        {
            try
            {
                int length = 0;
                foreach (var array in arrays)
                {
                    length += array.Length;
                }
                byte[] result = new byte[length];

                int offset = 0;
                foreach (var array in arrays)
                {
                    array.CopyTo(result, offset);
                    offset += array.Length;
                }
                return result;
            }
            catch (Exception exc)
            {
                LogsTools.AddLogToFile("Tools.concanateArray" + exc.ToString());
            }
            return null;
        }
    }
}
