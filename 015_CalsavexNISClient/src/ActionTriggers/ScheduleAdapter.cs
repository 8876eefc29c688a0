/*
 * Pairs a Schedule with a checked flag. Name is read from the wrapped Schedule on each access, so
 * it follows that object's current name, and the Schedule reference can only be replaced from
 * inside the class.
 */
namespace Calsavex.NIS.Client.ActionTriggers
{
    using Calsavex.NIS.Common;

    internal class ScheduleAdapter
    {
        #region Constructors

        public ScheduleAdapter(Schedule schedule)
        {
            Schedule = schedule;
        }
        #endregion

        #region Public Properties

        public string Name
        {
            get
            {
                return Schedule.Name;
            }
        }

        public Schedule Schedule
        {
            get;
            private set;
        }

        public bool IsChecked
        {
            get;
            set;
        }

        #endregion
    }
}
