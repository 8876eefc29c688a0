/*
 * Maps status names to fixed integer values in two enums. Values count up from zero except where
 * set, and the alias members at the end of each enum reuse existing values.
 */
namespace IntegrationsCommunication.Texecom
{
    /// <summary>
    /// Members take 0 to 58 in order, so inserting or reordering one shifts every later value.
    /// </summary>
    public enum TexecomSystemStatus
    {
        ATSPathFault,
        MainsPowerOff,
        AuxiliaryFuseBlown,
        BellTamper,
        AuxiliaryTamper,
        PanelLidTamper,
        EngineerWorking,
        ConfirmDevices,
        ServiceRequired,
        BellFuseBlown,
        BatteryFault,
        BatteryTestOn,
        CourtesyLight,
        SystemOpen,
        FullyArmed,
        ComsFailed,
        ComsSuccessful,
        ComsActive,
        UDLLockout,
        UDLCallActive,
        UDLEnabled,
        ConfirmedAlarm,
        Custom1StageA,
        Custom1StageB,
        Custom2StageA,
        Custom2StageB,
        Custom2StageAorB,
        RadioPadFailed,
        RadioPadSuccessful,
        NoRadioPadSignal,
        RadioPadLost,
        Custom3StageA,
        Custom3StageB,
        Custom3StageAorB,
        Custom4StageA,
        Custom4StageB,
        Custom4StageAorB,
        Com1Fault,
        Com2Fault,
        Com1NoSignal,
        Com2NoSignal,
        ComsFault,
        RadioJamming,
        RadioRXTamper,
        DetectorTest,
        ATSRemoteTest,
        NoATSAvailable,
        CIEFault,
        PSUFuseBlown,
        PSUBatteryFault,
        WDTestActive,
        PSUMainsFault,
        Com1PowerOn,
        Com2PowerOn,
        Com3PowerOn,
        IPPathFault,
        LowFobBattery,
        PSFailure,
        ChargerFault,
        /// <summary>
        /// Aliases share their target's number, e.g. Tamper equals AuxiliaryTamper at 4, so
        /// ToString on 4 may give either name.
        /// </summary>
        Tamper = AuxiliaryTamper,
        SirenTamper = BellTamper,
        PanelTamper = PanelLidTamper,
        HardwareFault = AuxiliaryFuseBlown,
        HardwareSirenFault = BellFuseBlown,
        HardwarePanelFault = PSUFuseBlown
    }

    public enum TexecomZoneStatus
    {
        Healthy,
        Alarm,
        Tamper,
        Shorted,
        /// <summary>
        /// Values 4 to 11 are skipped; FailedTest follows as 13 and Alarmed as 14.
        /// </summary>
        FaultPresent = 12,
        FailedTest,
        Alarmed,
        ManualBypassed,
        AutoBypassed,
        AlwaysZero,
        /// <summary>
        /// AlwaysZero is 17; counting resumes at 20, so FIRE_ALARM is 23.
        /// </summary>
        LatchedAlarm = 20,
        WalkTested,
        ActivityRequired,
        FIRE_ALARM,
        /// <summary>
        /// OPEN is 1 but ALARM is 14, so ALARM differs from Alarm.
        /// </summary>
        OPEN = Alarm,
        ALARM = Alarmed
    }
}
