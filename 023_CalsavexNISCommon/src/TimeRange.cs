/*
 * A TimePoint that also has a duration. Interval is excluded from XML, and IntervalTicks is the
 * form that gets stored as a tick count. IsNowInsideRange compares only the time of day, so the
 * date of time_point has no effect on it.
 */
using System;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
   [Serializable]
    [XmlInclude(typeof(TimePoint))]
    [XmlType("TimeRange")]
    public class TimeRange : TimePoint
    {
        private TimeSpan interval;

        [XmlIgnore]
        public TimeSpan Interval
        {
            get { return interval; }
            set { interval = value; }
        }

        public long IntervalTicks
        {
            get { return interval.Ticks; }
            set { interval = new TimeSpan(value); }
        }

        public TimeRange()
        {
        }

        public TimeRange(bool isWeekDay,DateTime tp,TimeSpan interv):base( isWeekDay,tp)
        {
            Interval = interv;
        }

        public TimeRange(bool isWeekDay, DateTime tp, TimeSpan interv,bool repeteEveryYear) : this(isWeekDay,tp,interv)
        {
            // A range based on a weekday never repeats yearly, whatever repeteEveryYear says.
            IsRepeatedEveryYear = isWeekDay ? false : repeteEveryYear;
        }

        public DateTime GetEndDate()
        {
            return time_point.Add(Interval);
        }

        [XmlIgnore]
        public bool IsNowInsideRange
        {
            get
            {
                DateTime now = DateTime.Now;

                // Example: start 22:00 (1320) with a 60-minute interval. At 22:30 the test value
                // is 1350, which is in (1320, 1380], so the result is true. At 00:30 it is 30, so
                // the result is false, and the exact start minute also gives false.
                double start= this.time_point.TimeOfDay.TotalMinutes;

                double test = now.TimeOfDay.TotalMinutes;

                if (test > start)
                {
                    if (test <= (Interval.TotalMinutes + start))
                        return true;
                    }

                return false;
            }
        }
    }
}
