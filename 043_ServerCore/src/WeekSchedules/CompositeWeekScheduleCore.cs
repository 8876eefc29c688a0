/*
 * Composite week schedule as stored in the XML repository: Id, Name and Category serialize as
 * attributes and the children as a list of WeekScheduleBase. A time falls in the composite when
 * any child contains it, and two composites are equal when their ids match and their children
 * match pairwise in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

using Calsavex.NIS.Common.Entities;
using Calsavex.NIS.Common.WeekSchedules;


namespace Server.Core.WeekSchedules
{
    public class CompositeWeekScheduleCore : ICompositeWeekSchedule, IEquatable<CompositeWeekScheduleCore>
    {
        public CompositeWeekScheduleCore()
        {
            Schedules = new List<WeekScheduleBase>();
        }

        public CompositeWeekScheduleCore(ICompositeWeekSchedule composite)
            : this()
        {
            Id = composite.Id;
            Name = composite.Name;
            Category = composite.Category;
            // Only the ValbeBex schedules are carried over, so a composite holding other types
            // loses them here.
            foreach (var weekSchedule in composite.WeekSchedules)
            {
                if (weekSchedule is IValbeBexWeekScheduleToken shedule)
                {
                    Schedules.Add(new ValbeBexWeekScheduleCore(shedule));
                }
            }
        }

        [XmlAttribute("Id")]
        public long Id { get; set; }

        [XmlAttribute("Name")]
        public string Name { get; set; }

        [XmlAttribute("Category")]
        public WeekScheduleCategory Category { get; set; }

        public List<WeekScheduleBase> Schedules { get; set; }

        /// <summary>
        /// Exposes the same list through the interface, so it reflects later edits to Schedules.
        /// </summary>
        public IEnumerable<IWeekSchedule> WeekSchedules => Schedules;

        /// <summary>
        /// IsAlways and IsNever come only from Category; Contains consults Schedules alone and does
        /// not look at Category.
        /// </summary>
        public bool IsAlways => Category == WeekScheduleCategory.Always;

        public bool IsNever => Category == WeekScheduleCategory.Never;

        public T GetWeekSchedule<T>() where T : IWeekSchedule
        {
            // Returns the first child of type T, or default(T) when there is none; for example
            // GetWeekSchedule<ValbeBexWeekScheduleCore>() picks the first ValbeBex entry.
            return WeekSchedules.Where(s => s is T).Select(s => (T)s).FirstOrDefault();
        }

        public bool Contains(DateTime time)
        {
            foreach (var schedule in Schedules)
            {
                if (schedule.Contains(time))
                {
                    return true;
                }
            }
            // An empty Schedules list reaches here and yields false.
            return false;
        }

        public bool Equals(CompositeWeekScheduleCore other)
        {
            // Name and Category are left out of the comparison, and order matters: [A, B] and [B,
            // A] differ.
            if (Id != other.Id || Schedules.Count != other.Schedules.Count)
            {
                return false;
            }
            for (var index = 0; index < Schedules.Count; index++)
            {
                if (!Schedules[index].Equals(other.Schedules[index]))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
