/*
 * Stores a time-of-day range in XML as whole minutes through Begin and End; the TimeSpan
 * properties are the in-code view and are not serialized.
 */
using System;
using System.Xml.Serialization;

namespace DorsaTor.Essential
{
    [Serializable]
    public class SimpleTimeRange
    {
        private TimeSpan beginTimeSpan;
        private TimeSpan endTimeSpan;

        [XmlIgnore]
        public TimeSpan BeginTimeSpan { get { return beginTimeSpan; } set { beginTimeSpan = value; } }
        public int Begin
        {
            // Any fraction of a minute is truncated when saved.
            get { return (int)beginTimeSpan.TotalMinutes; }
            set { beginTimeSpan = new TimeSpan(0, value, 0); }
        }

        [XmlIgnore]
        public TimeSpan EndTimeSpan
        {
            // Adds 599,999,999 ticks (59.9999999 seconds), so the whole end minute counts as
            // inside the range.
            get { return new TimeSpan(endTimeSpan.Ticks + 599999999); }
            set { endTimeSpan = value; }
        }
        public int End
        {
            get { return (int)endTimeSpan.TotalMinutes; }
            set { endTimeSpan = new TimeSpan(0, value, 0); }
        }

        public SimpleTimeRange()
        {
        }

        public SimpleTimeRange(TimeSpan begin, TimeSpan end)
        {
            BeginTimeSpan = begin;
            EndTimeSpan = end;
        }
    }
}
