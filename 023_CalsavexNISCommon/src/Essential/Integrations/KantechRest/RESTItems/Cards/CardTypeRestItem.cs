/*
 * Wraps one card-type row, taking ID as an int and DESCRIPTION as a string; the server lists each
 * as a CardSettings entry.
 */
using Kantech.SmartLinkSDK;

namespace Calsavex.NIS.Common.Essential.Integrations.KantechRest.RESTItems.Cards
{
    public class CardTypeRestItem : BaseRestItem
    {
        public int CardTypeId { get; set; }
        public string CardTypeDescription { get; set; }

        public CardTypeRestItem(SmartLinkDataRow row) : base(row)
        {
            CardTypeId = (int)row["ID"];
            CardTypeDescription = (string)row["DESCRIPTION"];
        }
    }
}
