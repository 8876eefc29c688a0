namespace Quasaren.Common.Static
{
    /// <summary>
    /// Reads and writes integers in byte arrays, most significant byte first.
    /// </summary>
    public static class ArrayFunctions
    {
        public static void WriteValue(byte[] array, int offset, long value, int length)
        {
            for (int i = 0; i < length; i++)
                array[offset + length - 1 - i] = (byte)(value >> (8 * i));
        }

        public static long ReadValue(byte[] array, int offset, int length)
        {
            long value = 0;
            for (int i = 0; i < length; i++)
                value = (value << 8) | array[offset + i];
            return value;
        }

        public static void WriteValueInt16(byte[] array, int offset, short value)
        {
            WriteValue(array, offset, value, 2);
        }

        public static short ReadValueInt16(byte[] array, int offset)
        {
            return (short)ReadValue(array, offset, 2);
        }
    }
}
