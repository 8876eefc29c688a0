/*
 * Wraps a VirtualZoneComposition as a checkable list item, adding nothing beyond the base adapter.
 */
using Seldelor.Utilities.Bindable;
using Calsavex.NIS.Common;

namespace Calsavex.NIS.Client.Events
{
    public class VirtualZoneCompositionAdapter : CheckableAdapter<VirtualZoneComposition>
    {
        public VirtualZoneCompositionAdapter(VirtualZoneComposition composition, bool isChecked) : base(composition, isChecked, true)
        {
        }
    }
}
