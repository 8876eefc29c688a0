/*
 * Describes a named recurring trigger with a start time, a repeat interval and a once-only flag.
 * IsInsideTimer is polled: once the current time has reached StartTime, it returns true and moves
 * StartTime forward past now by whole intervals. A stored zero interval reads back as seven years,
 * so a default timer in effect fires once. Clone passes Interval through its getter, so a zero
 * interval is copied as seven years.
 */
using System;

namespace Quasaren.Common.Base
{
    [Serializable]
    public class ScenarioTimer : ICloneable
    {
        private string timerName;
        private DateTime startTime;
        private TimeSpan interval;
        private bool onlyOnce;

        public ScenarioTimer()
        {
            TimerName = "no name";
            StartTime = DateTime.Now;
            Interval = TimeSpan.FromTicks(0);
            OnlyOnce = true;
        }

        public ScenarioTimer(string myTimerName, DateTime myStartTime, TimeSpan myInterval, bool myOnlyOnce)
        {
            TimerName = myTimerName;
            StartTime = myStartTime;
            Interval = myInterval;
            OnlyOnce = myOnlyOnce;
        }
        public string TimerName { get => timerName; set => timerName = value; }
        public DateTime StartTime { get => startTime; set => startTime = value; }
        public TimeSpan Interval
        {
            get
            {
                // 365 * 7 gives 2555 days.
                if (interval.Ticks == 0)
                    return TimeSpan.FromDays(365 * 7);
                else
                    return interval;
            }
            set => interval = value;
        }
        public bool OnlyOnce { get => onlyOnce; set => onlyOnce = value; }
        public bool IsInsideTimer()
        {
            if (DateTime.Now >= StartTime)
            {
                StartTime += Interval;
                if (DateTime.Now >= StartTime)
                {
                    // With start 10:00, interval 1 h and now 13:30, the first step gives 11:00,
                    // then n = ceil(2.5 h / 1 h) = 3 moves it to 14:00.
                    int n = (int)Math.Ceiling((DateTime.Now - StartTime).Ticks / (double)Interval.Ticks);
                    StartTime += TimeSpan.FromTicks(Interval.Ticks * n);
                    // If StartTime is still not in the future (n is 0 when now lands exactly on
                    // the shifted start), it resets to now plus one interval and logs the event.
                    if (DateTime.Now >= StartTime)
                    {
                        StartTime = DateTime.Now + Interval;
                        Root.LogSystemObject.AddLogException("ScenarioTimer: IsInsideTimer - update error " + StartTime.ToString());
                    }

                }
                return true;
            }
            return false;
        }
        public override string ToString()
        {
            return TimerName;
        }

        public object Clone()
        {
            return new ScenarioTimer(TimerName, StartTime, Interval, OnlyOnce);
        }
    }
}
