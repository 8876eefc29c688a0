/*
 * Wraps an AppObject as a checkable list item and records the id of its parent.
 */
using Seldelor.Utilities.Bindable;
using Calsavex.NIS.Common;

namespace Calsavex.NIS.Client.Events
{
    public class DeviceAdapter : CheckableAdapter<AppObject>
    {
        public DeviceAdapter(AppObject element, bool isChecked, long parentID) : base(element, isChecked, true)
        {
            ParentId = parentID;
        }

        public long ParentId { get; private set; }
    }
}
