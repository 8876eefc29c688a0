/*
 * Event state codes. From 8 to 21 they come in pairs: the even value is the No/Off/Un- form and
 * the odd value is the set form, for example NoTest 12 and Test 13. The values 210, 214, 215 and
 * 216 stand alone. The names from firstAlarm1LevelOff to commit reuse those base values, so
 * testModeOn equals Test.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public enum PolonEventStateType
    {
        NoFireAlarm = 8,
        FireAlarm = 9,
        Off = 10,
        On = 11,
        NoTest = 12,
        Test = 13,
        Unblocked = 14,
        Blocked = 15,
        NoTechnicalAlarm = 16,
        TechnicalAlarm = 17,
        NoDamage = 18,
        Damage = 19,
        NoDamageUnmasked = 20,
        DamageUnmasked = 21,
        SecondLevelFireAlarm = 210,
        Erase = 214,
        Commit = 215,
        /// <summary>
        /// Aliases share values with their base member, so one switch cannot list both FireAlarm
        /// and AlarmROP as cases, because the compiler rejects duplicate case values.
        /// </summary>
        firstAlarm1LevelOff = NoFireAlarm,
        firstAlarm1LevelOn = FireAlarm,
        FireEventNoAppartment = FireAlarm,
        EndOfFireEvent = NoFireAlarm,
        AlarmROP = FireAlarm,
        inputControlOff = Off,
        inputControlOn = On,
        testModeOff = NoTest,
        testModeOn = Test,
        ZoneEndOfTest = NoTest,
        ZoneTest = Test,
        manualLogSlidingOff = Unblocked,
        manualLogSlidingOn = Blocked,
        ZoneUnBlock = Unblocked,
        ZoneBlock = Blocked,
        technicalAlarmReset = NoTechnicalAlarm,
        technicalAlarm = TechnicalAlarm,
        damageReset = NoDamage,
        damage = Damage,
        damageMask = NoDamageUnmasked,
        damageUnmask = DamageUnmasked,
        firstAlarm2LevelOn = SecondLevelFireAlarm,
        clearAlarm = Erase,
        commit = Commit,
        ChangePartState = 216
    };
}
