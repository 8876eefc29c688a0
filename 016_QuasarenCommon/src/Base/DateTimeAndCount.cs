/*
 * Pairs a day-clipped timestamp with a counter. Ordering and Equals use only the timestamp, so two
 * entries with the same stamp but different counts compare equal.
 */
using System;

namespace Quasaren.Common.Base
{
    [Serializable]
    public class DateTimeAndCount : IComparable<DateTimeAndCount>
    {
        private DateTime stamp;
        private int count;

        public DateTimeAndCount()
        {
        }

        public DateTimeAndCount(DateTime time)
        {
            // The count starts at 1, so creating an entry records its first occurrence.
            stamp = Time.Date.ClipToDay(time);
            count = 1;
        }

        public DateTime Stamp
        {
            get { return stamp; }
            set { stamp = value; }
        }

        public int Count
        {
            get { return count; }
            set { count = value; }
        }

        public override string ToString()
        {
            return stamp.ToString("yyyy-MM-dd HH:mm:ss") + "  ( " + count.ToString() + " )";
        }

        public int CompareTo(DateTimeAndCount other)
        {
            return Stamp.CompareTo(other.Stamp);
        }

        public override bool Equals(object obj)
        {
            if (obj is DateTimeAndCount)
                return ((DateTimeAndCount)obj).Stamp.Equals(Stamp);
            return base.Equals(obj);
        }
    }
}
