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
    }
}
