/*
 * Extension methods for splitting arrays, reading and writing small integers as little-endian
 * bytes, and testing, setting and collecting individual bits. Byte order is least significant
 * first throughout, so getLittleEndian and GetFromLittleEndianToInt round-trip values that fit in
 * 16 bits; for example, 300 becomes {44,1} and back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


namespace Bellarel.Utilities
{
    public static class ByteExtensions
    {
        /// <summary>
        /// Splits the source into chunks of maxResultElements, rounding the chunk count up. Ten
        /// elements with a size of 4 give chunks of 4, 4 and 2, and an empty source gives no
        /// chunks. A size of zero throws on the division.
        /// </summary>
        public static T[][] SliceArray<T>(this T[] source, int maxResultElements)
        {
            int numResults = source.Length / maxResultElements;

            if (maxResultElements * numResults < source.Length)
                numResults++;

            T[][] results = new T[numResults][];

            for (int ctr = 0; ctr < numResults; ctr++)
            {
                int resultElements = Math.Min(maxResultElements, source.Length - ctr * maxResultElements);
                results[ctr] = new T[resultElements];
                Array.Copy(source, ctr * maxResultElements, results[ctr], 0, resultElements);
            }
            return results;
        }

        /// <summary>
        /// Values up to 255 become one byte, and larger ones become two little-endian bytes holding
        /// only the low 16 bits. Negative values make Convert.ToByte throw OverflowException.
        /// </summary>
        public static byte[] ConvertToBytes(this int number)
        {
            if (number > 255)
            {
                return number.getLittleEndian();
            }
            return new byte[] { Convert.ToByte(number) };
        }

        /// <summary>
        /// Reads length bits from startBit, least significant first: bits true, false, true give 1
        /// + 4 = 5.
        /// </summary>
        public static int GetValue(this BitArray bitArray, int startBit, int length)
        {
            int value = 0;
            for(int i = 0; i < length; i++)
            {
                if(bitArray.Get(startBit + i))
                {
                    int multi = 1;
                    for(int j = 0; j < i; j++)
                    {
                        multi *= 2;
                    }
                    value += multi;
                }
            }
            return value;
        }

        public static byte[] ConvertToBytes(this long number)
        {
            if (number > 255)
            {
                return number.getLittleEndian();
            }
            return new byte[] { Convert.ToByte(number) };
        }

        /// <summary>
        /// BitArray puts the least significant bit at index 0, so 0x01 yields true only in bits[0].
        /// </summary>
        public static bool[] ConvertToBoolArray(this byte thisByte)
        {
            BitArray bitArray = new BitArray(new byte[] { thisByte });
            bool[] bits = new bool[8];
            bitArray.CopyTo(bits, 0);
            return bits;
        }

        /// <summary>
        /// The cast to int before shifting keeps just the low 16 bits, as in the int overload.
        /// </summary>
        public static byte[] getLittleEndian(this long number)
        {
            return new byte[]
            {
                   (byte) number,
                   (byte) (((int) number >> 8) & 0xFF)
            };
        }


        public static byte[] getLittleEndian(this int number)
        {
            return new byte[]
            {
                   (byte) number,
                   (byte) ((number >> 8) & 0xFF)
            };
        }

        public static int SetBit(this int val, int position, bool set)
        {
            if (set)
            {
                return SetBitTo1(val, position);
            }

            return SetBitTo0(val, position);
        }

        static int SetBitTo1(this int value, int position)
        {
            return value |= 1 << position;

        }

        static int SetBitTo0(this int value, int position)
        {
            return value & ~(1 << position);
        }

        public static bool IsBitSet(this byte b, int pos)
        {
            return (b & (1 << pos)) != 0;
        }

        public static bool IsBitSet(this ushort Value, int BitPosition)
        {
            return (Value & (1 << BitPosition)) != 0;
        }

        public static bool IsBitSetInt(this int Value, int BitPosition)
        {
            return (Value & (1 << BitPosition)) != 0;
        }

        /// <summary>
        /// Returns null rather than throwing when the range falls outside the source or the source
        /// is null.
        /// </summary>
        public static byte[] GetPart(this byte[] bytes, int index, int length)
        {
            byte[] result = new byte[length];
            try
            {
                Array.Copy(bytes, index, result, 0, length);
            }
            catch (Exception)
            {
                return null;
            }
            return result;
        }

        /// <summary>
        /// The first byte is least significant, and a null array gives 0.
        /// </summary>
        public static int GetFromLittleEndianToInt(this byte[] array)
        {
            int shift = 0;
            int output = 0;

            if (array != null)
            {
                for (var i = 0; i <= array.Length - 1; i++)
                {
                    output = (output | (array[i] << shift));
                    shift += 8;
                }
            }

            return output;
        }
    }
}
