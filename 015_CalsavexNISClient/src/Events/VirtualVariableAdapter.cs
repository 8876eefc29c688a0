/*
 * Wraps a NumericVariableBase as a checkable list item, adding nothing beyond the base adapter.
 */
using Seldelor.Utilities.Bindable;
using Calsavex.NIS.Common;

namespace Calsavex.NIS.Client.Events
{
    public class VirtualVariableAdapter : CheckableAdapter<NumericVariableBase>
    {
        public VirtualVariableAdapter(NumericVariableBase variable, bool isChecked) : base(variable, isChecked, true)
        {
        }
    }
}
