using System;
using System.Collections.Generic;
using System.Linq;
namespace Calsavex.NIS.Common.HolidaySchedules
{
	/// <summary>
	/// Groups holiday schedules; IsEmpty is stored as given and not derived from the list.
	/// </summary>
	[Serializable]
	public class CompositeHolidaySchedule : ICompositeHolidaySchedule
	{
		public long Id { get; set; }

		public string Name { get; set; }

		public bool IsEmpty { get; set; }

		public List<IHolidaySchedule> Holidays { get; set; }

		public IEnumerable<IHolidaySchedule> HolidaySchedules => Holidays;

		/// <summary>
		/// A new composite starts with one empty ValbeBex holiday schedule.
		/// </summary>
		public CompositeHolidaySchedule()
		{
			Holidays = new List<IHolidaySchedule>
			{
				new ValbeBexHolidaySchedule()
			};
		}

		public CompositeHolidaySchedule(ICompositeHolidaySchedule scheduleComposite)
		{
			Id = scheduleComposite.Id;
			Name = scheduleComposite.Name;
			IsEmpty = scheduleComposite.IsEmpty;
			Holidays = new List<IHolidaySchedule>();
			// Only ValbeBex holiday schedules are copied, and each into a new date list; other
			// kinds are dropped.
			foreach (IHolidaySchedule holidaySchedule in scheduleComposite.HolidaySchedules)
			{
				if (holidaySchedule is IValbeBexHolidayScheduleToken)
				{
					Holidays.Add(new ValbeBexHolidaySchedule((IValbeBexHolidayScheduleToken)holidaySchedule));
				}
			}
		}

		/// <summary>
		/// Returns the first holiday schedule of type T, or the default of T if none exists.
		/// </summary>
		public T GetHolidaySchedule<T>() where T : IHolidaySchedule
		{
			return Holidays.Where((IHolidaySchedule s) =>
			{
				if (!(s is T))
				{
					return false;
				}
				return true;
			}).Select((IHolidaySchedule s) => (T)s).FirstOrDefault();
		}
	}
}
