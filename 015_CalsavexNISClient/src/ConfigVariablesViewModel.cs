/*
 * Backs an editor for numeric variables: it fetches variables and device counters through
 * MessagesSender, wraps them in VariableAdapter and CounterAdapter collections, and exposes the
 * one selected variable's fields as bindable properties. Selection arrives through
 * VariablesSelectionChangedCmd, which stores the selected adapters, re-raises every dependent
 * property and shows the edit rows only when exactly one item is selected. Each edit calls
 * ChangeVersion, whose counter, together with the per-variable name errors, decides whether
 * SaveCommand can run; Save sends every wrapped variable back through MessagesSender. For
 * counter-bound variables the shown counter value is the device counter's value plus the LongValue
 * of a chosen correction variable. A placeholder counter entry is added when a variable's bound
 * counter is not among the successfully read counters.
 */
using Seldelor.Utilities.Bindable;
using Calsavex.NIS.Client.Variable;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Counters;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Translation;
using Utilities.StaticClasses;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Implements IDataErrorInfo so that bound editors read their validation text from the selected
    /// variable rather than from the view model.
    /// </summary>
    class ConfigVariablesViewModel : SimpleViewModelWithValidation, IDataErrorInfo
    {
        /// <summary>
        /// No object-level error is reported; all error text comes through the indexer below.
        /// </summary>
        public string Error
            =>
            null;

        /// <summary>
        /// Every column gets the same text: the selected variable's Error, or null when no variable
        /// or several variables are selected.
        /// </summary>
        public string this[string columnName]
            =>
            SelectedVariable?.Error;

        /// <summary>
        /// Upper bound used by Clone to cut generated names that grow too long.
        /// </summary>
        private const int MaxNameLength = 256;

        /// <summary>
        /// Loads the variable list and the per-device counter results from MessagesSender, then
        /// runs the shared initialization.
        /// </summary>
        public ConfigVariablesViewModel(System.Windows.Controls.UserControl window)
        {
            var variableList = GenericStatic.EnsureList(MessagesSender.Instance.GetVariables());
            var countersDeviceList = GenericStatic.EnsureList(MessagesSender.Instance.GetAllCountersDevice());
            Initilaize(variableList, countersDeviceList, window);
        }

        /// <summary>
        /// Rebuilds Variables, CorrectionVariables, VariableTypes and Counters as new collection
        /// instances from fresh data, so bound lists must be told about the replacement.
        /// </summary>
        public void Refresh()
        {
            var variableList = GenericStatic.EnsureList(MessagesSender.Instance.GetVariables());
            InitializeVariables(variableList);
            InitializeVariableTypes();

            var countersDeviceList = GenericStatic.EnsureList(MessagesSender.Instance.GetAllCountersDevice());
            InitializeCountersDevice(countersDeviceList);

            // Raised before the rows are hidden so that every bound field re-reads the current
            // selection state.
            RefreshAllElements();
            // Clears any name error left over from the previous data.
            Validate = null;
            OnPropertyChanged("Variables");
            OnPropertyChanged("CorrectionVariables");
            HideControls();
        }
        /// <summary>
        /// Builds the view model from lists the caller already holds, without calling
        /// MessagesSender.
        /// </summary>
        public ConfigVariablesViewModel(
            List<NumericVariableBase> variableList,
            IEnumerable<(DeviceCounters deviceCounters, CounterResult result)> countersDeviceList,
            System.Windows.Controls.UserControl window)
        {
            Initilaize(variableList, countersDeviceList, window);
        }

        private Tuple<VariableType, string> selectedType;
        /// <summary>
        /// The pair holds the VariableType and its translated label, taken from VariableTypes so
        /// that reference comparison with the selector's items works.
        /// </summary>
        public Tuple<VariableType, string> SelectedType
        {
            get => selectedType;
            set
            {
                if (selectedType != value)
                {
                    selectedType = value;
                    // Dereferences SelectedVariable, so this setter expects exactly one variable
                    // to be selected.
                    SelectedVariable.VariableType = selectedType.Item1;
                    // A type change affects which value editor and rows are visible and which
                    // value is relevant, so every dependent property is raised.
                    OnPropertyChanged("SelectedType");
                    OnPropertyChanged("LoggingChange");
                    OnPropertyChanged("HasBool");
                    OnPropertyChanged("HasLong");
                    OnPropertyChanged("HasDouble");
                    OnPropertyChanged("HasCounter");
                    OnPropertyChanged("IsTrue");
                    OnPropertyChanged("IsFalse");
                    OnPropertyChanged("LongValue");
                    OnPropertyChanged("DoubleValue");
                    OnPropertyChanged("CounterValue");
                    OnPropertyChanged("IsCounterPropertyRowVisible");
                    OnPropertyChanged("SelectedCounterId");
                    OnPropertyChanged("SelectedCounterCorrectionId");
                    ChangeVersion();
                    // Only LongVariable adapters may act as corrections, so the correction list is
                    // updated after the type change.
                    ManageCorrectionVariable(SelectedVariable);
                }
            }
        }

        /// <summary>
        /// Cached copy of the last computed adapter Id; the getter recomputes it from the selected
        /// variable each time.
        /// </summary>
        long selectedCounterId = -1;
        public long SelectedCounterId
        {
            get
            {
                if (SelectedVariable != null)
                {
                    // Matches on the (DeviceId, CounterId) pair, because adapter Ids are only
                    // sequence numbers assigned when Counters is built.
                    var counterAdapter = Counters.FirstOrDefault(c => c.DeviceId == SelectedVariable.CounterData.DeviceId && c.CounterId == SelectedVariable.CounterData.CounterId);
                    if (counterAdapter != null)
                    {
                        selectedCounterId = counterAdapter.Id;
                        return counterAdapter.Id;
                    }
                }
                // -1 means no variable is selected or its bound counter has no entry in Counters.
                selectedCounterId = -1;
                return -1;

            }
            set
            {
                if (SelectedVariable != null)
                {
                    // Looks the adapter up by its sequence Id, the value the counter selector
                    // binds to.
                    var counterAdapter = Counters.FirstOrDefault(c => c.Id == value);
                    if (counterAdapter != null && counterAdapter.Result == CounterResult.Success)
                    {
                        var counterAdapterExist = Counters.FirstOrDefault(c => c.DeviceId == SelectedVariable.CounterData.DeviceId && c.CounterId == SelectedVariable.CounterData.CounterId);
                        // Moving from a placeholder entry (Result not Success) to a successfully
                        // read counter drops the placeholders from the list.
                        if (counterAdapterExist != null && counterAdapterExist.Result != CounterResult.Success && counterAdapter.Id != counterAdapterExist.Id)
                        {
                            RemoveAllFictionalCounter();
                        }
                    }

                    // The shown value is rebuilt as counter value plus correction; for example,
                    // adapter value 100 and correction LongValue 5 give CounterValue 105. Without
                    // a matching adapter, the current CounterValue is used as the base.
                    var regularCounter = CounterValue;
                    long corectionValue = 0;
                    var correctionVariable = Variables.FirstOrDefault(v => v.Id == SelectedCounterCorrectionId);
                    if (correctionVariable != null)
                        corectionValue = correctionVariable.LongValue;

                    if (counterAdapter != null)
                        regularCounter = counterAdapter.CounterValue;

                    CounterValue = regularCounter + corectionValue;
                    if (counterAdapter != null)
                    {
                        // Binding is stored as device id, counter id and counter name on the
                        // variable.
                        SelectedVariable.CounterData = (counterAdapter.DeviceId, counterAdapter.CounterId, counterAdapter.CounterName);
                    }
                    else
                    {
                        // No matching adapter unbinds the variable with -1 ids and no name.
                        SelectedVariable.CounterData = (-1, -1, null);
                    }

                    OnPropertyChanged("CounterValue");
                    OnPropertyChanged("SelectedCounterId");
                    ChangeVersion();
                }
            }
        }

        /// <summary>
        /// The Has flags decide which value editor is shown for the selected type.
        /// </summary>
        public bool IsVariableSelected => SelectedVariable != null;
        public bool HasBool => SelectedType != null && SelectedType.Item1 == VariableType.Bool;
        public bool HasLong => SelectedType != null && SelectedType.Item1 == VariableType.Long;
        public bool HasDouble => SelectedType != null && SelectedType.Item1 == VariableType.Double;
        public bool HasCounter => SelectedType != null && SelectedType.Item1 == VariableType.BindToCounter;

        public string Name
        {
            get => SelectedVariable?.Name;
            set
            {
                if (SelectedVariable != null)
                {
                    ValidateName(SelectedVariable, value);
                    SelectedVariable.Name = value;
                    ChangeVersion();
                }
            }
        }

        public bool LoggingChange
        {
            // Comparing with true turns the null result for no selection into false.
            get => SelectedVariable?.LoggingChange == true;
            set
            {
                if (SelectedVariable != null)
                {
                    SelectedVariable.LoggingChange = value;
                    OnPropertyChanged("LoggingChange");
                    ChangeVersion();
                }
            }
        }

        public long LongValue
        {
            // Reads 0 when there is no single selected variable.
            get => SelectedVariable?.LongValue ?? 0;
            set
            {
                // Writing the same value again does not bump the version, so it does not by itself
                // enable Save.
                if (SelectedVariable != null && SelectedVariable.LongValue != value)
                {
                    SelectedVariable.LongValue = value;
                    OnPropertyChanged("LongValue");
                    ChangeVersion();
                }
            }
        }

        public double DoubleValue
        {
            get => SelectedVariable?.DoubleValue ?? 0;
            set
            {
                if (SelectedVariable != null && SelectedVariable.DoubleValue != value)
                {
                    SelectedVariable.DoubleValue = value;
                    OnPropertyChanged("DoubleValue");
                    ChangeVersion();
                }
            }
        }

        /// <summary>
        /// Read-only from outside; it is recomputed by the counter and correction setters.
        /// </summary>
        public long CounterValue
        {
            get => SelectedVariable?.CounterValue ?? 0;
            // Dereferences SelectedVariable; both callers run only inside a non-null check.
            private set => SelectedVariable.CounterValue = value;
        }

        public bool IsTrue
        {
            get => SelectedVariable?.IsTrue == true;
            set
            {
                // No property change is raised here, but ChangeVersion still re-queries
                // SaveCommand.
                if (SelectedVariable != null && SelectedVariable.IsTrue != value)
                {
                    SelectedVariable.IsTrue = value;
                    ChangeVersion();
                }
            }
        }

        public bool IsFalse
        {
            get => SelectedVariable?.IsFalse == true;
            set
            {
                if (SelectedVariable != null && SelectedVariable.IsFalse != value)
                {
                    SelectedVariable.IsFalse = value;
                    ChangeVersion();
                }
            }
        }

        /// <summary>
        /// True only for a single selected adapter created in this editor by Add or Clone.
        /// </summary>
        public bool IsNew => SelectedVariable?.IsNew == true;

        public ObservableCollection<VariableAdapter> Variables { get; private set; }
        public ObservableCollection<CounterAdapter> Counters { get; private set; }
        /// <summary>
        /// Subset of Variables holding the adapters whose Variable is a LongVariable, offered as
        /// correction sources.
        /// </summary>
        public ObservableCollection<VariableAdapter> CorrectionVariables { get; private set; }

        public System.Windows.Controls.UserControl Window { get; set; }

        public List<Tuple<VariableType, string>> VariableTypes { get; private set; }

        public ICommand AddCommand => addCommand;
        public ICommand RemoveCommand => removeCommand;
        public ICommand CloneCommand => cloneCommand;
        public ICommand CancelCommand => cancelCommand;
        public ICommand SaveCommand => saveCommand;


        /// <summary>
        /// The command parameter is the selector's list of selected items.
        /// </summary>
        public ICommand VariablesSelectionChangedCmd => variablesSelectionChangedCmd;
        void VariableListChanged(object obj)
        {
            var variablesSelectedItems = obj as IList;
            SelectVariables(variablesSelectedItems);

            // Edit rows appear only for a single selection, matching SelectedVariable, which is
            // null otherwise.
            if (variablesSelectedItems.Count == 1)
                ShowControls();
            else
                HideControls();
        }

        /// <summary>
        /// Null unless exactly one adapter is selected; several selections are handled only by
        /// Remove.
        /// </summary>
        private VariableAdapter SelectedVariable
            => selectedVariables == null || selectedVariables.Count != 1 ? null : selectedVariables[0];

        List<VariableAdapter> selectedVariables;
        public void SelectVariables(IList items)
        {
            selectedVariables = GenericStatic.CastItems<VariableAdapter>(items);

            // Assigns the field, not the property, so selecting a variable does not write its type
            // back or bump the version.
            if (SelectedVariable != null)
                selectedType = GetVariableTypeEntry(SelectedVariable);
            else
                selectedType = null;

            if (selectedVariables != null && selectedVariables.Count > 0)
            {
                // Placeholder handling uses the first selected item even when several are
                // selected.
                ManageFictionalCounters(selectedVariables[0]);
            }

            RefreshAllElements();
        }
        /// <summary>
        /// Raises every property that depends on the selection and re-queries the Remove and Clone
        /// commands, whose availability depends on the selection count.
        /// </summary>
        void RefreshAllElements()
        {
            OnPropertyChanged("SelectedType");
            OnPropertyChanged("LoggingChange");
            OnPropertyChanged("HasBool");
            OnPropertyChanged("HasLong");
            OnPropertyChanged("HasDouble");
            OnPropertyChanged("HasCounter");
            OnPropertyChanged("IsFalse");
            OnPropertyChanged("IsTrue");
            OnPropertyChanged("LongValue");
            OnPropertyChanged("DoubleValue");
            OnPropertyChanged("CounterValue");
            OnPropertyChanged("Name");
            OnPropertyChanged("IsVariableSelected");
            OnPropertyChanged("IsNew");
            OnPropertyChanged("IsCounterPropertyRowVisible");
            OnPropertyChanged("SelectedCounterId");
            OnPropertyChanged("SelectedCounterCorrectionId");

            removeCommand.RaiseCanExecuteChanged();
            cloneCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Holds the Id of the variable whose LongValue is added to the counter value; -1 when
        /// nothing is selected.
        /// </summary>
        public long SelectedCounterCorrectionId
        {
            get
            {
                if (SelectedVariable != null)
                    return SelectedVariable.CounterCorrectionId;
                return -1;
            }
            set
            {
                if (SelectedVariable != null)
                {
                    // The shown value still holds the old correction, so it is taken off the base.
                    var oldCorrection = Variables.FirstOrDefault(v => v.Id == SelectedCounterCorrectionId);
                    SelectedVariable.CounterCorrectionId = value;
                    // Example: shown 105 with old correction 5 gives base 100; choosing a
                    // correction of 7 then shows 107.
                    var regularCounter = CounterValue - (oldCorrection?.LongValue ?? 0);
                    long corectionValue = 0;
                    var correctionVariable = Variables.FirstOrDefault(v => v.Id == SelectedCounterCorrectionId);
                    if (correctionVariable != null)
                        corectionValue = correctionVariable.LongValue;

                    // SelectedCounterId resolves the adapter from the variable's bound device and
                    // counter, so a found adapter replaces the derived base with its own value.
                    var counterAdapter = Counters.FirstOrDefault(c => c.Id == SelectedCounterId);
                    if (counterAdapter != null)
                        regularCounter = counterAdapter.CounterValue;

                    CounterValue = regularCounter + corectionValue;
                    OnPropertyChanged("CounterValue");
                    OnPropertyChanged("SelectedCounterCorrectionId");
                    ChangeVersion();
                }
            }
        }

        /// <summary>
        /// Sets Validate to a translated message or null, then refreshes the validation display; an
        /// empty name is reported before duplicates are checked.
        /// </summary>
        void ValidateName(VariableAdapter variable, string name)
        {
            if (string.IsNullOrEmpty(name))
                Validate = dictionary.Instance["Name can not be empty"];
            else
            {
                // Reference inequality excludes the variable itself, so keeping its current name
                // is not a duplicate.
                var sameName = Variables.Where(v => v != variable && v.Name == name).FirstOrDefault();
                Validate = sameName != null ? dictionary.Instance["There mustn't be two variables with the same name"] : null;
            }
            RefreshValidationError();
        }

        /// <summary>
        /// The row visibility flags are set together by ShowControls and HideControls.
        /// </summary>
        bool isValueRowVisible;
        public bool IsValueRowVisible
        {
            get => isValueRowVisible;
            set => SetProperty(ref isValueRowVisible, value);
        }

        bool isLoggedRowVisible;
        public bool IsLoggedRowVisible
        {
            get => isLoggedRowVisible;
            set => SetProperty(ref isLoggedRowVisible, value);
        }

        bool isTypeRowVisible;
        public bool IsTypeRowVisible
        {
            get => isTypeRowVisible;
            set => SetProperty(ref isTypeRowVisible, value);
        }


        bool isNameRowVisible;
        public bool IsNameRowVisible
        {
            get => isNameRowVisible;
            set => SetProperty(ref isNameRowVisible, value);
        }
        bool isCountersRowVisible;
        public bool IsCounterPropertyRowVisible
        {
            // The counter row needs both the visibility flag and the BindToCounter type, which is
            // why the type setter re-raises this property.
            get => isCountersRowVisible && HasCounter;
            set => SetProperty(ref isCountersRowVisible, value);
        }
        void ShowControls()
        {
            IsValueRowVisible = true;
            IsTypeRowVisible = true;
            IsNameRowVisible = true;
            IsCounterPropertyRowVisible = true;
            IsLoggedRowVisible = true;

        }
        void HideControls()
        {
            IsValueRowVisible = false;
            IsTypeRowVisible = false;
            IsNameRowVisible = false;
            IsCounterPropertyRowVisible = false;
            IsLoggedRowVisible = false;
        }

        /// <summary>
        /// Returns null when the variable's type has no entry in VariableTypes.
        /// </summary>
        Tuple<VariableType, string> GetVariableTypeEntry(VariableAdapter variable)
        {
            return VariableTypes.Where(e => e.Item1 == variable.VariableType).FirstOrDefault();
        }

        /// <summary>
        /// Fills the collections before the commands are created, then hides the edit rows until a
        /// single item is selected.
        /// </summary>
        void Initilaize(
            List<NumericVariableBase> variableList,
            IEnumerable<(DeviceCounters deviceCounters, CounterResult result)> countersDeviceList,
            System.Windows.Controls.UserControl window)
        {
            InitializeVariables(variableList);
            InitializeCountersDevice(countersDeviceList);
            InitializeVariableTypes();
            Window = window;

            // The commands must exist before ChangeVersion or RefreshAllElements runs, since both
            // call RaiseCanExecuteChanged on them.
            addCommand = new RelayCommand<Selector>(Add);
            removeCommand = new RelayCommand<Selector>(Remove, CanRemove);
            cloneCommand = new RelayCommand<Selector>(Clone, CanClone);
            cancelCommand = new RelayCommand(Cancel);
            saveCommand = new RelayCommand(Save, CanSave);
            variablesSelectionChangedCmd = new RelayCommand<object>(VariableListChanged);
            HideControls();
        }

        /// <summary>
        /// Wraps each variable in an adapter and also lists LongVariable adapters as correction
        /// sources; a null list leaves both collections empty.
        /// </summary>
        void InitializeVariables(List<NumericVariableBase> variableListServer)
        {
            variableList = variableListServer;

            Variables = new ObservableCollection<VariableAdapter>();
            CorrectionVariables = new ObservableCollection<VariableAdapter>();

            if (variableList != null)
            {
                foreach (var variable in variableList)
                {
                    var variableAdapter = new VariableAdapter(variable);
                    Variables.Add(variableAdapter);
                    TryAddCorrectionVariable(variableAdapter);
                }
            }
        }

        /// <summary>
        /// After a type change the adapter is offered as a correction source if it is a
        /// LongVariable; otherwise it is dropped from CorrectionVariables and every counter
        /// variable's CounterCorrectionId is reset to 0.
        /// </summary>
        void ManageCorrectionVariable(VariableAdapter adapter)
        {
            TryAddCorrectionVariable(adapter);
            if ((adapter.Variable as LongVariable) == null)
            {
                CorrectionVariables.Remove(adapter);
                foreach (VariableAdapter vAd in Variables.Where(va => va.Variable is CounterVariable))
                {
                    vAd.CounterCorrectionId = 0;
                }
            }
        }

        /// <summary>
        /// Appends the adapter to CorrectionVariables only when it wraps a LongVariable.
        /// </summary>
        void TryAddCorrectionVariable(VariableAdapter adapter)
        {
            var castedVariable = adapter.Variable as LongVariable;
            if (castedVariable != null)
            {
                CorrectionVariables.Add(adapter);
            }
        }
        /// <summary>
        /// Inserting variant used by Clone to keep the copy next to its original; IndexOf gives -1
        /// when the original is absent, so the index becomes 0.
        /// </summary>
        void TryAddCorrectionVariable(int index, VariableAdapter adapter)
        {
            var castedVariable = adapter.Variable as LongVariable;
            if (castedVariable != null)
            {
                CorrectionVariables.Insert(index, adapter);
            }
        }
        /// <summary>
        /// Gives adapters consecutive Ids from 1 across all devices; devices whose result is not
        /// Success contribute nothing. For example, devices with 3 and 2 counters give Ids 1 to 5.
        /// </summary>
        void InitializeCountersDevice(IEnumerable<(DeviceCounters deviceCounters, CounterResult result)> countersDeviceListServer)
        {
            long i = 0;
            countersDeviceList = countersDeviceListServer;
            Counters = new ObservableCollection<CounterAdapter>();
            if (countersDeviceList != null)
            {
                foreach (var element in countersDeviceList)
                {
                    if (element.result == CounterResult.Success)
                    {
                        foreach (var counter in element.deviceCounters.Counters.Values)
                        {
                            i++;
                            Counters.Add(new CounterAdapter(i, element.deviceCounters, counter, element.result));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For a counter variable, any earlier placeholder is removed before one is created for
        /// this variable.
        /// </summary>
        void ManageFictionalCounters(VariableAdapter adapter)
        {
            if (adapter.Variable is CounterVariable variable)
            {
                RemoveAllFictionalCounter();
                CreateFictionalCounter(variable);
            }
        }

        /// <summary>
        /// Adds a placeholder only when the variable has non-negative device and counter ids that
        /// no listed counter matches; it gets Id Count+1, an empty name, value 0 and a Removed or
        /// UnableToGetCounter result. With 5 counters listed the placeholder gets Id 6.
        /// </summary>
        void CreateFictionalCounter(CounterVariable counterVariable)
        {
            long i = Counters.Count();
            if (counterVariable.DeviceId >= 0 && counterVariable.CounterId >= 0 &&
                !Counters.Any(cA => cA.DeviceId == counterVariable.DeviceId && cA.CounterId == counterVariable.CounterId))
            {
                i++;
                Counters.Add(
                        new CounterAdapter(
                            i,
                            new DeviceCounters(counterVariable.DeviceId),
                            new Counter(counterVariable.CounterId, string.Empty, 0),
                            counterVariable.CounterIsRemoved ? CounterResult.Removed : CounterResult.UnableToGetCounter
                    )
                );

                // Updates the cached Id and notifies the selector so that it shows the placeholder
                // entry.
                selectedCounterId = i;
                OnPropertyChanged("SelectedCounterId");
            }
        }

        /// <summary>
        /// Counters built from the server hold only Success entries, so entries with another Result
        /// are the placeholders; they are marked first and removed in a second pass.
        /// </summary>
        void RemoveAllFictionalCounter()
        {
            if (Counters.Any(c => c.Result != CounterResult.Success))
            {
                var count = Counters.Count();
                var arrayOfRemove = new bool[count];
                for (int i = 0; i < count; i++)
                {
                    if (Counters[i].Result != CounterResult.Success)
                    {
                        arrayOfRemove[i] = true;
                    }
                }
                for (int i = 0; i < count; i++)
                {
                    if (arrayOfRemove[i])
                    {
                        Counters.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// The version counts edits; CanSave needs it above zero, and re-querying SaveCommand lets
        /// the button follow each edit.
        /// </summary>
        void ChangeVersion()
        {
            version++;
            saveCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// The list order sets the order of the type selector; the labels are looked up in the
        /// translation dictionary.
        /// </summary>
        void InitializeVariableTypes()
        {
            VariableTypes = new List<Tuple<VariableType, string>>();

            VariableTypes.Add
            (
                new Tuple<VariableType, string>(VariableType.Bool, dictionary.Instance["Boolean"])
            );
            VariableTypes.Add
            (
                new Tuple<VariableType, string>(VariableType.Long, dictionary.Instance["Integer"])
            );
            VariableTypes.Add
            (
                new Tuple<VariableType, string>(VariableType.Double, dictionary.Instance["Rational"])
            );
            VariableTypes.Add
            (
                new Tuple<VariableType, string>(VariableType.BindToCounter, dictionary.Instance["BindToCounter"])
            );
        }

        private List<NumericVariableBase> variableList;
        private IEnumerable<(DeviceCounters deviceCounters, CounterResult result)> countersDeviceList;
        /// <summary>
        /// Number of edits made; compared with zero by CanSave.
        /// </summary>
        private int version;
        private RelayCommand<Selector> addCommand, removeCommand, cloneCommand;
        private RelayCommand cancelCommand, saveCommand;
        private RelayCommand<object> variablesSelectionChangedCmd;

        /// <summary>
        /// Creates a BoolVariable named from the translated word plus its Id, marks the adapter as
        /// new and validates the name before adding it.
        /// </summary>
        void Add(Selector selector)
        {
            NumericVariableBase variable = new BoolVariable(dictionary.Instance["Variable"], true);
            variable.Name += variable.Id;
            variable.Owner = ClientInfo.AppClientType;
            VariableAdapter variableAdapter = new VariableAdapter(variable, true);
            ValidateName(variableAdapter, variableAdapter.Name);
            Variables.Add(variableAdapter);
            TryAddCorrectionVariable(variableAdapter);
            
            // Selecting the new item in the selector raises the selection command, which shows its
            // edit rows.
            if (selector != null)
                selector.SelectedItem = variableAdapter;

            ChangeVersion();
        }
        /// <summary>
        /// Any non-empty selection can be removed.
        /// </summary>
        bool CanRemove(Selector selector)
            => selectedVariables != null && selectedVariables.Count > 0;

        /// <summary>
        /// Removes every selected adapter from both lists.
        /// </summary>
        void Remove(Selector selector)
        {
            foreach (var vItem in selectedVariables)
            {
                Variables.Remove(vItem);
                CorrectionVariables.Remove(vItem);
            }
            // Removing a variable can end a duplicate-name conflict, so variables that still carry
            // an error are validated again.
            foreach (var variable in Variables)
            {
                if (variable.Error != null)
                    ValidateName(variable, variable.Name);
            }
            ChangeVersion();
        }
        /// <summary>
        /// Cloning needs exactly one selected variable.
        /// </summary>
        bool CanClone(Selector selector)
            => IsVariableSelected;

        void Clone(Selector selector)
        {
            VariableAdapter variableOriginal = SelectedVariable;
            VariableAdapter variableClone = Clone(variableOriginal);
            // The copy is placed directly after its original in the variable list.
            int cloneIndex = Variables.IndexOf(variableOriginal) + 1;
            Variables.Insert(cloneIndex, variableClone);
            TryAddCorrectionVariable(CorrectionVariables.IndexOf(variableOriginal) + 1, variableClone);
            if (selector != null)
                selector.SelectedItem = variableClone;

            ChangeVersion();
        }

        void Cancel(object parameter)
        {
            return;
        }

        /// <summary>
        /// Requires at least one edit and no adapter with an Error.
        /// </summary>
        bool CanSave(object parameter)
        {
            var badName = Variables.Where(v => v.Error != null).FirstOrDefault();
            return version > 0 && badName == null;
        }

        void Save(object parameter)
        {
            // Sends the underlying variables in list order, so removed adapters are not included.
            var variables = Variables.Select(v => v.Variable).ToList();
            MessagesSender.Instance.SaveVariables(variables);
        }

        /// <summary>
        /// Deep-copies the variable, gives it a name distinct from the existing ones, cut to
        /// MaxNameLength, and a new Id from Kernel; if cutting the name creates a duplicate,
        /// ValidateName reports it.
        /// </summary>
        VariableAdapter Clone(VariableAdapter original)
        {
            NumericVariableBase newVariable = Cloner.CloneObject(original.Variable);
            newVariable.Name = Tools.GenereteUniqueName(Variables.Select(t => t.Name), newVariable.Name);
            if (newVariable.Name.Length > MaxNameLength)
                newVariable.Name = newVariable.Name.Substring(0, MaxNameLength);
            newVariable.Id = Kernel.GetNewId();
            VariableAdapter variableNew = new VariableAdapter(newVariable, true);
            ValidateName(variableNew, variableNew.Name);
            return variableNew;
        }

    }
}
