/*
 * Decodes a latched 16-bit sensor status word into the same alarm, warning and fault flags as the
 * live sensor status, at the same bit positions. Bits 6 to 10 and 13 to 15 are not exposed here.
 */
using System;

namespace Calsavex.NIS.Common.Listec
{
    #region TPQ+AIO
    public class SensorStatusLatched : BaseStatus
    {
        public SensorStatusLatched(UInt16 val) : base(val)
        {
        }

        /// <summary>
        /// Bit 0, mask 0x0001, the lowest bit of the latched word.
        /// </summary>
        public Boolean SensorPreAlarm
        {
            get
            {
                return IsBitSet(0);
            }
        }

        public Boolean SensorAlarm
        {
            get
            {
                return IsBitSet(1);
            }
        }

        public Boolean SensorAlgorithmSpecificPreAlarm
        {
            get
            {
                return IsBitSet(2);
            }
        }

        public Boolean SensorMaxPreAlarm
        {
            get
            {
                return IsBitSet(3);
            }
        }

        public Boolean SensorAlgorithmSpecificAlarm
        {
            get
            {
                return IsBitSet(4);
            }
        }

        public Boolean SensorMaxAlarm
        {
            get
            {
                return IsBitSet(5);
            }
        }

        /// <summary>
        /// Bit 11, mask 0x0800; for example, 0x1800 reports both warning and fault.
        /// </summary>
        public Boolean SensorWarning
        {
            get
            {
                return IsBitSet(11);
            }
        }

        public Boolean SensorFault
        {
            get
            {
                return IsBitSet(12);
            }
        }
    }
    #endregion
}
