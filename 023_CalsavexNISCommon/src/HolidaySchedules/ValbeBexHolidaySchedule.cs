/*
 * Keeps holiday dates as month-day values and flattens them into a fixed int array.
 */
using System;
using System.Collections.Generic;
using Seldelor.Utilities.Date;
using Calsavex.NIS.Common.Essential;
namespace Calsavex.NIS.Common.HolidaySchedules
{
	[Serializable]
	public class ValbeBexHolidaySchedule : IValbeBexHolidayScheduleToken, IHolidaySchedule
	{
		public ValbeBexHolidaySchedule()
		{
			MonthDays = new List<MonthDay>();
		}

		public ValbeBexHolidaySchedule(IValbeBexHolidayScheduleToken holidaySchedule)
		{
			// Copies the token's dates into a new list, so later list changes on either side stay
			// apart.
			MonthDays = new List<MonthDay>(holidaySchedule.Dates);
		}

		/// <summary>
		///     Inherited from IValbeBexHolidayScheduleToken
		/// </summary>
		public List<MonthDay> MonthDays { get; set; }

		public IEnumerable<MonthDay> Dates => MonthDays;

		/// <summary>
		///     Artificial method for conversion to int array.
		/// </summary>
		public int[] ConvertToArray()
		{
			// 64 slots fit 32 month, day pairs; 25 Dec then 1 Jan gives 12, 25, 1, 1, then zeros.
			var result = new int[64];

			var i = 0;
			foreach (var monthDay in Dates)
			{
				result[i] = monthDay.Month;
				i++;
				result[i] = monthDay.Day;
				i++;
			}

			return result;
		}
	}
}
