/*
 * Output state with display text in Description attributes. MAG_INACTIVE is 0, so it is the value
 * of an unset field.
 */
using System.ComponentModel;

namespace Calsavex.NIS.Common.CDG
{
    public enum CDGConfigMagOutputState
    {
        [Description("Inactive output")]
        MAG_INACTIVE = 0,
        [Description("Active output")]
        MAG_ACTIVE = 1
    };
}
