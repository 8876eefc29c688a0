/*
 * Wraps 16-bit status words in typed, read-only views. Each class hands the raw value to
 * BaseStatus. Its properties either pass a fixed bit index to IsBitSet or compare the whole Value
 * with 1. Nothing is decoded in advance, so every property is worked out again on each call.
 */
using System;


namespace Calsavex.NIS.Common.Listec
{
    /// <summary>
    /// Common Status
    /// </summary>
    public class CommonStatus : BaseStatus
    {
        /// <summary>
        /// Common Status
        /// </summary>
        public CommonStatus(UInt16 val) : base(val) { }
        /// <summary>
        /// CommonStatus maps indexes 0 to 5 to the pre-alarm and alarm kinds, 8 to 12 to the extra
        /// flags, and 15 to revision mode. Indexes 6, 7, 13 and 14 have no property.
        /// </summary>
        public Boolean CommonPreAlarm
        {
            get
            {
                return IsBitSet(0);
            }
        }
        public Boolean CommonAlarm
        {
            get
            {
                return IsBitSet(1);
            }
        }
        public Boolean CommonAlgorithmSpecificPreAlarm
        {
            get
            {
                return IsBitSet(2);
            }
        }
        public Boolean CommonMaxPreAlarm
        {
            get
            {
                return IsBitSet(3);
            }
        }
        public Boolean CommonAlgorithmSpecificAlarm
        {
            get
            {
                return IsBitSet(4);
            }
        }
        public Boolean CommonMaxAlarm
        {
            get
            {
                return IsBitSet(5);
            }
        }
        /// <summary>
        /// Index 8 follows index 5 directly, skipping 6 and 7.
        /// </summary>
        public Boolean CommonAtLeastOneMaxOnly
        {
            get
            {
                return IsBitSet(8);
            }
        }
        public Boolean AlarmPendingDuringRevisionMode
        {
            get
            {
                return IsBitSet(9);
            }
        }
        public Boolean AtLeastOneAlternativeThresholdSelected
        {
            get
            {
                return IsBitSet(10);
            }
        }
        public Boolean Warning
        {
            get
            {
                return IsBitSet(11);
            }
        }
        public Boolean Fault
        {
            get
            {
                return IsBitSet(12);
            }
        }
        /// <summary>
        /// This is the only flag at the top index, so a word whose only set index is 15 reports
        /// revision mode and nothing else.
        /// </summary>
        public Boolean RevisionMode
        {
            get
            {
                return IsBitSet(15);
            }
        }
    }

    /// <summary>
    /// Common Status Latched
    /// </summary>
    public class CommonStatusLatched : BaseStatus
    {
        /// <summary>
        /// Common Status Latched
        /// </summary>
        public CommonStatusLatched(UInt16 val) : base(val) { }
        /// <summary>
        /// The latched word repeats the first six indexes of CommonStatus with the same names.
        /// </summary>
        public Boolean CommonPreAlarm
        {
            get
            {
                return IsBitSet(0);
            }
        }
        public Boolean CommonAlarm
        {
            get
            {
                return IsBitSet(1);
            }
        }
        public Boolean CommonAlgorithmSpecificPreAlarm
        {
            get
            {
                return IsBitSet(2);
            }
        }
        public Boolean CommonMaxPreAlarm
        {
            get
            {
                return IsBitSet(3);
            }
        }
        public Boolean CommonAlgorithmSpecificAlarm
        {
            get
            {
                return IsBitSet(4);
            }
        }
        public Boolean CommonMaxAlarm
        {
            get
            {
                return IsBitSet(5);
            }
        }
        /// <summary>
        /// Only Warning and Fault carry over from the upper indexes, so 8 to 10 and 15 have no
        /// latched property.
        /// </summary>
        public Boolean Warning
        {
            get
            {
                return IsBitSet(11);
            }
        }
        public Boolean Fault
        {
            get
            {
                return IsBitSet(12);
            }
        }
    }

    /// <summary>
    /// Relay Status
    /// </summary>
    public class RelayStatus : BaseStatus
    {
        /// <summary>
        /// Relay Status
        /// </summary>
        public RelayStatus(UInt16 val) : base(val) { }
        /// <summary>
        /// Compares the whole value, so only exactly 1 counts as active, and 0, 2 or 3 all give
        /// false.
        /// </summary>
        public Boolean SignalActive { get { return Value == 1; } }
    }

    /// <summary>
    /// Input Status
    /// </summary>
    public class InputStatus : BaseStatus
    {
        /// <summary>
        /// Input Status
        /// </summary>
        public InputStatus(UInt16 val) : base(val) { }
        /// <summary>
        /// Uses the same exact comparison as the relay status, so any value other than 1 is
        /// inactive.
        /// </summary>
        public Boolean Active { get { return Value == 1; } }
    }

    /// <summary>
    /// Device Status
    /// </summary>
    public class DeviceStatus : BaseStatus
    {
        /// <summary>
        /// Device Status
        /// </summary>
        public DeviceStatus(UInt16 val) : base(val) { }
        /// <summary>
        /// Inverted: the device counts as active when index 0 is clear and as inactive when it is
        /// set.
        /// </summary>
        public Boolean Active
        {
            get
            {
                return !IsBitSet(0);
            }
        }
        public Boolean RevisionMode
        {
            get
            {
                return IsBitSet(1);
            }
        }
        public Boolean HardwareFault
        {
            get
            {
                return IsBitSet(2);
            }
        }
        public Boolean ConfigurationFault
        {
            get
            {
                return IsBitSet(3);
            }
        }
        public Boolean AlgorithmFault
        {
            get
            {
                return IsBitSet(4);
            }
        }
        public Boolean AnySensorsDisabled
        {
            get
            {
                return IsBitSet(5);
            }
        }
        public Boolean SuplyVoltageLow
        {
            get
            {
                return IsBitSet(6);
            }
        }
        public Boolean ExternalFaultSignalActive
        {
            get
            {
                return IsBitSet(7);
            }
        }
        public Boolean RTCFault
        {
            get
            {
                return IsBitSet(8);
            }
        }
        /// <summary>
        /// Indexes 1 to 9 each map one flag, and indexes 10 to 12 have no property.
        /// </summary>
        public Boolean AnyZonesDisabled
        {
            get
            {
                return IsBitSet(9);
            }
        }
        /// <summary>
        /// Initialisation, the log warning and the service date flag take the last three indexes,
        /// 13 to 15.
        /// </summary>
        public Boolean Initialisation
        {
            get
            {
                return IsBitSet(13);
            }
        }
        public Boolean LogFulWarning
        {
            get
            {
                return IsBitSet(14);
            }
        }
        public Boolean ServiceDateExpired
        {
            get
            {
                return IsBitSet(15);
            }
        }
    }

    /// <summary>
    /// LedStatus
    /// </summary>
    public class LedStatus : BaseStatus
    {
        /// <summary>
        /// Active
        /// </summary>
        public Boolean Active { get { return Value == 1; } }
        /// <summary>
        /// Constructor
        /// </summary>
        public LedStatus(UInt16 val) : base(val) { }
    }

    /// <summary>
    /// Reset
    /// </summary>
    public class Reset : BaseStatus
    {
        /// <summary>
        /// Reset
        /// </summary>
        public Reset(UInt16 val) : base(val) { }
        /// <summary>
        /// Reset
        /// </summary>
        public Reset() : base(0) { }
    }

    /// <summary>
    /// External Reset Status
    /// </summary>
    public class ExternalResetStatus : BaseStatus
    {
        /// <summary>
        /// External Reset Status
        /// </summary>
        public ExternalResetStatus(UInt16 val) : base(val) { }
        /// <summary>
        /// Like the relay and input views, this is active only when the whole value equals 1.
        /// </summary>
        public Boolean IsActive { get { return Value == 1; } }
    }
}
