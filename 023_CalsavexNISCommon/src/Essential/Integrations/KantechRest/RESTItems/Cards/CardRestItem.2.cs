/*
 * Wraps a SmartLink data row for a card and reads its id, card numbers, display format, holder
 * name, card type key and state by column name through BaseRestItemState.
 */
using Kantech.SmartLinkSDK;
using System;
using System.Linq;

namespace Calsavex.NIS.Common.Essential.Integrations.KantechRest.RESTItems.Cards
{
    public class CardRestItem : BaseRestItemState
    {   
        public CardRestItem(SmartLinkDataRow row) : base (row)
        {
        }      
        /// <summary>
        /// Prefers PKDATA and falls back to ID; the cast throws when both come back null.
        /// </summary>
        public int CardId
        {
            get
            {
                int id = 0;
                int? datapk = GetIntValue(GetStringValue("PKDATA"));
                int? dataId = GetIntValue(GetStringValue("ID"));
                if (datapk != null)
                { id = (int)datapk; }

                else
                { id = (int)dataId; }

                return id;
            }
        }


        public string CardNumber
        {
            get
            {
                 return GetStringValue("CARDNUMBER");
            }
        }
        public string CardNumberFormatted
        {
            get
            {
                return GetStringValue("CardNumberFormatted");
            }
        }

        public int? CardDisplayFormat
        {
            get
            {
                return GetIntValue(GetStringValue("CardDisplayFormat"));
            }
        }

        public string UserName
        {
            get
            {
                return GetStringValue("USERNAME");
            }
        }
        /// <summary>
        /// CARDNUMBER can hold several numbers separated by commas, and the first one is returned
        /// trimmed. Example: "123, 456" gives "123".
        /// </summary>
        public string PrimaryCardNumber
        {
            get
            {
                string[] cards = CardNumber.Split(',');
                if (cards.Count() > 0)
                {
                    return cards[0].Trim();
                }
                return CardNumber.Trim();
            }
        }

        /// <summary>
        /// Parses the CARDSTATE column through GetCardState.
        /// </summary>
        public KantechRestCardState CardState
        {
            get
            {     
                    string val = GetStringValue("CARDSTATE");
                    return GetCardState(val);
            }
        }
        public string FKCardType
        {
            get
            {
                return GetStringValue("FkCardType");
            }
        }


        /// <summary>
        /// Maps the string codes "0" to "5" to card states. Any other value, including null, yields
        /// VALID. Example: "2" gives STOLENLOST, and "9" gives VALID.
        /// </summary>
        public KantechRestCardState GetCardState(string data)
        {
            KantechRestCardState result = KantechRestCardState.VALID;
            switch (data)
            {
                case "0": result = KantechRestCardState.VALID; break;
                case "1": result = KantechRestCardState.INVALID; break;
                case "2": result = KantechRestCardState.STOLENLOST; break;
                case "3": result = KantechRestCardState.POSTDATED; break;
                case "4": result = KantechRestCardState.EXPIRED; break;
                case "5": result = KantechRestCardState.TOBEACTIVATED; break;
            }
            return result;
        }


    }
}
