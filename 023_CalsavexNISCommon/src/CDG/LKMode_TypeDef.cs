using System.ComponentModel;

namespace Calsavex.NIS.Common.CDG
{
    /// <summary>
    /// Only LK_INACTIVE has an explicit value, so the rest are positional: LK_LS_MODE is 6 and
    /// LK_TURN_OFF is 8. Inserting a member shifts every later value.
    /// </summary>
    public enum LKMode_TypeDef
    {
        [Description("Inactive Input")]
        LK_INACTIVE = 0,    //Wejście lokalne nieaktywne
        [Description("Activation control")]
        LK_CONTROL_MODE,    //Tryb załączenia
        [Description("Alarm")]
        LK_ALARM_MODE,    //Tryb alarmowy
        [Description("State control")]
        LK_STATE_MODE,    //Tryb kontroli stanu
        [Description("State control (short circuit/ break as a fault)")]
        LK_STATE_MODE_D,    //Tryb kontroli stanu (zwarcie / przerwa jako awaria)
        [Description("State control - remote erasing")]
        LK_STATE_CLEAR,     //Tryb kontroli stanu - kasowanie zdalne
        LK_LS_MODE,
        LK_LS_MODE_D,
        [Description("off")]
        LK_TURN_OFF,
    }
}
