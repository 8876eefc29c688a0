/*
 * Reader protocol choices with display text.
 */
using System.ComponentModel;

namespace ZENRIREN.Entities.Enums
{
    public enum READER_PROTOCOL
    {
        /// <summary>
        /// Numbering starts at 1, so the default value 0 matches no named member.
        /// </summary>
        [Description("Wiegand-26")]
        WIEGAND_26 = 1,
        [Description("Wiegand-34")]
        WIEGAND_34 = 2,
        [Description("Custom")]
        CUSTOM = 3
    }
}
