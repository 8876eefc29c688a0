namespace Calsavex.NIS.Common.HolidaySchedules
{
    /// <summary>
    /// One holiday schedule of a composite; the kinds derive from it.
    /// </summary>
    public interface IHolidaySchedule
    {
    }
}
