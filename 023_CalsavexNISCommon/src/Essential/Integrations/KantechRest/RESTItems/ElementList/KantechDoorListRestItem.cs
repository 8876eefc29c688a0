/*
 * Row wrapper for the door list; it adds nothing to ElementListRestItem.
 */
using Kantech.SmartLinkSDK;

namespace Calsavex.NIS.Common.Essential.Integrations.KantechRest.RESTItems.ElementList
{
    public class KantechDoorListRestItem : ElementListRestItem
    {
        public KantechDoorListRestItem(SmartLinkDataRow row) : base(row)
        {
        }
    }
}
