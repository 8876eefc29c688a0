/*
 * Builds request ids from the hex of a random process-wide prefix followed by a four-digit hex
 * counter; e.g. prefix 0x1a2b and counter 1 give "1a2b0001".
 */
using System;

namespace CalreVan.Request
{
    public class RequestIdGenerator
    {
        private static short LessSignificant;
        private static short MostSignificant;

        public static void CreateMostSignificant(int length = 16)
        {
            var rnd = new Random();
            var bytes = new byte[length];
            rnd.NextBytes(bytes);
            // Only the first two bytes are used, so length must be at least 2.
            MostSignificant = BitConverter.ToInt16(bytes, 0);
        }

        private static short GetIncreasedId()
        {
            LessSignificant++;
            return LessSignificant;
        }

        public static string GetNewId()
        {
            if (MostSignificant == 0)
                CreateMostSignificant(16);
            return MostSignificant.ToString("x") + GetIncreasedId().ToString("x").PadLeft(4, '0');
        }
    }
}
