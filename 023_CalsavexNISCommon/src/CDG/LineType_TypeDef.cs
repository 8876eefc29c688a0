/*
 * Line type with display text. The values are 0 and 2, and no member has the value 1.
 */
using System.ComponentModel;

namespace Calsavex.NIS.Common.CDG
{
    public enum LineType_TypeDef
    {
        [Description("Loop Line")]
        LOOP_LINE = 0,
        [Description("Radial Line")]
        OPEN_LINE = 2,
    }
}
