/*
 * Calendar triggers, plus the small value types their settings and restrictions use. Each calendar
 * trigger fires when its date test matches and CheckTime sees StartDate's hour and minute. After
 * Triggers sets IsDone on a hit, the trigger stays quiet until its date no longer matches (for
 * YearTrigger, until the month changes), which rearms it. RepeatDayOfMonth resolves the nth
 * weekday of a month, and RepeatTime holds an interval as days, hours and minutes. ObjectsFilter
 * and the Restriction classes wrap values with a test for a non-default setting.
 */
using Seldelor.Utilities.Bindable;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.Entities;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DorsaTor.Essential
{
    [Serializable] 
    public class YearTrigger : Trigger
    {
        public YearTrigger()
        {
            // The base constructor's virtual call only set RepeatName, so the parameterless
            // constructors copy it into Name themselves.
            SetRepeatName();
            Name = RepeatName;
           
        }

        public YearTrigger(long id, string name)
            : base(id, name)
        {
            // Only month, day and time matter here. Year 4 is a leap year, so a February 29 start
            // can still be rebuilt.
            this.StartDate = new DateTime(4, this.StartDate.Month, this.StartDate.Day, this.StartDate.Hour, this.StartDate.Minute, 0);
            SetRepeatName();

            // RepeatIndex is 4 here; the other triggers in this file use 3, 2 and 1, and the base
            // Trigger leaves it at 0.
            this.RepeatIndex = 4;
        }

        public override void SetRepeatName()
        {
            RepeatName = Translation.dictionary.Instance["Year"];
        }

        public override bool CheckDate(DateTime dt)
        {
            bool check = false;
            if (!this.IsDone)
            {
                if (dt.Month == this.StartDate.Month)
                {
                    if (dt.Day == this.StartDate.Day)
                    {
                        check = CheckTime(dt);
                    }
                }
            }
            else
            {
                // Rearms only when the month changes, so a fired yearly trigger cannot fire again
                // within the same month.
                if (dt.Month != this.StartDate.Month)
                {
                    this.IsDone = false;
                }
            }

            return check;
        }
    }

    [Serializable]
    public class DayOfMonthTrigger : Trigger
    {
        private RepeatDayOfMonth repeatDayOfMonth;

        public DayOfMonthTrigger()
        {
            SetRepeatName();
            Name = RepeatName;
        }

        public DayOfMonthTrigger(long id, string name)
            : base(id, name)
        {
            SetRepeatName();
            this.RepeatDayOfMonth = new RepeatDayOfMonth();

            this.RepeatIndex = 3;
        }

        public override void SetRepeatName()
        {
            RepeatName = Translation.dictionary.Instance["Day"] + " " + Translation.dictionary.Instance["in month"];
        }
        
        public RepeatDayOfMonth RepeatDayOfMonth
        {
            get { return repeatDayOfMonth; }
            set { SetProperty(ref repeatDayOfMonth, value); }
        }

        public override bool CheckDate(DateTime dt)
        {
            bool check = false;
            // Target date in the month of dt; rearming happens once dt falls on a different date
            // than that target.
            DateTime dtNow = this.RepeatDayOfMonth.DayOfMonth(dt);
            if (!this.IsDone)
            {
                // A computed date that spills into the next month, such as a fifth occurrence,
                // fails this test and does not fire that month.
                if (dt.Month == dtNow.Month)
                {
                    if (dt.Day == dtNow.Day)
                    {
                        check = CheckTime(dt);
                    }
                }
            }
            else
            {
                if (dt.Date != dtNow.Date)
                {
                    this.IsDone = false;
                }
            }
            return check;
        }
    }

    [Serializable]
    public class DayInMonthTrigger : Trigger
    {
        private int repeatDayInMonth;

        public DayInMonthTrigger()
        {
            SetRepeatName();
            Name = RepeatName;
        }

        public DayInMonthTrigger(long id, string name)
            : base(id, name)
        {
            SetRepeatName();

            this.RepeatIndex = 2;
        }

        public override void SetRepeatName()
        {
            RepeatName = Translation.dictionary.Instance["Month"];
        }
        
        public int RepeatDayInMonth
        {
            get { return repeatDayInMonth; }
            set { SetProperty(ref repeatDayInMonth, value); }
        }

        /// <summary>
        /// A positive setting is used as the day as given. Zero or less means the last day of dt's
        /// month, for example 30 in April.
        /// </summary>
        public int GetRepeatDayInMonth(DateTime dt)
        {
            int dayInMonth = 0;
            if (this.RepeatDayInMonth > 0)
            {
                dayInMonth = this.RepeatDayInMonth;
            }
            else
            {

                dayInMonth = DateTime.DaysInMonth(dt.Year, dt.Month);
            }
            return dayInMonth;
        }

        public override bool CheckDate(DateTime dt)
        {
            bool check = false;
            if (!this.IsDone)
            {
                if (dt.Day == GetRepeatDayInMonth(dt))
                {
                    check = CheckTime(dt);
                }
            }
            else
            {
                if (dt.Day != GetRepeatDayInMonth(dt))
                {
                    this.IsDone = false;
                }
            }
            return check;
        }
    }

    /// <summary>
    /// DayOfWeek counts Monday=0 through Sunday=6, and DayNumber is a zero-based count of weeks
    /// after the first match.
    /// </summary>
    [Serializable]
    public class RepeatDayOfMonth : BindableBase
    {
        private int dayNumber;
        private int dayOfWeek;

        public RepeatDayOfMonth()
        {
        }

        public int DayNumber
        {
            get { return dayNumber; }
            set { SetProperty(ref dayNumber, value); }
        }

        public int DayOfWeek
        {
            get { return dayOfWeek; }
            set { SetProperty(ref dayOfWeek, value); }
        }

        /// <summary>
        /// Finds the first matching weekday of dateTime's month, then adds DayNumber weeks. For
        /// example, in a month starting on a Wednesday, DayOfWeek 0 (Monday) gives day 6, and
        /// DayNumber 2 gives day 20.
        /// </summary>
        public DateTime DayOfMonth(DateTime dateTime)
        {
            DateTime res = dateTime;

            DateTime dtMont = new DateTime(res.Year, res.Month, 1);
            res = GetFirstTheDayOfMonth(dtMont);

            return res.AddDays((this.DayNumber) * 7);
        }
        
        private DateTime GetFirstTheDayOfMonth(DateTime dtMonth)
        {
            int numDayOfWeek;

            // Converts the Monday-based 0..6 into System.DayOfWeek, where Sunday is 0; delt is
            // then the forward distance from the 1st, between 0 and 6.
            if (this.DayOfWeek == 6)
            {
                numDayOfWeek = 0;
            }
            else
            {
                numDayOfWeek = this.DayOfWeek + 1;
            }

            int delt = numDayOfWeek - (int)dtMonth.DayOfWeek;

            if (delt < 0)
            {
                delt = delt + 7;
            }

            return dtMonth.AddDays(delt);
        }
    }

    [Serializable]
    public class WeekTrigger : Trigger
    {
        private int repeatWeekDay;

        public WeekTrigger()
        {
            SetRepeatName();
            Name = RepeatName;
        }

        public WeekTrigger(long id, string name)
            : base(id, name)
        {
            SetRepeatName();
            this.RepeatIndex = 1;
        }

        public override void SetRepeatName()
        {
            RepeatName = Translation.dictionary.Instance["Week"];
        }

        public int RepeatWeekDay
        {
            get { return repeatWeekDay; }
            set { SetProperty(ref repeatWeekDay, value); }
        }

        /// <summary>
        /// Uses the same mapping as RepeatDayOfMonth: 6 becomes Sunday and 0 becomes Monday.
        /// </summary>
        public DayOfWeek GetRepeatWeekDayEnum()
        {
            int numDayOfWeek;

            if (this.RepeatWeekDay == 6)
            {
                numDayOfWeek = 0;
            }
            else
            {
                numDayOfWeek = this.RepeatWeekDay + 1;
            }

            return (DayOfWeek)(numDayOfWeek);
        }

        public override bool CheckDate(DateTime dt)
        {
            bool check = false;
            if (! this.IsDone)
            {
                if (dt.DayOfWeek == GetRepeatWeekDayEnum())
                {
                    check = CheckTime(dt);
                }
            }
            else
            {
                // Rearms only on another weekday, so a hit is not repeated later the same day.
                if (dt.DayOfWeek != GetRepeatWeekDayEnum())
                {
                    this.IsDone = false;
                }
            }

            return check;
        }
    }

    [Serializable]
    public class RestrictionWithLong : RestrictionWithValue<long>
    {
        public RestrictionWithLong()
        {
        }

        public RestrictionWithLong(RestrictionType type, object value, long elementId)
            : base(type, value, elementId)
        {
        }

        /// <summary>
        /// Zero counts as no restriction value.
        /// </summary>
        public static bool IsNotDefault(long value)
        {
            return value != 0;
        }
    }

    [Serializable]
    public class RestrictionWithFilter : RestrictionWithValue<ObjectsFilter>
    {
        public RestrictionWithFilter()
        {
        }

        public RestrictionWithFilter(RestrictionType type, object value, long elementId)
            : base(type, value, elementId)
        {
        }      

        public static bool IsNotDefault
            (ObjectsFilter value)
        {
            // An ObjectsFilter counts as set only when UseFilter is on, whatever ids it holds.
            return value.UseFilter;
        }
    }

    [Serializable]
    public class ObjectsFilter
    {
        public bool UseFilter { get; set; }
        public List<long> ObjectsIds { get; set; }

        /// <summary>
        /// A new filter is empty and off; the list constructor turns the filter on and keeps the
        /// given list itself.
        /// </summary>
        public ObjectsFilter()
        {
            ObjectsIds = new List<long>();
        }

        public ObjectsFilter(List<long> objectsIds)
        {
            ObjectsIds = objectsIds;
            UseFilter = true;
        }
    }

    [Serializable]
    public class RepeatTime : BindableBase
    {
        private int days;
        private int hours;
        private int minutes;

        public RepeatTime()
        {
            // The interval defaults to one day between firings.
            days = 1;
        }

        public int Days
        {
            get { return days; }
            // Each part also raises TimeSpan's change, because TimeSpan is computed from the
            // parts.
            set { SetProperty(ref days, value); OnPropertyChanged("TimeSpan"); }
        }
        public int Hours
        {
            get { return hours; }
            set { SetProperty(ref hours, value); OnPropertyChanged("TimeSpan"); }
        }
        public int Minutes
        {
            get { return minutes; }
            set { SetProperty(ref minutes, value); OnPropertyChanged("TimeSpan"); }
        }

        [XmlIgnore]
        public TimeSpan TimeSpan
        { 
            get 
            { 
                return new TimeSpan(Days, Hours, Minutes, 0); 
            }
            set 
            { 
                // Seconds are dropped when a TimeSpan is split; for example, 90 minutes becomes
                // Days 0, Hours 1, Minutes 30. Only the parts are written to XML.
                Days = value.Days; 
                Hours = value.Hours; 
                Minutes = value.Minutes; 
                OnPropertyChanged("TimeSpan"); 
            } 
        }
    }
}
