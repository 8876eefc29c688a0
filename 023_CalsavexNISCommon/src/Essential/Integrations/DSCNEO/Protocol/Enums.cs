/*
 * Defines the integer codes of the DSC NEO protocol layer. These cover event kinds and qualifiers,
 * partition and zone states, and zone, module and trouble types. They also cover the result codes
 * of arm, disarm, output, bypass, time, user-edit and generic commands. Most members carry
 * explicit values, so casting an int yields the member with that number, and a number without a
 * member stays an unnamed value. Explicit values also mean reordering members changes nothing
 * stored.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;


namespace Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Protocol
{
    public enum OutputActivationType : int
    {
        Switch = 0,
        Active = 1,
        Deactive = 2
    }
    /// <summary>
    /// Only 1, 3 and 6 are named. A cast from 2, 4 or 5 yields an unnamed EventQualifier, so a
    /// switch over it needs a default branch.
    /// </summary>
    public enum EventQualifier : int
    {
        NewEventOrOpening = 1,
        NewRestoreOrClosing = 3,
        PreviousEvent = 6
    }
    /// <summary>
    /// From 2 to 17 events come in pairs, an even start followed by its odd restore, e.g. Alarm 4
    /// and AlarmRestored 5. So an even member plus 1 gives its restore.
    /// </summary>
    public enum DscEventType : int
    {
        Unknown = 0,
        Other = 1,
        PartitionArmed = 2,
        PartitionDisarmed = 3,
        Alarm = 4,
        AlarmRestored = 5,
        Test = 6,
        TestRestored = 7,
        Damage = 8,
        DamageRestored = 9,
        DetectorBypass = 10,
        DetectorUnbypass = 11,
        Sabotage = 12,
        SabotageRestored = 13,
        masking = 14,
        endofMasking = 15,
        OutputOn = 16,
        OutputOff = 17,
        system_error = 18
    }
    /// <summary>
    /// Consecutive values 0 to 13 with no gaps.
    /// </summary>
    public enum GeneralStatusPartition : int
    {
        InAlarm = 0,
        TroublesPresent = 1,
        ZonesBypass = 2,
        InProgramingMode = 3,
        AlarmsInMemory = 4,
        DoorChimeEnabled = 5,
        AudibleBell = 6,
        AudibleBuzzerAlarm = 7,
        FirePreAlertInProgress = 8,
        FireAlarm = 9,
        COAlarm = 10,
        KeypadBlank = 11,
        ReadyLedON = 12,
        TroublesMemory = 13
    }
    public enum DetailArmed : int
    {
        stayArmed = 0,
        awayArmed = 1,
        nightArmed = 2,
        armedwithnoentryDelay = 3,
        exitDelayInProgress = 4,
        EntryDelayInProgress = 5,
        QuickExitIsInProgress = 6
    }
    public enum DetailDisarmed : int
    {
        ReadyToArm = 0,
        ReadyToForceArm = 1,
        NotReady = 2,
        WalkTestMode = 3
    }
    /// <summary>
    /// The numbering has gaps, e.g. 13 to 15 and 19 to 22 are unused. None aliases NullZone, so a
    /// zero zone type may print as either name.
    /// </summary>
    public enum ZoneType : int
    {
        NullZone = 0,
        Delay1 = 1,
        Delay2 = 2,
        Instant = 3,
        Interior = 4,
        InteriorStayAway = 5,
        DelayStayAway = 6,
        Delayed24HourFire = 7,
        Standard24HourFire = 8,
        InstantStayAway = 9,
        InteriorDelay = 10,
        DayZone = 11,
        NightZone = 12,
        FinalDoorSet = 16,
        HourBurglary24 = 17,
        HourBellBuzzer24h = 18,
        HourSupervisiory24 = 23,
        HourSupervisioryBuzzer24 = 24,
        AutoVerifyFire = 25,
        HourGas24 = 40,
        HourCODetection24 = 41,
        HourHoldup24 = 42,
        HourPanic24 = 43,
        HourHeat24 = 45,
        HourMedical24 = 46,
        HourEmergency24 = 47,
        HourSprinkler24 = 48,
        HourFlood24 = 49,
        HourLatchingTamper24 = 51,
        HourNonAlarm24 = 52,
        HourHighTemperature24 = 56,
        HourLowTemperature24 = 57,
        HourNonLatchingTamper24 = 60,
        MomentaryKeyswitchArm = 66,
        MaintainedKeyswitchArm = 67,
        MomentaryKeyswitchDisarm = 68,
        MaintainedKeyswitchDisarm = 69,
        DoorbellZone = 71,
        PushToSet = 72,
        None = NullZone
    }
    /// <summary>
    /// Values fall into blocks: devices 0 to 6, modules 16 to 28, wireless and wired devices 32 to
    /// 40, and special entries 240 to 243, with Unknown at 243.
    /// </summary>
    public enum ModuleType : int
    {
        System = 0,
        ZoneDevice = 1,
        KeypadDevice = 2,
        SirenDevice_IndoorSirenDevice = 3,
        FOBDevice = 4,
        ProximityTagDevice = 5,
        RepeaterDevice = 6,
        AMLModule = 16,
        I_OExpanderModule = 17,
        ZoneExpanderModule = 18,
        WirelessTransreceiverModule = 19,
        PowerSupplyModule = 20,
        HighCurrentOutputModule = 21,
        OutputExpanderModule = 22,
        PrinterModule = 23,
        HardwiredKeypadModule = 24,
        AudioAlarmVerificationModule = 25,
        VoiceDialerModule = 26,
        ModemModule = 27,
        AlternateCommunicatorModule = 28,
        WirelessKeypad = 32,
        WirelessHandheldKeypad = 33,
        WirelessPGM = 34,
        IndoorWirelessSiren = 35,
        OutdoorWirelessSiren = 36,
        WirelesskeyFOB = 37,
        ProximityTag = 38,
        WiredKeypad = 39,
        OutdoorSirenDevice = 40,
        AllModulesIncludingPanel = 240,
        InterfaceModule = 241,
        IPCommunicatorModule = 242,
        Unknown = 243
    }
    /// <summary>
    /// Device troubles use 1 to 12, system troubles 32 upward and module troubles 128 upward.
    /// Unknown is 156, right after Outputlow 155, so a new code must not reuse 156.
    /// </summary>
    public enum TroubleType : int
    {
        NoTroubles = 0,
        DeviceTamper = 1,
        DeviceFault = 2,
        DeviceLowBattery = 3,
        DeviceDelinquency = 4,
        FailureToCommunicate = 5,
        GSIPReceiverTrouble = 6,
        AllReceiverNotAvailableStatus = 7,
        AllReceiverSupervisionTrouble = 8,
        DeviceACTrouble = 9,
        DeviceLowSensitivity = 10,
        DeviceInternalFault = 11,
        RFDeviceNotNetworked = 12,
        OverviewOfSystemTroubles_Level1 = 32,
        ServiceRequestTroubles = 33,
        CommunicationsTroubles = 34,
        BellTrouble = 48,
        RFJamTrouble = 53,
        FireTrouble = 55,
        COTrouble = 56,
        GroundFault = 57,
        OutputFault = 58,
        TLMTelephoneLineMonitoringTrouble = 59,
        PrinterOffline = 60,
        Time_DateTrouble = 63,
        ConfigurationTrouble = 64,
        SIMLockTrouble = 80,
        GSMTrouble = 85,
        EthernetTrouble = 96,
        ModuleSupervisoryTrouble = 128,
        ModuleTamper = 129,
        ModuleACTrouble = 132,
        ModuleLowBatteryTrouble = 134,
        ModuleBatteryMissingTrouble = 135,
        ModuleBatteryChargerTrouble = 136,
        ModuleBusLowVoltageTrouble = 138,
        ModuleAUXTrouble = 140,
        FirmwareUpgradeFault = 141,
        DefaultCode = 142,
        DuplicatedCode = 143,
        GasTrouble = 144,
        HeatTrouble = 145,
        FreezeTrouble = 146,
        ProbeTrouble = 147,
        SmokeTrouble = 148,
        RadioSIMFailure = 149,
        ModuleBatteryDisconnected = 150,
        RadioLowSignalTrouble = 151,
        GSMNetwork = 152,
        IPremoteServer = 153,
        LowInputVoltage = 154,
        Outputlow = 155,
        Unknown = 156
    }
    /// <summary>
    /// Uses the same numbers as BellarelTroubleStatus, so an int cast maps Trouble 1 in one type to
    /// Trouble 1 in the other. C# gives no implicit conversion between the two enums.
    /// </summary>
    public enum TroubleStatus : int
    {
        TroubleRestore = 0,
        Trouble = 1,
        TroubleInMemory = 2
    }
    /// <summary>
    /// Codes from 17 up match the other result enums here, e.g. InvalidAccessCode is 17 in all
    /// seven result and error enums of this file. Other is 256, outside a byte's 0 to 255, so it
    /// cannot equal any one-byte code. Lowercase success aliases Success.
    /// </summary>
    public enum ArmResult : int
    {
        Success = 0,
        PartitionFailedToArm = 1,
        InvalidArmingMode = 2,
        WalkTestActive = 3,
        SomeOrAllPartitionFailedToArm = 4,
        InvalidAccessCode = 17,
        AccessCodeIsRequired = 18,
        PartitionIsBusy = 19,
        InvalidPartition = 20,
        FunctionNotAvailable = 23,
        Other = 256,
        success = Success
    }
    /// <summary>
    /// Mirrors ArmResult without its codes 2 and 3.
    /// </summary>
    public enum DisarmResult : int
    {
        Success = 0,
        PartitionFailedToDisarm = 1,
        SomeOrAllPartitionFailedToDisarm = 4,
        InvalidAccessCode = 17,
        AccessCodeIsRequired = 18,
        PartitionIsBusy = 19,
        InvalidPartition = 20,
        FunctionNotAvailable = 23,
        Other = 256,
        success = Success
    }
    /// <summary>
    /// No member has 0, so default(OutputResultError) is an unnamed value.
    /// </summary>
    public enum OutputResultError : int
    {
        CommandOutputIsNotDefined = 1,
        InvalidOutputNumber = 2,
        InvalidActivationType = 3,
        InvalidAccessCode = 17,
        AccessCodeIsRequired = 18,
        PartitionIsBusy = 19,
        InvalidPartition = 20
    }
    public enum OutputStatus : int
    {
        on = 0
    }
    /// <summary>
    /// Unknown is 256, outside a byte like Other in ArmResult, and success aliases Success.
    /// </summary>
    public enum CommandResult : int
    {
        Success = 0,
        UnsupportedSubCommandRequested = 1,
        InvalidDataForTheRequestedCommand = 2,
        ThermostatIsNotAvailable = 3,
        InvalidSignalType = 4,
        InvalidMeasurementType = 5,
        InvalidAccessCode = 17,
        AccessCodeRequired = 18,
        InvalidPartition = 20,
        NoRequestedAlarmsFound = 27,
        InvalidDeviceModule = 28,
        InvalidTroubleType = 29,
        NoActiveSession = 33,
        WrongSessionID = 34,
        Unknown = 256,
        success = Success
    }
    /// <summary>
    /// Byte-based, unlike the int enums around it, and 0 has no member. An unchecked cast of a
    /// larger int keeps only the low byte, e.g. 273 becomes 17, InvalidAccessCode.
    /// </summary>
    public enum BypassResultError : byte
    {
        ZoneCannotBeBypassed = 1,
        InvalidProgramingType = 2,
        NotInCorrectProgrammingMode = 16,
        InvalidAccessCode = 17,
        SystemIsBusy = 19,
        InvalidPartition = 20,
        FunctionNotAvailable = 23,
        BypassGroupRecall = 35
    }
    /// <summary>
    /// Also byte-based with no 0 member; InternalError 24 matches the same code in
    /// EditPersonResult.
    /// </summary>
    public enum TimeResultError : byte
    {
        IncorrectTime = 1,
        InvalidProgramimingMode = 2,
        NotInCorrectProgramingMode = 16,
        InvalidAccessCode = 17,
        SystemIsBusy = 19,
        InvalidPartition = 20,
        FunctionNotAvailable = 23,
        InternalError = 24
    }
    /// <summary>
    /// NoResponse 257 lies one past Other 256, and both are outside a byte's range.
    /// </summary>
    public enum EditPersonResult : int
    {
        Success = 0,
        InvalidUserCodeRange = 1,
        NotInCorrectProgramingMode = 16,
        InvalidAccessCode = 17,
        FunctionNotAvailable = 23,
        InternalError = 24,
        Other = 256,
        NoResponse = 257
    }
    public enum ResponseResult : int
    {
        Ok = 0,
        Error = 1
    }
    /// <summary>
    /// Only the first four members carry Description texts. The Receiver members have none, so a
    /// Description lookup on them finds no attribute.
    /// </summary>
    public enum DscNeoCommunicationType : int
    {
        [Description("TL280R RS232")]
        rs = 0,
        [Description("TL280(R) TCP UDP")]
        tcpUdp = 1,
        [Description("TL280(R) TCP")]
        tcp = 2,
        [Description("TL280(R) UDP")]
        udp = 3,
        Receiver = 4,
        ReceiverII = 5,
        ReceiverIII = 6
    }
    /// <summary>
    /// No underlying type is given, so it is int. All three values fit in 16 bits, the largest
    /// being 0xffff, 65535.
    /// </summary>
    public enum InitialCrcValue
    {
        Zeros = 0x0000,
        NonZero1 = 0xffff,
        NonZero2 = 0x1d0f
    }
    public enum EncapsulateResponseKind : int
    {
        simpleAck = 0,
        encapsulatedCmd = 1,
        customCmd = 2
    }
    /// <summary>
    /// Members are powers of two, so changes combine with |: codeChange | nameChange is 3. Test a
    /// flag with (value &amp; nameChange) != 0 or HasFlag; none, 0, means no flag is set.
    /// </summary>
    [Flags]
    public enum UserChangeProperty
    {
        none = 0,
        codeChange = 1,
        nameChange = 2,
        attributesChange = 4,
        partitonChange = 8
    }
    /// <summary>
    /// Plain consecutive values 0 to 11, not flags: 3 is LowBattery, not Tamper combined with
    /// Fault.
    /// </summary>
    public enum ZoneStatus : int
    {
        Open = 0,
        Tamper = 1,
        Fault = 2,
        LowBattery = 3,
        Delinquency = 4,
        Alarm = 5,
        AlarmInMemory = 6,
        Bypassed = 7,
        TestMode = 8,
        ChimeEnabled = 9,
        ChimeActive = 10,
        Masked = 11
    }
}
