/*
 * Backs the trigger configuration view. It loads triggers from MessagesSender into Items, tracks
 * which of them the user has selected, and exposes commands to add, remove, clone and save
 * triggers. The selection lives in selectedTriggers: SelectedTrigger reads or sets a single
 * selection and mirrors it into OSelectedTrigger, while SelectTriggers accepts a multi-selection
 * from the view. Each selection change re-evaluates the remove and clone commands. Adding,
 * removing, cloning or changing a trigger's type sets IsModified, and IsModified alone enables
 * Save. RefreshValidationError reports empty or duplicate names through ValidationError.
 */
using Seldelor.Utilities.Bindable;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using MessageBoxType = System.Windows.MessageBoxImage;
using Translation;
using Utilities.WPF;
using DorsaTor.Essential;

namespace Calsavex.NIS.Client.Controls
{
    public class ConfigTriggersViewModel : ViewModelWithValidation<Trigger>
    {
        // Переменные для хранения выбраных элементов списка
        private bool isTriggerSelected = false;
        private bool isPopUpVisible = false;
        /// <summary>
        /// Current selection. It is shared by the SelectedTrigger accessors, SelectTriggers, the
        /// command predicates and RemoveTrigger, so it must never be null after OnLoad.
        /// </summary>
        private List<Trigger> selectedTriggers;
        /// <summary>
        /// Lookup lists built once in OnLoad and exposed read-only through LRepeat, LDaysOfWeek and
        /// LDaysInMonth.
        /// </summary>
        private List<Trigger> _lRepeat;
        private List<string> _lDaysOfWeek;
        private List<string> _lDaysInMonth;

        // Команды View
        private RelayCommand<Selector> addTriggersCommand;
        private RelayCommand removeTriggersCommand;
        private RelayCommand<Selector> cloneTriggersCommand;
        private RelayCommand saveCommand;

        /// <summary>
        /// Конструктор
        /// </summary>
        public ConfigTriggersViewModel()
        {
            OnLoad();
        }

        /// <summary>
        /// Позволяет выделить триггер, если его пересить в качестве значения
        /// </summary>
        /// <param name="trigger">выделяемый триггер</param>
        public ConfigTriggersViewModel(Trigger trigger)
        {
            // The selection is matched by Id, so the selected object is the freshly loaded
            // instance, not the argument itself.
            OnLoad(trigger);
        }

        /// <summary>
        /// Загрузить триггер
        /// </summary>
        private void OnLoad(Trigger trigger = null)
        {
            // Items is replaced with the list returned by the server, not appended to.
            Items = MessagesSender.Instance.GetTriggers();
            // Created before any use of the SelectedTrigger setter, which clears this list.
            selectedTriggers = new List<Trigger>();


            _lRepeat = CreateRepeatList();
            _lDaysOfWeek = CreateDaysOfWeek();
            _lDaysInMonth = CreateDaysInMonth();

            // Also needed before the setter runs, because the setter clears and refills this
            // collection.
            OSelectedTrigger = new ObservableCollection<Trigger>();


            // Инициализизация команд View
            addTriggersCommand = new RelayCommand<Selector>(AddTrigger, null);
            // The commands must exist before SelectedTrigger is assigned below, because the setter
            // calls OnTriggerSelectionChanged, which raises CanExecuteChanged on the remove and
            // clone commands.
            removeTriggersCommand = new RelayCommand(RemoveTrigger, CanRemoveTrigger);
            cloneTriggersCommand = new RelayCommand<Selector>(CloneTrigger, CanCloneTrigger);
            saveCommand = new RelayCommand(Save, CanSave);

            if (trigger != null)
            {
                // Picks the loaded item whose Id matches the argument. If none matches, null is
                // assigned and the selection is cleared.
                this.SelectedTrigger = trigger == null ? Items.FirstOrDefault() : Items.FirstOrDefault(x => x.Id == trigger.Id);
            }
        }

        /// <summary>
        /// Наполняет список триггеров элементами
        /// </summary>
        private void LoadItem()
        {
            // Items are appended one by one through AddItem, so callers clear the list first, as
            // Refresh does.
            var triggers = MessagesSender.Instance.GetTriggers();

            foreach (var trigger in triggers)
            {
                AddItem(trigger);
            }
        }

        /// <summary>
        /// Обновить список триггеров из пользовательского интерфейса
        /// </summary>
        internal void Refresh(object setElement, DataGrid grid)
        {
            // Clearing the items and the selection before reloading keeps the selection from
            // pointing at items that are no longer in the list.
            RemoveAll();
            SelectedTrigger = null;

            LoadItem();
            // Validation runs again after reloading, because the set of names has changed.
            RefreshValidationError();

            if (setElement != null && setElement is Trigger)
            {
                // Precondition: the reloaded list must contain the trigger's Id, otherwise Last
                // throws InvalidOperationException. If several items share the Id, the last one is
                // chosen. Editing then starts in column 0 of that row.
                grid.SelectedItem = Items.Last(x => x.Id == ((Trigger)setElement).Id);
                grid.InSelectedRowStartEditingCell(0);
            }
        }

        #region Commands

        public ICommand AddTriggersCommand
        {
            get { return this.addTriggersCommand; }
        }

        public ICommand RemoveTriggersCommand
        {
            get { return this.removeTriggersCommand; }
        }

        public ICommand CloneTriggersCommand
        {
            get { return this.cloneTriggersCommand; }
        }

        public ICommand SaveCommand
        {
            get { return this.saveCommand; }
        }

        #endregion

        #region TriggerSelection

        /// <summary>
        /// Указывает, выбран ли ровно один триггер
        /// </summary>
        public bool IsOneTriggerSelected
        {
            get { return isTriggerSelected; }
            set { SetProperty(ref isTriggerSelected, value); }
        }

        public bool IsPopUpVisible
        {
            get
            {
                return isPopUpVisible;
            }
            set
            {
                this.SetProperty(ref isPopUpVisible, value);
            }
        }

        /// <summary>
        /// Флаг определяющий состояние редактирования
        /// </summary>
        public bool IsModified { get; set; }
        public void SelectTriggers(IList triggers)
        {
            // Cast throws InvalidCastException if any element is not a Trigger. OSelectedTrigger
            // is not updated here; only the SelectedTrigger setter updates it.
            this.selectedTriggers = triggers.Cast<Trigger>().ToList();
            if (selectedTriggers.Count == 1)
            {
                IsOneTriggerSelected = true;
            }
            else
            {
                IsOneTriggerSelected = false;
            }
            OnTriggerSelectionChanged();
        }

        public Trigger SelectedTrigger
        {
            get
            {
                // Returns null when nothing is selected and also when two or more triggers are
                // selected.
                Trigger result = null;
                if (IsOneTriggerSelected)
                {
                    result = selectedTriggers[0];
                }
                return result;
            }

            set
            {
                // Setting a value replaces the whole selection. After this, selectedTriggers and
                // OSelectedTrigger each hold either nothing or this one trigger.
                this.selectedTriggers.Clear();
                this.OSelectedTrigger.Clear();

                if (value != null)
                {
                    selectedTriggers.Add(value);
                    IsOneTriggerSelected = true;
                    this.OSelectedTrigger.Add(selectedTriggers[0]);

                }
                else
                {
                    IsOneTriggerSelected = false;
                }
                // The property change is raised first, then the remove and clone commands are
                // re-evaluated against the new selection.
                this.OnPropertyChanged("SelectedTrigger");
                OnTriggerSelectionChanged();
            }
        }

        #region Смена типа триггера
        /// <summary>
        /// Смена типа триггера (присваиваем SelectedTrigger) 
        /// </summary>
        public Trigger ChangeTrigger
        {
            get
            {
                return SelectedTrigger;
            }
            set
            {
                // Null and a value of the same runtime type as the selected trigger both leave the
                // trigger unchanged. Only a type switch, for example from Trigger to WeekTrigger,
                // creates a replacement.
                if (value != null)
                {
                    var itemBefore = value;
                    //проверяется что типы триггеров не равны
                    if (itemBefore.GetType() != SelectedTrigger.GetType())
                    {
                        // The new instance keeps the old Id and Name. This requires the target
                        // type to have a constructor taking those two arguments, otherwise
                        // Activator throws MissingMethodException. Other settings of the old
                        // trigger are not carried over.
                        var ch_type = (Trigger)Activator.CreateInstance(
                            itemBefore.GetType(),
                            SelectedTrigger.Id,
                            SelectedTrigger.Name);
                        //Поиск триггера который изменяется 
                        for (int i = 0; i < this.Items.Count; i++)
                        {
                            // Only the selected instance is replaced, even when other items share its Id.
                            if (ReferenceEquals(Items[i], SelectedTrigger))
                            {
                                Items[i] = ch_type;
                            }
                        }
                        // Raises a change notification named "Collection" so bindings on it
                        // refresh after the in-place replacement.
                        OnPropertyChanged("Collection");
                        // Selecting the new instance refreshes OSelectedTrigger and the command
                        // states.
                        SelectedTrigger = ch_type;
                        IsModified = true;
                    }
                }
            }
        }

        public ObservableCollection<Trigger> OSelectedTrigger { get; set; }
        #endregion
        #endregion

        #region AddTrigger

        /// <summary>
        /// Добавление триггера
        /// </summary>
        private void AddTrigger(Selector selector)
        {
            Trigger trigger = new Trigger(-1, dictionary.Instance["Trigger"]);
            // The suffix is whatever Id the constructor leaves on the new instance.
            trigger.Name += trigger.Id;
            AddItem(trigger);
            SelectedTrigger = trigger;
            IsModified = true;
        }

        #endregion

        #region RemoveTrigger

        /// <summary>
        /// Можно ли удалить выбранные триггеры
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        private bool CanRemoveTrigger(object parameter)
        {
            // Enabled for any non-empty selection, including multi-selection.
            return selectedTriggers.Count > 0;
        }

        /// <summary>
        /// Удаление триггера
        /// </summary>
        private void RemoveTrigger(object parameter)
        {
            // Builds the confirmation text. For a selection of A and B it becomes the translated
            // prompt, then ": ", a line break, and "A, B".
            StringBuilder builder = new StringBuilder();
            builder.Append(dictionary.Instance["Are you sure you want to delete element"]);
            builder.Append(": ");
            for (int i = 0; i < selectedTriggers.Count; i++)
            {
                if (i == 0)
                {
                    builder.Append("\n");
                }
                builder.Append(selectedTriggers[i].Name);
                if (i < selectedTriggers.Count - 1)
                {
                    builder.Append(", ");
                }
            }
            var elem = MessageWindow.Show(
                        builder.ToString(),
                        string.Empty,
                        System.Windows.MessageBoxButton.YesNo,
                        MessageBoxType.Exclamation);
            if (elem == System.Windows.MessageBoxResult.Yes)
            {
                // Iterating over a copy keeps the loop independent of any change to
                // selectedTriggers while items are removed.
                List<Trigger> delItems = new List<Trigger>(selectedTriggers);
                foreach (var itemToDelete in delItems)
                {
                    RemoveItem(itemToDelete);
                    IsModified = true;
                }
                delItems.Clear();
                delItems = null;
            }
        }

        #endregion

        #region CloneTrigger

        /// <summary>
        /// Можно ли дублировать выбранный триггер
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        private bool CanCloneTrigger(object parameter)
        {
            // CloneTrigger reads selectedTriggers[0], so cloning is allowed only with exactly one
            // trigger selected.
            return IsOneTriggerSelected;
        }

        /// <summary>
        /// Дублирование триггера триггера
        /// </summary>
        private void CloneTrigger(Selector selector)
        {
            Trigger clonedTrigger = Clone(selectedTriggers[0]);
            AddItem(clonedTrigger);
            SelectedTrigger = clonedTrigger;
            IsModified = true;
        }

        #endregion

        #region Save
        /// <summary>
        /// Можно ли сохранить изменения
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        private bool CanSave(object parameter)
        {
            // Save is enabled only after an edit has set IsModified.
            return IsModified;
        }

        /// <summary>
        /// Сохранить список триггеров
        /// </summary>
        private void Save(object parameter)
        {
            // The whole list is sent, not only the changed triggers.
            MessagesSender.Instance.SaveTriggers(this.Items);
        }

        #endregion

        #region Helper methods
        private Trigger Clone(Trigger trigger)
        {
            // A deep copy from Cloner, given a name not yet used in Items and a new Id from
            // Kernel, so the clone does not collide with its source.
            var newTrigger = Cloner.CloneObject(trigger);

            newTrigger.Name = Tools.GenereteUniqueName(
                    this.Items.Select(t => t.Name),
                    newTrigger.Name);
            newTrigger.Id = Kernel.GetNewId();
            return newTrigger;
        }

        private void OnTriggerSelectionChanged()
        {
            // The save command is not refreshed here because its predicate depends on IsModified,
            // not on the selection.
            removeTriggersCommand.RaiseCanExecuteChanged();
            cloneTriggersCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Обновляет статус ошибки триггера
        /// </summary>
        public override void RefreshValidationError()
        {
            string message = string.Empty;
            var names = this.Items.Select(x => x.Name);
            if (names.Any(x => string.IsNullOrWhiteSpace(x)))
            {

                // An empty or whitespace name sets the first message.
                message = dictionary.Instance["Name can not be empty"];
            }
            // A duplicate name overwrites any empty-name message. For the names "A", "A" and "",
            // only the duplicate message is kept; two empty names also count as duplicates.
            if (names.GroupBy(x => x).FirstOrDefault(x => x.Count() > 1) != null)
            {
                message = dictionary.Instance["There mustn't be two triggers with the same name"];
            }
            ValidationError = message;
        }
        #endregion

        //Список для выбора триггра
        private List<Trigger> CreateRepeatList()
        {
            // Holds one default instance of each trigger type, in this order. ChangeTrigger uses
            // only the runtime type of the value it receives.
            var repeat = new List<Trigger>() {
                new Trigger(),
                new WeekTrigger(),
                new DayInMonthTrigger(),
                new DayOfMonthTrigger(),
                new YearTrigger()
            };
            return repeat;
        }

        public List<Trigger> LRepeat
        {
            get
            {
                return this._lRepeat;
            }
        }

        //Список дней для WeekTrigger
        private List<string> CreateDaysOfWeek()
        {
            var daysOfWeek = new List<string>();
            var dayOfWeek = Enum.GetValues(typeof(DayOfWeek));
            // DayOfWeek values run from Sunday (0) to Saturday (6). The loop adds Monday through
            // Saturday and then Sunday last, giving seven translated names that start with Monday.
            for (int i = 1; i < dayOfWeek.Length; i++)
            {
                daysOfWeek.Add(dictionary.Instance[dayOfWeek.GetValue(i).ToString()]);
            }
            daysOfWeek.Add(dictionary.Instance[dayOfWeek.GetValue(0).ToString()]);
            return daysOfWeek;
        }

        public List<string> LDaysOfWeek
        {
            get
            {
                return this._lDaysOfWeek;
            }
        }

        //Список дней для DayInMonth
        private List<string> CreateDaysInMonth()
        {
            var daysInMonth = new List<string>();
            // Index 0 holds the translated "Last", and indices 1 to 31 hold the day numbers, so
            // for real days the list index equals the day number.
            daysInMonth.Add(dictionary.Instance["Last"]);
            for (int i = 1; i < 32; i++)
            {
                daysInMonth.Add(i.ToString());
            }
            return daysInMonth;
        }

        public List<string> LDaysInMonth
        {
            get
            {
                return _lDaysInMonth;
            }
        }

        //Год для годового триггера
        public DateTime RepeatYear
        {
            get
            {
                if (SelectedTrigger != null)
                {
                    return SelectedTrigger.StartDate;
                }
                else
                {
                    // With no single selection, the current time is shown instead.
                    return DateTime.Now;
                }
            }

            set
            {
                // Keeps the selected trigger's time of day. A picked day at 00:00 with a StartDate
                // at 14:30 becomes the picked day at 14:30. The setter also hides the popup.
                DateTime date = value.AddHours(SelectedTrigger.StartDate.Hour);
                this.SelectedTrigger.StartDate = date.AddMinutes(SelectedTrigger.StartDate.Minute);
                IsPopUpVisible = false;
                OnPropertyChanged("RepeatYear");
            }
        }
    }
}
