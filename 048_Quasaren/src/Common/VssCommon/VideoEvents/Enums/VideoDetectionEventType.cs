/*
 * Event categories: none is 0, In is 1, Out is 2 and Analysis is 16.
 */
namespace Quasaren.Common.VssCommon.VideoEvents.Enums
{
    public enum VideoDetectionEventType
    {
        Unknown = -1,
        none,
        In,
        Out,
        Analysis = 16,
    }
}
