namespace ZENRIREN.Core.Entities
{
    /// <summary>
    /// The schedules a group uses on one reader; Nb is 0-based (reader 1 is 0).
    /// </summary>
    public class ReaderData
    {
        public int Nb { get; set; }

        public int WeekScheduleIndex { get; set; }

        public int HolidayScheduleIndex { get; set; }
    }
}
