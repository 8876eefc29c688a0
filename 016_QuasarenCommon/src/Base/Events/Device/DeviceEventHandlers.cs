namespace Quasaren.Common.Base.Events.Device
{
    public delegate void DeviceEventHandler(object sender, DeviceEventArgs e);
    public delegate void DeviceIPEventHandler(object sender, DeviceIPEventArgs e);
    public delegate void CameraEventHandler(object sender, CameraEventArgs e);
}

namespace Quasaren.Common.Base.Devices
{
    public delegate void DeviceSearchEventHandler(object sender, DeviceSearchEventArgs e);
}

namespace Quasaren.Common.Base.DataStream
{
    public delegate void DataFlowEventHandler(object sender, DataFlowEventArgs e);
}
