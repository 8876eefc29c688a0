/*
 * Parity setting with display text: NONE 0, EVEN 1, ODD 2.
 */
using System.ComponentModel;

namespace Calsavex.NIS.Common.CDG
{
    public enum Parity_TypeDef
    {
        [Description("None")]
        NONE = 0,
        [Description("Even")]
        EVEN = 1,
        [Description("Odd")]
        ODD = 2
    }
}
