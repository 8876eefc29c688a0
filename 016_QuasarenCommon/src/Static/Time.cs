/*
 * Holds time constants, process-wide installation and evaluation dates, and helpers for
 * timestamps, timeouts and duration text.
 */
using System;

namespace Quasaren.Common.Static
{
    public class Time
    {
        /// <summary>
        /// Matches DateTime ticks, which are 100 nanoseconds each.
        /// </summary>
        public const int TickBySecond = 10000000;
        public const int SecondByHour = 3600;

        static DateTime installationStart;

        public static DateTime InstallationStart
        {
            get { return installationStart; }
            set { installationStart = value; }
        }
        static DateTime installationEnd;

        public static DateTime InstallationEnd
        {
            get { return installationEnd; }
            set { installationEnd = value; }
        }

        public static DateTime EvalutationEnd { get; set; }

        /// <summary>
        /// A blank or null format falls back to "yyyyMMdd_HHmmss": fifteen characters of local
        /// time, with an underscore between date and time.
        /// </summary>
        public static string AddFormattedTimeStamp(string _timeStampFormat)
        {
            if (string.IsNullOrWhiteSpace(_timeStampFormat))
                return DateTime.Now.ToString("yyyyMMdd_HHmmss");

            return DateTime.Now.ToString(_timeStampFormat);
        }

        /// <summary>
        /// Compares year through second with the local clock and ignores milliseconds, so two
        /// moments within the same second count as equal.
        /// </summary>
        public static bool DateEqualsNow(DateTime _dateToCompare)
        {
            var diffYear = _dateToCompare.Year - DateTime.Now.Year;
            var diffMonth = _dateToCompare.Month - DateTime.Now.Month;
            var diffDay = _dateToCompare.Day - DateTime.Now.Day;
            var diffHour = _dateToCompare.Hour - DateTime.Now.Hour;
            var diffMinute = _dateToCompare.Minute - DateTime.Now.Minute;
            var diffSecond = _dateToCompare.Second - DateTime.Now.Second;

            if (diffYear == 0 && diffMonth == 0 && diffDay == 0 && diffHour == 0 && diffMinute == 0 && diffSecond == 0)
                return true;

            return false;
        }

        /// <summary>
        /// True when timeTest is more than seconds before timeNow, or lies in the future. With 5
        /// seconds and timeTest at 10:00:00, a now of 10:00:04 gives false, 10:00:06 gives true,
        /// and 09:59:58 also gives true.
        /// </summary>
        public static bool IsTimeout(double seconds, DateTime timeTest, DateTime timeNow)
        {
            if (timeTest.AddSeconds(seconds) < timeNow || timeTest > timeNow)
                return true;
            return false;
        }

        public static bool IsTimeout(double seconds, DateTime timeTest)
        {
            return IsTimeout(seconds, timeTest, DateTime.Now);
        }

        /// <summary>
        /// Below 1000, prints whole milliseconds, such as 999ms. From 1000 up, prints seconds to
        /// one decimal, so 1500 gives 1.5s, using the current culture's decimal separator.
        /// </summary>
        public static string ToStringWithUnits(int miliseconds)
        {
            return miliseconds < 1000 ? miliseconds.ToString() + "ms" : (miliseconds / 1000.0).ToString("F1") + "s";
        }
    }
}
