using System;
using System.Collections.Generic;
using System.Linq;
namespace Calsavex.NIS.Common.WeekSchedules
{
	/// <summary>
	/// Groups several week schedules; a time matches if any one of them matches.
	/// </summary>
	[Serializable]
	public class CompositeWeekSchedule : ICompositeWeekSchedule
	{
		public long Id { get; set; }

		public string Name { get; set; }

		public WeekScheduleCategory Category { get; set; }

		/// <summary>
		/// Category flags are not used by Contains; callers must check them separately.
		/// </summary>
		public bool IsAlways => Category == WeekScheduleCategory.Always;

		public bool IsNever => Category == WeekScheduleCategory.Never;

		public List<IWeekSchedule> Schedules { get; set; }

		public IEnumerable<IWeekSchedule> WeekSchedules => Schedules;

		/// <summary>
		/// A new composite starts with one empty ValbeBex schedule, so GetWeekSchedule for that
		/// type returns an instance rather than the default.
		/// </summary>
		public CompositeWeekSchedule()
		{
			Schedules = new List<IWeekSchedule>();
			Schedules.Add(new ValbeBexWeekSchedule());
		}

		public CompositeWeekSchedule(ICompositeWeekSchedule composite)
		{
			Id = composite.Id;
			Name = composite.Name;
			Category = composite.Category;
			Schedules = new List<IWeekSchedule>();
			// Only ValbeBex schedules are copied; any other kind in the source is dropped. The
			// copy shares the source WeekSpan object.
			foreach (IWeekSchedule weekSchedule in composite.WeekSchedules)
			{
				if (weekSchedule is IValbeBexWeekScheduleToken)
				{
					Schedules.Add(new ValbeBexWeekSchedule((IValbeBexWeekScheduleToken)weekSchedule));
				}
			}
		}

		/// <summary>
		/// Returns the first schedule of type T, or the default of T (null for reference types) if
		/// none exists.
		/// </summary>
		public T GetWeekSchedule<T>() where T : IWeekSchedule
		{
			return Schedules.Where((weekSchedule) => weekSchedule is T).Select((weekSchedule) => (T)weekSchedule).FirstOrDefault();
		}

		/// <summary>
		/// Returns false for an empty list.
		/// </summary>
		public bool Contains(DateTime time)
		{
			foreach (IWeekSchedule schedule in Schedules)
			{
				if (schedule.Contains(time)) return true;
			}
			return false;
		}
	}
}
