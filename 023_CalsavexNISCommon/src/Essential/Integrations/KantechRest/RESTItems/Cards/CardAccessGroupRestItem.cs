/*
 * Wraps one access-group row, reading ID as an int and DESCRIPTION as a string; the server turns
 * each into a CardSettings entry.
 */
using Kantech.SmartLinkSDK;

namespace Calsavex.NIS.Common.Essential.Integrations.KantechRest.RESTItems.Cards
{
    public class CardAccessGroupRestItem : BaseRestItem
    {
        public int CardAccessGroupId { get; set; }
        public string CardAccessGroupDescription { get; set; }
        
        public CardAccessGroupRestItem(SmartLinkDataRow row) : base(row)
        {
            CardAccessGroupId = (int)row["ID"];
            CardAccessGroupDescription = (string)row["DESCRIPTION"];
        }


    }
}
