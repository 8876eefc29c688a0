using Quasaren.Common.Enums;

namespace Quasaren.Common.Base.Schedule
{
    /// <summary>
    /// Schedule states (ScheduleRun.Recorder_RecordState) under the names the recorder reads them.
    /// </summary>
    public static class RecorderRecordState
    {
        /// <summary>
        /// The schedule records continuously.
        /// </summary>
        public const DefaultStates Playing = DefaultStates.Record;
    }
}
