using System;

namespace Seldelor.Utilities.Date
{
    /// <summary>
    /// A time of day to the millisecond, without a date: from Minimum (00:00:00.000) to Maximum
    /// (23:59:59.999). A time outside the day is held at the nearer bound.
    /// </summary>
    [Serializable]
    public struct DayTime : IComparable<DayTime>
    {
        public static readonly DayTime Minimum = new DayTime(0L);
        public static readonly DayTime Maximum = new DayTime(23, 59, 59, 999);

        private readonly long ticks;

        /// <summary>
        /// Ticks since midnight, as TimeSpan ticks.
        /// </summary>
        public DayTime(long ticks)
        {
            long last = new TimeSpan(0, 23, 59, 59, 999).Ticks;
            this.ticks = Math.Min(Math.Max(ticks, 0L), last);
        }

        public DayTime(int hours, int minutes, int seconds, int milliseconds)
            : this(new TimeSpan(0, hours, minutes, seconds, milliseconds).Ticks)
        {
        }

        public long Ticks => ticks;

        public int Hours => new TimeSpan(ticks).Hours;

        public int Minutes => new TimeSpan(ticks).Minutes;

        public int Seconds => new TimeSpan(ticks).Seconds;

        public int Milliseconds => new TimeSpan(ticks).Milliseconds;

        public static DayTime Min(DayTime a, DayTime b) => a <= b ? a : b;

        public static DayTime Max(DayTime a, DayTime b) => a >= b ? a : b;

        public static DayTime operator +(DayTime time, TimeSpan span) => new DayTime(time.ticks + span.Ticks);

        public static DayTime operator -(DayTime time, TimeSpan span) => new DayTime(time.ticks - span.Ticks);

        public static bool operator <(DayTime a, DayTime b) => a.ticks < b.ticks;

        public static bool operator >(DayTime a, DayTime b) => a.ticks > b.ticks;

        public static bool operator <=(DayTime a, DayTime b) => a.ticks <= b.ticks;

        public static bool operator >=(DayTime a, DayTime b) => a.ticks >= b.ticks;

        public int CompareTo(DayTime other)
        {
            return ticks.CompareTo(other.ticks);
        }

        public override string ToString()
        {
            return new TimeSpan(ticks).ToString(@"hh\:mm\:ss\.fff");
        }
    }
}
