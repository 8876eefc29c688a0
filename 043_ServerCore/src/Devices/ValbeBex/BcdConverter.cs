/*
 * Converts between packed BCD and binary over 16 nibbles. Example: 0x1234 gives 1234, and 1234
 * gives back 0x1234.
 */
namespace Server.Core.Devices.ValbeBex
{
    internal static class BcdConverter
    {
        #region Class Members

        #region Methods

        public static ulong ToUInt64(ulong bcd)
        {
            ulong result = 0;
            ulong digitValue = 1;

            for (int i = 0; i < 16; i++)
            {
                result += ((bcd >> (i * 4)) & 0xF) * digitValue;
                digitValue *= 10;
            }

            return result;
        }

        /// <summary>
        /// Only the 16 lowest decimal digits are kept.
        /// </summary>
        public static ulong ToBcd(ulong number)
        {
            ulong bcd = 0;

            for (int i = 0; i < 16; i++)
            {
                bcd |= (number % 10) << (i * 4);
                number /= 10;
            }

            return bcd;
        }

        #endregion

        #endregion
    }
}
