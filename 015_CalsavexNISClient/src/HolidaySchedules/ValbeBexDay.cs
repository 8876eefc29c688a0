/*
 * Holds one labelled month-and-day holiday entry and exposes Day and Month as separate bindable
 * numbers. Both are clamped to the month's length in a leap year, so February allows 29. Changing
 * Month can pull Day down, and it raises Day and DaysInMonth so bound pickers refresh.
 */
using Seldelor.Utilities.Bindable;
using Seldelor.Utilities.Date;
using System;

namespace Calsavex.NIS.Client.HolidaySchedules
{
    internal class ValbeBexDay : BindableBase
    {
        private string _text;
        private MonthDay _date;
        private bool _hasDateError;
        public ValbeBexDay(string text, MonthDay monthDay)
        {
            Text = text;
            Date = monthDay;
            _hasDateError = false;
        }

        public string Text
        {
            get { return _text; }
            set { SetProperty(ref _text, value); }
        }

        public MonthDay Date
        {
            get { return _date; }
            set
            {
                SetProperty(ref _date, value);
                // TOString is derived from Date, so it is announced together with Date.
                OnPropertyChanged(nameof(TOString));
            }
        }

        // since we dedined the leap year, it may wrongly define
        public int Day
        {
            get { return Date.Day; }
            set
            {
                // Values above the month's length are cut down to it; for example, 31 in April
                // becomes 30. 1996 is a leap year, so February allows 29.
                int day = value;

                //prevent wrong day
                int maxDay = DateTime.DaysInMonth(1996, Month);

                if (day>maxDay)
                    day = maxDay;

                // Writes into the backing field directly, so only Day is announced, not Date or
                // TOString.
                _date.Day = day;
                OnPropertyChanged(nameof(Day));
            }
        }

        public int Month
        {
            get { return Date.Month; }
            set
            {
                //prevent wrong day
                int day = Date.Day;
                // Example: with Day 31, setting Month to 2 gives maxDay 29. The month is stored
                // first, then Day is lowered to 29 and announced as well.
                int maxDay = DateTime.DaysInMonth(1996, value);

                if (day > maxDay)
                    day = maxDay;

                _date.Month= value;
                OnPropertyChanged(nameof(Month));

                if (day != Date.Day)
                {
                    _date.Day = day;
                    OnPropertyChanged(nameof(Day));
                }
                OnPropertyChanged(nameof(DaysInMonth));

            }
        }

        /// <summary>
        /// Always counted in 1996, so February gives 29.
        /// </summary>
        public int DaysInMonth
        {
            get { return DateTime.DaysInMonth(1996, Month); }
        }
        

        /// <summary>
        /// Starts false and is never set by this class, so callers own it.
        /// </summary>
        public bool HasDateError
        {
            get { return _hasDateError; }
            set
            {
                SetProperty(ref _hasDateError, value);
            }
        }

        public string TOString => Date.ToString();
    }
}
