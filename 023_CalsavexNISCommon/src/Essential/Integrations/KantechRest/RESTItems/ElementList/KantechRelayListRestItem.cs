/*
 * Row wrapper for the relay list; it adds nothing to ElementListRestItem.
 */
using Kantech.SmartLinkSDK;

namespace Calsavex.NIS.Common.Essential.Integrations.KantechRest.RESTItems.ElementList
{
    public class KantechRelayListRestItem : ElementListRestItem
    {
        public KantechRelayListRestItem(SmartLinkDataRow row) : base (row)
        {

        }
    }
}
