/*
 * A serializable moment for a schedule: time_point, plus is_week_day, which decides whether its
 * day is read as a weekday or a day of the month. Both constructors clear IsDone and set
 * LastDoneStamp to DateTime.MinValue. Name shows the date of time_point as a long date in the
 * current culture.
 */
using System;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    [XmlType("TimePoint")]
    public class TimePoint
    {
        public bool      is_week_day;
        public DateTime  time_point;
        public TimePoint()
        {
            time_point = new DateTime();
            is_week_day = false;
            IsDone = false;
            LastDoneStamp = DateTime.MinValue;
        }

        public TimePoint(bool dow,DateTime tp)
        {
            this.time_point = tp;
            this.is_week_day = dow;
            IsDone = false;
            LastDoneStamp = DateTime.MinValue;
        }

   
        public bool IsRepeatedEveryYear { get; set; }
 

        public bool IsDone { get; set; }

     

        public DateTime LastDoneStamp { get; set; }


        public string Name
        {
            get { return time_point.Date.ToLongDateString(); }
        }
    }
}
