/*
 * Wraps a SmartLink data row for a card type and reads its id, object type and description by
 * column name through the base class.
 */
using Kantech.SmartLinkSDK;

namespace Calsavex.NIS.Common.Essential.Integrations.KantechRest.RESTItems.Cards
{
    public class CardTypeRestItem : BaseRestItem
    {
        public CardTypeRestItem(SmartLinkDataRow row) : base(row)
        {
        }
        /// <summary>
        /// Prefers PKDATA and falls back to ID; the cast throws when both come back null.
        /// </summary>
        public int CardTypeId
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
        public int ObjectType
        {
            get
            {
                return GetValue<int>("OBJECT");
            }
        }
        public string CardTypeDescription
        {
            get
            {
                return GetStringValue("DESCRIPTION");
            }
        }
    }
}
