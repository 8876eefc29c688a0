/*
 * Holds a set of holiday schedules under an Id and Name, with Id, Name and IsEmpty written as XML
 * attributes. It can start empty or be copied from any ICompositeHolidaySchedule. It exposes the
 * same list both as concrete base types and as the interface sequence, can find the first schedule
 * of a requested type, and compares two sets by Id plus an in-order check of every holiday.
 */
using Calsavex.NIS.Common.Entities;
using Calsavex.NIS.Common.HolidaySchedules;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Server.Core.HolidaySchedules
{
    public class CompositeHolidayScheduleCore : ICompositeHolidaySchedule, IEquatable<CompositeHolidayScheduleCore>
    {
        public CompositeHolidayScheduleCore()
        {
            Holidays = new List<HolidayScheduleBase>();
        }

        public CompositeHolidayScheduleCore(ICompositeHolidaySchedule scheduleComposite)
            : this()
        {
            Id = scheduleComposite.Id;
            Name = scheduleComposite.Name;
            IsEmpty = scheduleComposite.IsEmpty;

            // Only ValbeBex tokens are copied; holidays of any other kind are dropped.
            foreach (var holiday in scheduleComposite.HolidaySchedules)
            {
                if (holiday is IValbeBexHolidayScheduleToken)
                    Holidays.Add(new ValbeBexHolidayScheduleCore((IValbeBexHolidayScheduleToken)holiday));
            }
        }

        [XmlAttribute(nameof(Id))]
        public long Id { get; set; }
        [XmlAttribute(nameof(Name))]
        public string Name { get; set; }
        [XmlAttribute(nameof(IsEmpty))]
        public bool IsEmpty { get; set; }
        public List<HolidayScheduleBase> Holidays { get; set; }

        /// <summary>
        /// Returns the Holidays list itself typed as a sequence, so additions to Holidays show up
        /// here without copying.
        /// </summary>
        public IEnumerable<IHolidaySchedule> HolidaySchedules => Holidays;

        /// <summary>
        /// Scans in list order and returns the first schedule that is a T, or default(T) (null for
        /// reference types) when none matches.
        /// </summary>
        public T GetHolidaySchedule<T>() where T : IHolidaySchedule =>
            this.HolidaySchedules.Where(s => s is T).Select(s => (T)s).FirstOrDefault();

        public bool Equals(CompositeHolidayScheduleCore other)
        {
            // Name and IsEmpty take no part in equality, and order matters: holidays [A, B] and
            // [B, A] under the same Id are not equal.
            if (this.Id != other.Id || this.Holidays.Count != other.Holidays.Count)
                return false;

            for (int i = 0; i < this.Holidays.Count; i++)
            {
                if (!this.Holidays[i].Equals(other.Holidays[i]))
                    return false;
            }

            return true;
        }
    }
}
