/*
 * Each call wraps the given AppObject in a new DeviceComponent.
 */
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.Helpers;

namespace Calsavex.NIS.Client.Components
{
    internal class DeviceNodeValueFactory : INodeValueFactory<DeviceComponent, AppObject>
    {
        public DeviceComponent CreateNodeValue(AppObject input) => new DeviceComponent(input);
    }
}
