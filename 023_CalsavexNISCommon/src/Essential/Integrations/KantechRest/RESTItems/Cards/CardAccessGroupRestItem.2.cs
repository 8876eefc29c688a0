/*
 * Wraps a SmartLink data row for a card access group and reads its id, object type and description
 * by column name through the base class.
 */
using Kantech.SmartLinkSDK;

namespace Calsavex.NIS.Common.Essential.Integrations.KantechRest.RESTItems.Cards
{
    public class CardAccessGroupRestItem : BaseRestItem
    {
        public CardAccessGroupRestItem(SmartLinkDataRow row) : base(row)
        {
        }

        /// <summary>
        /// Prefers PKDATA and falls back to ID. When GetIntValue gives null for both, the cast of
        /// ID throws.
        /// </summary>
        public int CardAccessGroupId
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
        public string CardAccessGroupDescription
        {
            get
            {
                return GetStringValue("DESCRIPTION");
            }
        }
      
    }
}
