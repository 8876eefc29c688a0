/*
 * Holds a time window as separate begin and end hour, minute and second integers, with value
 * equality over all six, plus two enums for the IP and time filtering modes. The setters store any
 * integer as given, with no range checks and no check that the begin comes before the end.
 */
using System;
using System.Xml.Serialization;

namespace Quasaren.Net.Server.Configure
{
    [Serializable]
    public class TimeRange
    {
        /// <summary>
        /// The six fields are compared directly by Equals, so a renamed or added field must also be
        /// added there to keep equality complete.
        /// </summary>
        private int beginHour;
        private int beginMinute;
        private int beginSecond;
        private int endHour;
        private int endMinute;
        private int endSecond;

        public int BeginHour
        {
            get { return beginHour; }
            set { beginHour = value; }
        }
        public int BeginMinute
        {
            get { return beginMinute; }
            set { beginMinute = value; }
        }
        public int BeginSecond
        {
            get { return beginSecond; }
            set { beginSecond = value; }
        }
        public int EndHour
        {
            get { return endHour; }
            set { endHour = value; }
        }
        public int EndMinute
        {
            get { return endMinute; }
            set { endMinute = value; }
        }
        public int EndSecond
        {
            get { return endSecond; }
            set { endSecond = value; }
        }

        public override bool Equals(object obj)
        {
            // A null argument or an object of another type fails the `as` cast and gives false.
            // Every field check runs even after a mismatch, and any single difference leaves the
            // result false.
            TimeRange tr = obj as TimeRange;
            if (tr == null) return false;
            bool result = true;
            if (beginHour != tr.beginHour) result = false;
            if (beginMinute != tr.beginMinute) result = false;
            if (beginSecond != tr.beginSecond) result = false;
            if (endHour != tr.endHour) result = false;
            if (endMinute != tr.endMinute) result = false;
            if (endSecond != tr.endSecond) result = false;
            return result;
        }
    }

    /// <summary>
    /// Tryb filtrowania adresów ip
    /// </summary>
    [Serializable()]
    public enum IpModeFiltring
    {
        /// <summary>
        /// Używanie listy zezwoleń
        /// </summary>
        UseAllowList,
        /// <summary>
        /// Używanie listy odmówień
        /// </summary>
        UseDenyList,
        /// <summary>
        /// Brak filtru
        /// </summary>
        NoIpFiltring
    }

    /// <summary>
    /// Tryb filtrowania czasowego
    /// </summary>
    [Serializable()]
    public enum TimeModeFiltring
    {
        /// <summary>
        /// Używanie zakresu czasowego
        /// </summary>
        UseTimeFiltring,
        /// <summary>
        /// Nie używaj
        /// </summary>
        NoTimeFiltring
    }
}
