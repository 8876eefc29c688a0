using System.ComponentModel;

namespace Calsavex.NIS.Common.CDG
{
    /// <summary>
    /// Only LK_SHORT_DMG is numbered and the rest follow in order, so LK_ALARM1 is 6, LK_OFF is 12
    /// and LK_LS_IS_OVERLOAD is 14. A default-initialised value is short circuit, not off.
    /// </summary>
    public enum LKState_TypeDef
    {
        [Description("Short circuit")]
        LK_SHORT_DMG = 0,       //Uszkodzenie typu zwarcie
        [Description("Break")]
        LK_BREAK_DMG,       //Uszkodzenie typu przerwa
        [Description("Device on")]
        LK_DEVICE_ON,       //Urządzenie załączone
        [Description("Device off")]
        LK_DEVICE_OFF,      //Urządzenie wyłączone
        [Description("Device state change")]
        LK_DEVICE_RUNING,   //Urządzenie w trakcie załączania/wyłączania
        [Description("Supervision")]
        LK_SUPERVISION,     //Nadzór
        [Description("Alarm 1")]
        LK_ALARM1,          //Poziom I alarmu
        [Description("Alarm 2")]
        LK_ALARM2,          //Poziom II alarmu
        [Description("Alarm 3")]
        LK_ALARM3,          //Poziom III alarmu
        [Description("State X")]
        LK_STATEX,          //Stan X
        [Description("State Y")]
        LK_STATEY,          //Stan Y
        [Description("State Z")]
        LK_STATEZ,          //Stan Z
        [Description("off")]
        LK_OFF,             //Nieaktywny
        [Description("Blocked")]
        LK_BLOCKED,             // blocked
        [Description("Overload")]
        LK_LS_IS_OVERLOAD
    }
}
