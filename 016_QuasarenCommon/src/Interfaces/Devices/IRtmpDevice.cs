/*
 * Adds a single RTMP port setting to any type that implements it.
 */
using Quasaren.Common.Base.Config;

namespace Quasaren.Common.Interfaces.Devices
{
    public interface IRtmpDevice
    {
        int RtmpPort { get; set; }
    }
}
