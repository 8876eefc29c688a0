/*
 * Decodes a 16-bit live sensor status word into named flags, one per bit, through
 * BaseStatus.IsBitSet. Bits 0 to 5 carry pre-alarm and alarm states. Bits 9 to 15 carry
 * simulation, warning, fault, configured, enabled and revision flags. Bits 6 to 8 are not exposed.
 */
using System;

namespace Calsavex.NIS.Common.Listec
{
    #region TPQ+AIO
    public class SensorStatus : BaseStatus
    {
        public SensorStatus(UInt16 val) : base(val)
        { }

        /// <summary>
        /// Bit 0, mask 0x0001; for example, a raw value of 0x0003 reports both pre-alarm and alarm.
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
        /// Bit 9, mask 0x0200. Bits 6 to 8 are skipped, so a raw value using only them, such as
        /// 0x01C0, shows no flag at all.
        /// </summary>
        public Boolean SensorFaultSimulationEnabled
        {
            get
            {
                return IsBitSet(9);
            }
        }

        public Boolean SensorAlarmSimulationEnabled
        {
            get
            {
                return IsBitSet(10);
            }
        }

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

        public Boolean SensorConfigured
        {
            get
            {
                return IsBitSet(13);
            }
        }

        /// <summary>
        /// Bit 14, mask 0x4000; bit 15 (0x8000) below is the top bit of the word.
        /// </summary>
        public Boolean SensorEnabled
        {
            get
            {
                return IsBitSet(14);
            }
        }

        public Boolean SensorInRevisionMode
        {
            get
            {
                return IsBitSet(15);
            }
        }
    }
    #endregion
}
