using System;

namespace Seldelor.Utilities.Date
{
    /// <summary>
    /// A time of day to the minute, without a date. Minimum is 00:00 and Maximum 23:59.
    /// </summary>
    [Serializable]
    public struct HourMinute : IComparable<HourMinute>
    {
        public static readonly HourMinute Minimum = new HourMinute(0, 0);
        public static readonly HourMinute Maximum = new HourMinute(23, 59);

        public HourMinute(int hour, int minute)
        {
            Hour = hour;
            Minute = minute;
        }

        public HourMinute(DateTime time) : this(time.Hour, time.Minute)
        {
        }

        /// <summary>
        /// Ticks since midnight, as TimeSpan ticks; seconds and below are dropped.
        /// </summary>
        public HourMinute(long ticks) : this(new TimeSpan(ticks).Hours, new TimeSpan(ticks).Minutes)
        {
        }

        public int Hour { get; set; }

        public int Minute { get; set; }

        public long Ticks => new TimeSpan(Hour, Minute, 0).Ticks;

        public int CompareTo(HourMinute other)
        {
            return (Hour * 60 + Minute).CompareTo(other.Hour * 60 + other.Minute);
        }

        public override string ToString()
        {
            return string.Format("{0:00}:{1:00}", Hour, Minute);
        }
    }
}
