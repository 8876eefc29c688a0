/*
 * First-card modes 0 to 2; FirstWithoutTimeout has no Description attribute.
 */
using System.ComponentModel;

namespace ZENRIREN.Entities.Enums
{
    public enum FIRST_CARD_AUTHENTICATION
    {
        [Description("OFF")]
        OFF = 0,
        [Description("EveryDay")]
        EVERT_DAY = 1,
        FirstWithoutTimeout = 2
    }
}
