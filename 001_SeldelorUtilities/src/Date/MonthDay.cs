using System;

namespace Seldelor.Utilities.Date
{
    /// <summary>
    /// A day of the year without the year, e.g. 24.12.
    /// </summary>
    [Serializable]
    public struct MonthDay
    {
        public MonthDay(int month, int day)
        {
            Month = month;
            Day = day;
        }

        public int Month { get; set; }

        public int Day { get; set; }

        public override string ToString()
        {
            return string.Format("{0:00}.{1:00}", Day, Month);
        }
    }
}
