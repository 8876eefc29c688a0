/*
 * Abstract root for core holiday schedules; the XmlInclude lets XML serialization read and write
 * ValbeBex schedules held through this base type.
 */
using Calsavex.NIS.Common.HolidaySchedules;
using System;
using System.Xml.Serialization;

namespace Server.Core.HolidaySchedules
{
    [XmlInclude(typeof(ValbeBexHolidayScheduleCore))]
    public abstract class HolidayScheduleBase : IHolidaySchedule, IEquatable<HolidayScheduleBase>
    {
        public abstract bool Equals(HolidayScheduleBase other);
    }
}
