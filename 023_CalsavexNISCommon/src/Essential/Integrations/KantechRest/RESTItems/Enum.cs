/*
 * Holds the state codes of Kantech REST items: door contact supervision, lock and open states,
 * communication and controller states, and input shunting, state and supervision. It also holds
 * request results and relay activation sources. Every value is explicit, and some members alias
 * others.
 */
namespace Calsavex.NIS.Common.Essential.Integrations.KantechRest.RESTItems
{
    public enum KantechRestDoorContactSupervision : int
    {
        DisableManually = 0,
        DisableSchedule = 1,
        DisableEvent = 2,
        Empty = 3
    }
    public enum KantechRestDoorLockState : int
    {
        Lock = 0,
        LockFirstManIn = 1,
        UnlockOperator = 2,
        UnlockSchedule = 3,
        UnlockInput = 4,
        OneTimeAccess = 5,
        UnlockOnAccess = 6,
        UnlockDoubleSwipe = 7,
        UnlockTripleSwipe = 8,
        /// <summary>
        /// Locked aliases Lock, 0, so both names read the same stored value.
        /// </summary>
        Locked = Lock
    }
    public enum KantechRestDoorOpenState : int
    {
        Close = 0,
        Forced = 1,
        OpenTooLong = 2,
        PreAlarmOpenTooLong = 3,
        StillOpen = 4,
        Open = 5,
        /// <summary>
        /// Closed aliases Close, 0.
        /// </summary>
        Closed = Close
    }
    public enum KantechRestItemCommunicationState : int
    {
        OK = 0,
        FAILURE = 1
    }
    public enum KantechRestItemControllerState : int
    {
        /// <summary>
        /// YES is 0, so an unset field of this type reads as YES, not NO.
        /// </summary>
        YES = 0,
        NO = 1,
        DISABLED = 2
    }
    public enum KantechRestItemInputShuntingSource : int
    {
        Input = 0,
        InputTempo = 1,
        Manual = 2,
        ManualTempo = 3,
        DoorDisarmed = 4,
        EntryDelay = 5,
        ExitDelay = 6,
        /// <summary>
        /// None is 7, not 0, so the default value is Input.
        /// </summary>
        None = 7
    }
    public enum KantechRestItemInputState : int
    {
        Normal = 0,
        NormalNotSupervised = 1,
        Alarm = 2,
        AlarmNotSupervised = 3,
        Activated = 4,
        ActivatedNotSupervised = 5
    }
    public enum KantechRestItemInputSupervision : int
    {
        Normal = 0,
        Continuous = 1,
        None = 2,
        Reverse = 3
    }
    public enum KantechRestItemResult : int
    {
        /// <summary>
        /// OK is 0 and so the default, which means a result never assigned reads as OK.
        /// </summary>
        OK = 0,
        NODATA = 1,
        INVALIDDATA = 2,
        GSIFAILED = 3,
        SECURITYRESTRICTED = 4
    }
    public enum KantechRestRelayState : int
    {
        /// <summary>
        /// Deactivate is 0 and therefore the default relay state.
        /// </summary>
        Deactivate = 0,
        ActivateOperator = 1,
        ActivateSchedule = 2,
        ActivateInput = 3,
        ActivateArea = 4,
        ActivateEvent = 5,
        ActivateAlarmSystem = 6,
        ActivateAlarmSystemStatus = 7,
        ActivateAlarmSystemPostpone = 8,
        ActivateAlamrSystemEntryDelay = 9,
        ActivateAlarmSystemExitDelay = 10,
        ActivaeAlarmSystemArmingDelay = 11,
        ActivateAlarmSystemPreventArming = 12,
        ActivateAlarmSystemAlarm1 = 13,
        ActivateAlarmSystemAlarm2 = 14,
        ActivateAlarmSystemBell = 15
    }
}
