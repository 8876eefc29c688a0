using System;
using Calsavex.NIS.Common.Essential.Integrations.KaDe;

namespace ZENRIREN.Core.Static
{
    /// <summary>
    /// BCD packing and buffer filling for the command frames.
    /// </summary>
    internal static class ValbeBexStaticTools
    {
        public static byte[] ToBcd(int value, int len)
        {
            return StaticToolsProtocol.ToBcd(value, len);
        }

        public static byte[] StringToBCD(int len, string text)
        {
            return StaticToolsProtocol.StringToBCD(len, text);
        }

        /// <summary>
        /// Sets every byte of the array to value.
        /// </summary>
        public static void MemSet(byte[] array, byte value)
        {
            if (array == null)
                throw new ArgumentNullException("array");

            for (int i = 0; i < array.Length; i++)
                array[i] = value;
        }
    }
}
