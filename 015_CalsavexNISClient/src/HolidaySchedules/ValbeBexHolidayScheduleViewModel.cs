/*
 * Edits a ValbeBexHolidaySchedule as a bindable list of ValbeBexDay rows, each labelled with the
 * translated word "Holiday" and a running number. Every row's PropertyChanged is routed to
 * ValidationDates, which marks the selected row when another row has the same day and month. While
 * that mark is set, the selection cannot move away and adding is disabled. Add and Remove are
 * RelayCommands that are requeried whenever the selection or the duplicate check changes. The
 * schedule itself is only rewritten from the rows when ApplyChanges is called.
 */
using Seldelor.Utilities.Date;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.HolidaySchedules; 
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Translation;
using System.Linq;
using Seldelor.Utilities.Bindable;

namespace Calsavex.NIS.Client.HolidaySchedules
{
    internal class ValbeBexHolidayScheduleViewModel : HolidayScheduleViewModelBase
    {
        public ValbeBexHolidayScheduleViewModel(ValbeBexHolidaySchedule holidaySchedule,bool isEmpty)
            : base(isEmpty)
        {
            // Starts as no duplicate; no check runs until some row's Day or Month changes.
            _dayMonthNoError = true;
            HolidaySchedule = holidaySchedule;

            Days = new ObservableCollection<ValbeBexDay>();
            // Labels count from 1, so a schedule with three month days gives the rows "Holiday 1"
            // to "Holiday 3" (with the translated word).
            for (int i = 0; i < HolidaySchedule.MonthDays.Count; i++)
            {
                var day = new ValbeBexDay(Translation.dictionary.Instance["Holiday"]  +" "+(i + 1).ToString(), HolidaySchedule.MonthDays[i]);
                day.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnValbeBexDayChanged);
                Days.Add(day);
            }
            
            AddCommandDay = new RelayCommand(Add, CanAdd);
            RemoveCommandDay = new RelayCommand(Remove, CanRemove);
        }

        private ValbeBexDay _selectedDay;
        public ValbeBexDay SelectedDay
        {
            get
            {
                return _selectedDay;
            }
            set
            {
                // While the current row holds a duplicate, the new value is refused and a change
                // notification is raised anyway, so the bound list returns to the current row;
                // commands are requeried in both cases.
                if (_selectedDay == null || _selectedDay.HasDateError != true)
                    SetProperty(ref _selectedDay, value);
                else
                    OnPropertyChanged("SelectedDay");
                
                OnSelectionChanged();
            }
        }

        /// <summary>
        /// Unlike the constructor, this uses the number as given, so callers pass the one-based
        /// position.
        /// </summary>
        private ValbeBexDay CreateDay(int ind,MonthDay day)
        {
            ValbeBexDay valbeBexDay = new ValbeBexDay(Translation.dictionary.Instance["Holiday"] + " " + (ind).ToString(), day);
            valbeBexDay.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnValbeBexDayChanged);
            return valbeBexDay;
        }

        public RelayCommand AddCommandDay { get; private set; }
        public RelayCommand RemoveCommandDay { get; private set; }

        private bool CanAdd(object parameter)
        {
            // With no selection, adding is always allowed; with one, the selected row must be free
            // of a duplicate and there must be fewer than 32 rows, so the cap only applies while a
            // row is selected.
            return this.SelectedDay == null || (this.SelectedDay != null && SelectedDay.HasDateError !=true && Days.Count < 32);
        }

        private void Add(object parameter)
        {
            // With three rows, the new row is "Holiday 4" over new MonthDay(1, 4); selecting it
            // also requeries both commands.
            var tempDay = CreateDay( Days.Count+1, new MonthDay(1, Days.Count + 1));
            Days.Add(tempDay); 
            SelectedDay = tempDay;

        }

        private bool CanRemove(object parameter)
        {
            return SelectedDay != null;
        }

        private void Remove(object parameter)
        {
            // The flag is cleared before removal so the SelectedDay setter accepts whatever
            // selection the bound list pushes once the row leaves Days. The other flags are reset
            // because the removed row was the one ValidationDates marks.
            SelectedDay.HasDateError = false;
            Days.Remove(SelectedDay); 
            HasError = false;
            DayMonthNoError = true;
        }

        private void OnSelectionChanged()
        {
            AddCommandDay.RaiseCanExecuteChanged();
            RemoveCommandDay.RaiseCanExecuteChanged();
        }

        private bool _hasError;
        public override bool HasError
        {
            get
            {
                return _hasError;
            }
            set
            {
                SetProperty(ref _hasError, value);
            }

        }

        /// <summary>
        /// Compares the selected row with every other row by Month and Day; for example, selected
        /// day 25 month 12 against another row with day 25 month 12 sets the flag. Only the
        /// selected row is flagged, and SelectedDay must not be null. Add is requeried because
        /// CanAdd reads the flag.
        /// </summary>
        public void ValidationDates()
        {
            bool doesExists = false;
            
            foreach (var day in Days)
            {
                if ((SelectedDay != day) &&  SelectedDay.Month==day.Month && SelectedDay.Day==day.Day)
                {
                    doesExists = true;
                }
            }
            
            SelectedDay.HasDateError = doesExists;
            DayMonthNoError = !doesExists;
            AddCommandDay.RaiseCanExecuteChanged();
        }

        private void OnValbeBexDayChanged(object sender, PropertyChangedEventArgs e)
        {
            // The check runs on SelectedDay, not on the sender, so it relies on the edited row
            // being the selected one.
            if (sender is ValbeBexDay)
            {

                if (e.PropertyName == "Day" || e.PropertyName == "Month")
                {
                    ValidationDates();
                }
            }
        }

        private bool _dayMonthNoError;
        public bool DayMonthNoError
        {
            get
            {
                return _dayMonthNoError;
            }
            set
            {
                SetProperty(ref _dayMonthNoError, value);
            }
        }

        /// <summary>
        /// A fixed string, the same for every instance.
        /// </summary>
        public override string Name
        {
            get
            {
                return "KDH";
            }
        }

        public ValbeBexHolidaySchedule HolidaySchedule { get; private set; }
        public ObservableCollection<ValbeBexDay> Days { get; private set; }
        
        public override void ApplyChanges()
        {
            // Rebuilds MonthDays from the rows' Date values in list order, so additions and
            // removals reach the schedule only here.
            HolidaySchedule.MonthDays.Clear();
            foreach (ValbeBexDay day in Days)
            {
                HolidaySchedule.MonthDays.Add(day.Date);
            }
        }
    }
}
