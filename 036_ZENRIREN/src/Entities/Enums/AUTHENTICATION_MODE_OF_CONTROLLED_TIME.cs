/*
 * Reader authentication modes for controlled time, numbered 1 to 4 with Description texts. No
 * member is 0, so a default value matches none of them.
 */
using System.ComponentModel;

namespace ZENRIREN.Entities.Enums
{
    public enum AUTHENTICATION_MODE_OF_CONTROLLED_TIME
    {
        [Description("OpenByPresentingCard")]
        OPEN_BY_PRESENTING_CARD = 1,

        [Description("OpenByAccessCode")]
        OPEN_BY_ACCESS_CODE = 2,

        [Description("OpenByPresentingCardOrAccessCode")]
        OPEN_BY_PRESENTING_CARD_OR_ACCESS_CODE = 3,

        [Description("OpenByPresentingCardAndAccessCode")]
        OPEN_BY_PRESENTING_CARD_AND_ACCESS_CODE = 4,

        // Names the readers and the server use: BY_ALL opens by either, BY_CARD_OR_CODE needs both.
        BY_CARD = OPEN_BY_PRESENTING_CARD,
        BY_CODE = OPEN_BY_ACCESS_CODE,
        BY_ALL = OPEN_BY_PRESENTING_CARD_OR_ACCESS_CODE,
        BY_CARD_OR_CODE = OPEN_BY_PRESENTING_CARD_AND_ACCESS_CODE,
        /// <summary>
        /// Another alias of 1; Enum.ToString on 1 may return any of its three names.
        /// </summary>
        confirm = OPEN_BY_PRESENTING_CARD
    }
}
