/*
 * Wraps one device, or a list of devices, as a drag payload through DragBoxElement, in the same
 * way as the camera variant.
 */
using System.Collections.Generic;
using Quasaren.Common.Interfaces.Devices;

namespace Quasaren.Common.Base
{
    public class DeviceDragBox : DragBoxElement<IDevice>
    {
        public DeviceDragBox(IDevice element)
            : base(element) { }

        public DeviceDragBox(List<IDevice> elements)
            : base(elements) { }
    }
}
