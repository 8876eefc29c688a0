/*
 * Exposes the event category that each detection event reports.
 */
namespace Quasaren.Common.VssCommon.VideoEvents.Enums
{
    public interface IDetectionEvent
    {
        VideoDetectionEventType EventType { get; }
    }
}
