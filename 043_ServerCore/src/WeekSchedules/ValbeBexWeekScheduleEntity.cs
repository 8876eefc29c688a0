using System;

using Seldelor.Utilities.Date;

using Calsavex.NIS.Common.WeekSchedules;


namespace Server.Core.WeekSchedules
{
    /// <summary>
    /// Entity counterpart of the ValbeBex schedule. The copy constructor does not copy anything
    /// from its argument.
    /// </summary>
    internal class ValbeBexWeekScheduleEntity : WeekScheduleEntityBase, IValbeBexWeekScheduleToken
    {
        public ValbeBexWeekScheduleEntity()
        {
        }

        public ValbeBexWeekScheduleEntity(IValbeBexWeekScheduleToken weekSchedule)
        {
        }

        public string Span { get; set; }


        public WeekSpan<HourMinuteSpan> WeekSpan
        {
            get { throw new NotImplementedException(); }
        }

        public int[] ConvertToArray()
        {
            throw new NotImplementedException();
        }
    }
}
