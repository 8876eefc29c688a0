/*
 * Holds one card number with its format and, when read from a row, its facility code, bit
 * description and conversion string. The three constructors cover a full row read, the main card
 * number, and an additional card with an optional format.
 */
using Kantech.Enumeration;
using Kantech.SmartLinkSDK;

namespace Calsavex.NIS.Common.Essential.Integrations.KantechRest.RESTItems.Cards
{
    public class KantechRestCardNumberItem
    {
        public int CardNumberOrdinalNumber { get; set; }
        /// <summary>
        /// Column names carry the ordinal as a suffix: ordNum 2 reads CARDNUMFORMAT2, CARDNUM2,
        /// FACCODEFORMATED2, CARDOUTPUTREPORT2 and CARDVIRTUALCARD2. All five columns must be
        /// present, and the format column must hold an integer.
        /// </summary>
        public KantechRestCardNumberItem(int ordNum,SmartLinkDataRow row)
        {
            CardNumberOrdinalNumber = ordNum;
            CardFormat = (CardsPINFormats)(int)row["CARDNUMFORMAT" + ordNum.ToString()];
            CardNumber = (string)row["CARDNUM" + ordNum.ToString()];            
            FacilityCode = (string)row["FACCODEFORMATED" + ordNum.ToString()];
            BitDescription = (string)row["CARDOUTPUTREPORT" + ordNum.ToString()];
            ConversionString = (string)row["CARDVIRTUALCARD" + ordNum.ToString()]; //v21 p39
        }

        public KantechRestCardNumberItem(CardsPINFormats cardNumFormat, string cardNumDescr)
        {
            CardFormat = cardNumFormat;
            CardNumber = cardNumDescr;
        }

        /// <summary>
        /// A null format leaves CardFormat at the enum's default value instead of assigning it.
        /// </summary>
        public KantechRestCardNumberItem(int ordNum,CardsPINFormats? cardsPINFormat, string cardNumDescr)
        {
            CardNumberOrdinalNumber = ordNum;
            if (cardsPINFormat != null)
                CardFormat = (CardsPINFormats)cardsPINFormat;
            CardNumber = cardNumDescr;
        }

        public CardsPINFormats CardFormat
        {
            get; set;
        }

        public string CardNumber
        {
            get; set;
        }

        public string FacilityCode { get; set; }

        public string BitDescription { get; set; }
        public string ConversionString { get; set; }
    }
}
