/*
 * Two enums for register handling. The first has four distinct values, 0 to 3, and every later
 * name in it aliases one of them. The second gives single-bit masks that can be combined.
 */
using System;

namespace Torlaren.Integrations.Polon.Common
{
    [Serializable]
    public enum Polon6000RegisterType
    {
        StateRegister,          // Alarmy
        DamageRegister,         // Uszkodzenia
        BlockRegister,          // Blokady
        TestRegister,           // Testy
        /// <summary>
        /// Because aliases share values, Enum.ToString on such a value may return any of the names
        /// with that value.
        /// </summary>
        state = StateRegister,
        ElementState = StateRegister,
        ELEMENT_STATE = StateRegister,
        ElementOrExtendSlaveStatusRegister = StateRegister,
        mainRegister = StateRegister,
        Base = StateRegister,
        damage = DamageRegister,
        Damage = DamageRegister,
        damageRegister = DamageRegister,
        ElementFault = DamageRegister,
        ElementOrExtendSlaveDamageRegister = DamageRegister,
        MODULE_DAMAGE_STATE = DamageRegister,
        block = BlockRegister,
        Block = BlockRegister,
        BlockState = BlockRegister,
        ElementBlockRegister = BlockRegister,
        test = TestRegister,
        Test = TestRegister,
        TestState = TestRegister,
        ElementTestRegister = TestRegister
    }

    /// <summary>
    /// Members OR together: Alarm | Damage is 3 and formats as "Alarm, Damage".
    /// </summary>
    [Flags]
    public enum Polon6000StateRegisterFlags     // Rejestrate stanów zbiorczych
    {
        Alarm = 1,
        Damage = 2,
        DeviceDamage = 4,
        DeviceOn = 8,
        Blocked = 16,
        Test = 32,
        Service = 64,
        Output = 128,
        ReplaceElement = 2048,
        PreAlarmSmoke = 4096,
        PreAlarmTemp = 8192
    }
}
