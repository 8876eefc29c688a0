/*
 * ValbeBex form of a week schedule: a WeekSpan of hour-minute ranges per day, tested against times
 * and flattened into an integer array of ranges.
 */
using System;

using Seldelor.Utilities.Date;

using Calsavex.NIS.Common.WeekSchedules;


namespace Server.Core.WeekSchedules
{
    public class ValbeBexWeekScheduleCore : WeekScheduleBase, IValbeBexWeekScheduleToken
    {
        public ValbeBexWeekScheduleCore()
        {
            WeekSpan = new WeekSpan<HourMinuteSpan>(3);
        }

        public ValbeBexWeekScheduleCore(IValbeBexWeekScheduleToken schedule)
        {
            WeekSpan = schedule.WeekSpan;
        }

        public WeekSpan<HourMinuteSpan> WeekSpan { get; set; }

        public int[] ConvertToArray()
        {
            // 84 slots hold 21 ranges of four values each (from hour, from minute, to hour, to
            // minute); unused slots stay 0, and a 22nd range would throw IndexOutOfRangeException.
            int[] buffer = new int[84];
            int cnt = 0;

            foreach (var day in WeekSpan.Spans)
            {
                foreach (var range in day.Spans)
                {
                    // For example 08:30–17:15 as the first range writes 8, 30, 17, 15 into slots 0
                    // to 3.
                    buffer[cnt] = range.From.Hour; cnt++;
                    buffer[cnt] = range.From.Minute; cnt++;
                    buffer[cnt] = range.To.Hour; cnt++;
                    buffer[cnt] = range.To.Minute; cnt++;
                }
            }

            return buffer;
        }
        
        public override bool Contains(DateTime time)
        {
            // The time is reduced to a zero-length span at its hour and minute and matched against
            // the spans of its own weekday (index 0 is Monday, DayOfWeek counts from Sunday).
            var target = new HourMinuteSpan(new HourMinute(time), new HourMinute(time));
            // Sunday (0) maps to index 6 and Saturday (6) to index 5.
            foreach (var span in WeekSpan.Spans[((int)time.DayOfWeek + 6) % 7].Spans)
            {
                if (span.Contains(target))
                {
                    return true;
                }
            }
            return false;
        }

        public override bool Equals(WeekScheduleBase other)
        {
            // A null or other-typed argument gives false; otherwise equality rests on
            // WeekSpan.Equals.
            return other is ValbeBexWeekScheduleCore o && WeekSpan.Equals(o.WeekSpan);
        }
    }
}
