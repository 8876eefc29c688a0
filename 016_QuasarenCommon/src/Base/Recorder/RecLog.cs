/*
 * Describes one recorded span: when it begins and ends, the file index and byte position of each
 * end, event counters, and video and audio counts. Record state flags are worked out from the
 * counters the first time RecordState is read while the state is still Empty. Instances sort by
 * where they start in storage.
 */
using System;
using System.Runtime.InteropServices;
using Quasaren.Common.Enums;
namespace Quasaren.Common.Base.Recorder
{
    /// <summary>
    /// The fields sit at fixed byte offsets inside a 90-byte layout, so moving or resizing one
    /// field means rechecking the offsets of every field after it.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Explicit, Size = 90)]
    public class RecLog
        : IComparable
    {
        [FieldOffset(0)]
        public int Id;
        [FieldOffset(4)]
        public DateTime BeginTime;

        [FieldOffset(12)]
        public int BeginFileIndex;
        [FieldOffset(16)]
        public long BeginFilePosition;

        [FieldOffset(24)]
        public DateTime EndTime;
        [FieldOffset(32)]
        public int EndFileIndex;
        [FieldOffset(36)]
        public long EndFilePosition;

        [FieldOffset(44)]
        public int IsMotionDetected;
        [FieldOffset(48)]
        public int IsAlarm;

        [FieldOffset(52)]
        public int IsActive;
        [FieldOffset(56)]
        public bool IsVideo;
        [FieldOffset(57)]
        public LogInfoType LogType;
        [FieldOffset(58)]
        private DefaultStates recordState;

        [FieldOffset(62)]
        public int VideoCount;
        [FieldOffset(66)]
        public int AudioCount;
        [FieldOffset(70)]
        private bool isOverwrite;
        [FieldOffset(74)]
        public int IsComunicateDetected;

        /// <summary>
        /// Get and Set OverWrite state of RecLog.
        /// </summary>
        public bool IsOverwrite
        {
            get { return isOverwrite; }
            set { isOverwrite = value; }
        }
        /// <summary>
        /// Get And Set state of RecLog.
        /// </summary>
        public DefaultStates RecordState
        {
            get
            {
                // Empty also means "not yet computed", so a record whose counters set no flag
                // stays Empty and is recalculated on every read.
                if (recordState == DefaultStates.Empty) // Calculate typ of log
                {
                    recordState = GetRecordState(); ;

                    return recordState; ;
                }
                else
                    return recordState;
            }
            set
            {
                recordState = value;
            }
        }

        /// <summary>
        /// Calculate Record State
        /// </summary>
        /// <returns>Record State</returns>
        private DefaultStates GetRecordState()
        {
            DefaultStates state = DefaultStates.Empty;
            state = UpdateRecordState();
            return state;
        }
        /// <summary>
        /// UpdateRecordState
        /// </summary>
        /// <returns>Record State</returns>
        public DefaultStates UpdateRecordState()
        {
            // Flags are only ORed in and never removed, so lowering a counter later leaves the old
            // flag set. With both alarm and motion, the combined flag is added alongside the
            // separate Alarm and MotionDetect flags.
            if (IsAlarm > 0 && IsMotionDetected > 0)
                recordState |= DefaultStates.AlarmAndMotionDetect;

            if (IsAlarm > 0)
                recordState |= DefaultStates.Alarm;

            if (IsMotionDetected > 0)
                recordState |= DefaultStates.MotionDetect;
            if (IsComunicateDetected > 0)
                recordState |= DefaultStates.Comunicate;

            // Any rate from just above 0 up to and including 2 frames per second marks the span as
            // slow recording.
            if (VideoFPS > 0 && VideoFPS <= 2)
                recordState |= DefaultStates.RecordSlow;
            return recordState;
        }
        /// <summary>
        /// Video fps
        /// </summary>
        public Double VideoFPS
        {
            get
            {
                double timeSpan = 0;
                // Both ends count as whole seconds, so 12:00:00 to 12:00:09 gives 10 seconds. 25
                // frames then gives 2.5 fps and 20 frames gives exactly 2, which is flagged slow.
                // An end before the begin yields 0.
                if (EndTime >= BeginTime)
                    timeSpan = (EndTime - BeginTime).TotalSeconds + 1;

                if (timeSpan > 0)
                    return (VideoCount / timeSpan);
                else return 0;
            }
        }

        /// <summary>
        /// Override toString
        /// </summary>
        /// <returns>string representation for this object</returns>
        public override string ToString()
        {
            // The date and minute come first, followed by the begin and end seconds and the
            // computed state.
            return string.Format("{3}, Seconds: {0}-{1}, {2}", BeginTime.Second, EndTime.Second, RecordState, BeginTime.ToString("MM/dd/yyyy H:mm"));
        }

        public int CompareTo(object obj)
        {
            RecLog a_p = obj as RecLog;

            // File index is compared first, then byte position; begin time only breaks ties
            // between spans that start at the same place in storage.
            int retVal = this.BeginFileIndex.CompareTo(a_p.BeginFileIndex);
            if (retVal == 0)
                retVal = this.BeginFilePosition.CompareTo(a_p.BeginFilePosition);
            if (retVal == 0)
                retVal = this.BeginTime.CompareTo(a_p.BeginTime);
            return retVal;
        }
    }
}
