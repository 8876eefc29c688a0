/*
 * Reader contract that adds a read-only live ICamera.
 */
using Quasaren.Common.Interfaces;
using Quasaren.Common.Interfaces.Devices;

namespace Quasaren.Common.Playback
{
    public interface IStreamReader : IReader
    {
        ICamera ChannelLive { get; }
    }
}
