namespace Calsavex.NIS.Common
{
    /// <summary>
    /// The detector type codes (DetectorType of the project file) of the FLA detectors, which have
    /// no magnetic contact: the same codes VaryaDetector.IsVaryaFLADetector lists, in its order.
    /// </summary>
    public enum ObvariaDetectorType
    {
        Control = 30,
        InControl = 33,
        IRArray01 = 38,
        IRArray02 = 39,
        HF457m = 65,
        HF340m = 66,
        HF103m = 67,
        HF905m = 68,
        HF2411 = 69,
        ObvariaFLA = 31
    }

    /// <summary>
    /// The detector type codes of the project file, one a detector class (see
    /// ObvariaHelper.GetDetectorTypeText for their names).
    /// </summary>
    public enum ObvariaDeviceDetectorType
    {
        FLA05_PERIMETER = 30,
        FLA06_PERIMETER = 31,
        FLA06_OBJECT_PROTECTION = 33,
        FLG06_GATE = 34,
        FLG06_OBJECT_PROTECTION = 35,
        FLA07_PERIMETER = 38,
        FLA07_WALL = 39,
        FLC06_OBJECT_PROTECTION = 40,
        RLS03_RTLS = 44,
        RLT03_RTLS_REPEATER = 45,
        RLD03_RTLS_BAR = 50,
        RLW03_RTLS_WIEGAND = 51,
        RLR02_RTLS_READER = 52,
        RBT01_RTLS_BEACON_BT = 56,
        RLS05_RTLS = 58,
        RLS05A_RTLS_SMA = 59,
        RLS05B_RTLS_BIG = 60,
        RLS05BA_RTLS_BIG_SMA = 61,
        RLS05W_RTLS_WIEGAND = 62,
        VIRXX_VIRTUAL = 63,
        FLG07_GATE = 64,
        FLG07_FLA07I_GATE_LOGICAL_INPUT = 65,
        FLA07I_GATE_EOL_INPUT = 66,
        FLA07I_OBJECT_PROTECTION_LOGICAL_INPUT = 67,
        FLA07I_OBJECT_PROTECTION_EOL_INPUT = 68,
        FLA07N_OBJECT_PROTECTION_INCLINOMETER = 69,
        RBT02_BEACON_BT_WIRED_POWER = 70,
        RBT03_BEACON_BT_BATTERY_POWER = 71,
        NFC00 = 72
    }

    /// <summary>
    /// The expander type codes of the project file: the FLE model number.
    /// </summary>
    public enum ObvariaExpanderType
    {
        ExpanderFLE03 = 3,
        ExpanderFLE06 = 6,
        ExpanderFLE07 = 7,
        ExpanderFLE08 = 8
    }
}

namespace Obvaria.Configuration
{
    /// <summary>
    /// The FLM mode codes of a Varya project's monitoring units (FlmMode).
    /// </summary>
    public enum VaryaDeviceMode
    {
        FLM05_ARYANA_FLD = 5
    }
}
