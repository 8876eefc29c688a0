/*
 * Turns SetTimeFilter settings into concrete time bounds and tests timestamps against them. Begin
 * and End pick either a preset span or the Advanced From/To fields and pass them to CountDate,
 * which resolves each unit as absolute or relative to the reference time and borrows across units.
 * GetSetTimeFilter goes the other way, building an Advanced filter from a look-back and checking
 * it through Begin. FilterDate applies a filter's weekday grid and time ranges to one timestamp,
 * and SetTimeFilters is the persisted collection.
 */
using Seldelor.Utilities.Bindable;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Calsavex.NIS.Common.Essential.EF_XmlToDb;

namespace DorsaTor.Essential
{
    public class CountDateTime
    {
        /// <summary>
        /// Created once when the type initializes; the private constructor keeps callers on this
        /// shared instance.
        /// </summary>
        private static readonly CountDateTime instance = new CountDateTime();
        public static CountDateTime Instance
        {
            get { return instance; }
        }
        private CountDateTime()
        {

        }

        /// <summary>
        /// Returns a new Advanced filter whose relative From fields reach back the given days,
        /// hours and minutes from now, or null if that filter does not reproduce the same start.
        /// </summary>
        public SetTimeFilter GetSetTimeFilter(int days, int hours, int minutes)
        {
            DateTime timeNow = DateTime.Now;
            DateTime countTime = timeNow.Add(new TimeSpan(-days, -hours, -minutes, 0));
            // Seconds are dropped because CountDate always builds times with zero seconds, and the
            // check below needs an exact match.
            countTime = new DateTime(countTime.Year, countTime.Month, countTime.Day, countTime.Hour, countTime.Minute, 0, 0);
            
            // Works unit by unit with borrowing. For example, at 10:05 with a 10-minute look-back,
            // countTime is 9:55; the minute branch gives 5+(60-55)=10 and borrows an hour, leaving
            // FromH 0 and FromM 10.
            int fromYear = timeNow.Year - countTime.Year;
            int fromMonth;
            int fromDay;
            if (timeNow.Month >= countTime.Month)
                fromMonth = timeNow.Month - countTime.Month;
            else
            {
                fromMonth = timeNow.Month + (12 - countTime.Month);
                fromYear--;
            }
            if (timeNow.Day >= countTime.Day)
                fromDay = timeNow.Day - countTime.Day;
            else
            {
                fromDay = timeNow.Day + (int) ((DateTime.DaysInMonth(countTime.Year, countTime.Month)) - countTime.Day);
                fromMonth--;
            }
            int FromH;
            int FromM;
            if (timeNow.Hour >= countTime.Hour)
                FromH = timeNow.Hour - countTime.Hour;
            else
            {
                FromH = timeNow.Hour + (24 - countTime.Hour);
                fromDay--;
            }
            if (timeNow.Minute >= countTime.Minute)
                FromM = timeNow.Minute - countTime.Minute;
            else
            {
                FromM = timeNow.Minute + (60 - countTime.Minute);
                FromH--;
            }
            // Carries any unit that the borrows above pushed below zero into the next larger unit.
            if (FromM < 0)
            {
                FromH--;
                FromM = FromM + 60;
            }
            if (FromH < 0)
            {
                fromDay--;
                FromH = FromH + 24;
            }
            if (fromDay < 0)
            {
                fromMonth--;
                fromDay = (int) (DateTime.DaysInMonth(countTime.Year, countTime.Month)) + fromDay;
            }
            if (fromMonth < 0)
            {
                fromYear--;
                fromMonth = 12 + fromMonth;
            }
            // The SelectedTime flags keep their false defaults, so Begin treats every From value
            // as an offset from now.
            var selTF = new SetTimeFilter(true)
            {
                SelectedSimpleTime = SimpleRadioButtons.Advanced,
                AdvancedTime = true,
                YearFrom = fromYear,
                MonthFrom = fromMonth,
                DayFrom = fromDay,
                HourFrom = FromH,
                MinuteFrom = FromM
            };

            // This is a round-trip check: if Begin's borrowing lands anywhere other than
            // countTime, the caller gets null.
            if(! DateTime.Equals(Begin(timeNow, selTF), countTime))
                return null;

            return selTF;

        }
        /// <summary>
        /// Only Advanced filters restrict timestamps; every other mode accepts everything.
        /// </summary>
        internal bool FilterDate(SetTimeFilter timeFilter, DateTime dateTime)
        {
            if (timeFilter.SelectedSimpleTime == SimpleRadioButtons.Advanced)
            {
                // The slot index is weekday*5 plus the zero-based week of the month, with Monday
                // adding 0. For example, Tuesday the 14th gives 14/7=2, minus 1 because 14%7 is 0,
                // plus 5, which is 6. Days 29-31 give week 4, so the top index is 34.
                int weekNumber = dateTime.Day / 7;
                if (dateTime.Day % 7 == 0) weekNumber--;
                if (dateTime.DayOfWeek == DayOfWeek.Tuesday) weekNumber += 5;
                else if (dateTime.DayOfWeek == DayOfWeek.Wednesday) weekNumber += 10;
                else if (dateTime.DayOfWeek == DayOfWeek.Thursday) weekNumber += 15;
                else if (dateTime.DayOfWeek == DayOfWeek.Friday) weekNumber += 20;
                else if (dateTime.DayOfWeek == DayOfWeek.Saturday) weekNumber += 25;
                else if (dateTime.DayOfWeek == DayOfWeek.Sunday) weekNumber += 30;
                if (timeFilter.DaysOfWeekContainer[weekNumber])
                {
                    foreach (SimpleTimeRange simpleTimeRange in timeFilter.SimpleScheduleContainer)
                    {
                        // Both comparisons are strict, so a time exactly on a range's begin fails.
                        if (TimeSpan.Compare(simpleTimeRange.BeginTimeSpan, dateTime.TimeOfDay) < 0 && TimeSpan.Compare(simpleTimeRange.EndTimeSpan, dateTime.TimeOfDay) > 0)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            return true;
        }
        /// <summary>
        /// With validate set, Advanced filters whose years fail CanCountDate fall through to the
        /// fallback. The presets keep the current minute, hour and month and step back one relative
        /// unit: LastDay 1 day, LastWeek 7 days, LastMonth 1 month, LastYear 1 year.
        /// </summary>
        public DateTime Begin(DateTime timeNow, SetTimeFilter setTimeFilter, bool validate = false)
        {
            if (setTimeFilter != null)
            {
                SetTimeFilter selTF = setTimeFilter;
                if (selTF.SelectedSimpleTime == SimpleRadioButtons.Advanced)
                {
                    if(!validate || CanCountDate(selTF))
                        return CountDate(timeNow, true, selTF.MinuteSelectedTime, selTF.MinuteFrom, selTF.HourSelectedTime,
                        selTF.HourFrom, selTF.DaySelectedTime, selTF.DayFrom, selTF.MonthSelectedTime, selTF.MonthFrom,
                        selTF.YearSelectedTime, selTF.YearFrom);
                }
                else if (selTF.SelectedSimpleTime == SimpleRadioButtons.LastDay)
                    return CountDate(timeNow, true, true, timeNow.Minute, true, timeNow.Hour, false, 1, true, timeNow.Month, true, timeNow.Year);
                else if (selTF.SelectedSimpleTime == SimpleRadioButtons.LastWeek)
                    return CountDate(timeNow, true, true, timeNow.Minute, true, timeNow.Hour, false, 7, true, timeNow.Month, true, timeNow.Year);
                else if (selTF.SelectedSimpleTime == SimpleRadioButtons.LastMonth)
                    return CountDate(timeNow, true, true, timeNow.Minute, true, timeNow.Hour, true, timeNow.Date.Day, false, 1, true, timeNow.Year);
                else if (selTF.SelectedSimpleTime == SimpleRadioButtons.LastYear)
                    return CountDate(timeNow, true, true, timeNow.Minute, true, timeNow.Hour, true, timeNow.Date.Day, true, timeNow.Month, false, 1);
            }
            // This fallback (one second before now) covers a null filter, an unmatched mode and a
            // failed validation.
            return timeNow.Add(new TimeSpan(0, 0, -1));
        }
        /// <summary>
        /// Only Advanced filters get a computed end; with from=false an oversized absolute day
        /// clamps to the month's last day. Everything else ends at now.
        /// </summary>
        public DateTime End(DateTime timeNow, SetTimeFilter setTimeFilter, bool validate = false)
        {
            if (setTimeFilter != null)
            {
                SetTimeFilter selTF = setTimeFilter;
                if (selTF.SelectedSimpleTime == SimpleRadioButtons.Advanced)
                {
                    if (!validate || CanCountDate(setTimeFilter))
                        return CountDate(timeNow, false, selTF.MinuteSelectedTime, selTF.MinuteTo, selTF.HourSelectedTime,
                        selTF.HourTo, selTF.DaySelectedTime, selTF.DayTo, selTF.MonthSelectedTime, selTF.MonthTo,
                        selTF.YearSelectedTime, selTF.YearTo);
                }
            }
            return timeNow;
        }
        /// <summary>
        /// Both years must be above 1500 with YearSelectedTime set (absolute), or both below it
        /// with the flag cleared (relative), and they must differ by less than 1500. A year of
        /// exactly 1500 passes neither test.
        /// </summary>
        private bool CanCountDate(SetTimeFilter selTF)
        {
            if (selTF != null)
            {
                int maxN = 1500;
                var diff = selTF.YearFrom - selTF.YearTo < 0
                    ? selTF.YearTo - selTF.YearFrom
                    : selTF.YearFrom - selTF.YearTo;
                if (diff < maxN && ((selTF.YearFrom > maxN && selTF.YearTo > maxN && selTF.YearSelectedTime) ||
                                    (selTF.YearFrom < maxN && selTF.YearTo < maxN && !selTF.YearSelectedTime))) return true;
            }
            return false;
        }

        /// <summary>
        /// A set spec flag makes its value absolute; a cleared flag subtracts the value from
        /// tmpDateTime's field. For example, a reference of 00:10 with relative hour 1 gives hour
        /// -1, which becomes 23 on the previous day.
        /// </summary>
        private DateTime CountDate(DateTime tmpDateTime, bool from, bool specMinute, int minute, bool specHour, int hour, bool specDay, int day, bool specMonth, int month, bool specYear, int year)
        {
            int daysTemp = day;

            if (!specMinute) minute = tmpDateTime.Minute - minute;
            if (!specHour) hour = tmpDateTime.Hour - hour;
            if (!specDay) day = tmpDateTime.Day - day;
            if (!specMonth) month = tmpDateTime.Month - month;
            if (!specYear) year = tmpDateTime.Year - year;

            if (minute < 0)
            {
                hour--;
                minute = 60 + minute;
            }
            if (hour < 0)
            {
                day--;
                hour = 24 + hour;
            }

            // This loops because a large relative day can span several months, adding the previous
            // month's length each pass and wrapping to December when month drops below 1.
            while (day < 1)
            {
                month--;
                day = DateTime.DaysInMonth((month < 1) ? year - 1 : year, (month < 1) ? 12 + month : month) + day;
            }
            if (month < 1)
            {
                year--;
                month = 12 + month;
            }
            // A relative day still past the month's end becomes the month length minus the
            // original offset.
            if (day > DateTime.DaysInMonth(year, month) && !specDay)
                day = DateTime.DaysInMonth(year, month) - daysTemp;
            // An absolute day past the month's end moves a start bound to the 1st of the next
            // month and an end bound to the month's last day.
            if (day > DateTime.DaysInMonth(year, month) && specDay)
            {
                if (from)
                {
                    day = 1;
                    month++;
                }
                else
                    day = DateTime.DaysInMonth(year, month);
            }

            tmpDateTime = new DateTime(year, month, day, hour, minute, 0, 0);
            return tmpDateTime;
        }
    }

    /// <summary>
    /// Items is XmlIgnore, so XML writes the filters once, under SetTimeFiltersList.
    /// </summary>
    public class SetTimeFilters : ItemsConfigurationFromDataBase<SetTimeFilters, SetTimeFilter, TimeFilterXml>
    {

        private List<SetTimeFilter> setTimeFiltersList;

        public List<SetTimeFilter> SetTimeFiltersList
        {
            get { return setTimeFiltersList; }
            set { setTimeFiltersList = value; }
        }

        [XmlIgnore]
        public override  List<SetTimeFilter> Items
        {
            get { return SetTimeFiltersList; }
            set { SetTimeFiltersList = value; }
        }
    }
}
