using System;
using System.Collections.Generic;
using Quasaren.Common.Base.Recorder;
using Quasaren.Common.Base.Time;
using Quasaren.Common.Enums;

namespace Quasaren.Common.Base.FileSystem
{
    /// <summary>
    /// Index entry of one recorded second inside a MinInfoFrame: where its first frame lies
    /// (file index and position), when it was taken, its states and how many frames of each
    /// kind it holds.
    /// </summary>
    [Serializable]
    public class SecInfoFrame : ISecInfoFrame
    {
        public DefaultStates RecordState { get; set; }
        public int MotionDetectionFrame { get; set; }
        public int AlarmFrame { get; set; }
        public int VideoFrame { get; set; }
        public int AudioFrame { get; set; }
        public int FileIndex { get; set; } = -1;
        public long Position { get; set; } = -1;
        public DateTime Stamp { get; set; }
        public bool IsUsed { get; set; }

        public void Clear()
        {
            RecordState = DefaultStates.Empty;
            MotionDetectionFrame = 0;
            AlarmFrame = 0;
            VideoFrame = 0;
            AudioFrame = 0;
            FileIndex = -1;
            Position = -1;
            Stamp = DateTime.MinValue;
            IsUsed = false;
        }
    }

    /// <summary>
    /// Puts recorded segments into the calendar of a day.
    /// </summary>
    public static class FileManagement
    {
        /// <summary>
        /// Marks the seconds of each log of the day as recorded, with the log's states, and gives
        /// each minute the place of its index (the log's begin file and position).
        /// </summary>
        public static void UpdateDay(ref Day day, List<RecLog> logs)
        {
            if (logs == null) return;
            if (day == null) day = new Day();
            foreach (RecLog log in logs)
            {
                if (log == null || log.EndTime < log.BeginTime) continue;
                if (day.DayStamp != DateTime.MinValue && !Date.EqualsToDays(day.DayStamp, log.BeginTime)) continue;
                MinSecDetail.SecDetail sec = new MinSecDetail.SecDetail(0);
                sec.SetRecordStates(log.RecordState | DefaultStates.Record);
                for (DateTime t = Date.ClipToSecond(log.BeginTime); t <= log.EndTime && Date.EqualsToDays(t, log.BeginTime); t = t.AddSeconds(1))
                {
                    if (day.Hours[t.Hour] == null) day.Hours[t.Hour] = new Hour();
                    Min min = day.Hours[t.Hour].minuts[t.Minute];
                    if (min == null)
                    {
                        min = new Min();
                        day.Hours[t.Hour].minuts[t.Minute] = min;
                    }
                    if (min.Seconds == null) min.Seconds = new MinSecDetail();
                    if (min.FileIndex < 0)
                    {
                        min.FileIndex = log.BeginFileIndex;
                        min.Position = log.BeginFilePosition;
                    }
                    min.Seconds.SetSecond(sec, t.Second);
                    min.UpdateState();
                }
            }
        }
    }
}
