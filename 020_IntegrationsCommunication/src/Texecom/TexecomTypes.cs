/*
 * Enumerations for Texecom panel communication: result codes for opening a TCP connection, reply
 * status codes, partition output flags and panel models. Success is 0 in both code sets.
 * Connection failures occupy 10–15. Reply faults for empty, short, bad-checksum, wrong-length or
 * unknown messages occupy 91–95, kept apart from the low codes 0–2.
 */
namespace IntegrationsCommunication.Texecom
{
    /// <summary>
    /// Open TCP connection status enum
    /// </summary>
    public enum TexecomOpenConnectionStatus
    {
        Succeed = 0,
        EmptyPortNameOrUDLPassword = 10,
        RequestAccessControlPanelFailed = 11,
        ReadPanelIdentificationFailed = 12,
        NotSupportedPanelType = 13,
        WrongFirmwareVersion = 14,
        SetConnectionFailed = 15,
        /// <summary>
        /// Alias of Succeed with the same value 0, so parsing either spelling yields the same
        /// member. Enum.ToString on 0 may return either name, since .NET leaves the choice among
        /// duplicate-valued names unspecified.
        /// </summary>
        succeed = Succeed
    }
    public enum TexecomReplyStatus
    {
        OK = 0,
        ERROR = 1,
        NOTREADY = 2,
        Empty = 91,
        TooShort =92,
        /// <summary>
        /// Message was returned with bad checksum
        /// </summary>
        WrongChecksum =93,
        /// <summary>
        /// Message is to short or to long
        /// </summary>
        WrongLength = 94,
        UnknownError = 95
    }
    public enum TexecomPartitionOutputFlag
    {
        /// <summary>
        /// Flags run consecutively from 0 to 71 with no gaps, up to the two aliases at the end.
        /// </summary>
        Alarm = 0,
        GuardAlarm = 1,
        GuardAccessAlarm = 2,
        EntryAlarm = 3,
        ConfirmedAlarm = 4,
        H24AudibleAlarm = 5,
        H24SilentAlarm = 6,
        H24GasAlarm = 7,
        PAAlarm = 8,
        PASilentAlarm = 9,
        DuressAlarm = 10,
        FireAlarm = 11,
        MedicalAlarm = 12,
        AuxiliaryAlarm = 13,
        TamperAlarm = 14,
        Abort = 15,
        Ready = 16,
        Entry = 17,
        SecondEntry = 18,
        Exit = 19,
        EntryExit = 20,
        Armed = 21,
        FullArmed = 22,
        PartArmed = 23,
        PartArming = 24,
        ForceArmable = 25,
        ForceArmed = 26,
        ArmFailed = 27,
        BellSAB = 28,
        BellSCB = 29,
        Strobe = 30,
        DetectorLatch = 31,
        DetectorReset = 32,
        WalkTest = 33,
        Omitted = 34,
        H24Omit = 35,
        ResetRequired = 36,
        DoorStrike = 37,
        ChimeMimic = 38,
        ChimeEnabled = 39,
        DoubleKnockActive = 40,
        BeamPair = 41,
        ZoneOnTest = 42,
        TestFailed = 43,
        InternalAlarm = 44,
        AutoArming = 45,
        TimeArming = 46,
        FirstCodeEntered = 47,
        SecondCodeEntered = 48,
        AreaSecured = 49,
        PartArm1 = 50,
        PartArm2 = 51,
        PartArm3 = 52,
        CustomAlarm = 53,
        ZoneWarning = 54,
        ArmFailWarning = 55,
        ForcedEntry = 56,
        ZonesLockedOut =57,
        AllArmed = 58,
        TimeArmDisabled = 59,
        ArmedAlarm = 60,
        IntruderAlarm = 61,
        SpeakerMimic = 62,
        FullArmedExit = 63,
        DetectorFault = 64,
        DetectorMasked = 65,
        FaultPresent = 66,
        LEDControl = 67,
        FullArmedEntry = 68,
        FireSounder = 69,
        PAConfirmed = 70,
        ConfirmedAlarm2 = 71,
        /// <summary>
        /// EntryDelay and ExitDelay reuse the values 17 and 19, so comparisons treat them as Entry
        /// and Exit, and formatting those values may print either name.
        /// </summary>
        EntryDelay = Entry,
        ExitDelay = Exit
    }



    /// <summary>
    /// Panel types
    /// </summary>
    public enum TexecomPanelType
    {
        /// <summary>
        /// Models use codes 11–16. Casting any other integer, such as 10, gives an unnamed value
        /// rather than NotSupported, so a check for 0 alone does not catch it.
        /// </summary>
        NotSupported = 0,
        Elite640 = 11,
        Elite168 = 12,
        Elite88 = 13,
        Elite48 = 14,
        Elite24 = 15,
        Elite12 = 16



    }
    
}
