/*
 * Wraps the device held by a tree node as a door and records an access controller found among that
 * node's ancestors.
 */
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.Collections;
using Calsavex.NIS.Common.Entities;

namespace Calsavex.NIS.Client.Components
{
    internal class DoorComponent : DeviceComponent
    {

        public DoorComponent(TreeNode<DeviceComponent> door)
            : base(door.Value.Component)
        {
            // Walks up to the root or to the first node without a value. There is no break, so the
            // controller nearest the root wins: a door under controller A under controller B gets
            // B. If none is found, Controller stays null.
            for (var parent = door.Parent; parent != null && parent.Value != null; parent = parent.Parent)
            {
                if (parent.Value.Component is IAccessController)
                {
                    Controller = (IAccessController)parent.Value.Component;
                }
            }
        }

        public long AreaId { get; set; }
        public IAccessDoor Door => Component as IAccessDoor;
        public IAccessController Controller { get; private set; }
        public string ControllerName => ((INameable)Controller).Name;
    }
}
