/*
 * Backs an editor for the list of schedules. It loads the schedules from MessagesSender into an
 * observable collection and lets the user add and remove entries through commands. On save it
 * sends the whole list to ConnectionTools. After each add or remove, Validate rechecks the names
 * and sets ValidationError, whose emptiness drives NoValidationError. Initialize must run before
 * SelectedSchedule is set, because that setter casts RemoveCommand and calls a method on it.
 */
using Seldelor.Utilities.Bindable;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Translation;

namespace Calsavex.NIS.Client
{
    class ConfigSchedulesViewModel : ViewModelBase
    {
        private string _error;

        public ConfigSchedulesViewModel()
        {
            var lsTemp = Utilities.StaticClasses.GenericStatic.EnsureList(MessagesSender.Instance.GetSchedules());
            ObservalableSchedule = new ObservableCollection<Schedule>(lsTemp);
            Initialize();
        }

        public void Refresh()
        {
            // The property has a plain private setter, so bindings learn of the replaced
            // collection only through the explicit OnPropertyChanged below.
            var lsTemp = Utilities.StaticClasses.GenericStatic.EnsureList(MessagesSender.Instance.GetSchedules());
            ObservalableSchedule = new ObservableCollection<Schedule>(lsTemp);
            OnPropertyChanged(nameof(ObservalableSchedule));
        }

        #region Public properties

        public ObservableCollection<Schedule> ObservalableSchedule { get; private set; }

        private Schedule selectedSchedule;
        public Schedule SelectedSchedule
        {
            get { return selectedSchedule; }
            set
            {
                // Only when the selection actually changes is the Remove command told to re-query
                // CanRemove, so its enabled state follows the selection.
                if (SetProperty(ref selectedSchedule, value))
                {
                    ((RelayCommand<Schedule>)RemoveCommand).RaiseCanExecuteChanged();
                }
            }
        }

        public bool NoValidationError => string.IsNullOrEmpty(ValidationError);
        public string ValidationError
        {
            get { return _error; }
            set
            {
                // NoValidationError is computed from ValidationError, so it must be announced
                // whenever the error text changes.
                if (SetProperty(ref _error,value))
                {
                    OnPropertyChanged(nameof(NoValidationError));
                }
            }
        }

        public ICommand AddCommand { get; private set; }
        public ICommand RemoveCommand { get; private set; }
        public ICommand SaveCommand { get; private set; }

        #endregion


        public void Validate()
        {
            // Two checks feed one message: any null or empty name, and any two distinct entries
            // with equal names, where two empty names also count as equal. For names "A", "A", ""
            // both checks hit, and the two translated messages are joined with ". ". Every pair is
            // compared, so the work grows with the square of the list length.
            var emptyNamedItem = ObservalableSchedule.Where(s => string.IsNullOrEmpty(s.Name)).FirstOrDefault();

            bool reapetedName = false;

            foreach (var item1 in ObservalableSchedule)
            {
                foreach (var item2 in ObservalableSchedule)
                {
                    // Skips comparing an entry with itself. Each duplicate pair is met twice,
                    // which does no harm because the flag is only ever set to true.
                    if (item1 != item2)
                    {
                        if (item1.Name == item2.Name)
                        {
                            reapetedName = true;
                        }
                    }
                }
            }

            if (reapetedName && emptyNamedItem != null)
            {
                ValidationError = dictionary.Instance["Name is reapeted"] + ". "
                   + dictionary.Instance["Name can not be empty"];
            }
            else if (emptyNamedItem != null)
            {
                ValidationError = dictionary.Instance["Name can not be empty"];
            }
            else if (reapetedName)
            {
                ValidationError = dictionary.Instance["Name is reapeted"];
            }
            else
            {
                ValidationError = string.Empty;
            }
        }
        #region Private methods

        private void Initialize()
        {
            AddCommand = new RelayCommand<Schedule>(Add, null);
            RemoveCommand = new RelayCommand<Schedule>(Remove, CanRemove);
            ((RelayCommand<Schedule>)RemoveCommand).RaiseCanExecuteChanged();
            SaveCommand = new RelayCommand<Schedule>(Save, null);
        }

        private void Add(Schedule schedule)
        {
            var newShedule = new ScheduleInterval(false);
            // The default name is a translated prefix followed by the new entry's Id. The entry is
            // then selected and validated, so a name clash shows at once.
            newShedule.Name = dictionary.Instance["TorlarenSchedule"] + newShedule.Id.ToString();
            ObservalableSchedule.Add(newShedule);
            SelectedSchedule = newShedule;
            Validate();
        }

        private bool CanRemove(Schedule schedule)
        {
            if (schedule == null )
                return false;

            return true;
        }

        private void Remove(Schedule schedule)
        {
            // Removal happens only after the user answers Yes. The list is then revalidated, since
            // a duplicate or empty name may have gone with the entry.
            if (MessageWindow.Show(dictionary.Instance["Are you sure you want to delete element"], "", System.Windows.MessageBoxButton.YesNo) == System.Windows.MessageBoxResult.Yes)
            {
                ObservalableSchedule.Remove(schedule);
                Validate();
            }
        }

        private void Save(Schedule schedule)
        {
            // The command parameter is ignored, and the whole current collection is sent as a new
            // List.
            ConnectionTools.SaveScheduleList(ObservalableSchedule.ToList());
        }

        #endregion Private methods
    }
}
