using System;
using System.Xml.Serialization;

using Calsavex.NIS.Common.WeekSchedules;


namespace Server.Core.WeekSchedules
{
    /// <summary>
    /// XmlInclude is needed so the Schedules list can round-trip the concrete ValbeBex type.
    /// </summary>
    [XmlInclude(typeof(ValbeBexWeekScheduleCore))]
    public abstract class WeekScheduleBase : IWeekSchedule, IEquatable<WeekScheduleBase>
    {
        public abstract bool Contains(DateTime time);

        public abstract bool Equals(WeekScheduleBase other);
    }
}
