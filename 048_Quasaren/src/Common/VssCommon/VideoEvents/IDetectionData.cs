/*
 * Contracts for a payload's log text and for events tied to a numbered area.
 */
namespace Quasaren.Common.VssCommon.VideoEvents
{
    public interface IDetectionData
    {
        string LogMessage { get; }
    }
    public interface IEventArea
    {
        int AreaId { get; }
    }
}
