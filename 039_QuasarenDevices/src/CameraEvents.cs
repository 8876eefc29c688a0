using Quasaren.Common.Enums;

namespace Quasaren.Devices
{
    /// <summary>
    /// Events a camera driver raises by itself; each is the event frame type of the same name.
    /// </summary>
    public enum CameraEvents : byte
    {
        StreamLost = FrameType.StreamLost
    }
}
