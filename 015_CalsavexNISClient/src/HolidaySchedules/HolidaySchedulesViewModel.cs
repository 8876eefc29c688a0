/*
 * Manages the editable list of composite holiday schedules: it loads them from the ITorlaren
 * service, lets the user add and remove entries, and saves the whole list back with TrySet. Each
 * item's PropertyChanged feeds OnHolidayScheduleChanged, which runs name validation on Name
 * changes and mirrors the selected item's HasError into HasNoError. HasNoError is shared state
 * tracking whether the selected item is free of errors; SetEnabledItems copies it onto the other
 * items, so they are disabled while the selection is in error. Add, Save and Remove availability
 * is re-queried after selection or error changes.
 */
using System;
using Seldelor.Utilities.Bindable;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.HolidaySchedules;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Seldelor.Utilities.Date;

namespace Calsavex.NIS.Client.HolidaySchedules
{
    internal class HolidaySchedulesViewModel : ViewModelBase
    {
        /// <summary>
        /// Source of the stored schedules, generator of ids for new entries, and target of Save.
        /// </summary>
        private readonly ITorlaren _torlaren;
        private ObservableCollection<HolidayScheduleCompositeViewModel> _holidaySchedules;
        private HolidayScheduleCompositeViewModel _selectedHolidaySchedule;
        private bool _isSelected;
        private bool _hasNoError;

        /// <summary>
        /// Starts with an empty list and no selection, so HasNoError is true and Add and Save are
        /// allowed until LoadAsync fills the list.
        /// </summary>
        public HolidaySchedulesViewModel(ITorlaren torlaren)
        {
            _torlaren = torlaren;
            HolidaySchedules = new ObservableCollection<HolidayScheduleCompositeViewModel>();

            IsSelected = false;
            HasNoError = true;
            SetEnabledItems();

            AddCommand = new RelayCommand(Add, CanAdd);
            RemoveCommand = new RelayCommand(Remove, CanRemove);
            SaveCommand = new RelayCommand(Save, CanSave);

        }

        public ObservableCollection<HolidayScheduleCompositeViewModel> HolidaySchedules
        {
            get { return _holidaySchedules; }
            set { SetProperty(ref _holidaySchedules, value); }
        }

        public HolidayScheduleCompositeViewModel SelectedHolidaySchedule
        {
            get { return _selectedHolidaySchedule; }
            set
            {
                // Only a real change updates IsSelected and re-queries all three commands.
                if (SetProperty(ref _selectedHolidaySchedule, value))
                {
                    IsSelected = _selectedHolidaySchedule != null;
                    OnSelectedChanged();
                }
            }
        }
        /// <summary>
        /// The schedules are read and wrapped on a worker thread. Subscription and the collection
        /// swap happen after the await, and the whole collection is replaced rather than added to.
        /// </summary>
        public async Task LoadAsync()
        {
            List<HolidayScheduleCompositeViewModel> holidaySchedules = await Task.Run(CreateHolidaySchedules);

            foreach (HolidayScheduleCompositeViewModel item in holidaySchedules)
            {
                item.PropertyChanged += OnHolidayScheduleChanged;
            }

            HolidaySchedules = new ObservableCollection<HolidayScheduleCompositeViewModel>(holidaySchedules);
        }

        private List<HolidayScheduleCompositeViewModel> CreateHolidaySchedules()
        {
            var schedules = _torlaren.HolidaySchedules.GetAll();
            // A null result from GetAll is treated as having no schedules.
            if (schedules == null)
            {
                return new List<HolidayScheduleCompositeViewModel>();
            }
            return schedules.Select(s => new HolidayScheduleCompositeViewModel(s)).ToList();
        }

        private void OnSelectedChanged()
        {
            AddCommand.RaiseCanExecuteChanged();
            RemoveCommand.RaiseCanExecuteChanged();
            SaveCommand.RaiseCanExecuteChanged();
        }




        public RelayCommand AddCommand { get; private set; }
        public RelayCommand RemoveCommand { get; private set; }
        public RelayCommand SaveCommand { get; private set; }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so with nothing selected Add is allowed; otherwise the
        /// selection must have neither a data error nor a name error.
        /// </summary>
        private bool CanAdd(object parameter)
        {
            return !IsSelected || !SelectedHolidaySchedule.HasError && !SelectedHolidaySchedule.HasNameError;
        }

        /// <summary>
        /// The default name appends the new id to the translated word; for example, id 7 gives that
        /// word followed by 7. Selecting the new item re-queries the commands.
        /// </summary>
        private void Add(object parameter)
        {
            long id = _torlaren.IdProvider.CreateId();
            var vm = new HolidayScheduleCompositeViewModel(new CompositeHolidaySchedule
            {
                Id = id,
                Name = Translation.dictionary.Instance["Holiday"] + id.ToString()
            });

            vm.PropertyChanged += OnHolidayScheduleChanged;

            HolidaySchedules.Add(vm);
            SelectedHolidaySchedule = vm;
        }

        /// <summary>
        /// The empty composite, shown under the placeholder name, can never be removed.
        /// </summary>
        private bool CanRemove(object parameter)
        {
            return IsSelected && !SelectedHolidaySchedule.IsEmpty;
        }

        /// <summary>
        /// Resetting IsSelected and HasNoError here re-enables every remaining item through
        /// SetEnabledItems.
        /// </summary>
        private void Remove(object parameter)
        {
            HolidaySchedules.Remove(SelectedHolidaySchedule);
            IsSelected = false;
            HasNoError = true;
            SetEnabledItems();
        }

        /// <summary>
        /// Same rule as CanAdd: saving is blocked only while the selected item has an error.
        /// </summary>
        private bool CanSave(object parameter)
        {
            return IsSelected && !SelectedHolidaySchedule.HasError && !SelectedHolidaySchedule.HasNameError || !IsSelected;



        }

        /// <summary>
        /// Each composite applies its children's edits before the Composite objects are collected,
        /// so the list passed to TrySet carries them. A false result shows the translated failure
        /// message.
        /// </summary>
        private void Save(object parameter)
        {            
            foreach (var schedule in HolidaySchedules)
            {
                schedule.ApplyChanges();
            }
            var updated = HolidaySchedules.Select(s => s.Composite).ToList();
            if (!_torlaren.HolidaySchedules.TrySet(updated))
            {
                System.Windows.MessageBox.Show(Translation.dictionary.Instance["Operation failed."]);
            }
        }



        /// <summary>
        /// Clearing the selection also clears the error flag, because errors are tracked only for
        /// the selected item.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if(value==false)
                {
                    HasNoError = true;
                }
                SetProperty(ref _isSelected, value);
            }
        }



      

        /// <summary>
        /// Requires a selected item. A name error is flagged when any item's name is empty, or when
        /// another item (by Id) shares the selected item's name; the empty composite takes part
        /// under its placeholder text. HasNoError follows the name check only while the selection
        /// has no data error, so a data error is not hidden.
        /// </summary>
        public void ValidationName()
        {
            bool error = false;
             
            foreach (var schedule in HolidaySchedules)
            {
                if (schedule.Name == "" || (schedule.Composite.Id != SelectedHolidaySchedule.Composite.Id && schedule.Name==SelectedHolidaySchedule.Name)) 
                {
                    error = true;
                }
            }

            if(!SelectedHolidaySchedule.HasError)
            {
                HasNoError = !error;
            }
            
            SelectedHolidaySchedule.HasNameError = error;

            AddCommand.RaiseCanExecuteChanged();
            SaveCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Both branches read the current selection rather than the sender. A HasError change
        /// updates HasNoError unless a name error already holds it false. Every change from an item
        /// ends with SetEnabledItems.
        /// </summary>
        private void OnHolidayScheduleChanged(object sender, PropertyChangedEventArgs e)
        {
           if(sender is HolidayScheduleCompositeViewModel)
           {
               
                if (e.PropertyName == nameof(HolidayScheduleCompositeViewModel.Name))
                {
                    ValidationName();
                }

                if (e.PropertyName == nameof(HolidayScheduleCompositeViewModel.HasError))
                {
                    if(!SelectedHolidaySchedule.HasNameError)
                    {
                        HasNoError = !SelectedHolidaySchedule.HasError;
                    }
                    AddCommand.RaiseCanExecuteChanged();
                    SaveCommand.RaiseCanExecuteChanged();
                }
                SetEnabledItems();
            
            }
        }

        public bool HasNoError
        {
            get { return _hasNoError; }
            set { SetProperty(ref _hasNoError, value); }
        }


        /// <summary>
        /// Items other than the selection take HasNoError, so an error on the selected item
        /// disables the rest. The selected item, or every item when nothing is selected, is updated
        /// only when it has no name error; an item with a name error keeps its current IsEnabled.
        /// </summary>
        public void SetEnabledItems()
        {
            foreach (var schedule in HolidaySchedules)
            {
                if(SelectedHolidaySchedule !=null && schedule.Composite.Id != SelectedHolidaySchedule.Composite.Id)
                    schedule.IsEnabled = HasNoError;
                else if(!schedule.HasNameError)
                    schedule.IsEnabled = HasNoError;
            }
        }
       
    }
}
