/*
 * Edits one entry of an action trigger's condition list, which is either a bare operator token or
 * a condition of one trigger kind. The constructor builds one sub-view-model per trigger kind in
 * an array indexed by TriggerType. It then replays the given tokens so that the matching kind is
 * selected and its sub-view-model is filled. Choosing a trigger makes SelectedCondition point at
 * that array slot and copies the trigger and the current operator into it. Save gathers the slot's
 * tokens, or only the operator when no trigger is chosen, into Conditions. Load and Unload wrap
 * the element slot's Initialize and Uninitialize.
 */
using Logs.Enum;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.AccessHolders;
using Calsavex.NIS.Common.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using DorsaTor.Essential;
using Person = Calsavex.NIS.Common.Person;

namespace Calsavex.NIS.Client.ActionTriggers
{
    class ConditionViewModel : ViewModelBase
    {
        Tuple<OperatorBase, string> _selectedOperator;
        Tuple<TriggerType, string> _selectedTrigger;
        private List<ConditionToken> conditions;
        /// <summary>
        /// One slot per TriggerType value, reached by casting the enum to int. The constructor
        /// fills it, and the two element kinds point at a single shared instance.
        /// </summary>
        ConditionViewModelBase[] _conditionViewModels;

        /// <summary>
        /// The lists are handed to the slot view models that need them. Initialize(tokens) runs
        /// last because it reads Triggers, Operators and the filled slots.
        /// </summary>
        public ConditionViewModel(List<ConditionToken> tokens, List<AppObject> appObjects, TreeNodeView<AppObjectAdapter> treeView, List<Tuple<LogType, string>> logs,
            List<System.Tuple<State, string>> states,
            List<NumericVariableBase> variables, List<Schedule> schedules, List<DorsaTor.Essential.User> users,
            List<Person> persons, List<Tuple<OperatorBase, string>> operators,
            List<Tuple<string, string>> damages, int polonLines, List<VirtualZone> virtualZone, List<VirtualZoneComposition> virtualZoneComposition
            , List<DorsaTor.Essential.Trigger> triggers, List<CompositePerson> compositePersons, List<System.Tuple<LogCategory, string>> logCategories)
        {
            Triggers = CreateTriggers();
            Operators = operators;
            // operators[0] becomes the default, so the list must hold at least one entry or the
            // indexing throws. No trigger is selected yet, so the setter only stores the value.
            SelectedOperator = operators[0];

            _conditionViewModels = new ConditionViewModelBase[10];
            _conditionViewModels[(int)TriggerType.Log] = new ElementConditionViewModel(appObjects, treeView, logs, states, persons, compositePersons, damages, polonLines, logCategories, users);
            // Device events and state changes share one ElementConditionViewModel instance, so
            // switching between these two triggers keeps whatever was already entered.
            _conditionViewModels[(int)TriggerType.State] = _conditionViewModels[(int)TriggerType.Log];
            _conditionViewModels[(int)TriggerType.LogCategory] = new LogCategoryConditionViewModel(logCategories);
            _conditionViewModels[(int)TriggerType.LogAccountApp] = new ApplicationConditionViewModel(users);
            _conditionViewModels[(int)TriggerType.ButtonOrCommand] = new ManualConditionViewModel();
            _conditionViewModels[(int)TriggerType.IdleTimeout] = new IdleConditionViewModel(users);
            _conditionViewModels[(int)TriggerType.Schedule] = new ScheduleConditionViewModel(schedules);
            _conditionViewModels[(int)TriggerType.Variable] = new VariableConditionViewModel(variables);
            _conditionViewModels[(int)TriggerType.VirtualZone] = new VirtualZoneConditionViewModel(virtualZone, virtualZoneComposition);
            _conditionViewModels[(int)TriggerType.Trigger] = new TimeTriggerConditionViewModel(triggers);

            // Replays existing tokens. With null tokens nothing is selected and Conditions stays
            // null, so AddOrOkText shows "Add".
            Initialize(tokens);
        }

        public Tuple<TriggerType, string> SelectedTrigger
        {
            get { return _selectedTrigger; }
            set
            {
                // The slot is updated only when SetProperty reports a change, so choosing the same
                // trigger again does not re-push the operator.
                if (SetProperty(ref _selectedTrigger, value))
                {
                    // SelectedCondition already reads the new trigger here, so both values go to
                    // the newly chosen slot view model.
                    SelectedCondition.SelectedTrigger = _selectedTrigger;
                    SelectedCondition.SelectedOperator = SelectedOperator;
                    // SelectedCondition has no field of its own and is computed from
                    // SelectedTrigger, so its change has to be raised by hand.
                    OnPropertyChanged("SelectedCondition");
                }
            }
        }

        public ConditionViewModelBase SelectedCondition
        {
            get
            {
                // Before any trigger is chosen there is no slot to show, and callers such as the
                // SelectedOperator setter check for this null.
                if (SelectedTrigger == null)
                    return null;
                return _conditionViewModels[(int)SelectedTrigger.Item1];
            }
        }

        public Tuple<OperatorBase, string> SelectedOperator
        {
            get { return _selectedOperator; }
            set
            {
                // If no trigger is chosen yet, the operator is only stored. It is forwarded later
                // when SelectedTrigger changes.
                if (SetProperty(ref _selectedOperator, value) && SelectedCondition != null)
                    SelectedCondition.SelectedOperator = _selectedOperator;
            }
        }
        public List<Tuple<TriggerType, string>> Triggers { get; private set; }
        public List<Tuple<OperatorBase, string>> Operators { get; private set; }
        public List<ConditionToken> Conditions { get => conditions; private set => conditions = value; }
        /// <summary>
        /// Conditions is non-null when existing tokens were passed in, or after a Save that
        /// produced at least one token. For example, a new entry shows "Add" and shows "Ok" once
        /// Save has stored a result.
        /// </summary>
        public string AddOrOkText => Conditions == null ? Translation.dictionary.Instance["Add"] : Translation.dictionary.Instance["Ok"];
        /// <summary>
        /// Only the Log slot needs loading and unloading. The State slot points to the same
        /// instance.
        /// </summary>
        public void Load()
        {
            ((ElementConditionViewModel)_conditionViewModels[(int)TriggerType.Log]).Initialize();
        }

        /// <summary>
        /// Counterpart of Load; it acts on the same shared element slot that the Log and State
        /// triggers use.
        /// </summary>
        public void Unload()
        {
            ((ElementConditionViewModel)_conditionViewModels[(int)TriggerType.Log]).Uninitialize();
        }

        /// <summary>
        /// Checks the concrete person types in order and returns the first match's device id. Any
        /// other person falls back to the ACParentId of its first card, and -1 is returned when
        /// there is no card list or it is empty. For example, a plain Person with two cards yields
        /// Cards[0].ACParentId.
        /// </summary>
        public static long GetSystemId(Person person)
        {
            if (person is Personnel)
                return ((Personnel)person).deviceId;
            else if (person is GalaxyPersonel)
                return ((GalaxyPersonel)person).deviceId;
            else if (person is SiemensPersonel)
                return ((SiemensPersonel)person).deviceId;
            else if (person is HartmannPersonel)
                return ((HartmannPersonel)person).deviceId;
            else if (person is AssaPerson)
                return ((AssaPerson)person).DeviceId;
            else if (person is KantechRestPerson)
                return ((KantechRestPerson)person).DeviceId;
            else if (person is SaikPerson)
                return ((SaikPerson)person).DeviceId;
            else if (person.Cards != null && person.Cards.Count > 0)
                return person.Cards[0].ACParentId;
            else return -1;
        }

        /// <summary>
        /// Entries are listed in display order, and their labels are looked up in the translation
        /// dictionary once, when the list is built.
        /// </summary>
        private static List<Tuple<TriggerType, string>> CreateTriggers()
        {
            return new List<Tuple<TriggerType, string>> {
                new Tuple<TriggerType, string>(TriggerType.Log, Translation.dictionary.Instance ["Occurrence of an event device"]),
                new Tuple<TriggerType, string>(TriggerType.LogApp, Translation.dictionary.Instance["Occurrence of an event application"]),
                new Tuple<TriggerType, string>(TriggerType.LogCategory, Translation.dictionary.Instance["Log category"]),
                new Tuple<TriggerType, string>(TriggerType.State, Translation.dictionary.Instance["Device state change"]),
                new Tuple<TriggerType, string>(TriggerType.Schedule, Translation.dictionary.Instance["Schedule event"]),
                new Tuple<TriggerType, string>(TriggerType.IdleTimeout, Translation.dictionary.Instance["Occurrence of an Idle"]),
                new Tuple<TriggerType, string>(TriggerType.ButtonOrCommand, Translation.dictionary.Instance["Button or command"]),
                new Tuple<TriggerType, string>(TriggerType.Variable, Translation.dictionary.Instance["Changing variable value"]),
                new Tuple<TriggerType, string>(TriggerType.VirtualZone, Translation.dictionary.Instance["Virtual zone template change"]),
                new Tuple<TriggerType, string>(TriggerType.Trigger, Translation.dictionary.Instance["Trigger event"])
            };
        }

        /// <summary>
        /// Tokens are handled in list order, and within one token the first matching type check
        /// wins. When several condition tokens are present, the last one decides SelectedTrigger.
        /// Tokens matching none of the types are ignored.
        /// </summary>
        private void Initialize(List<ConditionToken> tokens)
        {
            Conditions = tokens;
            if (Conditions != null)
                foreach (var token in Conditions)
                    if (token is BinaryOperatorBase)
                        Initialize((BinaryOperatorBase)token);
                    else if (token is AppObjectEventCondition)
                        Initialize((AppObjectEventCondition)token);
                    else if (token is AppEventCondition)
                        Initialize((AppEventCondition)token);
                    else if (token is AppObjectStateCondition)
                        Initialize((AppObjectStateCondition)token);
                    else if (token is ScheduleCondition)
                        Initialize((ScheduleCondition)token);
                    else if (token is ManualCondition)
                        Initialize((ManualCondition)token);
                    else if (token is IdleCondition)
                        Initialize((IdleCondition)token);
                    else if (token is VariableConditionBase)
                        Initialize((VariableConditionBase)token);
                    else if (token is VirtualZoneAppearanceCondition)
                        Initialize((VirtualZoneAppearanceCondition)token);
                    else if (token is TriggerCondition)
                        Initialize((TriggerCondition)token);
                    else if (token is LogCategoryCondition)
                        Initialize((LogCategoryCondition)token);
        }

        private void Initialize(BinaryOperatorBase function)
        {
            // The field is written directly, bypassing the setter, so no change is raised and
            // nothing is forwarded to a slot. The operator reaches a slot only if a later token
            // changes SelectedTrigger, because the setter copies SelectedOperator across. If no
            // entry of Operators equals the token, the operator becomes null.
            _selectedOperator = Operators
                 .Where(o => ((ConditionToken)o.Item1).Equals((ConditionToken)function))
                 .FirstOrDefault();
        }

        private void Initialize(Calsavex.NIS.Common.AppEventCondition eventAppCondition)
        {
            // SelectedTrigger must be set before the cast, because SelectedCondition is derived
            // from it. Without that step the cast would act on null or on the previously selected
            // slot.
            SelectedTrigger = ConditionViewModelBase.GetTupleFromList(TriggerType.LogApp, Triggers);
            ((ApplicationConditionViewModel)SelectedCondition).Initialize(eventAppCondition);
        }
        private void Initialize(Calsavex.NIS.Common.LogCategoryCondition eventCondition)
        {
            SelectedTrigger = ConditionViewModelBase.GetTupleFromList(TriggerType.LogCategory, Triggers);
            ((LogCategoryConditionViewModel)SelectedCondition).Initialize(eventCondition);
        }

        private void Initialize(Calsavex.NIS.Common.AppObjectEventCondition eventCondition)
        {
            // The event and state variants both cast to ElementConditionViewModel, because the Log
            // and State slots hold the same object.
            SelectedTrigger = ConditionViewModelBase.GetTupleFromList(TriggerType.Log, Triggers);
            ((ElementConditionViewModel)SelectedCondition).Initialize(eventCondition);
        }

        private void Initialize(Calsavex.NIS.Common.AppObjectStateCondition stateCondition)
        {
            SelectedTrigger = ConditionViewModelBase.GetTupleFromList(TriggerType.State, Triggers);
            ((ElementConditionViewModel)SelectedCondition).Initialize(stateCondition);
        }

        private void Initialize(Calsavex.NIS.Common.ScheduleCondition scheduleCondition)
        {
            SelectedTrigger = ConditionViewModelBase.GetTupleFromList(TriggerType.Schedule, Triggers);
            ((ScheduleConditionViewModel)SelectedCondition).Initialize(scheduleCondition);
        }

        private void Initialize(Calsavex.NIS.Common.IdleCondition manualCondition)
        {
            SelectedTrigger = ConditionViewModelBase.GetTupleFromList(TriggerType.IdleTimeout, Triggers);
            ((IdleConditionViewModel)SelectedCondition).Initialize(manualCondition);
        }

        private void Initialize(Calsavex.NIS.Common.ManualCondition manualCondition)
        {
            SelectedTrigger = ConditionViewModelBase.GetTupleFromList(TriggerType.ButtonOrCommand, Triggers);
            ((ManualConditionViewModel)SelectedCondition).Initialize(manualCondition);
        }

        private void Initialize(Calsavex.NIS.Common.VariableConditionBase variableCondition)
        {
            SelectedTrigger = ConditionViewModelBase.GetTupleFromList(TriggerType.Variable, Triggers);
            ((VariableConditionViewModel)SelectedCondition).Initialize(variableCondition);
        }

        private void Initialize(Calsavex.NIS.Common.VirtualZoneAppearanceCondition condition)
        {
            SelectedTrigger = ConditionViewModelBase.GetTupleFromList(TriggerType.VirtualZone, Triggers);
            ((VirtualZoneConditionViewModel)SelectedCondition).Initialize(condition);
        }
        private void Initialize(Calsavex.NIS.Common.TriggerCondition triggerCondition)
        {
            SelectedTrigger = ConditionViewModelBase.GetTupleFromList(TriggerType.Trigger, Triggers);
            ((TimeTriggerConditionViewModel)SelectedCondition).Initialize(triggerCondition);
        }

        /// <summary>
        /// Builds the new token list from the current selection and does not modify the old list in
        /// place.
        /// </summary>
        public void Save()
        {
            var result = new List<ConditionToken>();
            // With no trigger chosen, the entry is a bare operator. For example, choosing only an
            // operator saves a one-item list containing that operator's token.
            if (SelectedTrigger == null)
            {
                if (SelectedOperator != null)
                    result.Add((ConditionToken)SelectedOperator.Item1);
            }
            else
                result.AddRange(SelectedCondition.GetConditions());
            // An empty result leaves Conditions as it was. A slot that yields no tokens therefore
            // keeps the tokens loaded at construction, or keeps null for a new entry.
            if (result.Count > 0)
                Conditions = result;
        }

        /// <summary>
        /// Conditions changes only in Save, so closing through Cancel leaves it as it was.
        /// </summary>
        public void Cancel()
        {
        }
    }
}
