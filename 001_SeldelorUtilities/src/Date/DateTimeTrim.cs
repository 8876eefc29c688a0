using System;

namespace Seldelor.Utilities.Date
{
    public static class DateTimeTrim
    {
        /// <summary>
        /// The same moment without its seconds and milliseconds, e.g. 12:34:56.789 gives 12:34:00.
        /// </summary>
        public static DateTime TrimToMinute(this DateTime date)
        {
            return new DateTime(date.Year, date.Month, date.Day, date.Hour, date.Minute, 0, date.Kind);
        }

        /// <summary>
        /// Midnight at the start of the same day.
        /// </summary>
        public static DateTime TrimToDay(this DateTime date)
        {
            return date.Date;
        }
    }
}
