/*
 * Decodes a latched 16-bit zone status word into pre-alarm, alarm, warning and fault flags at the
 * same bit positions as the live zone status. Bits 6 to 10 and 13 to 15 are not exposed.
 */
using System;

namespace Calsavex.NIS.Common.Listec
{
    public class ZoneStatusLatched : BaseStatus
    {
        public ZoneStatusLatched(UInt16 val) : base(val)
        { }

        /// <summary>
        /// Bit 0, mask 0x0001.
        /// </summary>
        public Boolean ZonePreAlarm
        {
            get
            {
                return IsBitSet(0);
            }
        }

        public Boolean ZoneAlarm
        {
            get
            {
                return IsBitSet(1);
            }
        }

        public Boolean ZoneAlgorithmSpecificPreAlarm
        {
            get
            {
                return IsBitSet(2);
            }
        }

        public Boolean ZoneMaxPreAlarm
        {
            get
            {
                return IsBitSet(3);
            }
        }

        public Boolean ZoneAlgorithmSpecificAlarm
        {
            get
            {
                return IsBitSet(4);
            }
        }

        public Boolean ZoneMaxAlarm
        {
            get
            {
                return IsBitSet(5);
            }
        }

        /// <summary>
        /// Bit 11, mask 0x0800; bits 6 to 10 between the two groups are skipped.
        /// </summary>
        public Boolean ZoneWarning
        {
            get
            {
                return IsBitSet(11);
            }
        }

        public Boolean ZoneFault
        {
            get
            {
                return IsBitSet(12);
            }
        }
    }
}
