/*
 * Helpers for packing small integers into bytes, testing single bits and cutting byte arrays into
 * equal parts. Bit positions count from the least significant bit at zero, and GetValue reads a
 * run of bits in that same order, so the lowest position has weight one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Markup;

namespace Utilities.ExtensionMethods
{
    public static class ByteExtensions
    {
        public static byte[] ConvertToBytes(this int number)
        {
            // Values up to 255 give a single byte, and larger values take the two-byte
            // little-endian form: 300 (0x012C) gives {0x2C, 0x01}. A negative value goes to
            // Convert.ToByte, which throws OverflowException.
            if (number > 255)
            {
                return getLittleEndian(number);
            }
            else
            {
                return new byte[] { Convert.ToByte(number) };
            }
        }
        public static byte[] getLittleEndian(this int number)
        {
            // Only the low 16 bits are kept, low byte first, so 0x12345 gives {0x45, 0x23}.
            return new byte[] { (byte)number, (byte)((number >> 8) & 0xFF) };
        }
        public static bool IsBitSet(this byte b, int pos)
        {
            return (b & (1 << pos)) != 0;
        }      
        public static bool IsBitSet(this ushort Value, int BitPosition)
        {
            var mask = 1 << BitPosition;
            return (Value & mask) != 0;
        }

        public static bool[] ConvertToBoolArray(this byte thisByte)
        {
            // BitArray puts bit 0 of the byte at index 0, so 0x05 gives true at indexes 0 and 2.
            var b = new BitArray(new[] { thisByte });

            var result = new bool[8];
            b.CopyTo(result, 0);

            return result;
        }
        public static List<byte[]> GetDividedParts(this byte[] bytes, int numberOfParts)
        {
            var parts = new List<byte[]>();

            // A length that doesn't divide evenly returns an empty list. For example, 6 bytes in 3
            // parts give three 2-byte arrays, but 7 bytes give none. Zero parts throws
            // DivideByZeroException.
            if (bytes.Length % numberOfParts == 0)
            {
                int partSize = bytes.Length / numberOfParts;

                int index = 0;
                for (int i = 0; i < numberOfParts; i++)
                {
                    var part = GetPart(bytes, index, partSize);
                    parts.Add(part);                    

                    index += partSize;
                }
            }

            return parts;
        }
        public static byte[] GetPart(this byte[] bytes, int index, int length)
        {
            var dest = new byte[length];
            Array.Copy(bytes, index, dest, 0, length);
            return dest;
        }
        public static int GetValue(this BitArray bitArray, int startBit, int length)
        {
            int result = 0;

            // Bit startBit+j adds 2^j, which the inner loop builds by doubling, so bits true,
            // false, true give 1 + 4 = 5.
            for (int j = 0; j < length; j++)
            {
                if (bitArray.Get(startBit + j))
                {
                    int partialSum = 1;

                    for (int k = 0; k < j; k++)
                        partialSum = partialSum * 2;

                    result += partialSum;
                }
                else
                    continue;
            }

            return result;
        }
    }
}
