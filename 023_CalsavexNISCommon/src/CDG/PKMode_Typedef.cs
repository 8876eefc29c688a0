using System.ComponentModel;

namespace Calsavex.NIS.Common.CDG
{
    /// <summary>
    /// Positional after PK_INACTIVE, so PK_PULSE_FINITE_MODE is 4 and PK_LS_MODE is 5. Inserting a
    /// member shifts later values.
    /// </summary>
    public enum PKMode_Typedef
    {
        [Description("Inactive output")]
        PK_INACTIVE = 0,   //Wyjście lokalne nieaktywne
        [Description("Continuous")]
        PK_STABLE_MODE,   //Tryb ciągły
        [Description("Single pulse")]
        PK_TIME_MODE,     //Tryb pojedynczy impuls
        [Description("Pulsing")]
        PK_PULSE_INFINITE_MODE,   //Tryb pulsowania
        [Description("Pulse - finite")]
        PK_PULSE_FINITE_MODE,     //Tryb pulsowania skończonego
        PK_LS_MODE
    }
}
