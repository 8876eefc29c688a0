/*
 * Mirrors the core composite with an entity-shaped schedule collection: the copy constructor takes
 * Id, Name and Category from any ICompositeWeekSchedule and wraps children in
 * ValbeBexWeekScheduleEntity objects.
 */
using System;
using System.Collections.Generic;

using Calsavex.NIS.Common.WeekSchedules;


namespace Server.Core.WeekSchedules
{
    /// <summary>
    /// Entity-side composite. Only the ValbeBex entries of the source are copied; any other
    /// schedule types are dropped.
    /// </summary>
    internal class CompositeWeekScheduleEntity : ICompositeWeekSchedule
    {
        public CompositeWeekScheduleEntity()
        {
            // Starts with an empty List, so both the parameterless instance and the copy
            // constructor add to a non-null collection.
            Schedules = new List<WeekScheduleEntityBase>();
        }

        public CompositeWeekScheduleEntity(ICompositeWeekSchedule composite)
            : this()
        {
            Id = composite.Id;
            Name = composite.Name;
            Category = composite.Category;
            foreach (var weekSchedule in composite.WeekSchedules)
            {
                if (weekSchedule is IValbeBexWeekScheduleToken shedule)
                {
                    Schedules.Add(new ValbeBexWeekScheduleEntity(shedule));
                }
            }
        }

        public long Id { get; set; }

        public string Name { get; set; }

        public WeekScheduleCategory Category { get; set; }

        public virtual ICollection<WeekScheduleEntityBase> Schedules { get; set; }

        /// <summary>
        /// Returns the Schedules collection itself, so replacing or editing Schedules shows through
        /// this view.
        /// </summary>
        public IEnumerable<IWeekSchedule> WeekSchedules => Schedules;

        public T GetWeekSchedule<T>() where T : IWeekSchedule
        {
            throw new NotImplementedException();
        }

        public bool Contains(DateTime time)
        {
            throw new NotImplementedException();
        }
    }
}
