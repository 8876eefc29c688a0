/*
 * Describes a named schedule made of time ranges and tracks whether it applies right now.
 * CheckActive asks GetTimeRangesByDate for the ranges that fit today and sets IsActive from them,
 * and the setter raises IsActiveChanged only when the value really changes. Ranges tied to a
 * calendar date take precedence over weekday ranges.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Serialization;
using Calsavex.NIS.Common.Entities;
using Calsavex.NIS.Common.ClientSide;
using Utilities.StaticClasses;
using Utilities;

namespace Calsavex.NIS.Common
{
    [Serializable]
    [XmlType("Schedule")]
    [XmlInclude(typeof(SchedulePoint))]
    [XmlInclude(typeof(ScheduleInterval))]
    public class Schedule : IIdentifiable, IOwner, IElement, INameable
    {
        /// <summary>
        /// Stays null until CheckActive runs or IsActive is assigned.
        /// </summary>
        private bool? isActive;

        private ClientType owner;

        #region Properties

        public static TimeSpan Timemargin { get { return TimeSpan.FromSeconds(30); } }

        public Int64 Id { get; set; }

        public string Name { get; set; }

        [XmlIgnoreAttribute]
        public virtual List<TimeRange> ListRanges { get; set; }

        [XmlIgnore]
        public bool? IsActive
        {
            get { return isActive; }
            set
            {
                // Nullable comparison, so going from null to false counts as a change and raises
                // the event.
                if (value != isActive)
                {
                    isActive = value;
                    OnIsActiveChanged(EventArgs.Empty);
                }
            }
        }

        public ClientType Owner
        {
            get
            {
                return owner;
            }
            set
            {
                owner = value;
            }
        }
        #endregion

        #region Methods

        public void CheckActive()
        {
            List<TimeRange> ranges = GetTimeRangesByDate(DateTime.Now);
            if (ranges.Count > 0)
            {

                // If any date range applies today, weekday ranges are ignored. Example: a
                // 10:00–12:00 range on today's date checked at 14:00 gives false even when a
                // weekday range covers 14:00.
                List<TimeRange> result = ranges.Where(x => !x.is_week_day).ToList();

                if (result.Count > 0)
                {
                    if (result.Exists(x => x.IsNowInsideRange))
                        IsActive = true;
                    else
                        IsActive = false;
                }
                else
                {
                    if (ranges.Exists(x => x.is_week_day && x.IsNowInsideRange))
                        IsActive = true;
                    else
                        IsActive = false;
                }
            }
            else
            {
                IsActive = false;
            }
        }

        public List<TimeRange> GetTimeRangesByDate(DateTime dateTime)
        {
            List<TimeRange> retList = new List<TimeRange>();

            // Weekday ranges match on the day of week of time_point, whatever its date.
            retList.AddRange(ListRanges.Where(r => (r.is_week_day == true && r.time_point.DayOfWeek == dateTime.DayOfWeek)));
            // One-off dates are matched by comparing short date strings, both formatted with the
            // current culture.
            retList.AddRange(ListRanges.Where(r => (r.is_week_day == false && !r.IsRepeatedEveryYear && r.time_point.ToShortDateString() == dateTime.ToShortDateString())));
            // Yearly ranges match month and day only, so the year in time_point is ignored.
            retList.AddRange(ListRanges.Where(r => (r.is_week_day == false && r.IsRepeatedEveryYear && r.time_point.Month == dateTime.Month && r.time_point.Day == dateTime.Day)));

            return retList;
        }
        #endregion

        #region OnEvents

        /// <summary>
        /// The backing field is marked NonSerialized so subscribers are not serialized along with
        /// the schedule.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler IsActiveChanged;
        private void OnIsActiveChanged(EventArgs e)
        {
            // Copying to a local means a handler removed between the null check and the call
            // cannot cause a null invocation.
            EventHandler handler = IsActiveChanged;
            if (handler != null) handler(this, e);
        }

        #endregion

    }
}
