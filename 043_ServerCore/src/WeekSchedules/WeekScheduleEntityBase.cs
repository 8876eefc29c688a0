/*
 * Base for entity-side week schedules that adds a long Id; neither constructor sets it, so it
 * stays 0 until assigned.
 */
using System;

using Calsavex.NIS.Common.WeekSchedules;


namespace Server.Core.WeekSchedules
{
    internal class WeekScheduleEntityBase : IWeekSchedule
    {
        public WeekScheduleEntityBase()
        {
        }

        public WeekScheduleEntityBase(IWeekSchedule weekSchedule)
        {
        }


        public long Id { get; set; }

        public bool Contains(DateTime time)
        {
            throw new NotImplementedException();
        }
    }
}
