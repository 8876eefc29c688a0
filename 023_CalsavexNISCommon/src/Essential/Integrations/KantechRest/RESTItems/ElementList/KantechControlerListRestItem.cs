/*
 * Row wrapper for the controller list; it adds nothing to ElementListRestItem.
 */
using Kantech.SmartLinkSDK;

namespace Calsavex.NIS.Common.Essential.Integrations.KantechRest.RESTItems.ElementList
{
    public class KantechControlerListRestItem : ElementListRestItem
    {

        public KantechControlerListRestItem(SmartLinkDataRow row) : base(row)
        {

        }


    }
}
