/*
 * Shows a device object as a checkable item whose Id comes from the wrapped object.
 */
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.Entities;

namespace Calsavex.NIS.Client.Components
{
    internal class DeviceComponent : CheckableComponent<AppObject>, IElement
    {
        public DeviceComponent(AppObject element)
            : base(element)
        {
        }

        public long Id => Component.Id;
    }
}
