using System;
using System.Drawing;
using System.Linq;
using Quasaren.Common.Base.DataStream;
using Quasaren.Common.Enums;

namespace Quasaren.Common.Base.Schedule
{
    /// <summary>
    /// One day of a schedule: the recording mode of each of its 96 quarter-hour slots (slot =
    /// hour * 4 + minute / 15). As a holiday it also carries its date, which matches every year
    /// when AnnuallyRepeated is set.
    /// </summary>
    [Serializable]
    public class ScheduleDay
    {
        public const int SLOTS = 96;

        private DefaultStates[] states = new DefaultStates[SLOTS];

        public DefaultStates[] States
        {
            get { return states; }
            set { states = value; }
        }

        public DateTime DayDate { get; set; }
        public bool AnnuallyRepeated { get; set; }

        /// <summary>
        /// Share of the day's slots that are not Empty, from 0 to 1.
        /// </summary>
        public double FactorTimeOfDay
        {
            get { return (double)states.Count(s => s != DefaultStates.Empty) / SLOTS; }
        }

        /// <summary>
        /// Share of the day, from the current slot on, whose slots are not Empty.
        /// </summary>
        public double FactorTimeOfDayFromNow
        {
            get
            {
                int now = DateTime.Now.Hour * 4 + DateTime.Now.Minute / 15;
                return (double)states.Skip(now).Count(s => s != DefaultStates.Empty) / SLOTS;
            }
        }

        public ScheduleDay Clone()
        {
            ScheduleDay day = new ScheduleDay();
            Copy(ref day);
            return day;
        }

        /// <summary>
        /// Writes the slots and the holiday date of this day into day.
        /// </summary>
        public void Copy(ref ScheduleDay day)
        {
            if (day == null)
                day = new ScheduleDay();
            day.states = (DefaultStates[])states.Clone();
            day.DayDate = DayDate;
            day.AnnuallyRepeated = AnnuallyRepeated;
        }

        public bool IsNotEqual(ScheduleDay day)
        {
            if (day == null)
                return true;
            return day.DayDate != DayDate || day.AnnuallyRepeated != AnnuallyRepeated || !day.states.SequenceEqual(states);
        }
    }

    /// <summary>
    /// A recording mode as the schedule editor shows it: its name and colour.
    /// </summary>
    [Serializable]
    public class ScheduleStates
    {
        [NonSerialized]
        private SolidBrush brush;

        public string StateName { get; set; }
        public Color Color { get; set; }

        public ScheduleStates()
        {
        }

        public ScheduleStates(string name, Color color)
        {
            StateName = name;
            Color = color;
            Init();
        }

        public SolidBrush Brush
        {
            get { return brush; }
        }

        /// <summary>
        /// Rebuilds the brush, which is not saved with the state.
        /// </summary>
        public void Init()
        {
            brush = new SolidBrush(Color);
        }

        public override string ToString()
        {
            return StateName;
        }
    }

    /// <summary>
    /// What the schedule needs to judge one frame of a stream, and what it leaves behind: the
    /// frame, the events present, the time recording has to go on to (RecordTo) and whether only
    /// key frames are recorded.
    /// </summary>
    public class ScheduleRun
    {
        private readonly StreamRecordingSettings settings;

        public DateTime FrameDateTime { get; set; }
        public FrameType FrameType { get; set; }
        public DateTime LastRecordedFrameTime { get; set; }
        public bool DigitalInputHighState { get; set; }
        public bool IsMotion { get; set; }
        public bool IsAnalyticDetected { get; set; }
        public bool IsRecordableAnalyticDetected { get; set; }
        public DateTime RecordTo { get; set; } = DateTime.MinValue;
        public bool Recorder_OnlyFullFrame { get; set; }
        public bool Recorder_Last_OnlyFullFrame { get; set; }
        public DefaultStates Recorder_RecordState { get; set; }
        public DefaultStates Recorder_LastRecordState { get; set; }

        public ScheduleRun(StreamRecordingSettings settings)
        {
            this.settings = settings ?? new StreamRecordingSettings();
        }

        /// <summary>
        /// An event goes on being recorded PostAlarm seconds after it was last seen.
        /// </summary>
        public void ActualizeRecordTo()
        {
            RecordTo = DateTime.Now.AddSeconds(settings.PostAlarm);
        }

        /// <summary>
        /// Takes the next frame; the mode of the previous frame becomes the last one.
        /// </summary>
        public void Update(DataFrame frame, DateTime frameTime, DateTime lastRecordedFrameTime, bool recordableAnalytic, bool recordableThermal)
        {
            Recorder_LastRecordState = Recorder_RecordState;
            FrameDateTime = frameTime;
            FrameType = frame.head.FrameType;
            LastRecordedFrameTime = lastRecordedFrameTime;
            DigitalInputHighState = frame.IsInAlarm;
            IsMotion = frame.IsInMotion;
            IsAnalyticDetected = frame.IsInAnalyticDetection;
            IsRecordableAnalyticDetected = recordableAnalytic || recordableThermal;
        }

        /// <summary>
        /// Clears the frame and its events; RecordTo is kept.
        /// </summary>
        public void Reset()
        {
            FrameDateTime = DateTime.MinValue;
            FrameType = FrameType.UNKNOWN;
            LastRecordedFrameTime = DateTime.MinValue;
            DigitalInputHighState = false;
            IsMotion = false;
            IsAnalyticDetected = false;
            IsRecordableAnalyticDetected = false;
        }

        /// <summary>
        /// True when the last judgement switched between all frames and key frames only.
        /// </summary>
        public bool FullFrameChange()
        {
            return Recorder_OnlyFullFrame != Recorder_Last_OnlyFullFrame;
        }
    }
}
