/*
 * Exposes the current and maximum playback counts and whether one more camera may play back.
 */
namespace Quasaren.Common.Interfaces.Devices
{
    public interface IMaxPlayback
    {
        int NumPlayback { get; }
        int NumMaxPlayback { get; }
        bool CanPlaybackNextCamera { get; }
    }
}
