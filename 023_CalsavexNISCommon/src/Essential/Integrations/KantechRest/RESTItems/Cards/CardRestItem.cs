/*
 * Wraps one card row: the card id, the main card number with its format, and the five additional
 * card numbers found in columns ADDCARD1 to ADDCARD5.
 */
using Kantech.SmartLinkSDK;
using System.Collections.Generic;

namespace Calsavex.NIS.Common.Essential.Integrations.KantechRest.RESTItems.Cards
{
    public class CardRestItem : BaseRestItem
    {
        public int CardId { get; set; }

        private KantechRestCardNumberItem card;        
        public KantechRestCardNumberItem Card
        {
            get
            {
                return card;
            }
        }

        private List<KantechRestCardNumberItem> addCards = new List<KantechRestCardNumberItem>();
        public List<KantechRestCardNumberItem> AdditionalCards
        {
            get
            {
                return addCards;
            }
        }

        /// <summary>
        /// The int casts need non-null integer values in ID and CARDNUMFORMAT; a string column may
        /// hold null, which is kept as a null number.
        /// </summary>
        public CardRestItem(SmartLinkDataRow row) : base(row)
        {
            CardId = (int)row["ID"];
            string cardDescription = (string)row["CARDNUM"];
            int cardEnum = (int)row["CARDNUMFORMAT"];
            string cardFacility = (string)row["FACCODEFORMATED"];
            card = new KantechRestCardNumberItem((CardsPINFormats)cardEnum , cardDescription);
            // Additional cards get ordinals 1 to 5 and a null format, so their CardFormat stays at
            // the enum's default value.
            for(int i=0; i<5; i++)
            {
                string cardDesc = (string)row["ADDCARD" + (i + 1).ToString()];
                addCards.Add(new KantechRestCardNumberItem(i + 1,null, cardDesc));
            }
        }

    }
}
