/*
 * Turns a list of schedules into checkable entries for a trigger condition and back into condition
 * tokens. Each Schedule gets a ScheduleAdapter holding a checked flag. Initialize checks the
 * adapter for a stored condition's schedule id. GetConditions turns the checked schedules back
 * into ScheduleCondition tokens joined by the operator selected in the base class.
 */
namespace Calsavex.NIS.Client.ActionTriggers
{
    #region NameSpaces
    using System.Collections.Generic;
    using System.Linq;

    using Calsavex.NIS.Common;

    #endregion

    internal class ScheduleConditionViewModel : ConditionViewModelBase
    {
        #region Constructors

        public ScheduleConditionViewModel(List<Schedule> schedules)
        {
            // One adapter per schedule, in input order, and that order decides token order in
            // GetConditions; a null list throws when CreateScheduleAdapters reads its Count.
            ScheduleAdapters = CreateScheduleAdapters(schedules);
        }

        #endregion

        #region Public Properties

        public List<ScheduleAdapter> ScheduleAdapters
        {
            get;
            private set;
        }

        public bool HasSchedules
        {
            get
            {
                // True only while the base class's selected trigger is the Schedule trigger type.
                return SelectedTrigger != null && SelectedTrigger.Item1 == TriggerType.Schedule;
            }
        }

        #endregion

        #region Public Methods

        public override List<ConditionToken> GetConditions()
        {
            List<ConditionToken> conditions = new List<ConditionToken>();
            // Output order follows ScheduleAdapters, not the order in which entries were checked.
            List<Schedule> schedules = ScheduleAdapters.Where(adapter => adapter.IsChecked).Select(adapter => adapter.Schedule).ToList();
            for (int i = 0; i < schedules.Count; i++)
            {
                ScheduleCondition scheduleCondition = new ScheduleCondition(schedules[i].Id);
                conditions.Add(scheduleCondition);
                // The operator goes only between schedules, never after the last: checked ids 4
                // and 9 with operator X give [Schedule 4, X, Schedule 9], and a single checked
                // schedule gives just its condition.
                if (i < schedules.Count - 1)
                {
                    if (SelectedOperator != null)
                    {
                        conditions.Add(SelectedOperator.Item1);
                    }
                }
            }

            return conditions;
        }

        public void Initialize(ScheduleCondition scheduleCondition)
        {
            // Each call checks one more entry and never unchecks any, so calling it once per
            // stored ScheduleCondition rebuilds a whole selection.
            CheckScheduleAdapter(scheduleCondition.ScheduleId);
        }

        #endregion

        #region Private Methods

        private static List<ScheduleAdapter> CreateScheduleAdapters(List<Schedule> schedules)
        {
            List<ScheduleAdapter> scheduleAdapters = new List<ScheduleAdapter>(schedules.Count);
            foreach (Schedule schedule in schedules)
            {
                scheduleAdapters.Add(new ScheduleAdapter(schedule));
            }

            return scheduleAdapters;
        }

        private void CheckScheduleAdapter(long scheduleId)
        {
            foreach (ScheduleAdapter scheduleAdapter in ScheduleAdapters)
            {
                // Stops at the first schedule with this id; an id that matches no schedule leaves
                // every entry unchanged.
                if (scheduleAdapter.Schedule.Id == scheduleId)
                {
                    scheduleAdapter.IsChecked = true;
                    return;
                }
            }
        }

        #endregion
    }
}
