/*
 * Backs the WPF editor for action triggers (scenarios). It loads the triggers and every lookup
 * list from MessagesSender on a background task and wraps each trigger in an ActionTriggerAdapter
 * around a Cloner.CloneObject result. It shows the single selected trigger's condition tokens and
 * command reactions in two editable grids. Condition tokens are grouped into ConditionEntry rows
 * of seven fixed slots and edited through dialogs and row commands; StoreChanges writes them back
 * into the trigger and must run before the selection changes, before cloning, describing or
 * saving. Validation flattens the rows into one token sequence and maps a parse error to a row
 * number, while duplicate trigger names are caught through IDataErrorInfo. When built with a
 * CreateReport, initialization also creates and saves a report scenario without user input.
 */
using Seldelor.Utilities;
using Seldelor.Utilities.Bindable;
using Client.Core;
using Logs.Enum;
using Microsoft.Win32;
using Calsavex.NIS.Client.QUASAREN2_Controls;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.AccessHolders;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Collections;
using Calsavex.NIS.Common.DeviceTrouble;
using Calsavex.NIS.Common.Repositories;
using Utilities;
using Utilities.StaticClasses;
using Utilities.WPF;
using DorsaTor.Essential;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Trigger = DorsaTor.Essential.Trigger;
using User = DorsaTor.Essential.User;

namespace Calsavex.NIS.Client.ActionTriggers {
    internal partial class ActionTriggersViewModel : ViewModelBase, IDataErrorInfo
    {
        #region Services

        #endregion Services
        #region Public Fields

        /// <summary>
        /// Handed to each ConfigCommandReactionWindow opened by AddOrder and EditOrder; this class
        /// does nothing else with it.
        /// </summary>
        public ConfigurationMenu ConfigurationMenuParent;
        #endregion Public Fields

        #region Private Fields

        /// <summary>
        /// Triggers as fetched from the server. The grid shows adapters built from
        /// Cloner.CloneObject results of these, and Save sends the adapters' triggers, so this list
        /// itself is not what gets saved.
        /// </summary>
        private List<ActionTrigger> triggerList;
        /// <summary>
        /// Device list with StreamShot objects removed; it feeds the device tree, the state and log
        /// lists, the damage lists and every device description.
        /// </summary>
        private List<AppObject> appObjectList;
        /// <summary>
        /// Log categories paired with their names, sorted by name in CreateCategories.
        /// </summary>
        private List<Tuple<LogCategory, string>> logCategories;
        /// <summary>
        /// Virtual zones and their compositions, used to describe virtual zone appearance
        /// conditions and passed to ConditionView.
        /// </summary>
        private List<VirtualZone> virtualZone;
        private List<VirtualZoneComposition> virtualZoneComposition;
        /// <summary>
        /// Schedules handed to each ConditionEntry so a ScheduleCondition can be matched to its
        /// Schedule object by id.
        /// </summary>
        private List<Schedule> scheduleList;
        /// <summary>
        /// Items of the aliased Trigger type, not ActionTrigger, referenced by TriggerCondition
        /// tokens; reloaded after the triggers window closes.
        /// </summary>
        private List<Trigger> triggList;
        /// <summary>
        /// Users used for idle and application event descriptions and passed to the dialogs.
        /// </summary>
        private List<User> userList;
        /// <summary>
        /// Passed only to ConditionView.
        /// </summary>
        private List<Person> personList;
        /// <summary>
        /// Device tree built once per Initialize and shared by every ConditionView opened from this
        /// view model.
        /// </summary>
        private TreeNodeView<AppObjectAdapter> _rootView;
        /// <summary>
        /// Rows shown for the single selected trigger; they are a working copy that StoreChanges
        /// writes back into that trigger's Conditions.
        /// </summary>
        private ObservableCollection<ConditionEntry> conditions;
        /// <summary>
        /// Reactions of the single selected trigger, held in their own collection so removing or
        /// reordering does not change the trigger until StoreChanges runs.
        /// </summary>
        private ObservableCollection<CommandReaction> orders;
        /// <summary>
        /// Current grid selections. CastItems turns an empty selection into null, so null is the
        /// only "nothing selected" value and a non-null list holds at least one item.
        /// </summary>
        private List<ActionTriggerAdapter> selectedTriggers;
        private List<ConditionEntry> selectedConditions;
        private List<CommandReaction> selectedOrders;
        /// <summary>
        /// Variables described by variable conditions and passed to the condition and reaction
        /// dialogs; reloaded after the variables window closes.
        /// </summary>
        private List<NumericVariableBase> variableList;
        /// <summary>
        /// Access holders used to print person names in access event descriptions; Initialize
        /// replaces a null result with an empty list.
        /// </summary>
        private List<CompositePerson> _compositePersons;

        /// <summary>
        /// Set by any edit and read by CanSave; change it through IsModified so the save button is
        /// re-evaluated.
        /// </summary>
        private bool isModified;
        /// <summary>
        /// Pending flag for the rows now shown. It is not kept per trigger, so StoreChanges must
        /// write the rows into the trigger they came from before another trigger's rows replace
        /// them.
        /// </summary>
        private bool conditionsModified;
        /// <summary>
        /// Text of the current condition parse error, or null when the rows form a valid
        /// expression.
        /// </summary>
        private string conditionsError;
        /// <summary>
        /// Pending flag for the reactions now shown, with the same rule as conditionsModified.
        /// </summary>
        private bool ordersModified;
        /// <summary>
        /// True while a trigger adapter reports an error; together with isModified it decides
        /// whether saving is allowed.
        /// </summary>
        private bool hasError;

        /// <summary>
        /// Distinct states and log types over all devices, each paired with its display text and
        /// sorted by that text.
        /// </summary>
        private List<Tuple<State, string>> states;
        private List<Tuple<LogType, string>> logs;
        /// <summary>
        /// Damage choices for the condition dialog as value and translated text: Polon entries
        /// first, then Bellarel, then device trouble types.
        /// </summary>
        private List<Tuple<string, string>> damageTypes;
        /// <summary>
        /// Highest Polon line count among the devices, or -1 when there is no Polon device.
        /// </summary>
        private int polonLines;
        /// <summary>
        /// NOT, AND and OR with their translations; operatorSubset holds only AND and OR and is
        /// what the condition dialog receives.
        /// </summary>
        private List<Tuple<OperatorBase, string>> operators;
        private List<Tuple<OperatorBase, string>> operatorSubset;

        /// <summary>
        /// Backs IsBusy, which stays true from OnLoad until Initialize has finished.
        /// </summary>
        private bool _isBusy;

        /// <summary>
        /// Backing fields for the ICommand properties below, all created in OnLoad; the typed
        /// fields keep RaiseCanExecuteChanged reachable.
        /// </summary>
        private RelayCommand<DataGrid> addTriggerCommand;
        private RelayCommand removeTriggerCommand;
        private RelayCommand<Selector> cloneTriggerCommand;
        private RelayCommand pseudoCodeCommand;
        private RelayCommand addConditionCommand;
        private RelayCommand removeConditionCommand;
        private RelayCommand<Selector> cloneConditionCommand;
        private RelayCommand editConditionCommand;
        private RelayCommand<Selector> upConditionCommand;
        private RelayCommand<Selector> downConditionCommand;
        private RelayCommand addOrderCommand;
        private RelayCommand removeOrderCommand;
        private RelayCommand cloneOrderCommand;
        private RelayCommand editOrderCommand;
        private RelayCommand<Selector> upOrderCommand;
        private RelayCommand<Selector> downOrderCommand;
        private RelayCommand schedulesCommand;
        private RelayCommand triggersCommand;
        private RelayCommand reportCommand;
        private RelayCommand cancelCommand;
        private RelayCommand saveCommand;
        private RelayCommand disableAllCommand;
        private RelayCommand enableAllCommand;
        private RelayCommand disableSelectedCommand;
        private RelayCommand enableSelectedCommand;
        private RelayCommand variablesCommand;

        /// <summary>
        /// Report settings that, when present, make Initialize create and save a report scenario.
        /// </summary>
        private CreateReport newReport;
        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Starts loading with no automatic report.
        /// </summary>
        public ActionTriggersViewModel()
        {
            OnLoad();
        }

        /// <summary>
        /// The report is stored before OnLoad because the background Initialize reads newReport.
        /// </summary>
        public ActionTriggersViewModel(CreateReport report)
        {
            newReport = report;
            OnLoad();
        }
        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Creates each command with its CanExecute check, then loads the data on a thread-pool
        /// task, so the constructor returns before the server calls finish and IsBusy is true for
        /// that whole time.
        /// </summary>
        private void OnLoad()
        {
            IsBusy = true;


            #region Commands

            addTriggerCommand = new RelayCommand<DataGrid>(AddTrigger);
            // The Can* predicates are re-queried only when the matching RaiseCanExecuteChanged
            // calls in the selection and attribute handlers run.
            removeTriggerCommand = new RelayCommand(RemoveTrigger, CanRemoveTrigger);
            cloneTriggerCommand = new RelayCommand<Selector>(CloneTrigger, IsOneTriggerSelected);
            pseudoCodeCommand = new RelayCommand(PseudoCode, IsOneTriggerSelected);

            addConditionCommand = new RelayCommand(AddCondition, IsOneTriggerSelected);
            removeConditionCommand = new RelayCommand(RemoveCondition, IsAnyConditionSelected);
            cloneConditionCommand = new RelayCommand<Selector>(CloneCondition, IsOneConditionSelected);
            editConditionCommand = new RelayCommand(EditCondition, IsOneConditionSelected);
            upConditionCommand = new RelayCommand<Selector>(UpCondition, CanConditionUp);
            downConditionCommand = new RelayCommand<Selector>(DownCondition, CanConditionDown);

            addOrderCommand = new RelayCommand(AddOrder, IsOneTriggerSelected);
            removeOrderCommand = new RelayCommand(RemoveOrder, IsAnyOrderSelected);
            cloneOrderCommand = new RelayCommand(CloneOrder, IsOneOrderSelected);
            editOrderCommand = new RelayCommand(EditOrder, CanEditOrder);
            upOrderCommand = new RelayCommand<Selector>(UpOrder, CanOrderUp);
            downOrderCommand = new RelayCommand<Selector>(DownOrder, CanOrderDown);

            variablesCommand = new RelayCommand(ShowVariables);
            schedulesCommand = new RelayCommand(ShowSchedules);
            triggersCommand = new RelayCommand(ShowTriggers);

            reportCommand = new RelayCommand(Report, CanReport);
            cancelCommand = new RelayCommand(Cancel);
            saveCommand = new RelayCommand(Save, CanSave);
            disableAllCommand = new RelayCommand(DisableAll, CanDisableAll);
            enableAllCommand = new RelayCommand(EnableAll, CanEnableAll);
            disableSelectedCommand = new RelayCommand(DisableSelected, CanDisableSelected);
            enableSelectedCommand = new RelayCommand(EnableSelected, CanEnableSelected);

            #endregion Commands

            // Initialize runs off the UI thread here, which is why it reaches the UI only through
            // dispatcher.BeginInvoke.
            Task.Run(() => Initialize());
        }

        /// <summary>
        /// Reloads everything synchronously on the calling thread. If an ActionTrigger is given, it
        /// selects the last adapter with the same Id and starts editing the first cell; Last with a
        /// predicate throws when nothing matches, so the trigger must be among those the server
        /// returns.
        /// </summary>
        public void Refresh(object setElement, DataGrid grid)
        {
            Initialize();

            if (setElement != null && setElement is ActionTrigger) {
                grid.SelectedItem= Triggers.Last(x => x.Trigger.Id== ((ActionTrigger)setElement).Id);
                DataGridExtension.InSelectedRowStartEditingCell(grid, 0);
            }
        }
        #endregion Public Methods
        #region Properties

        /// <summary>
        /// Read after the variables, schedules and triggers windows close; when true, the lists are
        /// not reloaded. This class never sets it.
        /// </summary>
        public bool ConnectionError { get; set; }

        /// <summary>
        /// Plain auto-property without change notification; the view learns of a new collection
        /// through the blanket property-changed event at the end of Initialize.
        /// </summary>
        public ObservableCollection<ActionTriggerAdapter> Triggers { get; set; }      

        /// <summary>
        /// Replacing the collection raises PropertyChanged; Initialize sets the field directly
        /// instead.
        /// </summary>
        public ObservableCollection<ConditionEntry> Conditions {
            get { return conditions; }
            private set { SetProperty(ref conditions, value); }
        }
        public ObservableCollection<CommandReaction> Orders {
            get { return orders; }
            private set {
                SetProperty(ref orders, value);
            }
        }

        /// <summary>
        /// Adapter of the scenario created for an automatic report; set only in Initialize.
        /// </summary>
        public ActionTriggerAdapter AutomaticSelectedTrigger { get; set; }

        /// <summary>
        /// Object-level IDataErrorInfo error, always empty; the only column error is
        /// ConditionsError.
        /// </summary>
        public string Error { get { return string.Empty; } }

        /// <summary>
        /// The extra buttons are visible only for the desktop client type.
        /// </summary>
        public Visibility AdditionalButtonsVisibility {
            get {
                if (ClientInfo.AppClientType == ClientType.Desktop) {
                    return Visibility.Visible;
                } else {
                    return Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// IDataErrorInfo lookup: returns the condition parse error only for the ConditionsError
        /// column and null for every other column.
        /// </summary>
        public string this[string columnName] {
            get {
                string result = null;
                if ((ConditionsError != null) && (columnName == nameof(ConditionsError))) {
                    result = ConditionsError;
                }
                return result;
            }
        }

        /// <summary>
        /// Only this class changes it; bound views can show a busy state while Initialize runs.
        /// </summary>
        public bool IsBusy {
            get { return _isBusy; }
            private set { SetProperty(ref _isBusy, value); }
        }        
        #endregion Properties

        #region Private Methods

        private void AddReactionReport()
        {
            while (selectedConditions == null) { }
            
        }
        #endregion Private Methods

        #region Commands

        /// <summary>
        /// Exposed as ICommand for binding.
        /// </summary>
        public ICommand AddTriggerCommand { get { return addTriggerCommand; } }
        public ICommand RemoveTriggerCommand { get { return removeTriggerCommand; } }
        public ICommand CloneTriggerCommand { get { return cloneTriggerCommand; } }
        public ICommand PseudoCodeCommand { get { return pseudoCodeCommand; } }
        public ICommand AddConditionCommand { get { return addConditionCommand; } }
        public ICommand RemoveConditionCommand { get { return removeConditionCommand; } }
        public ICommand CloneConditionCommand { get { return cloneConditionCommand; } }
        public ICommand EditConditionCommand { get { return editConditionCommand; } }
        public ICommand UpConditionCommand { get { return upConditionCommand; } }
        public ICommand DownConditionCommand { get { return downConditionCommand; } }
        public ICommand AddOrderCommand { get { return addOrderCommand; } }
        public ICommand RemoveOrderCommand { get { return removeOrderCommand; } }
        public ICommand CloneOrderCommand { get { return cloneOrderCommand; } }
        public ICommand EditOrderCommand { get { return editOrderCommand; } }
        public ICommand UpOrderCommand { get { return upOrderCommand; } }
        public ICommand DownOrderCommand { get { return downOrderCommand; } }

        public ICommand VariablesCommand { get { return variablesCommand; } }
        public ICommand SchedulesCommand { get { return schedulesCommand; } }
        public ICommand TriggersCommand { get { return triggersCommand; } }
        public ICommand ReportCommand { get { return reportCommand; } }
        public ICommand CancelCommand { get { return cancelCommand; } }
        public ICommand SaveCommand { get { return saveCommand; } }
        public ICommand DisableAllCommand { get { return disableAllCommand; } }
        public ICommand EnableAllCommand { get { return enableAllCommand; } }
        public ICommand DisableSelectedCommand { get { return disableSelectedCommand; } }
        public ICommand EnableSelectedCommand { get { return enableSelectedCommand; } }
        #endregion Commands

        #region Handler Convenience Accessors

        /// <summary>
        /// The single selected trigger adapter, or null when none or several are selected; the
        /// handlers that dereference it rely on a CanExecute that requires exactly one trigger.
        /// </summary>
        private ActionTriggerAdapter SelectedTrigger {
            get { return IsOneTriggerSelected(null) ? selectedTriggers[0] : null; }
        }
        /// <summary>
        /// Token of the single selected row, or null.
        /// </summary>
        private ConditionToken SelectedCondition {
            get { return IsOneConditionSelected(null) ? selectedConditions[0].Condition : null; }
        }
        /// <summary>
        /// Same rule as SelectedTrigger, applied to the reactions grid.
        /// </summary>
        private CommandReaction SelectedOrder {
            get { return selectedOrders != null && selectedOrders.Count == 1 ? selectedOrders[0] : null; }
        }
        private ConditionEntry SelectedConditionEntry {
            get { return IsOneConditionSelected(null) ? selectedConditions[0] : null; }
        }
        /// <summary>
        /// Raises the save command's CanExecuteChanged only on a real change, so setting the same
        /// value again does nothing.
        /// </summary>
        private bool IsModified {
            get { return this.isModified; }
            set {
                if (this.isModified != value) {
                    this.isModified = value;
                    this.saveCommand.RaiseCanExecuteChanged();
                }
            }
        }
        /// <summary>
        /// Same notification pattern as IsModified, since CanSave reads both flags.
        /// </summary>
        private bool HasError {
            get { return hasError; }
            set {
                if (this.hasError != value) {
                    this.hasError = value;
                    this.saveCommand.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Bound error text for the rows; it also drives the indexer above.
        /// </summary>
        public string ConditionsError {
            get { return this.conditionsError; }
            set { SetProperty(ref conditionsError, value); }
        }
        #endregion Handler Convenience Accessors

        #region Handler Helpers

        private static void CreateDamageTypes(List<AppObject> appObjects, out List<Tuple<string, string>> damageTypes, out int lines) {
            lines = -1;
            foreach (AppObject appObject in appObjects) {
                Polon polon = appObject as Polon;
                if (polon != null) {
                    lines = Math.Max(lines, polon.GetPolonLines);
                }
            }
            if (lines < 0) {
                damageTypes = new List<Tuple<string, string>>();
                return;
            }
            List<string> types = new List<string>();
            for (int i = 0; i < lines; i++) {
                types.Add("Break in detection line no. " + (i + 1));
            }
            types.AddRange(Polon.PossibleDamages);

            damageTypes = new List<Tuple<string, string>>(types.Count);
            foreach (string type in types) {
                damageTypes.Add(new Tuple<string, string>(type, Translation.dictionary.Instance[type]));
            }            
        }

        /// <summary>
        /// Turns a grid's selected items into a typed list, returning null for a null or empty
        /// selection so callers test only for null.
        /// </summary>
        private static List<T> CastItems<T>(IList items) {
            if (items == null || items.Count == 0) {
                return null;
            } else {
                return items.Cast<T>().ToList();
            }
        }
        /// <summary>
        /// Generate a string that describes the category and event
        /// of a log category condition.
        /// </summary>
        /// <param name="condition">A log category condition with its properties defined</param>
        /// <param name="categories">a list of log categories</param>
        /// <returns></returns>
        private static string GetDescription(LogCategoryCondition condition, List<Tuple<LogCategory, string>> categories, List<User> listUsers) {

            // A missing condition or category list prints "-".
            if (condition == null || categories == null) return "-";

            // The category is matched by Id; an unknown id leaves the name empty instead of
            // printing "-".
            var foundCategory = categories.Where(xx => xx.Item1.Id == condition.CategoryId)
                .Select(xx => xx.Item1).FirstOrDefault();

            string category = string.Empty;
            if (foundCategory != null)
                category = foundCategory.Name;

            string event_data = "";
            // The event part is added only when an event type is set, so a category-only condition
            // ends with the category name and a trailing space.
            if (condition.LType != null)
                event_data = "- " + Translation.dictionary.Instance["Event"] + ": " + Log.GetTypeDescription((LogType)condition.LType);

            return string.Format("{0}: {1} {2}", Translation.dictionary.Instance["Category"], category, event_data);
        }

        private static string GetDescription(VirtualZoneAppearanceCondition condition, List<VirtualZone> virtualZones, List<VirtualZoneComposition> compostions)
        {
            // Builds the translated change-template label, the zone name, and either the
            // translated Default or Any choice or the chosen composition's name; an unknown zone
            // leaves its name empty.
            if (condition == null || virtualZones == null) return "-";


            var foundVirtualZone = virtualZones.Where(xx => xx.Id == condition.VirtualZoneId).FirstOrDefault();
            string virtualZone = string.Empty;
            if (foundVirtualZone != null)
                virtualZone = foundVirtualZone.Name;

            string compOrDefault = string.Empty;
            switch (condition.Choice)
            {
                case Choice.Default:
                    compOrDefault = Translation.dictionary.Instance["Default"];
                    break;
                case Choice.ANY:
                    compOrDefault = Translation.dictionary.Instance["Any"];
                    break;
                // Any other Choice looks the composition up by CompositionId; a missing one leaves
                // that part empty.
                default:
                    var foundComposition = compostions.Where(
                        xx => xx.Id == condition.CompositionId).FirstOrDefault();
                    if (foundComposition != null)
                        compOrDefault = foundComposition.Name;
                    break;
            }

            return string.Format("{0} {1} - {2}", Translation.dictionary.Instance["Change template:"],
                virtualZone, compOrDefault);
        }

        /// <summary>
        /// Prints the translated "in" and the schedule name, or "-" when the list is missing or the
        /// id is not found.
        /// </summary>
        private static string GetDescription(ScheduleCondition condition, List<Schedule> schedules) {
            if (condition == null || schedules == null) return "-";

            var foundSchedule = schedules.Where(s => s.Id == condition.ScheduleId).FirstOrDefault();
            if (foundSchedule == null) return "-";

            return string.Format("{0} {1}", Translation.dictionary.Instance["in"], foundSchedule.Name);
        }

        /// <summary>
        /// Same shape for a Trigger item referenced by id.
        /// </summary>
        private static string GetDescription(TriggerCondition condition, List<Trigger> triggers)
        {
            if (condition == null || triggers == null) return "-";

            var foundTrigger = triggers.Where(t => t.Id == condition.TriggerId).FirstOrDefault();
            if (foundTrigger == null) return "-";

            return string.Format("{0} {1}", Translation.dictionary.Instance["in"], foundTrigger.Name);
        }

        /// <summary>
        /// Brackets print as the bare character.
        /// </summary>
        private static string GetDescription(Bracket bracket) {
            return bracket.IsOpening ? "(" : ")";
        }

        /// <summary>
        /// Finds the label with Equals, so the text comes from the list built by CreateOperators;
        /// an operator not in that list prints "-".
        /// </summary>
        private static string GetDescription(OperatorBase function, List<Tuple<OperatorBase, string>> operators) {
            var desc = operators.FirstOrDefault(o => o.Item1.Equals(function));
            if (desc == null) {
                return "-";
            }
            return desc.Item2;
        }

        /// <summary>
        /// Prints "-" unless the variable exists and its kind matches the condition kind; a
        /// BoolVariableCondition pointing at a LongVariable, for example, prints "-". Otherwise
        /// VariableAdapter's ToString formats the variable with the condition attached.
        /// </summary>
        private static string GetDescription(VariableConditionBase condition, List<NumericVariableBase> variables) {
            var baseVar = variables.Where(v => v.Id == condition.VariableId).FirstOrDefault();
            if (baseVar == null ||
                (condition is BoolVariableCondition && !(baseVar is BoolVariable)) ||
                (condition is LongVariableCondition && !(baseVar is LongVariable)) ||
                (condition is CounterVariableCondition && !(baseVar is CounterVariable)) ||
                (condition is DoubleVariableCondition && !(baseVar is DoubleVariable))) {
                return "-";
            }
            var adapter = new VariableAdapter(baseVar);
            adapter.Condition = condition;
            return adapter.ToString();
        }

        /// <summary>
        /// A null condition yields an empty string. Otherwise it prints the user's name and the
        /// translated transition, or "-" when the user is not found, followed by the translated
        /// "Idle"; an IdleState of true prints the "false -&gt; true" text.
        /// </summary>
        private static string GetDescription(IdleCondition condition, List<User> listUsers) {
            var stb = new StringBuilder();

            if (condition != null) {
                if (listUsers != null && listUsers.Count > 0) {
                    var user = listUsers.FirstOrDefault(u => u.Id == condition.IdUser);

                    if (user != null) {
                        stb.Append(user.DisplayName);
                        stb.Append(": ");
                        stb.Append(condition.IdleState ? Translation.dictionary.Instance["false -> true"] : Translation.dictionary.Instance["true -> false"]);
                    }
                }
                if (stb.Length == 0) {
                    stb.Append("-");
                }
                stb.Append(" ");
                stb.Append(Translation.dictionary.Instance["Idle"]);
            }
            return stb.ToString();
        }

        /// <summary>
        /// Prints the user's display name, or "-" when the user is unknown or has no name, then the
        /// description of the activating log type.
        /// </summary>
        private static string GetDescription(AppEventCondition condition, List<User> listUsers) {
            var stb = new StringBuilder();

            if (condition != null) {
                if (listUsers != null && listUsers.Count > 0) {
                    var user = listUsers.FirstOrDefault(u => u.Id == condition.IdUser);

                    if (user != null && user.DisplayName != null) {
                        stb.Append(user.DisplayName);
                    }
                }
                if (stb.Length == 0) {
                    stb.Append("-");
                }
                stb.Append(": ");
                stb.Append(Log.GetTypeDescription(condition.ActivateLogType));
            }
            return stb.ToString();
        }

        /// <summary>
        /// Builds a location text and then a suffix by condition type. A CommonSystem prints its
        /// own name; a SystemElem walks up ParentId links until it reaches a CommonSystem and
        /// prints "(system) element", or just the element name when the direct parent is unknown or
        /// a link leads to no known object. An unknown object prints "-".
        /// </summary>
        private static string GetDescription(AppObjectConditionBase condition, List<AppObject> appObjects, List<Tuple<LogCategory, string>> Categories)
        {
            var stb = new StringBuilder();

            if (condition != null) {
                if (appObjects != null) {
                    AppObject appObj = appObjects.
                        Where(appObject => appObject.Id == condition.AppObjectId).
                        FirstOrDefault();
                    if (appObj is CommonSystem) {
                        stb.Append(appObj.Name);
                    }
                    else if (appObj is SystemElem) {
                        // Example: element E whose parent P is a SystemElem whose parent S is a
                        // CommonSystem. parentObj starts as P, the loop moves parentId to S's id,
                        // finds S and stops, and the result is "(S) E" with S's name trimmed.
                        var parentObj = appObjects.
                                        Where(appObject => appObject.Id == (appObj as SystemElem).ParentId).
                                        FirstOrDefault();
                        if (parentObj != null) {
                            var parentId = (appObj as SystemElem).ParentId;
                            while (!(parentObj is CommonSystem)) {
                                if (parentObj is SystemElem)
                                    parentId = (parentObj as SystemElem).ParentId;
                                parentObj = appObjects.
                                    Where(appObject => appObject.Id == parentId).
                                    FirstOrDefault();
                                // A broken chain writes the element name and leaves parentObj
                                // null, so the formatted text below is skipped.
                                if (parentObj == null) {
                                    stb.Append(appObj.Name);
                                    break;
                                }
                            }
                            if (parentObj != null)
                                stb.AppendFormat("({0}) {1}", parentObj.Name.Trim(), appObj.Name);
                        }
                        else {
                            stb.Append(appObj.Name);
                        }
                    }
                }
                if (stb.Length == 0) {
                    stb.Append("-");
                }

                // State conditions append the translated state and a transition text; a StateValue
                // of 0 prints "true -> false" and any other value "false -> true".
                if (condition is AppObjectStateCondition) {
                    AppObjectStateCondition stateCondition = (AppObjectStateCondition)condition;
                    stb.Append(": ");
                    stb.Append(Translation.dictionary.Instance[stateCondition.AppObjectState.ToString()]);
                    stb.Append(" = ");
                    stb.Append(stateCondition.StateValue == 0 ? Translation.dictionary.Instance["true -> false"] : Translation.dictionary.Instance["false -> true"]);
                }
                else if (condition is AppObjectEventCondition) {
                    AppObjectEventCondition eventCondition = (AppObjectEventCondition)condition;
                    // AppObjectId 0 replaces the location with the translated "All".
                    if (eventCondition.AppObjectId == 0) {
                        stb.Clear();
                        stb.Append(Translation.dictionary.Instance["All"]);
                    }
                    stb.Append(": ");

                    stb.Append(Log.GetTypeDescription(eventCondition.ActivateLogType));
                    // A TransitionStateChanged event with a person name appends that name;
                    // otherwise a damage type is appended when one is set. Both go through the
                    // translation dictionary.
                    if (eventCondition.ActivateLogType == LogType.TransitionStateChanged && eventCondition.PersonName != null) {
                        stb.Append(": ");
                        stb.Append(Translation.dictionary.Instance[eventCondition.PersonName]);
                    }
                    else if (eventCondition.DamageType != null) {
                        stb.Append(": ");
                        stb.Append(Translation.dictionary.Instance[eventCondition.DamageType]);
                    }
                }
            }
            return stb.ToString();
        }

        /// <summary>
        /// Takes the device text from the AppObjectConditionBase overload and appends the person's
        /// first and last name, or the translated "Unknown person" when the id is not among the
        /// access holders; compositePersons must not be null, which Initialize ensures.
        /// </summary>
        private static string GetDescription(AccessEventCondition condition, List<AppObject> appObjects,
            List<CompositePerson> compositePersons, List<Tuple<LogCategory, string>> Categories) {

            string applob = GetDescription((AppObjectConditionBase)condition, appObjects, Categories);

            var person = compositePersons.Where(p => p.Id == condition.PersonId).FirstOrDefault();

            if (person != null)
                return applob + ": " + person.FirstName + " " + person.LastName;
            else
                return applob + ": " + Translation.dictionary.Instance["Unknown person"];
        }

        /// <summary>
        /// Builds the multi-line pseudo-code shown by PseudoCode and exported by Report: the
        /// translated "if", the condition tokens inside parentheses one per line, then "then" and
        /// the reactions inside braces, each ending in a semicolon. A reaction with a Delay above
        /// zero is preceded by the "after" and "seconds" texts, so a Delay of 5 puts the number 5
        /// between them before its Desc.
        /// </summary>
        private static string GetDescription(ActionTrigger trigger, List<AppObject> appObjects, List<User> listUsers,
            List<Tuple<OperatorBase, string>> operators, List<Schedule> schedules, List<NumericVariableBase> variables,
            List<VirtualZone> virtualZones, List<VirtualZoneComposition> virtualComps, List<Trigger> triggers, List<CompositePerson> compositePersons, 
            List<Tuple<LogCategory, string>> categories) {
            StringBuilder stb = new StringBuilder();
            stb.AppendFormat("{0}\n(\n", Translation.dictionary.Instance["if"]);
            stb.Append(GetDescription(trigger.Conditions, appObjects, listUsers, operators, schedules, variables, virtualZones,
                virtualComps, triggers, compositePersons, categories));
            stb.AppendFormat("\n)\n");
            stb.AppendFormat("{0}\n{1}\n", Translation.dictionary.Instance["then"], "{");
            // A trigger without commands gets an empty brace block.
            if (trigger.Commands != null) {
                for (int i = 0; i < trigger.Commands.Count; i++) {
                    if (trigger.Commands[i].Delay > 0) {
                        stb.AppendFormat("  {0} {1} {2} {3};\n", Translation.dictionary.Instance["after"], trigger.Commands[i].Delay,
                            Translation.dictionary.Instance["seconds"], trigger.Commands[i].Desc);
                    }
                    else {
                        stb.AppendFormat("  {0};", trigger.Commands[i].Desc);
                    }
                    if (i < trigger.Commands.Count - 1) {
                        stb.AppendLine();
                    }
                }
            }
            stb.Append("\n}");
            return stb.ToString();
        }

        /// <summary>
        /// Generate a nice, readable description text for the condition token given.
        /// </summary>
        /// <param name="condition">Condition token to be described</param>
        /// <param name="appObjects">list of nis hardware</param>
        /// <param name="listUsers">list of users of the system</param>
        /// <param name="operators">list of operators with their descriptions</param>
        /// <param name="schedules">list of schedules</param>
        /// <param name="variables">list of variables</param>
        /// <param name="triggers">list of triggers</param>
        /// <param name="Categories">list of log event categories</param>
        /// <returns></returns>
        private static string GetDescription(
            ConditionToken condition, List<AppObject> appObjects, List<User> listUsers,
            List<Tuple<OperatorBase, string>> operators,
            List<Schedule> schedules, List<NumericVariableBase> variables, List<Trigger> triggers,
            List<Tuple<LogCategory, string>> Categories) {
            // Dispatches on the token type with fewer lookup lists than the overload below: there
            // is no separate branch for access events, virtual zones or log categories, so the
            // latter two print "-".
            if (condition is Bracket) {
                return GetDescription((Bracket)condition);
            } else if (condition is ScheduleCondition) {
                return GetDescription((ScheduleCondition)condition, schedules);
            } else if (condition is AppObjectConditionBase) {
                return GetDescription((AppObjectConditionBase)condition, appObjects, Categories);
            } else if (condition is ManualCondition) {
                return Translation.dictionary.Instance["Button or command"];
            } else if (condition is IdleCondition) {
                return GetDescription((IdleCondition)condition, listUsers);
            } else if (condition is OperatorBase) {
                return GetDescription((OperatorBase)condition, operators);
            } else if (condition is AppEventCondition) {
                return GetDescription((AppEventCondition)condition, listUsers);
            } else if (condition is VariableConditionBase) {
                return GetDescription((VariableConditionBase)condition, variables);
            }
            else if (condition is TriggerCondition)
                return GetDescription((TriggerCondition)condition, triggers);
            else {
                return "-";
            }
        }

        /// <summary>
        /// The order of the checks matters: AccessEventCondition is tested before
        /// AppObjectConditionBase, since an access condition is also described through that
        /// overload, and only the earlier branch adds the person. Any unmatched token prints "-".
        /// </summary>
        private static string GetDescription(
            ConditionToken condition, List<AppObject> appObjects, List<User> listUsers,
            List<Tuple<OperatorBase, string>> operators,
            List<Schedule> schedules, List<NumericVariableBase> variables, List<VirtualZone> virtualZones,
            List<VirtualZoneComposition> virtualZonesAndCompositions, List<Trigger> triggers, List<CompositePerson> compositePersons,
            List<Tuple<LogCategory, string>> categories) {
            if (condition is Bracket) {
                return GetDescription((Bracket)condition);
            } else if (condition is ScheduleCondition) {
                return GetDescription((ScheduleCondition)condition, schedules);
            } else if (condition is AccessEventCondition) {
                return GetDescription((AccessEventCondition)condition, appObjects, compositePersons, categories);
            }
            else if (condition is AppObjectConditionBase)
            {
                return GetDescription((AppObjectConditionBase)condition, appObjects, categories);
            }
            else if (condition is ManualCondition)
            {
                return Translation.dictionary.Instance["Button or command"];
            }
            else if (condition is IdleCondition)
            {
                return GetDescription((IdleCondition)condition, listUsers);
            }
            else if (condition is OperatorBase)
            {
                return GetDescription((OperatorBase)condition, operators);
            }
            else if (condition is AppEventCondition)
            {
                return GetDescription((AppEventCondition)condition, listUsers);
            }
            else if (condition is VariableConditionBase)
            {
                return GetDescription((VariableConditionBase)condition, variables);
            }
            else if (condition is VirtualZoneAppearanceCondition)
            {
                return GetDescription((VirtualZoneAppearanceCondition)condition, virtualZones, virtualZonesAndCompositions);
            }
            else if (condition is TriggerCondition)
            {
                return GetDescription((TriggerCondition)condition, triggers);
            }
            else if (condition is LogCategoryCondition)
            {
                return GetDescription((LogCategoryCondition)condition, categories, listUsers);
            }
            else
            {
                return "-";
            }
        }

        /// <summary>
        /// Puts each token's text on its own line indented by two spaces, with no line break after
        /// the last; a null list gives an empty string.
        /// </summary>
        private static string GetDescription(
            List<ConditionToken> tokens, List<AppObject> appObjects, List<User> listUsers,
            List<Tuple<OperatorBase, string>> operators,
            List<Schedule> schedules, List<NumericVariableBase> variables, List<VirtualZone> virtualZones,
            List<VirtualZoneComposition> virtualComps, List<Trigger> triggers, List<CompositePerson> compositePersons, List<Tuple<LogCategory, string>> categories) {
            if (tokens == null) {
                return string.Empty;
            }
            StringBuilder stb = new StringBuilder();
            for (int i = 0; i < tokens.Count; i++) {

                stb.AppendFormat("  {0}", GetDescription(tokens[i], appObjects, listUsers, operators, schedules,
                    variables,virtualZones, virtualComps, triggers, compositePersons, categories));
                if (i < tokens.Count - 1) {
                    stb.AppendLine();
                }
            }
            return stb.ToString();
        }

        /// <summary>
        /// These Add overloads try to place one token into its slot of a row and return false when
        /// it does not fit, which tells CreateConditionEntries to start a new row. An opening
        /// bracket fits only before the condition: the outer slot while neither NOT nor an outer
        /// bracket is set, otherwise the inner slot.
        /// </summary>
        private static bool Add(ConditionEntry entry, Bracket bracket) {
            if (bracket.IsOpening) {
                if (entry.Condition == null) {
                    if (entry.Not == null && entry.OuterOpeningBracket == null) {
                        entry.OuterOpeningBracket = CommonConditionTokens.OpeningBracket;
                        return true;
                    } else if (entry.InnerOpeningBracket == null) {
                        entry.InnerOpeningBracket = CommonConditionTokens.OpeningBracket;
                        return true;
                    }
                }
            } else {
                // A closing bracket fits only after the condition: the inner slot while neither
                // AND/OR nor an inner closing bracket is set, otherwise the outer slot.
                if (entry.Condition != null) {
                    if (entry.AndOr == null && entry.InnerClosingBracket == null) {
                        entry.InnerClosingBracket = CommonConditionTokens.ClosingBracket;
                        return true;
                    } else if (entry.OuterClosingBracket == null) {
                        entry.OuterClosingBracket = CommonConditionTokens.ClosingBracket;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// NOT fits only before the condition and AND or OR only after it; each replaces any
        /// operator already in its slot.
        /// </summary>
        private static bool Add(ConditionEntry entry, OperatorBase function) {
            if (function is NotOperator) {
                if (entry.Condition == null) {
                    entry.Not = CommonConditionTokens.NotOperator;
                    return true;
                }
            } else if (function is BinaryOperatorBase) {
                if (entry.Condition != null) {
                    entry.AndOr = (BinaryOperatorBase)function;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Accepts a condition only into an empty slot, so a second condition always starts a new
        /// row. For schedule and trigger conditions it also picks the matching object from the
        /// row's lists by id, so the row's selector shows the stored choice.
        /// </summary>
        private static bool Add(ConditionEntry entry, TriggerConditionBase condition) {
            if (entry.Condition == null) {
                entry.Condition = condition;

                if (condition is ScheduleCondition) {
                    ScheduleCondition scheduleCondition = (ScheduleCondition)condition;
                    if (entry.Schedules != null) {
                        entry.Schedule = entry.Schedules.Where(s => s.Id == scheduleCondition.ScheduleId).FirstOrDefault();
                    }
                }
                else if (condition is TriggerCondition)
                {
                    TriggerCondition triggerCondition = (TriggerCondition)condition;
                    if (entry.Triggerss != null)
                    {
                        entry.Trigger = entry.Triggerss.Where(t => t.Id == triggerCondition.TriggerId).FirstOrDefault();
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Routes a token to the fitting Add overload; any other token type never fits.
        /// </summary>
        private static bool AddToken(ConditionEntry entry, ConditionToken token) {
            if (token is Bracket) {
                return Add(entry, (Bracket)token);
            } else if (token is OperatorBase) {
                return Add(entry, (OperatorBase)token);
            } else if (token is TriggerConditionBase) {
                return Add(entry, (TriggerConditionBase)token);
            }
            return false;
        }

        /// <summary>
        /// Returns the categories that contain at least one event of the given kind, ordered by Id.
        /// </summary>
        public List<LogCategory> GetCategoriesByLogType(LogType l, List<LogCategory> list) {

            List<LogCategory> returnCategories = new List<LogCategory>();

            returnCategories = list.Where(x => x.AllEvents.Any(y => y.Kind == l))
                      .OrderBy(x => x.Id)
                      .ToList();

            if (returnCategories == null) returnCategories = new List<LogCategory>();

            return returnCategories;
        }
        
        /// <summary>
        /// Generate a list of log categories with their names, sorted by name.
        /// </summary>
        /// <param name="AllCategories">all log categories</param>
        /// <returns></returns>
        private List<Tuple<LogCategory, string>> CreateCategories(List<LogCategory> AllCategories) {
            // A null input gives an empty result.
            if (AllCategories == null)
                AllCategories = new List<LogCategory>();

            Dictionary<LogCategory, string> temp =
                                new Dictionary<LogCategory, string>();

            // The category objects themselves are the keys; the pairs are then sorted by name.
            temp = AllCategories.ToDictionary(t => t, t => t.Name);

            if (temp == null)
                return new List<Tuple<LogCategory, string>>();
            else
                return temp.OrderBy(pair => pair.Value).
                            Select(pair => new Tuple<LogCategory, string>(pair.Key, pair.Value)).
                        ToList();
        }
        
        /// <summary>
        /// Collects each distinct state and log type over all non-null devices, keeping the first
        /// text seen for each, and returns both lists sorted by display text.
        /// </summary>
        private static void CreateStatesAndLogs(List<AppObject> appObjects, out List<Tuple<State, string>> states, out List<Tuple<LogType, string>> logs) {
            Dictionary<State, string> stateDictionary = new Dictionary<State, string>();
            Dictionary<LogType, string> logDictionary = new Dictionary<LogType, string>();

            foreach (AppObject appObject in appObjects) {
                if (appObject != null) {
                    //State
                    IEnumerable<State> possibleStates = appObject.PossibleStates;
                    if (possibleStates != null) {
                        foreach (State state in possibleStates) {
                            if (!stateDictionary.ContainsKey(state)) {
                                stateDictionary.Add(state, Translation.dictionary.Instance[state.ToString()]);
                            }
                        }
                    }
                    //Log
                    IEnumerable<LogType> logTypes = appObject.PossibleLogTypes;
                    if (logTypes != null) {
                        foreach (LogType logType in logTypes) {
                            if (!logDictionary.ContainsKey(logType)) {
                                logDictionary.Add(logType, Log.GetTypeDescription(logType));
                            }
                        }
                    }
                }
            }

            states = stateDictionary.
                OrderBy(pair => pair.Value).
                Select(pair => new Tuple<State, string>(pair.Key, pair.Value)).
                ToList();

            logs = logDictionary.
                OrderBy(pair => pair.Value).
                Select(pair => new Tuple<LogType, string>(pair.Key, pair.Value)).
                ToList();
        }

        /// <summary>
        /// The full list is NOT, AND, OR in that order; removing index 0 leaves AND and OR in the
        /// subset.
        /// </summary>
        private static void CreateOperators(out List<Tuple<OperatorBase, string>> operators, out List<Tuple<OperatorBase, string>> operatorSubset) {
            operators = new List<Tuple<OperatorBase, string>>();
            operators.Add(new Tuple<OperatorBase, string>(CommonConditionTokens.NotOperator, Translation.dictionary.Instance["NOT"]));
            operators.Add(new Tuple<OperatorBase, string>(CommonConditionTokens.AndOperator, Translation.dictionary.Instance["AND"]));
            operators.Add(new Tuple<OperatorBase, string>(CommonConditionTokens.OrOperator, Translation.dictionary.Instance["OR"]));

            operatorSubset = operators.ToList();
            operatorSubset.RemoveAt(0);
        }

        /// <summary>
        /// Builds the device tree from the list with the adapter factory and wraps it in a view.
        /// </summary>
        private static TreeNodeView<AppObjectAdapter> CreateTreeView(List<AppObject> appObjects) {
            var builder = new DeviceTreeBuilder<AppObjectAdapter>(new AppObjectAdapterFactory());
            builder.AddRange(appObjects);
            return TreeNodeView<AppObjectAdapter>.CreateView(builder.ToTree());
        }

        #endregion Handler Helpers


        #region Selection Changed
        /// <summary>
        /// Keeps the previous selection so that the rows of a trigger that was selected alone are
        /// written back before the grids load the new selection.
        /// </summary>
        public void SelectTriggers(IList triggers) {
            var oldTriggers = selectedTriggers;          

            selectedTriggers = CastItems<ActionTriggerAdapter>(triggers);
            OnTriggerSelectionChanged(oldTriggers, selectedTriggers);
        }        

        /// <summary>
        /// Only refreshes the row commands' CanExecute; the rows themselves do not change.
        /// </summary>
        public void SelectConditions(IList conditions) {
            selectedConditions = CastItems<ConditionEntry>(conditions);
            OnConditionsSelection();
        }

        /// <summary>
        /// Same for the reactions grid.
        /// </summary>
        public void SelectOrders(IList commands) {
            selectedOrders = CastItems<CommandReaction>(commands);
            OnOrdersSelection();
        }

        #endregion Selection Changed

        #region Bellarel Reactions

        /// <summary>
        /// Collects each Bellarel damage name once, in first-seen order, with its translation.
        /// </summary>
        private List<Tuple<string, string>> CreateBellarelDamageTypes(List<AppObject> appObjects)
        {

            List<Tuple<string, string>> resultList = new List<Tuple<string, string>>();

            List<AppObject> Bellarels = appObjects.Where(x => x is BellarelDevice).ToList();
            List<string> damages = new List<string>();

            if (Bellarels != null)
            {
                foreach (BellarelDevice sen in Bellarels)
                {
                    foreach (string s in sen.GeneratePossibleDamagesString().ToList())
                    {
                        if (!damages.Contains(s)) damages.Add(s);
                    }
                }

                foreach (string damage in damages)
                {
                    resultList.Add(new Tuple<string, string>(damage, Translation.dictionary.Instance[damage]));
                }
            }
            return resultList;
        }
        #endregion Bellarel Reactions

        #region Initialize

        /// <summary>
        /// In this method loading of all needed variables
        /// and trigger list.
        /// </summary>
        private void Initialize() {
            // Runs on a thread-pool thread when started by OnLoad and on the caller's thread when
            // started by Refresh; each server call below is made synchronously in this order.
            triggerList = GenericStatic.EnsureList<ActionTrigger>(MessagesSender.Instance.GetActionTriggers());

            // device list without stream shot
            appObjectList = MessagesSender.Instance.GetAppObjects();
            // Removing them before anything else keeps StreamShot objects out of the tree, the
            // state and log lists, the damage lists and the descriptions.
            appObjectList.RemoveAll(x => x is StreamShot);

            variableList = GenericStatic.EnsureList<NumericVariableBase>(MessagesSender.Instance.GetVariables());
            scheduleList = GenericStatic.EnsureList<Schedule>(MessagesSender.Instance.GetSchedules());
            triggList = MessagesSender.Instance.GetTriggers();
            userList = MessagesSender.Instance.GetAllUsers();
            var panels = MessagesSender.Instance.GetPanels();
            // Virtual zones are derived from the panel list.
            virtualZone = GenericStatic.EnsureList<VirtualZone>(VirtualZoneManager.getVirtualZones(panels));
            virtualZoneComposition = GenericStatic.EnsureList<VirtualZoneComposition>(MessagesSender.Instance.GetVirtualZoneCompositions());
            personList = MessagesSender.Instance.GetPersons();

            // Replaces the collection through a property without notification; the view sees it
            // only after the final OnPropertyChanged.
            Triggers = CreateActionTriggerAdapters(triggerList);

            _rootView = CreateTreeView(appObjectList);

            // A null result from GetAll becomes an empty list because access descriptions query
            // this list directly.
            _compositePersons = new TorlarenClient().AccessHolders.GetAll()?.ToList() 
                ?? new List<CompositePerson>();

            // The fields are set directly, bypassing the property setters, so no change events go
            // out until the blanket notification at the end.
            conditions = new ObservableCollection<ConditionEntry>();
            orders = new ObservableCollection<CommandReaction>();
            var cats = MessagesSender.Instance.GetLogCategories(false);
            logCategories = CreateCategories(cats);
            CreateStatesAndLogs(appObjectList, out states, out logs);
            CreateOperators(out operators, out operatorSubset);            
            // This call creates damageTypes through its out parameter, so it must run before the
            // AddRange calls below. The final order is Polon, then Bellarel, then device trouble,
            // and duplicates across these sources are not removed.
            CreateDamageTypes(appObjectList, out damageTypes, out polonLines);

            // Bellarels:
            damageTypes.AddRange(CreateBellarelDamageTypes(appObjectList));
            damageTypes.AddRange(CreateDamageTypes(appObjectList));

            // Without a report the load ends here. Otherwise a new enabled scenario named after
            // the report is built, selected, given one condition and one reaction, and saved.
            if(newReport==null){
                IsBusy = false;
            }
            else
            {
                try
                {
                    ActionTrigger trigger = new ActionTrigger(newReport.Name);
                    trigger.IsEnabled = true;
                    // It is added to triggerList and the adapters are rebuilt from that list, so
                    // the adapters created above are replaced.
                    triggerList.Add(trigger);
                    Triggers = CreateActionTriggerAdapters(triggerList);
                    // The new adapter is found by Id among the freshly built adapters.
                    AutomaticSelectedTrigger=trigger==null?Triggers.LastOrDefault(): Triggers.FirstOrDefault(x => x.Trigger.Id == trigger.Id);
                    // The selection is set directly rather than through SelectTriggers, so nothing
                    // is written back or reloaded; it lets SelectedTrigger return the new adapter
                    // for the insert and save below.
                    if (selectedTriggers == null) {
                        selectedTriggers = new List<ActionTriggerAdapter>();
                    }
                    selectedTriggers.Add(AutomaticSelectedTrigger);
                    // The single condition is a TriggerCondition pointing at the report's trigger;
                    // InsertConditions marks it as the last row and sets conditionsModified.
                    List<ConditionToken> conditions=new List<ConditionToken>();
                    conditions.Add(new TriggerCondition(newReport.TriggerId));
                    InsertConditions(conditions);
                    // The reaction copies the report's output formats, filters, mail settings and
                    // category from newReport.
                    GenerateRaportReaction order = new GenerateRaportReaction();
                    order.Name = Translation.dictionary.Instance["Report"];
                    order.CsvInclude = newReport.CSV;
                    order.PdfInclude = newReport.PDF;
                    order.FilterId = newReport.FilterId;
                    order.TimeFilterId=newReport.TimeId;
                    order.Email = newReport.Email;
                    order.SMTP = newReport.E_SMTP;
                    order.SSL = newReport.E_SSL;
                    order.SMTPPort = newReport.E_SMTPPort;
                    order.From = newReport.E_From;
                    order.Subject = newReport.E_Subject;
                    order.Text = newReport.E_Text;
                    order.DecryptedUsername = newReport.E_UserName;
                    order.DecryptedPassword = newReport.E_Password;
                    order.CategoryId = newReport.CategoryId;
                    // The address list is emptied before the report's addresses are added.
                    order.AddresseList.Clear();
                    order.AddresseList.AddRange(newReport.E_ListViewEmail);
                    // InsertOrder sets ordersModified, so Save, through StoreChanges, writes both
                    // the condition and the reaction into the new trigger before all triggers are
                    // sent.
                    InsertOrder(order);
                    Save(null);
                    IsBusy = false;
                }
                catch(Exception error)
                {

                    // A failure while creating the report scenario is written to the log file and
                    // shown to the user.
                    LogsTools.AddLogToFile(Translation.Texts.AutomaticReport + ":\n" + error);
                    // IsBusy is cleared on both outcomes.
                    IsBusy = false;
                    // The message box goes through the dispatcher because this code may run off
                    // the UI thread.
                    dispatcher.BeginInvoke(new System.Action(() => { MessageWindow.Show(Translation.Texts.AutomaticReport + ":\n" + error.Message, string.Empty, MessageBoxButton.OK, MessageBoxImage.Error); }));
                    
                }
            }

            // An empty property name tells WPF bindings that every property changed, which picks
            // up Triggers and the fields set directly above.
            dispatcher.BeginInvoke(new System.Action(() => { OnPropertyChanged(string.Empty); }));
        }

        /// <summary>
        /// Collects trouble type names from devices implementing IDeviceTrouble, each once in
        /// first-seen order, paired with its translation; these form the last part of damageTypes.
        /// </summary>
        private IEnumerable<Tuple<string, string>> CreateDamageTypes(List<AppObject> appObjectList)
        {

            List<Tuple<string, string>> resultList = new List<Tuple<string, string>>();

            // take all DeviceTrouble devices
            List<AppObject> emitTestDevices = appObjectList.Where(x => x is IDeviceTrouble).ToList();
            
            // holds name of trouble
            List<string> damages = new List<string>();

            if (emitTestDevices != null)
            {
                foreach (IDeviceTrouble device in emitTestDevices)
                {
                    foreach (string s in device.troubleCahe.GetPossibleTroubleTypes()) {
                        if (!damages.Contains(s)) damages.Add(s);
                    }
                }

                foreach (string damage in damages)
                {
                    resultList.Add(new Tuple<string, string>(damage, Translation.dictionary.Instance[damage]));
                }
            }
            return resultList;


        }
        #endregion Initialize

        #region Private Methods
        #region Handler Helpers

        /// <summary>
        /// Shorthand used by ConditionEntry's description properties; it passes the current lookup
        /// lists to the full dispatcher.
        /// </summary>
        private string GetDescription(ConditionToken condition) {
            return GetDescription(condition, appObjectList, userList, operators, scheduleList, variableList, virtualZone,
                virtualZoneComposition, triggList, _compositePersons, logCategories);
        }

        /// <summary>
        /// Writes back the previous trigger's rows, reloads both grids from the new selection and
        /// re-queries the commands that depend on it.
        /// </summary>
        private void OnTriggerSelectionChanged(List<ActionTriggerAdapter> oldSelection, List<ActionTriggerAdapter> newSelection) {
            // Rows belong to a trigger only while it is selected alone, so only then are they
            // written back.
            if ((oldSelection != null) && (oldSelection.Count == 1)) {
                StoreChanges(oldSelection[0].Trigger);
            }

            // With no trigger or several selected, both grids are emptied.
            if ((selectedTriggers == null) || (selectedTriggers.Count > 1)) {
                Conditions.Clear();
                Orders.Clear();
            } else {

                // Rows are rebuilt from the trigger's tokens. CreateConditionEntries does not set
                // IsLast, so the final row is marked here, which keeps its AND/OR out of the token
                // stream.
                Conditions = CreateConditionEntries(SelectedTrigger.Trigger.Conditions);
                var last = Conditions.LastOrDefault();
                if (last != null) last.IsLast = true;

                if (selectedTriggers[0].Trigger.Commands == null) {
                    Orders.Clear();
                } else {
                    // The reactions go into a new collection, so grid edits stay out of the
                    // trigger until StoreChanges.
                    Orders = new ObservableCollection<CommandReaction>(SelectedTrigger.Trigger.Commands);
                }

                // Validation also sets the trigger adapter's ConditionsError flag.
                ValidateConditions();
            }
            // Each command whose CanExecute depends on the trigger selection is re-queried here.
            removeTriggerCommand.RaiseCanExecuteChanged();
            cloneTriggerCommand.RaiseCanExecuteChanged();
            pseudoCodeCommand.RaiseCanExecuteChanged();
            addConditionCommand.RaiseCanExecuteChanged();
            addOrderCommand.RaiseCanExecuteChanged();
            disableSelectedCommand.RaiseCanExecuteChanged();
            enableSelectedCommand.RaiseCanExecuteChanged();
            reportCommand.RaiseCanExecuteChanged();
        }

        private void OnConditionsSelection() {
            removeConditionCommand.RaiseCanExecuteChanged();
            cloneConditionCommand.RaiseCanExecuteChanged();
            editConditionCommand.RaiseCanExecuteChanged();
            upConditionCommand.RaiseCanExecuteChanged();
            downConditionCommand.RaiseCanExecuteChanged();
        }

        private void OnOrdersSelection() {
            removeOrderCommand.RaiseCanExecuteChanged();
            cloneOrderCommand.RaiseCanExecuteChanged();
            editOrderCommand.RaiseCanExecuteChanged();
            upOrderCommand.RaiseCanExecuteChanged();
            downOrderCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Writes pending row edits into the given trigger and clears the flags; no rows sets the
        /// list to null rather than empty. Tokens come from AddTokens, so the last row's AND/OR is
        /// left out: rows "( A AND" and "B )" with the second marked last give the tokens ( A AND B
        /// ).
        /// </summary>
        private void StoreChanges(ActionTrigger trigger) {
            if (conditionsModified) {
                if (Conditions.Count == 0) {
                    trigger.Conditions = null;
                } else {
                    if (trigger.Conditions == null) {
                        trigger.Conditions = new List<ConditionToken>(Conditions.Count);
                    } else {
                        trigger.Conditions.Clear();
                    }
                    foreach (var condition in Conditions) {
                        condition.AddTokens(trigger.Conditions);
                    }
                }
                conditionsModified = false;
            }
            // Reactions follow the same rule: none gives null, otherwise the trigger's list is
            // refilled in grid order.
            if (ordersModified) {
                if (Orders.Count == 0) {
                    trigger.Commands = null;
                } else if (trigger.Commands == null) {
                    trigger.Commands = Orders.ToList();
                } else {
                    trigger.Commands.Clear();
                    trigger.Commands.AddRange(Orders);
                }
                ordersModified = false;
            }
        }
        #endregion Handler Helpers



        #region Actions Triggers

        /// <summary>
        /// Used as CanExecute by several commands and by SelectedTrigger.
        /// </summary>
        private bool IsOneTriggerSelected(object parameter) {
            return (selectedTriggers != null) && (selectedTriggers.Count == 1);
        }

        /// <summary>
        /// Action for AddTriggerCommand.
        /// Add empty trigger to list of triggers in view.
        /// </summary>
        /// <param name="grid">DataGrid with ActionTriggers</param>
        private void AddTrigger(DataGrid grid) {
            // The name is the translation of "Scenario" followed by the new trigger's Id, so an Id
            // of 12 adds "12" to that text.
            ActionTrigger trigger = new ActionTrigger(Translation.dictionary.Instance["Scenario"]);
            trigger.Name = trigger.Name + trigger.Id.ToString();
            trigger.IsEnabled = true;
            ActionTriggerAdapter adapter = new ActionTriggerAdapter(this, trigger);
            // Only the view's collection gains the trigger; triggerList is not changed, and Save
            // sends Triggers.
            Triggers.Add(adapter);
            IsModified = true;
            // Selecting the row and starting an edit lets the user type the name at once; a null
            // grid skips this.
            if (grid != null) {
                grid.SelectedItem = adapter;
                DataGridExtension.InSelectedRowStartEditingCell(grid, 0);
            }
        }
        #endregion Actions Triggers

        /// <summary>
        /// For RemoveTriggerCommand.
        /// Determines if remove button trigger is now available.
        /// </summary>
        /// <param name="parameter">CommandParameter behind remove button (not used)</param>
        /// <returns>True if at least one ActionTrigger is selected in gui.</returns>
        private bool CanRemoveTrigger(object parameter) {
            // Non-null means at least one trigger is selected, since CastItems turns an empty
            // selection into null.
            return selectedTriggers != null;
        }

        /// <summary>
        /// For RemoveTriggerCommand.
        /// Action for removing trigger from view (not from database).
        /// </summary>
        /// <param name="parameter">CommandParameter behind remove button (not used)</param>
        private void RemoveTrigger(object parameter) {
            // The confirmation lists each selected name separated by commas; only a Yes answer
            // removes them.
            if (selectedTriggers != null) {
                StringBuilder stb = new StringBuilder();
                stb.Append(Translation.dictionary.Instance["Are you sure you want to delete element"]);
                stb.Append(": ");
                for (int i = 0; i < selectedTriggers.Count; i++) {
                    stb.Append(selectedTriggers[i].Name);
                    if (i < selectedTriggers.Count - 1) {
                        stb.Append(", ");
                    }
                }
                if (MessageWindow.Show(stb.ToString(), string.Empty, MessageBoxButton.YesNo, MessageBoxImage.None) == MessageBoxResult.Yes) {
                    // Only the view's list changes; the server sees the removal when Save sends
                    // the remaining triggers.
                    foreach (ActionTriggerAdapter adapter in selectedTriggers) {
                        Triggers.Remove(adapter);
                        IsModified = true;
                    }
                }
            }
        }

        private bool CanCloneTrigger(object parameter) {
            return selectedTriggers != null && selectedTriggers.Count == 1;
        }

        /// <summary>
        /// Writes pending edits into the source first so the copy includes them; the copy is
        /// inserted right after the source and selected when a selector is given.
        /// </summary>
        private void CloneTrigger(Selector selector) {
            ActionTriggerAdapter adapter = SelectedTrigger;
            StoreChanges(adapter.Trigger);
            ActionTriggerAdapter newAdapter = this.Clone(adapter);
            int adapterIndex = Triggers.IndexOf(adapter) + 1;
            Triggers.Insert(adapterIndex, newAdapter);
            if (selector != null) {
                selector.SelectedItem = newAdapter;
            }
            IsModified = true;
        }

        /// <summary>
        /// Pending edits are written back first so the shown pseudo-code matches the grids.
        /// </summary>
        private void PseudoCode(object parameter) {
            StoreChanges(SelectedTrigger.Trigger);
            MessageWindow.Show(GetDescription(SelectedTrigger.Trigger, appObjectList, userList, operators, scheduleList,
                variableList, virtualZone, virtualZoneComposition, triggList, _compositePersons, logCategories), MessageBoxButton.OK, MessageBoxImage.None);
        }

        /// <summary>
        /// Opens an empty condition dialog with the lookup lists. Its result is read after
        /// Show.ControlInWindow returns, and a null result adds nothing.
        /// </summary>
        private void AddCondition(object parameter) {
            var conditionView = new ConditionView(null, appObjectList, 
                _rootView, logs, states, variableList, scheduleList, 
                userList, personList, operatorSubset, damageTypes, polonLines, virtualZone, virtualZoneComposition, triggList, _compositePersons, logCategories);

            Show.ControlInWindow(conditionView);
            if (conditionView.Conditions != null) {
                this.InsertConditions(conditionView.Conditions);
            }
        }

        /// <summary>
        /// The insert position is right after the row that is last in the selection list, or the
        /// end when nothing is selected.
        /// </summary>
        private int GetConditionInsertIndex() {
            if (selectedConditions == null || selectedConditions.Count == 0) {
                return Conditions.Count;
            } else {
                var last = selectedConditions.Last();
                return Conditions.IndexOf(last) + 1;
            }
        }
        /// <summary>
        /// Keeps exactly one row marked last. Example: three rows and no selection give index 3;
        /// the row at index 2 loses the mark, the new rows go to indexes 3, 4 and so on, and the
        /// final one is marked. Inserting in the middle leaves the current last row marked.
        /// </summary>
        private void InsertConditions(List<ConditionToken> newConditions) {
            int index = GetConditionInsertIndex();
            if (index == Conditions.Count && Conditions.Count > 0) {
                Conditions[Conditions.Count - 1].IsLast = false;
            }
            foreach (var entry in CreateConditionEntries(newConditions)) {
                Conditions.Insert(index, entry);
                index++;
            }
            Conditions.Last().IsLast = true;

            conditionsModified = true;
            IsModified = true;
            ValidateConditions();
        }

        /// <summary>
        /// Replaces the row that is last in the selection with the rows built from the dialog's
        /// tokens, at the same position; when the replaced row was last, the final new row takes
        /// over the mark.
        /// </summary>
        private void ReplaceCondition(List<ConditionToken> newConditions) {
            ObservableCollection<ConditionEntry> newEntries = CreateConditionEntries(newConditions);
            ConditionEntry entry = this.selectedConditions.Last();
            ConditionEntry last = Conditions.Last();

            int index = Conditions.IndexOf(entry);
            Conditions.RemoveAt(index);
            foreach (var newEntry in newEntries) {
                Conditions.Insert(index, newEntry);
                index++;
            }

            if (entry == last) {
                Conditions.Last().IsLast = true;
            }

            conditionsModified = true;
            IsModified = true;
            ValidateConditions();
        }

        /// <summary>
        /// Returns -1 unless exactly one row is selected.
        /// </summary>
        private int GetConditionIndex() {
            return (selectedConditions != null) && (selectedConditions.Count == 1) ? Conditions.IndexOf(selectedConditions[0]) : -1;
        }

        /// <summary>
        /// Returns -1 unless exactly one reaction is selected.
        /// </summary>
        private int GetOrderIndex() {
            return (selectedOrders != null) && (selectedOrders.Count == 1) ? Orders.IndexOf(selectedOrders[0]) : -1;
        }

        private int GetOrderInsertIndex() {
            if (selectedOrders == null || selectedOrders.Count == 0) {
                return Orders.Count;
            } else {
                var last = selectedOrders.Last();
                return Orders.IndexOf(last) + 1;
            }
        }

        /// <summary>
        /// Inserts after the last selected reaction, or at the end, and marks the reactions as
        /// pending.
        /// </summary>
        private void InsertOrder(CommandReaction order) {
            int index = GetOrderInsertIndex();
            Orders.Insert(index,order);
            ordersModified = true;
            IsModified = true;
        }

        /// <summary>
        /// The new reaction takes the old one's position.
        /// </summary>
        private void ReplaceOrder(CommandReaction oldOrder, CommandReaction newOrder) {
            int index = Orders.IndexOf(oldOrder);
            Orders.RemoveAt(index);
            Orders.Insert(index, newOrder);
            ordersModified = true;
            IsModified = true;
        }

        /// <summary>
        /// Non-null means at least one row is selected.
        /// </summary>
        private bool IsAnyConditionSelected(object parameter) {
            return selectedConditions != null;
        }

        private bool IsOneConditionSelected(object parameter) {
            return (selectedConditions != null) && (selectedConditions.Count == 1);
        }

        /// <summary>
        /// After removal the row that now ends the list is marked last, since the removed rows may
        /// have held the mark.
        /// </summary>
        private void RemoveCondition(object parameter) {
            if (selectedConditions != null) {
                foreach (var condition in selectedConditions) {
                    Conditions.Remove(condition);
                }
                var last = Conditions.LastOrDefault();
                if (last != null) {
                    last.IsLast = true;
                }

                conditionsModified = true;
                IsModified = true;
                ValidateConditions();
            }
        }

        /// <summary>
        /// The copy gets cloned tokens and goes right after its source; if the source was last, the
        /// mark moves to the copy.
        /// </summary>
        private void CloneCondition(Selector selector) {
            ConditionEntry entry = SelectedConditionEntry;
            ConditionEntry newEntry = entry.Clone();
            if (entry.IsLast) {
                entry.IsLast = false;
                newEntry.IsLast = true;
            }

            var index = Conditions.IndexOf(entry) + 1;
            Conditions.Insert(index, newEntry);

            conditionsModified = true;
            IsModified = true;
            ValidateConditions();

            if (selector != null) {
                selector.SelectedIndex = index;
            }
        }

        private bool CanEditCondition(object parameter) {
            return (selectedConditions != null) && (selectedConditions.Count == 1);
        }

        /// <summary>
        /// The dialog receives the row's emitted tokens, so a trailing AND/OR on the last row is
        /// not passed in.
        /// </summary>
        private void EditCondition(object parameter) {
            var conditionView = new ConditionView(SelectedConditionEntry.GetTokens(), appObjectList,
                _rootView, logs, states, variableList, scheduleList, 
                userList, personList, operatorSubset, damageTypes, polonLines,
                virtualZone, virtualZoneComposition, triggList, _compositePersons, logCategories);

            Show.ControlInWindow(conditionView);
            if (conditionView.Conditions != null) {
                ReplaceCondition(conditionView.Conditions);
            }
        }

        /// <summary>
        /// Allowed when one row is selected and it is not at the final index.
        /// </summary>
        private bool CanConditionUp(Selector selector) {
            return IsOneConditionSelected(null) && (GetConditionIndex() < Conditions.Count - 1);
        }

        /// <summary>
        /// Moves the selected row to the next higher index. Example: with four rows, the row at
        /// index 2 moves to 3; since 3 is the final index it is marked last and the row now at
        /// index 2 loses the mark.
        /// </summary>
        private void UpCondition(Selector selector) {
            var index = GetConditionIndex();
            var entry = Conditions[index];
            Conditions.RemoveAt(index);
            Conditions.Insert(index + 1, entry);
            if (selector != null) {
                selector.SelectedIndex = index + 1;
            }
            if (index + 1 == Conditions.Count - 1) {
                entry.IsLast = true;
                if (Conditions.Count > 1) {
                    Conditions[index].IsLast = false;
                }
            }
            conditionsModified = true;
            IsModified = true;
            ValidateConditions();
        }

        /// <summary>
        /// Allowed when one row is selected and it is not at index 0.
        /// </summary>
        private bool CanConditionDown(Selector selector) {
            return IsOneConditionSelected(null) && (GetConditionIndex() > 0);
        }

        /// <summary>
        /// Moves the row to the next lower index. If it was the final row, the row that now ends
        /// the list takes the mark: with four rows, moving index 3 to 2 marks the row now at index
        /// 3.
        /// </summary>
        private void DownCondition(Selector selector) {
            var index = GetConditionIndex();
            var entry = Conditions[index];
            Conditions.RemoveAt(index);
            Conditions.Insert(index - 1, entry);
            if (selector != null) {
                selector.SelectedIndex = index - 1;
            }
            if (index == Conditions.Count - 1) {
                entry.IsLast = false;
                var last = Conditions.LastOrDefault();
                if (last != null) {
                    last.IsLast = true;
                }
            }
            conditionsModified = true;
            IsModified = true;
            ValidateConditions();
        }

        /// <summary>
        /// The reaction dialog gets each trigger in the view and the selected one; a reaction is
        /// added only when the dialog was not cancelled and produced one.
        /// </summary>
        private void AddOrder(object parameter) {
            var reactionWindow = new ConfigCommandReactionWindow(Triggers.Select(adapter => adapter.Trigger).ToList(), 
                SelectedTrigger.Trigger, variableList, true)
            { ConfigurationMenuParent = ConfigurationMenuParent };
            Show.ControlInWindow(reactionWindow);

            if ((((IDialogResult)reactionWindow).DialogResult != System.Windows.Forms.DialogResult.Cancel) && (reactionWindow.NewReaction != null)) {
                InsertOrder(reactionWindow.NewReaction);
            }
        }

        /// <summary>
        /// True when at least one reaction is selected.
        /// </summary>
        private bool IsAnyOrderSelected(object parameter) {
            return selectedOrders != null && selectedOrders.Count > 0;
        }

        private bool CanRemoveOrder(object parameter) {
            return (selectedOrders != null);
        }

        private void RemoveOrder(object parameter) {
            if (selectedOrders != null) {
                foreach (var order in selectedOrders) {
                    Orders.Remove(order);
                }
                ordersModified = true;
                IsModified = true;
            }
        }

        private bool IsOneOrderSelected(object parameter) {
            return selectedOrders != null && selectedOrders.Count == 1;
        }

        /// <summary>
        /// The copy is inserted after the last selected reaction, which is the selected one since
        /// exactly one is required.
        /// </summary>
        private void CloneOrder(object parameter) {
            InsertOrder(SelectedOrder.Clone());
        }

        private bool CanEditOrder(object parameter) {
            return selectedOrders != null && selectedOrders.Count == 1;
        }

        /// <summary>
        /// Loads the selected reaction into the dialog; unless it is cancelled, the dialog's result
        /// replaces it at the same position.
        /// </summary>
        private void EditOrder(object parameter) {
            var reactionWindow = new ConfigCommandReactionWindow(Triggers.Select(adapter => adapter.Trigger).ToList(),
                SelectedTrigger.Trigger, variableList)
            { ConfigurationMenuParent = ConfigurationMenuParent };
            reactionWindow.EditReaction(SelectedOrder);

            Show.ControlInWindow(reactionWindow);
            if (((IDialogResult)reactionWindow).DialogResult != System.Windows.Forms.DialogResult.Cancel) {                
                ReplaceOrder(SelectedOrder, reactionWindow.NewReaction);
            }
        }

        /// <summary>
        /// Requires one selected reaction that is not at the final index.
        /// </summary>
        private bool CanOrderUp(Selector selector) {
            return (SelectedOrder != null) && (GetOrderIndex() < Orders.Count - 1);
        }

        /// <summary>
        /// Moves the reaction to the next higher index and selects the same item at its new place.
        /// </summary>
        private void UpOrder(Selector selector) {
            var index = GetOrderIndex();
            var entry = Orders[index];
            Orders.RemoveAt(index);
            Orders.Insert(index + 1, entry);
            if (selector != null) {
                selector.SelectedItem = entry;
            }
            ordersModified = true;
            IsModified = true;
        }

        /// <summary>
        /// Requires one selected reaction that is not at index 0.
        /// </summary>
        private bool CanOrderDown(Selector selector) {
            return (SelectedOrder != null) && (GetOrderIndex() > 0);
        }

        /// <summary>
        /// Moves the reaction to the next lower index and selects the same item at its new place.
        /// </summary>
        private void DownOrder(Selector selector) {
            var index = GetOrderIndex();
            var entry = Orders[index];
            Orders.RemoveAt(index);
            Orders.Insert(index - 1, entry);
            if (selector != null) {
                selector.SelectedItem = entry;
            }
            ordersModified = true;
            IsModified = true;
        }

        /// <summary>
        /// After the window closes, and unless a connection error is flagged, the variables are
        /// reloaded, the shown rows are rebuilt against them and each trigger's variable commands
        /// are updated.
        /// </summary>
        private void ShowVariables(object parameter) {
            Show.ControlInWindow(new ConfigVariables(variableList));
            if (ConnectionError == false) {
                variableList = GenericStatic.EnsureList<NumericVariableBase>(MessagesSender.Instance.GetVariables());
                RecreateConditions();
                UpdateCommands();
            }
        }

        /// <summary>
        /// Same for schedules; the rebuilt rows receive the new schedule list for their lookups.
        /// </summary>
        private void ShowSchedules(object parameter) {
            Show.ControlInWindow(new ConfigSchedules());
            if (ConnectionError == false) {
                scheduleList = GenericStatic.EnsureList<Schedule>(MessagesSender.Instance.GetSchedules());
                RecreateConditions();
            }
        }

        /// <summary>
        /// Same for Trigger items.
        /// </summary>
        private void ShowTriggers(object parameter)
        {
            Show.ControlInWindow(new Controls.ConfigTriggers());
            if (ConnectionError == false)
            {
                triggList = MessagesSender.Instance.GetTriggers();
                RecreateConditions();
            }
        }

        /// <summary>
        /// Writes pending edits back first so rebuilding from the trigger loses nothing; the
        /// rebuilt rows then resolve names against the reloaded lists. Nothing happens unless
        /// exactly one trigger is selected.
        /// </summary>
        private void RecreateConditions() {
            if (SelectedTrigger != null) {
                StoreChanges(SelectedTrigger.Trigger);
                if (SelectedTrigger.Trigger.Conditions == null) {
                    Conditions.Clear();
                } else {
                    Conditions = CreateConditionEntries(SelectedTrigger.Trigger.Conditions);
                }
            }
        }

        /// <summary>
        /// Calls UpdateVariableCommands for every pair of trigger and variable, then wraps Orders
        /// in a new collection so the grid rebinds.
        /// </summary>
        private void UpdateCommands() {
            foreach (ActionTriggerAdapter triggerAdapter in Triggers) {
                foreach (NumericVariableBase variable in variableList) {
                    triggerAdapter.Trigger.UpdateVariableCommands(variable);
                }
            }
            Orders = new ObservableCollection<CommandReaction>(Orders);
        }

        /// <summary>
        /// True when at least one trigger is selected.
        /// </summary>
        private bool CanReport(object parameter) {
            return (selectedTriggers != null) && (selectedTriggers.Count > 0);
        }

        /// <summary>
        /// Asks for a PDF path; when confirmed, passes one name and one pseudo-code text for each
        /// selected trigger, in selection order, to ReportGenerator.
        /// </summary>
        private void Report(object parameter) {
            SaveFileDialog saveDlg = new SaveFileDialog();
            saveDlg.FileName = ReportGenerator.CreateFileName();
            saveDlg.DefaultExt = ".pdf";
            saveDlg.Filter = Translation.dictionary.Instance["PDF Documents"] + "|*.pdf";

            // ShowDialog returns a nullable bool whose value is true only when the user confirmed.
            if (saveDlg.ShowDialog().Value) {
                List<string> names = new List<string>();
                List<string> descriptions = new List<string>();
                foreach (ActionTriggerAdapter trigger in selectedTriggers) {
                    names.Add(trigger.Name);
                    descriptions.Add(GetDescription(trigger.Trigger, appObjectList, userList, operators, scheduleList,
                        variableList, virtualZone, virtualZoneComposition, triggList, _compositePersons, logCategories));
                }
                ReportGenerator.Export(names, descriptions, saveDlg.FileName);
            }
        }

        private void Cancel(object parameter) {
        }

        /// <summary>
        /// For SaveCommand.
        /// Determines it save button is now available.
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        private bool CanSave(object parameter) {
            // Enabled only with unsaved changes and no trigger error.
            return (isModified == true) && (hasError == false);
        }

        /// <summary>
        /// For SaveCommand.
        /// Saves data.
        /// </summary>
        /// <param name="parameter">CommandParameter behind save button (not used)</param>
        private void Save(object parameter) {
            // Only the shown trigger can have pending row edits, so only it needs writing back.
            if (SelectedTrigger != null) {
                StoreChanges(SelectedTrigger.Trigger);
            }

            // Sends each trigger now in the view, which includes added ones and leaves out removed
            // ones.
            List<ActionTrigger> actionTriggers = Triggers.Select(adapter => adapter.Trigger).ToList();
            MessagesSender.Instance.SaveActionTriggers(actionTriggers);
        }

        /// <summary>
        /// Setting IsEnabled on an adapter goes through OnAttributeChanged, which marks the view
        /// modified and re-queries these four enable and disable commands.
        /// </summary>
        private bool CanDisableAll(object parameter) {
            return Triggers != null && Triggers.Any(t => t.IsEnabled);
        }

        private void DisableAll(object parameter) {
            foreach (var trigger in Triggers) {
                trigger.IsEnabled = false;
            }
        }

        private bool CanEnableAll(object parameter) {
            return Triggers != null && Triggers.Any(t => !t.IsEnabled);
        }

        private void EnableAll(object parameter) {
            foreach (var trigger in Triggers) {
                trigger.IsEnabled = true;
            }
        }

        private bool CanDisableSelected(object parameter) {
            return selectedTriggers != null && selectedTriggers.Any(t => t.IsEnabled);
        }

        private void DisableSelected(object parameter) {
            foreach (var trigger in selectedTriggers) {
                trigger.IsEnabled = false;
            }
        }

        private bool CanEnableSelected(object parameter) {
            return selectedTriggers != null && selectedTriggers.Any(t => !t.IsEnabled);
        }

        private void EnableSelected(object parameter) {
            foreach (var trigger in selectedTriggers) {
                trigger.IsEnabled = true;
            }
        }
        #endregion Private Methods
            #region Adapter creation


        /// <summary>
        /// Splits a flat token list into rows by filling slots in order and starting a new row when
        /// a token does not fit. Rows are built without a view model, so filling them raises no
        /// attribute changes; it is set once a row is complete. Example: ( A AND B ) gives a first
        /// row with the outer opening bracket, A and AND; B does not fit and starts a second row,
        /// where ) takes the inner closing slot. Callers set IsLast.
        /// </summary>
        private ObservableCollection<ConditionEntry> CreateConditionEntries(List<ConditionToken> tokens) {
            ObservableCollection<ConditionEntry> entries = new ObservableCollection<ConditionEntry>();
            if (tokens != null) {
                ConditionEntry entry = new ConditionEntry(null, scheduleList, triggList);
                foreach (ConditionToken token in tokens) {
                    if (!AddToken(entry, token)) {
                        entry.ViewModel = this;
                        entries.Add(entry);
                        entry = new ConditionEntry(null, scheduleList, triggList);
                        AddToken(entry, token);
                    }
                }
                // A row that received no token is not added, so an empty token list gives no rows.
                if (entry.GetTokenCount() > 0) {
                    entry.ViewModel = this;
                    entries.Add(entry);
                }
            }
            return entries;
        }
        /// <summary>
        /// Each adapter wraps the Cloner.CloneObject result of its trigger rather than the server
        /// object itself.
        /// </summary>
        private ObservableCollection<ActionTriggerAdapter> CreateActionTriggerAdapters(List<ActionTrigger> triggers) {
            ObservableCollection<ActionTriggerAdapter> adapters = new ObservableCollection<ActionTriggerAdapter>();
            foreach (ActionTrigger trigger in triggers) {
                ActionTriggerAdapter adapter = new ActionTriggerAdapter(this, Cloner.CloneObject(trigger));
                adapters.Add(adapter);
            }
            return adapters;
        }
        #endregion Adapter creation

        /// <summary>
        /// Copies the trigger, gives it a name that does not clash with the view's names and a new
        /// Id from Kernel.
        /// </summary>
        private ActionTriggerAdapter Clone(ActionTriggerAdapter adapter) {
            ActionTrigger newTrigger = Cloner.CloneObject(adapter.Trigger);
            newTrigger.Name = Tools.GenereteUniqueName(
                Triggers.Select(t => t.Name), newTrigger.Name);
            newTrigger.Id = Kernel.GetNewId();
            return new ActionTriggerAdapter(this, newTrigger);
        }

        /// <summary>
        /// Called by adapters when a bound value changes. Row changes revalidate and mark the rows
        /// pending; trigger changes re-query the enable and disable commands; both set IsModified.
        /// </summary>
        private void OnAttributeChanged(AdapterBase adapter) {
            if (adapter is ConditionEntry) {
                ValidateConditions();
                conditionsModified = true;
            } else if (adapter is ActionTriggerAdapter) {
                disableAllCommand.RaiseCanExecuteChanged();
                enableAllCommand.RaiseCanExecuteChanged();
                disableSelectedCommand.RaiseCanExecuteChanged();
                enableSelectedCommand.RaiseCanExecuteChanged();
            }

            IsModified = true;
        }

        /// <summary>
        /// A trigger error blocks saving at once; when it clears, CheckErrors decides whether any
        /// other adapter still blocks it.
        /// </summary>
        private void OnErrorChanged(AdapterBase adapter) {
            if (adapter is ActionTriggerAdapter) {
                if (adapter.Error != null) {
                    HasError = true;
                } else {
                    HasError = this.CheckErrors();
                }
            }
        }

        #region Validation
        /// <summary>
        /// Checks the condition rows of the selected scenario as one expression, as the server
        /// parses it (Evaluator.IsValid, ActionTrigger.BracketNestingLevel). An error names the row
        /// of the faulty token and marks the scenario; no rows is no error.
        /// </summary>
        private void ValidateConditions() {
            string error = null;
            var tokens = Conditions.SelectMany(c => c.GetTokens()).ToList();
            // An empty row list is not parsed and counts as valid.
            if (tokens.Count > 0 && !Evaluator<ConditionToken, bool>.IsValid(tokens, ActionTrigger.BracketNestingLevel, out _, out var result)) {
                // Example: rows with 3, 2 and 4 emitted tokens and an error at token index 4;
                // GetConditionEntry passes the first 3 tokens, finds 4 within the second row's
                // range 3 to 4, and the message ends with " (2)".
                ConditionEntry entry = GetConditionEntry(result.TokenIndex);
                error = Translation.dictionary.Instance[result.ErrorType.ToString()]
                    + (entry != null ? " (" + (Conditions.IndexOf(entry) + 1) + ")" : string.Empty);
            }
            ConditionsError = error;
            // The flag lands on the shown trigger's adapter, where CheckErrors reads it.
            if (SelectedTrigger != null) {
                SelectedTrigger.ConditionsError = error != null;
            }
        }

        /// <summary>
        /// Adds up the rows' emitted token counts until the index falls inside a row; an index past
        /// the end gives null and the message has no row number.
        /// </summary>
        private ConditionEntry GetConditionEntry(int tokenIndex) {
            int passed = 0;
            for (int i = 0; i < Conditions.Count; i++) {
                int count = Conditions[i].GetTokenCount();
                if ((passed <= tokenIndex) && (tokenIndex < passed + count)) {
                    return Conditions[i];
                }
                passed += count;
            }
            return null;
        }

        /// <summary>
        /// Returns the error text when another adapter has the same name, compared with ordinal
        /// string equality, and null otherwise.
        /// </summary>
        private string ValidateTriggerName(ActionTriggerAdapter adapter)
        {
            ActionTriggerAdapter duplicate = Triggers.Where(t => t != adapter && t.Name == adapter.Name).FirstOrDefault();
            if (duplicate != null) {
                return Translation.dictionary.Instance["There mustn't be two scenarios with the same name"];
            }
            return null;
        }

        /// <summary>
        /// True when any adapter has its condition error flag set or a non-null Error.
        /// </summary>
        private bool CheckErrors() {
            foreach (ActionTriggerAdapter adapter in Triggers) {
                if (adapter.ConditionsError || adapter.Error != null) {
                    return true;
                }
            }
            return false;
        }
        #endregion Validation

       
        #region Adapters

        /// <summary>
        /// One row of the condition grid: seven token slots in emission order, selectors for
        /// schedule or trigger conditions, and commands that toggle brackets, NOT and AND/OR.
        /// </summary>
        internal class ConditionEntry : AdapterBase {

            /// <summary>
            /// The values index the slot array and fix the emitted order; IndexCount is the number
            /// of slots.
            /// </summary>
            public enum TokenIndex {
                OuterOpeningBracket,
                Not,
                InnerOpeningBracket,
                Condition,
                InnerClosingBracket,
                AndOr,
                OuterClosingBracket,
                IndexCount
            }

            private ConditionToken[] conditions;
            private Schedule schedule;
            private Trigger trigger;
            private bool isLast;

            /// <summary>
            /// Token setters call OnAttributeChanged, which does nothing while the view model is
            /// null.
            /// </summary>
            public ConditionEntry(ActionTriggersViewModel viewModel, List<Schedule> schedules, List<Trigger> triggers) : base(viewModel) {
                this.conditions = new ConditionToken[(int)TokenIndex.IndexCount];
                this.Schedules = schedules;
                this.Triggerss = triggers;
                NotCommand = new RelayCommand<object>(AddRemoveNot, null);
                BracketCommand = new RelayCommand<TokenIndex>(AddRemoveBracket, null);
                AndOrCommand = new RelayCommand<object>(ChangeAndOr, null);
            }

            /// <summary>
            /// Each slot setter writes only on change, raises the matching description property and
            /// reports the change to the view model.
            /// </summary>
            public NotOperator Not {
                get { return this.conditions[(int)TokenIndex.Not] as NotOperator; }
                set {
                    if (Not != value) {
                        this.conditions[(int)TokenIndex.Not] = value;
                        OnPropertyChanged(nameof(NotDescription));
                        OnAttributeChanged();
                    }
                }
            }
            /// <summary>
            /// Each description is null when its slot is empty or there is no view model.
            /// </summary>
            public string NotDescription {
                get {
                    if (Not == null || ViewModel == null) {
                        return null;
                    }
                    return ViewModel.GetDescription(Not);
                }
            }
            public Bracket OuterOpeningBracket {
                get { return this.conditions[(int)TokenIndex.OuterOpeningBracket] as Bracket; }
                set {
                    if (OuterOpeningBracket != value) {
                        this.conditions[(int)TokenIndex.OuterOpeningBracket] = value;
                        OnPropertyChanged(nameof(OuterOpeningBracketDescription));
                        OnAttributeChanged();
                    }
                }
            }
            public string OuterOpeningBracketDescription {
                get {
                    if (OuterOpeningBracket == null || ViewModel == null) {
                        return null;
                    }
                    return ViewModel.GetDescription(OuterOpeningBracket);
                }
            }
            /// <summary>
            /// Fixed values for BracketCommand's parameter, matching the cases AddRemoveBracket
            /// handles.
            /// </summary>
            public TokenIndex OuterOpeningBracketIndex {
                get { return TokenIndex.OuterOpeningBracket; }
            }

            public Bracket InnerOpeningBracket {
                get { return this.conditions[(int)TokenIndex.InnerOpeningBracket] as Bracket; }
                set {
                    if (InnerOpeningBracket != value) {
                        this.conditions[(int)TokenIndex.InnerOpeningBracket] = value;
                        OnPropertyChanged(nameof(InnerOpeningBracketDescription));
                        OnAttributeChanged();
                    }
                }
            }
            public string InnerOpeningBracketDescription {
                get {
                    if (InnerOpeningBracket == null || ViewModel == null) {
                        return null;
                    }
                    return ViewModel.GetDescription(InnerOpeningBracket);
                }
            }
            public TokenIndex InnerOpeningBracketIndex {
                get { return TokenIndex.InnerOpeningBracket; }
            }

            /// <summary>
            /// A condition change raises Description.
            /// </summary>
            public TriggerConditionBase Condition {
                get { return this.conditions[(int)TokenIndex.Condition] as TriggerConditionBase; }
                set {
                    if (Condition != value) {
                        this.conditions[(int)TokenIndex.Condition] = value;
                        OnPropertyChanged(nameof(Description));
                        OnAttributeChanged();
                    }
                }
            }

            public BinaryOperatorBase AndOr {
                get { return this.conditions[(int)TokenIndex.AndOr] as BinaryOperatorBase; }
                set {
                    if (AndOr != value) {
                        this.conditions[(int)TokenIndex.AndOr] = value;
                        OnPropertyChanged(nameof(AndOrDescription));
                        OnAttributeChanged();
                    }
                }
            }
            public string AndOrDescription {
                get {
                    if (AndOr == null || ViewModel == null) {
                        return null;
                    }
                    return ViewModel.GetDescription(AndOr);
                }
            }

            public Bracket InnerClosingBracket {
                get { return this.conditions[(int)TokenIndex.InnerClosingBracket] as Bracket; }
                set {
                    if (InnerClosingBracket != value) {
                        this.conditions[(int)TokenIndex.InnerClosingBracket] = value;
                        OnPropertyChanged(nameof(InnerClosingBracketDescription));
                        OnAttributeChanged();
                    }
                }
            }
            public string InnerClosingBracketDescription {
                get {
                    if (InnerClosingBracket == null || ViewModel == null) {
                        return null;
                    }
                    return ViewModel.GetDescription(InnerClosingBracket);
                }
            }
            public TokenIndex InnerClosingBracketIndex {
                get { return TokenIndex.InnerClosingBracket; }
            }
            public Bracket OuterClosingBracket {
                get { return this.conditions[(int)TokenIndex.OuterClosingBracket] as Bracket; }
                set {
                    if (OuterClosingBracket != value) {
                        this.conditions[(int)TokenIndex.OuterClosingBracket] = value;
                        OnPropertyChanged(nameof(OuterClosingBracketDescription));
                        OnAttributeChanged();
                    }
                }
            }
            public string OuterClosingBracketDescription {
                get {
                    if (OuterClosingBracket == null || ViewModel == null) {
                        return null;
                    }
                    return ViewModel.GetDescription(OuterClosingBracket);
                }
            }
            public TokenIndex OuterClosingBracketIndex {
                get { return TokenIndex.OuterClosingBracket; }
            }

            /// <summary>
            /// Raises the change under the name Schedules; on a real change it copies the chosen
            /// schedule's Id into a ScheduleCondition, while setting null leaves the stored id as
            /// it was.
            /// </summary>
            public Schedule Schedule {
                get { return schedule; }
                set {
                    if (SetProperty(ref schedule, value, nameof(Schedules))) {
                        ScheduleCondition scheduleCondition = Condition as ScheduleCondition;
                        if (scheduleCondition != null && schedule != null) {
                            scheduleCondition.ScheduleId = schedule.Id;
                        }
                        OnAttributeChanged();
                    }
                }
            }

            public List<Schedule> Schedules { get; private set; }

            /// <summary>
            /// Tell the view which selector applies to the row's condition type.
            /// </summary>
            public bool HasSchedule {
                get { return Condition is ScheduleCondition; }
            }
            public bool HasScheduleOrTrigger {
                get { return HasSchedule || HasTrigger; }
            }

            /// <summary>
            /// Same pattern for a TriggerCondition, raising the change under the name "Triggers".
            /// </summary>
            public Trigger Trigger {
                get { return trigger; }
                set {
                    if (SetProperty(ref trigger, value, "Triggers"))
                    {
                        TriggerCondition triggerCondition = Condition as TriggerCondition;
                        if (triggerCondition != null && trigger != null)
                        {
                            triggerCondition.TriggerId = trigger.Id;
                        }
                        OnAttributeChanged();
                    }
                }
            }

            public List<Trigger> Triggerss { get; private set; }

            public bool HasTrigger
            {
                get { return Condition is TriggerCondition; }
            }

            /// <summary>
            /// Marks the final row; only that row leaves its AND/OR out of token counts and emitted
            /// tokens.
            /// </summary>
            public bool IsLast {
                get { return isLast; }
                set { SetProperty(ref isLast, value); }
            }

            /// <summary>
            /// Full text of the row's condition through the view model's GetDescription; null
            /// without a view model.
            /// </summary>
            public string Description {
                get {
                    if (ViewModel == null) {
                        return null;
                    }
                    return ViewModel.GetDescription(Condition);
                }
            }

            public RelayCommand<object> NotCommand { get; set; }
            public RelayCommand<TokenIndex> BracketCommand { get; set; }
            public RelayCommand<object> AndOrCommand { get; set; }

            /// <summary>
            /// Copies each filled slot with the token's own Clone and shares the schedule and
            /// trigger lists; IsLast and the selected Schedule and Trigger objects are not carried
            /// over.
            /// </summary>
            public ConditionEntry Clone() {
                ConditionEntry entry = new ConditionEntry(ViewModel, this.Schedules, this.Triggerss);
                for (int i = 0; i < (int)TokenIndex.IndexCount; i++) {
                    if (this.conditions[i] != null) {
                        entry.conditions[i] = this.conditions[i].Clone();
                    }
                }
                return entry;
            }

            /// <summary>
            /// Counts filled slots except the excluded one; the last row holding ( A AND counts 2.
            /// </summary>
            public int GetTokenCount() {
                int count = 0;
                int excludedIndex = GetExcludedIndex();
                for (int i = 0; i < (int)TokenIndex.IndexCount; i++) {
                    if (i != excludedIndex) {
                        if (conditions[i] != null) {
                            count++;
                        }
                    }
                }
                return count;
            }

            /// <summary>
            /// Appends filled slots in slot order, skipping the excluded one; this is the order
            /// StoreChanges and validation see.
            /// </summary>
            public void AddTokens(List<ConditionToken> tokens) {
                int excludedIndex = GetExcludedIndex();
                for (int i = 0; i < (int)TokenIndex.IndexCount; i++) {
                    if (i != excludedIndex) {
                        if (conditions[i] != null) {
                            tokens.Add(conditions[i]);
                        }
                    }
                }
            }

            public List<ConditionToken> GetTokens() {
                List<ConditionToken> tokens = new List<ConditionToken>();
                AddTokens(tokens);
                return tokens;
            }

            /// <summary>
            /// -1 matches no slot, so rows that are not last emit all their slots.
            /// </summary>
            private int GetExcludedIndex() {
                return IsLast ? (int)TokenIndex.AndOr : -1;
            }

            /// <summary>
            /// Toggles the bracket slot named by the parameter; other indexes are ignored.
            /// </summary>
            private void AddRemoveBracket(TokenIndex bracket) {
                switch (bracket) {
                    case TokenIndex.OuterOpeningBracket:
                        if (OuterOpeningBracket == null) {
                            OuterOpeningBracket = CommonConditionTokens.OpeningBracket;
                        } else {
                            OuterOpeningBracket = null;
                        }
                        break;
                    case TokenIndex.InnerOpeningBracket:
                        if (InnerOpeningBracket == null) {
                            InnerOpeningBracket = CommonConditionTokens.OpeningBracket;
                        } else {
                            InnerOpeningBracket = null;
                        }
                        break;
                    case TokenIndex.InnerClosingBracket:
                        if (InnerClosingBracket == null) {
                            InnerClosingBracket = CommonConditionTokens.ClosingBracket;
                        } else {
                            InnerClosingBracket = null;
                        }
                        break;
                    case TokenIndex.OuterClosingBracket:
                        if (OuterClosingBracket == null) {
                            OuterClosingBracket = CommonConditionTokens.ClosingBracket;
                        } else {
                            OuterClosingBracket = null;
                        }
                        break;
                    default:
                        break;
                }
            }

            /// <summary>
            /// Toggles the NOT slot.
            /// </summary>
            private void AddRemoveNot(object parameter) {
                if (Not == null) {
                    Not = CommonConditionTokens.NotOperator;
                } else {
                    Not = null;
                }
            }

            /// <summary>
            /// Cycles empty, AND, OR, AND; this command never clears the slot.
            /// </summary>
            private void ChangeAndOr(object parameter) {
                if (AndOr == null) {
                    AndOr = CommonConditionTokens.AndOperator;
                } else if (AndOr is AndOperator) {
                    AndOr = CommonConditionTokens.OrOperator;
                } else {
                    AndOr = CommonConditionTokens.AndOperator;
                }
            }
        }

        /// <summary>
        /// Shared base of the row and trigger adapters: holds an error text and forwards attribute
        /// and error changes to the owning view model when there is one.
        /// </summary>
        internal abstract class AdapterBase : BindableBase, IDataErrorInfo {
            protected string error;

            protected AdapterBase(ActionTriggersViewModel viewModel) {
                ViewModel = viewModel;
            }

            public ActionTriggersViewModel ViewModel { get; set; }

            public string Error {
                get {
                    return error;
                }
                // OnErrorChanged runs only when the text actually changes.
                set {
                    if (SetProperty(ref error, value)) {
                        OnErrorChanged();
                    }
                }
            }

            /// <summary>
            /// Reports the error only for the Error column.
            /// </summary>
            public virtual string this[string columnName] {
                get {
                    if ((this.error != null) && (columnName == nameof(Error))) {
                        return error;
                    }
                    return null;
                }
            }

            protected void OnAttributeChanged() {
                if (ViewModel != null) {
                    ViewModel.OnAttributeChanged(this);
                }
            }

            protected virtual void OnErrorChanged() {
                if (ViewModel != null) {
                    ViewModel.OnErrorChanged(this);
                }
            }
        }


        /// <summary>
        /// Wraps one ActionTrigger for the grid, writing Name and IsEnabled straight into it.
        /// </summary>
        internal class ActionTriggerAdapter : AdapterBase {
            public ActionTriggerAdapter(ActionTriggersViewModel viewModel, ActionTrigger trigger) : base(viewModel) {
                Trigger = trigger;
            }

            public ActionTrigger Trigger { get; set; }

            /// <summary>
            /// The setter reports the change to the view model but raises no PropertyChanged of its
            /// own.
            /// </summary>
            public string Name {
                get {
                    return Trigger.Name;
                }
                set {
                    if (Trigger.Name != value) {
                        Trigger.Name = value;
                        OnAttributeChanged();
                    }
                }
            }
            /// <summary>
            /// The setter reports the change and raises PropertyChanged, so enable and disable
            /// commands update the check box.
            /// </summary>
            public bool IsEnabled {
                get {
                    return Trigger.IsEnabled;
                }
                set {
                    if (Trigger.IsEnabled != value) {
                        Trigger.IsEnabled = value;
                        OnAttributeChanged();
                        OnPropertyChanged(nameof(IsEnabled));
                    }
                }
            }

            /// <summary>
            /// When WPF asks about the Name column, the duplicate check runs and sets Error, which
            /// through OnErrorChanged updates HasError; the current Error is returned for every
            /// column.
            /// </summary>
            public override string this[string columnName] {
                get {
                    if ((columnName == nameof(Name)) && (ViewModel != null)) {
                        Error = ViewModel.ValidateTriggerName(this);
                    }
                    return Error;
                }
            }

            /// <summary>
            /// Set by ValidateConditions while this trigger's rows are shown and read by
            /// CheckErrors.
            /// </summary>
            public bool ConditionsError { get; set; }
        }
        #endregion Adapters
    }
}
