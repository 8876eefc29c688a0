/*
 * Backs an editor for a reaction that changes a numeric variable: the user picks a target, an
 * operation, and either a constant value or one or two source variables, and the model turns that
 * choice into a VariableReactionBase. An existing reaction is loaded through the VariableReaction
 * setter, which fills the selection properties and hands the reaction to the shared
 * INewCommandReaction. Reading the getter builds a new reaction from the current selections and
 * copies the delay kept by that command reaction. The selected target decides which operations are
 * listed, which sources pass the view filter, and which value fields the Has* flags expose.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;

using Calsavex.NIS.Common;

namespace Calsavex.NIS.Client
{
    class ChangeVariableControlViewModel : ViewModelBase
    {

        public ChangeVariableControlViewModel(List<NumericVariableBase> variables, INewCommandReaction commandReaction)
            : this(variables, commandReaction, null)
        {
        }

        public ChangeVariableControlViewModel(List<NumericVariableBase> variables, INewCommandReaction commandReaction, VariableReactionBase variableReaction)
        {
            // Counter variables can never be a target, but they stay in the full list used for
            // Sources below.
            Targets = variables.Where(v => !(v is CounterVariable)).ToList();
            if (Targets == null)
            {
                Targets = new List<NumericVariableBase>();
            }

            // Sources wraps the unfiltered list, counters included, so the filter alone decides
            // which variables are offered for the current target.
            Sources = CollectionViewSource.GetDefaultView(variables);
            Sources.Filter = FilterSourceVariables;

            _commandReaction = commandReaction;
            // With no reaction to edit, the command reaction gets a default bool reaction; the
            // null assignment below then only clears _variableReaction and leaves this default in
            // place.
            if (_commandReaction != null && variableReaction == null)
            {
                _variableReaction = new ChangeBoolVariable();
                _commandReaction.NewCommandReaction = _variableReaction;
            }

            VariableReaction = variableReaction;
        }

        public VariableReactionBase VariableReaction
        {
            get
            {
                // Each read builds a new object from the current selections and may return null
                // when they are incomplete; the stored _variableReaction is not returned.
                var variableReaction = CreateVariableReaction();

                if (variableReaction != null && _commandReaction != null)
                {
                    // The command reaction's delay is copied over, so a delay entered in the delay
                    // control survives even though the reaction object is rebuilt.
                    var cr = _commandReaction.NewCommandReaction;
                    if (cr != null)
                    {
                        variableReaction.Delay = cr.Delay;
                    }
                }

                return variableReaction;
            }
            set
            {
                _variableReaction = value;

                if (_variableReaction != null)
                {
                    // The target is set first because Operations and the LongValue and DoubleValue
                    // range checks all depend on it; an Id not found among the non-counter targets
                    // leaves it null.
                    SelectedTarget = Targets.FirstOrDefault(v => v.Id == _variableReaction.VariableId);

                    // The operation is matched in the list for the new target, so a bool target
                    // only finds Set or Negate.
                    SelectedOperation = Operations.FirstOrDefault(t => t.Item1 == _variableReaction.Change);

                    var alterVariable = _variableReaction as AlterVariableBase;
                    if (alterVariable != null)
                    {
                        // Sources are looked up in the unfiltered collection so that a counter
                        // source is found as well.
                        FirstSource = Sources.SourceCollection.OfType<NumericVariableBase>().FirstOrDefault(v => v.Id == alterVariable.FirstSourceId);
                        SecondSource = Sources.SourceCollection.OfType<NumericVariableBase>().FirstOrDefault(v => v.Id == alterVariable.SecondSourceId);

                        VariableMode = true;
                    }
                    else
                    {
                        if (_variableReaction is ChangeBoolVariable)
                        {
                            IsTrue = ((ChangeBoolVariable)_variableReaction).Value;
                        }
                        else if (_variableReaction is ChangeLongVariable)
                        {
                            // LongValue only accepts the value when it is within the target's
                            // range set just above; otherwise the previous value stays.
                            LongValue = ((ChangeLongVariable)_variableReaction).Value;
                        }
                        else if (_variableReaction is ChangeDoubleVariable)
                        {
                            DoubleValue = ((ChangeDoubleVariable)_variableReaction).Value;
                        }

                        VariableMode = false;
                    }

                    if (_commandReaction != null)
                    {
                        _commandReaction.NewCommandReaction = _variableReaction;
                    }

                    (_commandReaction as CommandReactionControl)?.SetControls();
                }
            }
        }

        public List<NumericVariableBase> Targets { get; set; }
        public ICollectionView Sources { get; set; }

        public NumericVariableBase SelectedTarget
        {
            get { return _selectedTarget; }
            set
            {
                if (_selectedTarget != value)
                {
                    var oldTarget = _selectedTarget;
                    _selectedTarget = value;
                    // Re-runs FilterSourceVariables so the source list matches the new target's
                    // type.
                    Sources.Refresh();

                    // Switching between targets of different types discards choices that may not
                    // fit, and falls back to the first operation, which is Set in both lists; a
                    // change from or to null keeps them.
                    if (oldTarget != null && _selectedTarget != null && oldTarget.GetType() != _selectedTarget.GetType())
                    {
                        SelectedOperation = Operations[0];
                        FirstSource = null;
                        SecondSource = null;
                    }

                    OnPropertyChanged("SelectedTarget");
                    OnPropertyChanged("HasTarget");
                    OnPropertyChanged("HasBoolValue");
                    OnPropertyChanged("HasLongValue");
                    OnPropertyChanged("HasDoubleValue");

                    // Operations depends on the target, e.g. a bool target shows two entries
                    // instead of six.
                    OnPropertyChanged("Operations");
                }
            }
        }

        public NumericVariableBase FirstSource
        {
            get { return _firstSource; }
            set { SetProperty(ref _firstSource, value, "FirstSource"); }
        }

        public NumericVariableBase SecondSource
        {
            get { return _secondSource; }
            set { SetProperty(ref _secondSource, value, "SecondSource"); }
        }

        public bool VariableMode
        {
            get { return _variableMode; }
            set
            {
                if (_variableMode != value)
                {
                    _variableMode = value;

                    OnPropertyChanged("VariableMode");

                    OnPropertyChanged("HasBoolValue");
                    OnPropertyChanged("HasLongValue");
                    OnPropertyChanged("HasDoubleValue");

                    OnPropertyChanged("HasValue");
                    OnPropertyChanged("IsBinary");
                }
            }
        }

        public bool HasFirstSource => FirstSource != null;

        public bool HasTarget => SelectedTarget != null;

        /// <summary>
        /// Returns one of the shared static lists, so callers must not modify it.
        /// </summary>
        public List<Tuple<VariableReactionBase.ChangeType, string>> Operations
        {
            get
            {
                return HasBool ? BoolOperations : AllOperations;
            }
        }

        public Tuple<VariableReactionBase.ChangeType, string> SelectedOperation
        {
            get
            {
                return _selectedOperation;
            }
            set
            {
                if (_selectedOperation != value)
                {
                    _selectedOperation = value;

                    OnPropertyChanged("HasBoolValue");
                    OnPropertyChanged("HasLongValue");
                    OnPropertyChanged("HasDoubleValue");

                    OnPropertyChanged("SelectedOperation");
                    OnPropertyChanged("HasOperation");

                    OnPropertyChanged("HasValue");
                    OnPropertyChanged("IsBinary");
                }
            }
        }

        public bool HasOperation => SelectedOperation != null;

        public bool HasValue
        {
            get
            {
                // Negate needs no constant, so with Negate a value is only needed in variable
                // mode, where it comes from a source; every other operation needs one in either
                // mode.
                return SelectedOperation == null
                    ? false
                    : SelectedOperation.Item1 == VariableReactionBase.ChangeType.Negate ? VariableMode : true;
            }
        }

        /// <summary>
        /// Counters are offered as sources only when the target is a LongVariable.
        /// </summary>
        public bool HasCounter(object variable)
        {
            return HasLong && variable is CounterVariable;
        }

        public bool HasBool => SelectedTarget is BoolVariable;

        public bool HasLong => SelectedTarget is LongVariable;

        public bool HasDouble => SelectedTarget is DoubleVariable;

        /// <summary>
        /// Each value editor shows only in constant mode, for the matching target type, and when
        /// the operation takes a value; e.g. a bool target with Negate gives false.
        /// </summary>
        public bool HasBoolValue => !VariableMode && HasBool && HasValue;

        public bool HasLongValue => !VariableMode && HasLong && HasValue;

        public bool HasDoubleValue => !VariableMode && HasDouble && HasValue;

        /// <summary>
        /// IsTrue and IsFalse share _boolValue and both raise notifications so that a pair of bound
        /// options stays in sync.
        /// </summary>
        public bool IsTrue
        {
            get
            {
                return _boolValue;
            }
            set
            {
                if (_boolValue != value)
                {
                    _boolValue = value;

                    OnPropertyChanged("IsTrue");
                    OnPropertyChanged("IsFalse");
                }
            }
        }

        public bool IsFalse
        {
            get
            {
                return !_boolValue;
            }
            set
            {
                if (_boolValue != !value)
                {
                    _boolValue = !value;

                    OnPropertyChanged("IsFalse");
                    OnPropertyChanged("IsTrue");
                }
            }
        }

        public long LongValue
        {
            get
            {
                return _longValue;
            }
            // A value outside the target's Minimum..Maximum, or any value while no LongVariable is
            // selected, is ignored without a change notification; e.g. with range 0..10, setting
            // 15 keeps the old value.
            set
            {
                var target = SelectedTarget as LongVariable;
                if (target != null && target.Minimum <= value && value <= target.Maximum)
                {
                    _longValue = value;
                }
            }
        }

        public double DoubleValue
        {
            get
            {
                return _doubleValue;
            }
            set
            {
                var target = SelectedTarget as DoubleVariable;
                if (target != null && target.Minimum <= value && value <= target.Maximum)
                {
                    _doubleValue = value;
                }
            }
        }

        /// <summary>
        /// True in variable mode for any operation other than Set or Negate, such as Add or Divide,
        /// which use the second source as well as the first.
        /// </summary>
        public bool IsBinary
        {
            get
            {
                return VariableMode
                    && HasOperation
                    && SelectedOperation.Item1 != VariableReactionBase.ChangeType.Set
                    && SelectedOperation.Item1 != VariableReactionBase.ChangeType.Negate;
            }
        }

        private bool FilterSourceVariables(object item)
        {
            if (SelectedTarget is null)
            {
                return false;
            }

            // The type comparison is exact, so a DoubleVariable target offers only DoubleVariable
            // sources, while a LongVariable target offers LongVariable and CounterVariable
            // sources.
            return SelectedTarget.GetType() == item.GetType() || HasCounter(item);
        }

        /// <summary>
        /// Returns null when there is no target or operation, or in variable mode when there is no
        /// first source or its type does not fit the target.
        /// </summary>
        private VariableReactionBase CreateVariableReaction()
        {
            VariableReactionBase variableReaction = null;

            if (HasTarget && HasOperation)
            {
                // Constant mode picks the reaction class by target type and passes the value field
                // that matches that type.
                if (!VariableMode)
                {
                    if (HasBool)
                    {
                        variableReaction = new ChangeBoolVariable(
                            (BoolVariable)SelectedTarget,
                            SelectedOperation.Item1,
                            IsTrue);
                    }
                    else if (HasLong)
                    {
                        variableReaction = new ChangeLongVariable(
                            (LongVariable)SelectedTarget,
                            SelectedOperation.Item1,
                            LongValue);
                    }
                    else if (HasDouble)
                    {
                        variableReaction = new ChangeDoubleVariable(
                            (DoubleVariable)SelectedTarget,
                            SelectedOperation.Item1,
                            DoubleValue);
                    }
                }
                else
                {
                    if (HasFirstSource)
                    {
                        // Only the first source is checked here; the second source passes through
                        // the view filter and may be null, which the casts below allow.
                        if (SelectedTarget.GetType() == FirstSource.GetType() || HasCounter(FirstSource))
                        {
                            if (HasBool)
                            {
                                variableReaction = new AlterBoolVariable(
                                    (BoolVariable)SelectedTarget,
                                    SelectedOperation.Item1,
                                    (BoolVariable)FirstSource,
                                    (BoolVariable)SecondSource);
                            }
                            else if (HasLong)
                            {
                                // The sources are cast to NumericVariable<long> instead of
                                // LongVariable because the check above accepts counters as well as
                                // LongVariable sources.
                                variableReaction = new AlterLongVariable(
                                    (LongVariable)SelectedTarget,
                                    SelectedOperation.Item1,
                                    (NumericVariable<long>)FirstSource,
                                    (NumericVariable<long>)SecondSource);
                            }
                            else if (HasDouble)
                            {
                                variableReaction = new AlterDoubleVariable(
                                    (DoubleVariable)SelectedTarget,
                                    SelectedOperation.Item1,
                                    (DoubleVariable)FirstSource,
                                    (DoubleVariable)SecondSource);
                            }
                        }
                    }
                }
            }

            return variableReaction;
        }

        /// <summary>
        /// Built on first use and cached, so the labels are looked up in the translation dictionary
        /// only once; Set must stay first because SelectedTarget falls back to Operations[0].
        /// </summary>
        private static List<Tuple<VariableReactionBase.ChangeType, string>> AllOperations
        {
            get
            {
                if (s_allOperations == null)
                {
                    s_allOperations = new List<Tuple<VariableReactionBase.ChangeType, string>>();
                    s_allOperations.Add(new Tuple<VariableReactionBase.ChangeType, string>(VariableReactionBase.ChangeType.Set, Translation.dictionary.Instance["Set value"]));
                    s_allOperations.Add(new Tuple<VariableReactionBase.ChangeType, string>(VariableReactionBase.ChangeType.Add, Translation.dictionary.Instance["Add value"]));
                    s_allOperations.Add(new Tuple<VariableReactionBase.ChangeType, string>(VariableReactionBase.ChangeType.Subtract, Translation.dictionary.Instance["Substract value"]));
                    s_allOperations.Add(new Tuple<VariableReactionBase.ChangeType, string>(VariableReactionBase.ChangeType.Multiply, Translation.dictionary.Instance["Multiply value"]));
                    s_allOperations.Add(new Tuple<VariableReactionBase.ChangeType, string>(VariableReactionBase.ChangeType.Divide, Translation.dictionary.Instance["Divide value"]));
                    s_allOperations.Add(new Tuple<VariableReactionBase.ChangeType, string>(VariableReactionBase.ChangeType.Negate, Translation.dictionary.Instance["Negate value"]));
                }

                return s_allOperations;
            }
        }

        /// <summary>
        /// Bool targets only support setting and negating, and this list also keeps Set first for
        /// the same fallback.
        /// </summary>
        private static List<Tuple<VariableReactionBase.ChangeType, string>> BoolOperations
        {
            get
            {
                if (s_boolOperations == null)
                {
                    s_boolOperations = new List<Tuple<VariableReactionBase.ChangeType, string>>();
                    s_boolOperations.Add(new Tuple<VariableReactionBase.ChangeType, string>(VariableReactionBase.ChangeType.Set, Translation.dictionary.Instance["Set value"]));
                    s_boolOperations.Add(new Tuple<VariableReactionBase.ChangeType, string>(VariableReactionBase.ChangeType.Negate, Translation.dictionary.Instance["Negate value"]));
                }

                return s_boolOperations;
            }
        }

        private static List<Tuple<VariableReactionBase.ChangeType, string>> s_boolOperations;
        private static List<Tuple<VariableReactionBase.ChangeType, string>> s_allOperations;

        private NumericVariableBase _selectedTarget;
        private NumericVariableBase _firstSource;
        private NumericVariableBase _secondSource;

        private INewCommandReaction _commandReaction;

        private Tuple<VariableReactionBase.ChangeType, string> _selectedOperation;

        private bool _boolValue;
        private long _longValue;
        private double _doubleValue;

        private bool _variableMode;

        /// <summary>
        /// The reaction most recently loaded through the setter, or the default bool reaction from
        /// the constructor until that setter runs.
        /// </summary>
        private VariableReactionBase _variableReaction;
    }
}
