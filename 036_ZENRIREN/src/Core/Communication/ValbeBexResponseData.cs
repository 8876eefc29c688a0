using System;

namespace ZENRIREN.Core.Communication
{
    /// <summary>
    /// A reply frame as the controller sent it: A6 F0, payload size, payload, 45 0D. For events,
    /// alarms and states the first payload byte (index 3) is the reply type.
    /// </summary>
    public class ValbeBexResponseData
    {
        public ValbeBexResponseData(byte[] frame)
        {
            Frame = frame;
        }

        public byte[] Frame { get; private set; }

        /// <summary>
        /// Reads the time stamp of an event or alarm record: BCD second, minute, hour, day, month
        /// and year after 2000, the order the time is set in. An impossible date gives MinValue.
        /// </summary>
        internal DateTime ReadTime(int index)
        {
            int[] t = new int[6];
            for (int i = 0; i < t.Length; i++)
                t[i] = (Frame[index + i] >> 4) * 10 + (Frame[index + i] & 0x0F);
            try
            {
                return new DateTime(2000 + t[5], t[4], t[3], t[2], t[1], t[0]);
            }
            catch (ArgumentOutOfRangeException)
            {
                return DateTime.MinValue;
            }
        }
    }
}
