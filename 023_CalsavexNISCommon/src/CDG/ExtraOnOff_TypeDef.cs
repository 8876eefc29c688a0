/*
 * On/off switch with Description text for display. _OFF is 0 and is the default.
 */
using System.ComponentModel;

namespace Calsavex.NIS.Common.CDG
{
    public enum ExtraOnOff_TypeDef
    {
        [Description("off")]
        _OFF = 0,
        [Description("on")]
        _ON = 1
    }
}
