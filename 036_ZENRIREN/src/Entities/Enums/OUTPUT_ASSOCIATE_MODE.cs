/*
 * Output timing choice with Description text for each mode.
 */
using System.ComponentModel;

namespace ZENRIREN.Entities.Enums
{
    public enum OUTPUT_ASSOCIATE_MODE
    {
        [Description("SynchronousWithInput")]
        SYNCHRO,
        [Description("AfterDelay")]
        DELAY,
        /// <summary>
        /// Shares SYNCHRO's value 0, so the two compare equal.
        /// </summary>
        NONE_ELEMENT = SYNCHRO
    }
}
