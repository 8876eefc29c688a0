using System;
using Seldelor.Utilities.Date;
using Calsavex.NIS.Common.Essential;
using Calsavex.NIS.Common.Entities;
namespace Calsavex.NIS.Common.WeekSchedules
{
	[Serializable]
	public class ValbeBexWeekSchedule : IValbeBexWeekScheduleToken, IWeekSchedule
	{
		public ValbeBexWeekSchedule()
		{
			// Three spans per day are allocated; the array size in ConvertToArray depends on this.
			WeekSpan = new WeekSpan<HourMinuteSpan>(3);
		}

		public ValbeBexWeekSchedule(IValbeBexWeekScheduleToken schedule)
		{
			WeekSpan = schedule.WeekSpan;
		}

		/// <summary>
		///     Inherited from IValbeBexWeekScheduleToken
		/// </summary>
		public WeekSpan<HourMinuteSpan> WeekSpan { get; set; }

		/// <summary>
		///     Artificial method for conversion to int array.
		/// </summary>
		public int[] ConvertToArray()
		{
			var result = new int[84];

			var i = 0;
			foreach (var daySpan in WeekSpan.Spans)
			{
				foreach (var span in daySpan.Spans)
				{
					result[i] = span.From.Hour;
					i++;
					result[i] = span.From.Minute;
					i++;
					result[i] = span.To.Hour;
					i++;
					result[i] = span.To.Minute;
					i++;
				}
			}

			return result;
		}


		/// <summary>
		///     Checks if the given time is within the schedule.
		/// </summary>
		public bool Contains(DateTime time)
		{
			// The time of day becomes a zero-length span, so a match means it lies inside some
			// span of its own weekday (index 0 is Monday, DayOfWeek counts from Sunday).
			var hourMinutes = new HourMinuteSpan(new HourMinute(time), new HourMinute(time));
			foreach (var hourMinute in WeekSpan.Spans[((int)time.DayOfWeek + 6) % 7].Spans)
			{
				if (hourMinute.Contains(hourMinutes)) return true;
			}

			return false;
		}
	}
}
