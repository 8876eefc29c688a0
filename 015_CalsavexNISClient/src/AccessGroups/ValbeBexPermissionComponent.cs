/*
 * Holds one access-group permission row: the wrapped named item, the week and holiday schedule
 * lists offered for choice, and the schedule picked from each. Only the two selections are written
 * through SetProperty. The lists and IsEditable are set once in the constructor and cannot be
 * changed from outside.
 */
using Calsavex.NIS.Client.Components;
using Calsavex.NIS.Common.Entities;
using Calsavex.NIS.Common.HolidaySchedules;
using Calsavex.NIS.Common.WeekSchedules;
using System.Collections.Generic;

namespace Calsavex.NIS.Client.AccessGroups
{
    internal class ValbeBexPermissionComponent : ComponentBase<INameable>
    {
        private CompositeWeekSchedule _selectedWeekSchedule;
        private CompositeHolidaySchedule _selectedHolidaySchedule;

        public ValbeBexPermissionComponent(
            INameable component,
            List<CompositeWeekSchedule> weekSchedules,
            CompositeWeekSchedule selectedWeekSchedule,
            List<CompositeHolidaySchedule> holidaySchedules,
            CompositeHolidaySchedule selectedHolidaySchedule,
            bool isEditable)
            : base(component)
        {
            WeekSchedules = weekSchedules;
            // The selections go through their property setters, so the same SetProperty path runs
            // during construction as for later changes.
            SelectedWeekSchedule = selectedWeekSchedule;
            HolidaySchedules = holidaySchedules;
            SelectedHolidaySchedule = selectedHolidaySchedule;
            IsEditable = isEditable;
        }

        public CompositeWeekSchedule SelectedWeekSchedule
        {
            get { return _selectedWeekSchedule; }
            set { SetProperty(ref _selectedWeekSchedule, value); }
        }
        public List<CompositeWeekSchedule> WeekSchedules { get; private set; }

        public CompositeHolidaySchedule SelectedHolidaySchedule
        {
            get { return _selectedHolidaySchedule; }
            set { SetProperty(ref _selectedHolidaySchedule, value); }
        }
        public List<CompositeHolidaySchedule> HolidaySchedules { get; private set; }

        /// <summary>
        /// Plain auto-property, unlike the SetProperty-backed IsLast in CheckableComponent.
        /// </summary>
        public bool IsLast { get; set; }

        public bool IsEditable { get; private set; }
    }
}
