/*
 * Wraps a DisplayElementWithPanelName as a checkable list item, adding nothing beyond the base
 * adapter.
 */
using Seldelor.Utilities.Bindable;
using Calsavex.NIS.Common;

namespace Calsavex.NIS.Client.Events
{
    public class VirtualZoneAdapter : CheckableAdapter<DisplayElementWithPanelName>
    {
        public VirtualZoneAdapter(DisplayElementWithPanelName zone, bool isChecked) : base(zone, isChecked, true)
        {
        }
    }
}
