/*
 * Extension predicates that group camera states. One is true for live or starting states, one for
 * Live and LiveLost, and one for forward or reverse playback, so callers can test a state in a
 * single call.
 */
namespace Quasaren.Common.Enums.Devices
{
    public static class ECameraStateExtensions
    {
        public static bool IsLiveOrStarting(this ECameraState state)
        {
            return (
                state == ECameraState.Live ||
                state == ECameraState.Initialize ||
                state == ECameraState.GoToLive);
        }
        public static bool IsStoppedOrLoast(this ECameraState state)
        {
            return (
                state == ECameraState.Live ||
                state == ECameraState.LiveLost);
        }

        public static bool IsPlaybackRun(this ECameraState state)
        {
            return (
                state == ECameraState.Playback ||
                state == ECameraState.PlaybackReverse);
        }
    }
}
