using System;

namespace Seldelor.Utilities.Date
{
    /// <summary>
    /// A span of the day from From to To, to the millisecond.
    /// </summary>
    [Serializable]
    public struct DaySpan
    {
        public static readonly DaySpan Empty = new DaySpan(DayTime.Minimum, DayTime.Minimum);

        public DaySpan(DayTime from, DayTime to)
        {
            From = from;
            To = to;
        }

        public DayTime From { get; }

        public DayTime To { get; }

        public override string ToString()
        {
            return From + " - " + To;
        }
    }
}
