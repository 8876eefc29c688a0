/*
 * Decodes a 16-bit live zone status word into named flags through BaseStatus.IsBitSet. It uses the
 * same bit layout as the sensor status for alarms, warning, fault, configured, enabled and
 * revision mode. Bits 9 and 10 instead carry the max-only and alternative-threshold flags, and
 * bits 6 to 8 are not exposed.
 */
using System;

namespace Calsavex.NIS.Common.Listec
{
    public class ZoneStatus : BaseStatus
    {
        public ZoneStatus(UInt16 val) : base(val)
        { }

        /// <summary>
        /// Bit 0, mask 0x0001; for example, raw 0x0021 reports pre-alarm and max alarm (bit 5).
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
        /// Bit 9, mask 0x0200.
        /// </summary>
        public Boolean ZoneMaxOnlyActive
        {
            get
            {
                return IsBitSet(9);
            }
        }

        /// <summary>
        /// Bit 10, mask 0x0400; a raw 0x0600 sets both this flag and the max-only flag.
        /// </summary>
        public Boolean ZoneAlternativeThresholdSelected
        {
            get
            {
                return IsBitSet(10);
            }
        }
        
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

        public Boolean ZoneConfigured
        {
            get
            {
                return IsBitSet(13);
            }
        }

        /// <summary>
        /// Bit 14, mask 0x4000.
        /// </summary>
        public Boolean ZoneEnabled
        {
            get
            {
                return IsBitSet(14);
            }
        }

        public Boolean ZoneInRevisionMode
        {
            get
            {
                return IsBitSet(15);
            }
        }
    }
}
