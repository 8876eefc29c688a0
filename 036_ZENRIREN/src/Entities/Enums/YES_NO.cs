/*
 * Yes/no choice with display text.
 */
using System.ComponentModel;

namespace ZENRIREN.Entities.Enums
{
    public enum YES_NO
    {
        [Description("Yes")]
        YES,
        [Description("No")]
        NO,
        /// <summary>
        /// Alias sharing YES's value 0, so parsing "Yes" yields YES.
        /// </summary>
        Yes = YES
    }
}
