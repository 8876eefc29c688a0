/*
 * Two-valued setting whose Description attributes hold the display text NC and NO.
 */
using System.ComponentModel;

namespace ZENRIREN.Entities.Enums
{
    public enum NO_NC
    {
        [Description("NC")]
        NC,
        [Description("NO")]
        NO
    }
}
