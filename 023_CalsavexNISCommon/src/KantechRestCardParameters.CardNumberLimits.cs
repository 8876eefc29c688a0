
/*
 * Default card-parameter limits: decimal card format, PIN5Wiegand global format, and 0 for every
 * card-number and facility-code bound.
 */
namespace Calsavex.NIS.Common
{
    public partial class KantechRestCardParameters
    {
        public CardsPINFormats CardsFormat = CardsPINFormats.Dec;
        public GlobalCardsFormats GlobalCardFormat = GlobalCardsFormats.PIN5Wiegand;

        public int MinAllowedCardNo = 0;
        public int MaxAllowedCardNo = 0;
        public int MinAllowedFacCode = 0;
        public int MaxAllowedFacCode = 0;
    }
}
