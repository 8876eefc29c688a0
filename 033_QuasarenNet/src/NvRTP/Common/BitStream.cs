using System;

namespace Quasaren.Net.NvRTP.Common
{
    /// <summary>
    /// Reads a byte array bit by bit, most significant bit first, and holds the byte search and
    /// big-endian write helpers used by the codec parsers and packetizers.
    /// </summary>
    public class BitStream
    {
        private readonly byte[] buffer;
        private int bitPosition;

        public BitStream(byte[] buffer, int bitOffset)
        {
            this.buffer = buffer;
            this.bitPosition = bitOffset;
        }

        /// <summary>
        /// Throws IndexOutOfRangeException past the end of the buffer.
        /// </summary>
        public bool ReadBit()
        {
            if (bitPosition >= buffer.Length * 8)
                throw new IndexOutOfRangeException("BitStream: end of buffer");
            bool bit = ((buffer[bitPosition >> 3] >> (7 - (bitPosition & 7))) & 1) != 0;
            bitPosition++;
            return bit;
        }

        /// <summary>
        /// Reads up to 32 bits as an unsigned value.
        /// </summary>
        public int ReadValue(int bits)
        {
            int value = 0;
            for (int i = 0; i < bits; i++)
                value = (value << 1) | (ReadBit() ? 1 : 0);
            return value;
        }

        /// <summary>
        /// Reads bits into bytes, eight per byte; a last partial byte holds its bits low.
        /// </summary>
        public byte[] ReadByteArray(int bits)
        {
            byte[] result = new byte[(bits + 7) / 8];
            for (int i = 0; i < result.Length; i++)
                result[i] = (byte)ReadValue(Math.Min(8, bits - 8 * i));
            return result;
        }

        public bool Read(int bits, out int value)
        {
            if (bitPosition + bits > buffer.Length * 8)
            {
                value = 0;
                return false;
            }
            value = ReadValue(bits);
            return true;
        }

        /// <summary>
        /// Looks for pattern starting at an index in [start, start + length), clamped to the
        /// buffer. index is the first match; without one it stays at start, so callers that test
        /// for an optional start code read from there.
        /// </summary>
        public static bool FindBytes(byte[] data, int start, int length, byte[] pattern, out int index)
        {
            index = IndexOfBytes(data, start, length, pattern);
            if (index >= 0)
                return true;
            index = start;
            return false;
        }

        public static int IndexOfBytes(byte[] data, int start, int length, byte[] pattern)
        {
            if (data == null || pattern == null || pattern.Length == 0 || start < 0)
                return -1;
            long end = Math.Min((long)start + length, (long)data.Length - pattern.Length + 1);
            for (int i = start; i < end; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j])
                    j++;
                if (j == pattern.Length)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Writes the low byteCount bytes of value big-endian at pos and returns the position
        /// after them.
        /// </summary>
        public static int WriteValue(byte[] buffer, int pos, int value, int byteCount)
        {
            for (int i = byteCount - 1; i >= 0; i--)
                buffer[pos++] = (byte)(value >> (8 * i));
            return pos;
        }
    }
}
