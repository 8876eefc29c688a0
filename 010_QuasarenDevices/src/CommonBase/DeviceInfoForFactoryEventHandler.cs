/*
 * Delegate signature for events that pass DeviceInfoForFactoryEventArgs to subscribers.
 */
using System;

namespace Quasaren.Devices.CommonBase
{
    public delegate void DeviceInfoForFactoryEventHandler(Object sender, DeviceInfoForFactoryEventArgs e);
}
