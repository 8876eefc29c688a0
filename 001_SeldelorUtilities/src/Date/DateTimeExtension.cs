using System;

namespace Seldelor.Utilities.Date
{
    public static class DateTimeExtension
    {
        /// <summary>
        /// True when more than miliseconds have passed from date to now.
        /// </summary>
        public static bool IsTimeout(this DateTime date, int miliseconds)
        {
            return IsTimeout(date, miliseconds, DateTime.Now);
        }

        /// <summary>
        /// True when more than miliseconds have passed from date to relativeTo, or when date lies
        /// after relativeTo (a clock that moved backwards).
        /// </summary>
        public static bool IsTimeout(this DateTime date, int miliseconds, DateTime relativeTo)
        {
            return date.AddMilliseconds(miliseconds) < relativeTo || date > relativeTo;
        }

        /// <summary>
        /// True for DateTime.MinValue and DateTime.MaxValue, the values that stand for no time.
        /// </summary>
        public static bool IsMinOrMax(this DateTime date)
        {
            return date == DateTime.MinValue || date == DateTime.MaxValue;
        }
    }
}
