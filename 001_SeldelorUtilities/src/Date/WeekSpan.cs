using System;
using System.Collections.Generic;
using System.Linq;

namespace Seldelor.Utilities.Date
{
    /// <summary>
    /// The spans of one day, a fixed number of them.
    /// </summary>
    [Serializable]
    public class DaySpans<T>
    {
        public DaySpans()
        {
            Spans = new List<T>();
        }

        public DaySpans(int count)
        {
            Spans = new List<T>(new T[count]);
        }

        public List<T> Spans { get; set; }

        public T this[int index]
        {
            get { return Spans[index]; }
            set { Spans[index] = value; }
        }

        public override bool Equals(object obj)
        {
            return obj is DaySpans<T> other && Spans.SequenceEqual(other.Spans);
        }

        public override int GetHashCode()
        {
            return Spans.Count;
        }
    }

    /// <summary>
    /// The spans of the seven days of a week, index 0 being Monday and 6 Sunday. Two weeks are
    /// equal when all their spans are.
    /// </summary>
    [Serializable]
    public class WeekSpan<T>
    {
        public const int DaysInWeek = 7;

        public WeekSpan()
        {
            Spans = new List<DaySpans<T>>();
        }

        public WeekSpan(int spansPerDay)
        {
            Spans = Enumerable.Range(0, DaysInWeek).Select(i => new DaySpans<T>(spansPerDay)).ToList();
        }

        public List<DaySpans<T>> Spans { get; set; }

        public DaySpans<T> this[int day] => Spans[day];

        public override bool Equals(object obj)
        {
            return obj is WeekSpan<T> other && Spans.SequenceEqual(other.Spans);
        }

        public override int GetHashCode()
        {
            return Spans.Count;
        }
    }
}
