/*
 * Yes/no usage flag with display text. NO_USE is 0 and is the default.
 */
using System.ComponentModel;

namespace Calsavex.NIS.Common.CDG
{
    public enum PK_LK_Usage_Typedef
    {
        [Description("No")]
        NO_USE = 0,
        [Description("Yes")]
        YES = 1,
    }
}
