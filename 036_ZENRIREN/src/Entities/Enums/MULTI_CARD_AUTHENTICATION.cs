/*
 * Card counts are stored one below the name: SINGLE_CARD is 0 and FOUR_CARD is 3, so a default
 * value means single card.
 */
using System.ComponentModel;

namespace ZENRIREN.Entities.Enums
{
    public enum MULTI_CARD_AUTHENTICATION
    {
        [Description("SingleCard")]
        SINGLE_CARD = 0,
        [Description("DoubleCard")]
        DOUBLE_CARD = 1,
        [Description("ThreeCard")]
        THREE_CARD = 2,
        [Description("FourCard")]
        FOUR_CARD = 3
    }
}
