/*
 * Presents the stored composite week schedules for editing and writes them back as a whole.
 * WeekSchedulesViewModel loads CompositeWeekScheduleViewModel items from _torlaren on a worker
 * thread, then attaches a change handler and a unique-name rule to each; items created by Add get
 * the same wiring themselves. The handler keeps _selectedSchedules in step with each item's
 * IsSelected flag and revalidates other names on a rename. Save pushes day-span edits from
 * DaySpanItem through DaySpanCollection and ValbeBexWeekScheduleViewModel into the model objects
 * before handing all composites to TrySet. Unload and Remove detach handler and rules before
 * dropping items.
 */
using Seldelor.Utilities.Date;
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Client.ViewModels;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.Repositories;
using Calsavex.NIS.Common.WeekSchedules;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Translation;
using Seldelor.Utilities.Bindable;

namespace Calsavex.NIS.Client.WeekSchedules
{
    internal class WeekSchedulesViewModel : ViewModelBase
    {
        ObservableCollection<CompositeWeekScheduleViewModel> _schedules;
        CompositeWeekScheduleViewModel _selectedSchedule;
        /// <summary>
        /// Holds every item whose IsSelected is true, in the order it was selected;
        /// SelectedSchedule mirrors it only when it holds exactly one entry.
        /// </summary>
        List<CompositeWeekScheduleViewModel> _selectedSchedules;

        ITorlaren _torlaren;

        public WeekSchedulesViewModel(ITorlaren torlaren)
        {
            _torlaren = torlaren;
            // Starts empty so bindings and Unload have a collection before LoadAsync replaces it.
            Schedules = new ObservableCollection<CompositeWeekScheduleViewModel>();
            _selectedSchedules = new List<CompositeWeekScheduleViewModel>();

            AddCommand = new RelayCommand(Add);
            // Remove and Save have enable conditions, so the code raises RaiseCanExecuteChanged
            // whenever the selection or validation state changes.
            RemoveCommand = new RelayCommand(Remove, CanRemove);
            SaveCommand = new RelayCommand(Save, CanSave);
            CancelCommand = new RelayCommand(Cancel);
        }

        public ObservableCollection<CompositeWeekScheduleViewModel> Schedules
        {
            get => _schedules;
            private set => SetProperty(ref _schedules, value);
        }

        public CompositeWeekScheduleViewModel SelectedSchedule
        {
            get => _selectedSchedule;
            set => SetProperty(ref _selectedSchedule, value);
        }

        public RelayCommand AddCommand { get; private set; }

        public RelayCommand RemoveCommand { get; private set; }

        public RelayCommand CancelCommand { get; private set; }

        public RelayCommand SaveCommand { get; private set; }

        public async Task LoadAsync()
        {
            // Reads from the repository off the UI thread; the collection is replaced only after
            // the await completes.
            var schedules = await Task.Run(() => CreateSchedules());
            Schedules = new ObservableCollection<CompositeWeekScheduleViewModel>(schedules);
            // Must follow the replacement, because Subscribe wires only the items in the current
            // Schedules collection.
            Subscribe();
        }

        public void Unload()
        {
            // Detaches before clearing, because once Schedules is empty Unsubscribe could no
            // longer reach the items.
            Unsubscribe();
            _selectedSchedules.Clear();
            SelectedSchedule = null;
            Schedules.Clear();
        }

        private List<CompositeWeekScheduleViewModel> CreateSchedules()
        {
            var schedules = _torlaren.WeekSchedules.GetAll();
            // A null result yields an empty list rather than an exception.
            if (schedules == null)
            {
                return new List<CompositeWeekScheduleViewModel>();
            }

            var items = new List<CompositeWeekScheduleViewModel>();
            foreach (var composite in schedules)
            {
                var viewModel = new CompositeWeekScheduleViewModel(composite);
                items.Add(viewModel);
            }

            return items;
        }

        private void OnAccessScheduleChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender is CompositeWeekScheduleViewModel schedule)
            {
                if (e.PropertyName == nameof(CompositeWeekScheduleViewModel.IsSelected))
                {
                    if (schedule.IsSelected)
                    {
                        _selectedSchedules.Add(schedule);
                    }
                    else
                    {
                        _selectedSchedules.Remove(schedule);
                    }

                    // Example: selecting A then B leaves two entries, so SelectedSchedule becomes
                    // null; deselecting B leaves one and restores A.
                    if (_selectedSchedules.Count == 1)
                    {
                        SelectedSchedule = _selectedSchedules[0];
                    }
                    else
                    {
                        SelectedSchedule = null;
                    }

                    // The selection changed, so the Remove button must query CanRemove again.
                    RemoveCommand.RaiseCanExecuteChanged();
                    return;
                }

                if (e.PropertyName == nameof(CompositeWeekScheduleViewModel.Name))
                {
                    // A rename can create or resolve a duplicate with any other item, so each of
                    // the others rechecks its own name.
                    foreach (var s in Schedules)
                    {
                        if (s != schedule)
                        {
                            // May failed validation, so validate...
                            s.Validate(nameof(CompositeWeekScheduleViewModel.Name));
                        }
                    }
                }
            }
        }

        private void Save(object parameter)
        {
            // Edited day spans reach the model only through ApplyChanges, so this loop must
            // precede collecting the composites.
            foreach (var schedule in Schedules)
            {
                schedule.ApplyChanges();
            }

            var schedules = Schedules.Select(s => s.Composite).ToList();
            // All composites are sent together; on failure the edits stay in the view models and a
            // translated message is shown.
            if (!_torlaren.WeekSchedules.TrySet(schedules))
            {
                System.Windows.MessageBox.Show(dictionary.Instance["Operation failed."]);
            }
        }

        private bool CanSave(object parameter)
        {
            // Returns true for an empty collection; any item with validation errors disables Save.
            foreach (var schedule in Schedules)
            {
                if (schedule.HasErrors)
                {
                    return false;
                }
            }
            return true;
        }

        private void Cancel(object parameter)
        {
            // Only detaches handlers and rules; the items stay in Schedules.
            Unsubscribe();
        }

        private void Add(object parameter)
        {
            // Example: id 5 gives a name made of the translated AccessSchedule text followed by 5.
            var id = _torlaren.IdProvider.CreateId();
            var composite = new CompositeWeekSchedule()
            {
                Id = id,
                Name = dictionary.Instance["AccessSchedule"] + id.ToString()
            };
            var viewModel = new CompositeWeekScheduleViewModel(composite);
            // Wired here because Subscribe only runs at load time; the rule checks this item's
            // name against the other items.
            viewModel.PropertyChanged += OnAccessScheduleChanged;
            viewModel.AddRule(nameof(CompositeWeekScheduleViewModel.Name), () => ValidateScheduleName(viewModel));
            // Runs before the item is in Schedules, but the rule skips the item itself, so the
            // check sees the same other items either way.
            var validation = viewModel.Validate(nameof(Add));

            Schedules.Add(viewModel);
            if (!validation.IsValid)
            {
                // If vaildation faild (at this case this is because the name is not unique)
                // invalidate 'Save'
                SaveCommand.RaiseCanExecuteChanged();
            }
        }

        private bool CanRemove(object parameter)
        {
            // Nothing selected, or any fixed item among the selection, disables Remove.
            if (_selectedSchedules.Count > 0)
            {
                return !_selectedSchedules.Exists(viewModel => viewModel.IsFixed);
            }

            return false;
        }

        private void Remove(object parameter)
        {
            bool editorErrors = false;
            // Walks backwards so RemoveAt(i) never shifts an index still to be visited.
            for (int i = _selectedSchedules.Count - 1; i >= 0; i--)
            {
                var s = _selectedSchedules[i];
                // Records whether any removed item was invalid, since its duplicate partner may
                // now be valid.
                editorErrors = editorErrors || s.HasErrors;

                // Detached before removal so the dropped item no longer calls back into this view
                // model or its rule.
                s.PropertyChanged -= OnAccessScheduleChanged;
                s.RemoveRules();
                Schedules.Remove(s);
                _selectedSchedules.RemoveAt(i);
            }

            // The selection is now empty, so no single schedule is selected.
            SelectedSchedule = null;
            RemoveCommand.RaiseCanExecuteChanged();

            if (editorErrors)
            {
                foreach (var s in Schedules)
                {
                    // May failed validation, so validate...
                    s.Validate(nameof(CompositeWeekScheduleViewModel.Name));
                }

                // High chance that we need to realidate the name from other access schedules
                // so invalidate...
                SaveCommand.RaiseCanExecuteChanged();
            }
        }

        private RuleResult ValidateScheduleName(CompositeWeekScheduleViewModel schedule)
        {
            // Compares displayed names, so always and never composites compare by their translated
            // text; example: two items named A both report Name must be unique.
            var duplicate = Schedules.Where(s => s != schedule && s.Name == schedule.Name).FirstOrDefault();
            if (duplicate == null)
            {
                return RuleResult.Valid;
            }

            return new RuleResult("Name must be unique");
        }

        private void Subscribe()
        {
            foreach (var schedule in Schedules)
            {
                schedule.PropertyChanged += OnAccessScheduleChanged;
                // The closure captures each schedule, so its rule checks that item's own name.
                schedule.AddRule(nameof(schedule.Name), () => ValidateScheduleName(schedule));
            }
        }

        private void Unsubscribe()
        {
            foreach (var schedule in Schedules)
            {
                schedule.PropertyChanged -= OnAccessScheduleChanged;
                schedule.RemoveRules();
            }
        }
    }


    /// <summary>
    /// Wraps one ValbeBexWeekSchedule as seven day collections, index 0 for Monday through 6 for
    /// Sunday.
    /// </summary>
    internal class ValbeBexWeekScheduleViewModel : ViewModelBase
    {
        HourMinuteSpan _value;
        bool _isSelected;

        public ValbeBexWeekScheduleViewModel(ValbeBexWeekSchedule schedule, bool isFixed)
        {
            Schedule = schedule;

            Spans = new List<DaySpanCollection>(7);
            for (int i = 0; i < 7; i++)
            {
                Spans.Add(new DaySpanCollection(i, schedule.WeekSpan[i]));
            }
        }

        public bool IsFixed { get; private set; }

        public ValbeBexWeekSchedule Schedule { get; private set; }

        public List<DaySpanCollection> Spans { get; private set; }

        /// <summary>
        /// A constant name, not taken from the schedule.
        /// </summary>
        public string Name => "KDH";

        public void ApplyChanges()
        {
            // Writes each day's edited items back into the schedule's day spans.
            foreach (var item in Spans)
            {
                item.ApplyChanges();
            }
        }

        public WeekSpan<HourMinuteSpan> WeekSpan
        {
            get => Schedule.WeekSpan;
        }

        /// <summary>
        /// dummy - per ComboBox Binding
        /// </summary>
        public HourMinuteSpan Value
        {
            get => _value;
            // Plain setter with no change notification.
            set => _value = value;
        }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }
    }

    /// <summary>
    /// Holds one day's spans as editable items and writes them back on ApplyChanges.
    /// </summary>
    internal class DaySpanCollection
    {
        public DaySpanCollection(int day, DaySpans<HourMinuteSpan> spans)
        {
            // A day outside 0 to 6 leaves Name null.
            switch (day)
            {
                case 0:
                    Name = Texts.Monday;
                    break;
                case 1:
                    Name = Texts.Tuesday;
                    break;
                case 2:
                    Name = Texts.Wednesday;
                    break;
                case 3:
                    Name = Texts.Thursday;
                    break;
                case 4:
                    Name = Texts.Friday;
                    break;
                case 5:
                    Name = Texts.Saturday;
                    break;
                case 6:
                    Name = Texts.Sunday;
                    break;
            }

            // Items has one entry per span, in the same order, which ApplyChanges relies on when
            // writing back by index.
            Items = spans.Spans.Select(s => new DaySpanItem(s)).ToList();
            Spans = spans;
        }

        public string Name { get; private set; }

        public List<DaySpanItem> Items { get; private set; }

        DaySpans<HourMinuteSpan> Spans { get; set; }

        public void ApplyChanges()
        {
            for (int i = 0; i < Items.Count; i++)
            {
                // Writes through the DaySpans value stored at construction.
                Spans[i] = Items[i].Span;
            }
        }
    }

    /// <summary>
    /// One editable span, with bounds that are the same for every item.
    /// </summary>
    internal class DaySpanItem
    {
        public DaySpanItem(HourMinuteSpan span)
        {
            Span = span;
        }

        public HourMinuteSpan Span { get; set; }

        public HourMinute Minimum => HourMinute.Minimum;

        public HourMinute Maximum => HourMinute.Maximum;
    }


    /// <summary>
    /// Wraps a CompositeWeekSchedule for the list, adding selection state, name validation and view
    /// models for its ValbeBexWeekSchedule parts.
    /// </summary>
    internal class CompositeWeekScheduleViewModel : ValidatableViewModelBase
    {
        bool _isSelected;

        public CompositeWeekScheduleViewModel(CompositeWeekSchedule composite)
            : base(null)
        {
            Composite = composite;

            // Note: We go through the IWeekSchedules to get the right ViewModel
            WeekSchedules = new List<ViewModelBase>();
            // Only ValbeBexWeekSchedule entries get a view model. Other kinds are skipped.
            foreach (var schedule in Composite.Schedules)
            {
                if (schedule is ValbeBexWeekSchedule)
                {
                    WeekSchedules.Add(new ValbeBexWeekScheduleViewModel((ValbeBexWeekSchedule)schedule, IsFixed));
                }
            }

            // Null when the composite has no ValbeBexWeekSchedule.
            SelectedSchedule = WeekSchedules.FirstOrDefault();
        }

        public CompositeWeekSchedule Composite { get; private set; }

        public List<ViewModelBase> WeekSchedules { get; private set; }

        public ViewModelBase SelectedSchedule { get; set; }

        /// <summary>
        /// Every category other than Mutable counts as fixed: it cannot be renamed or removed.
        /// </summary>
        public bool IsFixed => Composite.Category != WeekScheduleCategory.Mutable;

        public string Name
        {
            get
            {
                // Always and never composites show a translated label instead of the stored name.
                if (Composite.IsAlways)
                {
                    return dictionary.Instance["always"];
                }

                if (Composite.IsNever)
                {
                    return dictionary.Instance["never"];
                }

                return Composite.Name;
            }
            set
            {
                // Fixed composites and unchanged values are ignored; otherwise the model name
                // changes, is validated, then announced, which lets WeekSchedulesViewModel
                // revalidate the other items.
                if (!IsFixed && Composite.Name != value)
                {
                    Composite.Name = value;
                    Validate(nameof(Name));
                    OnPropertyChanged();
                }
            }
        }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        public void ApplyChanges()
        {
            // Only ValbeBexWeekScheduleViewModel entries carry edits, and the constructor adds no
            // other kind.
            foreach (var schedule in WeekSchedules)
            {
                if (schedule is ValbeBexWeekScheduleViewModel)
                {
                    ((ValbeBexWeekScheduleViewModel)schedule).ApplyChanges();
                }
            }
        }
    }
}
