using System;

namespace Seldelor.Utilities.Date
{
    /// <summary>
    /// A span of the day from From to To, both ends included. A span whose ends are equal is empty
    /// and contains nothing.
    /// </summary>
    [Serializable]
    public struct HourMinuteSpan
    {
        public static readonly HourMinuteSpan Empty = new HourMinuteSpan(HourMinute.Minimum, HourMinute.Minimum);

        public HourMinuteSpan(HourMinute from, HourMinute to)
        {
            From = from;
            To = to;
        }

        public HourMinute From { get; set; }

        public HourMinute To { get; set; }

        public bool IsEmpty => From.CompareTo(To) == 0;

        public bool Contains(HourMinuteSpan other)
        {
            return !IsEmpty && From.CompareTo(other.From) <= 0 && other.To.CompareTo(To) <= 0;
        }

        public override string ToString()
        {
            return From + " - " + To;
        }
    }
}
