/*
 * Row wrapper for the input list; it adds nothing to ElementListRestItem.
 */
using Kantech.SmartLinkSDK;

namespace Calsavex.NIS.Common.Essential.Integrations.KantechRest.RESTItems.ElementList
{
    public class KantechInputListRestItem :ElementListRestItem
    {
        public KantechInputListRestItem(SmartLinkDataRow row) : base(row)
        {
        }
    }
}
