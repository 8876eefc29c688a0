/*
 * Wraps one numeric variable together with an editable condition on it. The constructor picks a
 * condition subtype from the variable's runtime type. The Has* checks, the typed value properties,
 * the Comparisons list and ToString all branch on that condition's type. Setting Condition stamps
 * the variable's id into it and derives SelectedComparison again, and setting SelectedComparison
 * writes the comparison back into the condition, so the condition's Comparison follows the chosen
 * entry. The typed value setters reject values outside the variable's Minimum and Maximum.
 */
namespace Calsavex.NIS.Client.ActionTriggers
{
    #region NameSpaces
    using System.Collections.Generic;
    using System.Linq;

    using Calsavex.NIS.Common;
    #endregion

    /// <summary>
    /// The adapter for the variable and it's condition
    /// </summary>
    internal class VariableAdapter
    {
        #region Fields

        /// <summary>
        /// Shared lists behind AllComparisons and BoolComparisons, built lazily; every adapter gets
        /// the same list instances, so the tuples held in SelectedComparison are these shared
        /// objects.
        /// </summary>
        private static List<System.Tuple<VariableConditionBase.ValueComparison, string>> allComparisons;
        private static List<System.Tuple<VariableConditionBase.ValueComparison, string>> boolComparisons;
        /// <summary>
        /// Backing field for Condition; the Has* checks read it through the property, so it must be
        /// assigned before anything consults Comparisons.
        /// </summary>
        private VariableConditionBase condition;
        /// <summary>
        /// Backing field for SelectedComparison; null when the condition's comparison has no entry
        /// in the list for its type, or when there is no condition.
        /// </summary>
        private System.Tuple<VariableConditionBase.ValueComparison, string> selectedComparison;

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="variable">The variable to adapt.</param>
        public VariableAdapter(NumericVariableBase variable)
        {
            // Variable has to be set first, because the Condition setter reads Variable.Id. A
            // variable of none of the four listed types leaves Condition null: every Has* check is
            // then false, the value properties read as 0, Comparisons is null and ToString falls
            // back to the base.
            Variable = variable;
            // create the condition that go with the variable type
            if (Variable is BoolVariable)
            {
                // The defaults are a bool condition targeting true and long, double and counter
                // conditions at 0. Going through the Condition setter also fills
                // SelectedComparison from each new condition's own Comparison.
                Condition = new BoolVariableCondition(Variable.Id, true);
            }
            else if (Variable is LongVariable)
            {
                Condition = new LongVariableCondition(Variable.Id, 0);
            }
            else if (Variable is DoubleVariable)
            {
                Condition = new DoubleVariableCondition(Variable.Id, 0);
            }
            else if (Variable is CounterVariable)
            {
                Condition = new CounterVariableCondition(Variable.Id, 0);
            }
        }

        #region Properties

        /// <summary>
        /// Gets the real variable.
        /// </summary>
        public NumericVariableBase Variable
        {
            // Replacing Variable later neither rebuilds Condition nor updates its VariableId; only
            // the Condition setter copies the id.
            get;
            set;
        }

        /// <summary>
        /// Gets the variable name.
        /// </summary>
        public string Name
        {
            get
            {
                return Variable.Name;
            }
        }

        /// <summary>
        /// Gets or sets whether this variable is selected for this condition.
        /// </summary>
        public bool IsChecked
        {
            get;
            set;
        }

        /// <summary>
        /// Gets whether this variable condition is a boolean.
        /// </summary>
        public bool HasBool
        {
            get
            {
                // The four Has* checks test Condition's runtime type and guard each cast below;
                // all of them are false while Condition is null.
                return Condition is BoolVariableCondition;
            }
        }

        /// <summary>
        /// Gets whether this variable condition is a number.
        /// </summary>
        public bool HasLong
        {
            get
            {
                return Condition is LongVariableCondition;
            }
        }

        /// <summary>
        /// Gets whether this variable condition is a double.
        /// </summary>
        public bool HasDouble
        {
            get
            {
                return Condition is DoubleVariableCondition;
            }
        }

        /// <summary>
        /// Gets whether this variable condition is a counter.
        /// </summary>
        public bool HasCounter
        {
            get
            {
                return Condition is CounterVariableCondition;
            }
        }

        /// <summary>
        /// Gets or sets the condition to view.
        /// </summary>
        public VariableConditionBase Condition
        {
            get
            {
                return condition;
            }

            set
            {
                // The field is assigned before the rest so that GetComparison, through Comparisons
                // and the Has* checks, sees the new condition's type.
                condition = value;
                if (condition != null)
                {
                    // Overwrites whatever VariableId the incoming condition carried with this
                    // adapter's variable id.
                    condition.VariableId = Variable.Id;
                    // Looks up the condition's comparison in the list for its type. For example, a
                    // BoolVariableCondition whose Comparison is LessThan finds no entry among
                    // Equal and NotEqual, so SelectedComparison becomes null and its setter resets
                    // the condition to Equal.
                    SelectedComparison = GetComparison(condition.Comparison);
                }
                else
                {
                    SelectedComparison = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the adaptee boolean is true.
        /// </summary>
        public bool IsTrue
        {
            get
            {
                // IsTrue and IsFalse are complementary views of the one TargetValue; both read
                // false when the condition is not boolean, and their setters then do nothing.
                return HasBool && ((BoolVariableCondition)Condition).TargetValue;
            }

            set
            {
                if (HasBool)
                {
                    ((BoolVariableCondition)Condition).TargetValue = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the adaptee boolean is false.
        /// </summary>
        public bool IsFalse
        {
            get
            {
                return HasBool && !((BoolVariableCondition)Condition).TargetValue;
            }

            // Setting IsFalse to true stores TargetValue false, and setting it to false stores
            // true, so clearing IsFalse has the same effect as setting IsTrue.
            set
            {
                if (HasBool)
                {
                    ((BoolVariableCondition)Condition).TargetValue = !value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the value the long variable must have.
        /// </summary>
        public long LongValue
        {
            get
            {
                if (HasLong)
                {
                    return ((LongVariableCondition)Condition).TargetValue;
                }
                // Any condition that is not a long condition reads as 0, which looks the same as a
                // real target of 0.
                return 0;
            }

            set
            {
                if (HasLong)
                {
                    LongVariable variable = (LongVariable)Variable;
                    // Out-of-range input is dropped rather than clamped, and both bounds are
                    // inclusive: with Minimum 0 and Maximum 100, setting 150 keeps the previous
                    // TargetValue.
                    if (variable.Minimum <= value && value <= variable.Maximum)
                    {
                        ((LongVariableCondition)Condition).TargetValue = value;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the value the double variable must have.
        /// </summary>
        public double DoubleValue
        {
            get
            {
                if (HasDouble)
                {
                    return ((DoubleVariableCondition)Condition).TargetValue;
                }
                return 0;
            }

            set
            {
                if (HasDouble)
                {
                    DoubleVariable variable = (DoubleVariable)Variable;
                    // Same inclusive range check against the DoubleVariable's bounds; NaN fails
                    // both comparisons, so it is ignored as well.
                    if (variable.Minimum <= value && value <= variable.Maximum)
                    {
                        ((DoubleVariableCondition)Condition).TargetValue = value;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the value the counter variable must have.
        /// </summary>
        public long CounterValue
        {
            get
            {
                if (HasCounter)
                {
                    return ((CounterVariableCondition)Condition).TargetValue;
                }
                return 0;
            }

            set
            {
                if (HasCounter)
                {
                    CounterVariable variable = (CounterVariable)Variable;
                    // Same inclusive range check against the CounterVariable's bounds; a rejected
                    // value leaves the old target in place.
                    if (variable.Minimum <= value && value <= variable.Maximum)
                    {
                        ((CounterVariableCondition)Condition).TargetValue = value;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the valid comparisons for the condition.
        /// </summary>
        public List<System.Tuple<VariableConditionBase.ValueComparison, string>> Comparisons
        {
            get
            {
                // Bool conditions offer only equality and inequality, and the three numeric kinds
                // offer all six comparisons.
                if (HasBool)
                {
                    return BoolComparisons;
                }
                else if (HasLong || HasDouble || HasCounter)
                {
                    return AllComparisons;
                }
                return null;
            }
        }

        /// <summary>
        /// Gets or sets the comparison that must exist for the condition to be true.
        /// </summary>
        public System.Tuple<VariableConditionBase.ValueComparison, string> SelectedComparison
        {
            get
            {
                return selectedComparison;
            }

            set
            {
                // The field is stored even while Condition is null, and in that case nothing is
                // written back.
                selectedComparison = value;
                if (Condition != null)
                {
                    if (selectedComparison != null)
                    {
                        Condition.Comparison = selectedComparison.Item1;
                    }
                    else
                    {
                        // Clearing the selection leaves the condition with Equal.
                        Condition.Comparison = VariableConditionBase.ValueComparison.Equal;
                    }
                }
            }
        }

        /// <summary>
        /// Gets all comparisons.
        /// </summary>
        public static List<System.Tuple<VariableConditionBase.ValueComparison, string>> AllComparisons
        {
            get
            {
                // Built on first access; the order here (==, !=, <, <=, >, >=) is the order
                // callers receive.
                if (allComparisons == null)
                {
                    allComparisons = new List<System.Tuple<VariableConditionBase.ValueComparison, string>>();
                    allComparisons.Add(new System.Tuple<VariableConditionBase.ValueComparison, string>(VariableConditionBase.ValueComparison.Equal, "=="));
                    allComparisons.Add(new System.Tuple<VariableConditionBase.ValueComparison, string>(VariableConditionBase.ValueComparison.NotEqual, "!="));
                    allComparisons.Add(new System.Tuple<VariableConditionBase.ValueComparison, string>(VariableConditionBase.ValueComparison.LessThan, "<"));
                    allComparisons.Add(new System.Tuple<VariableConditionBase.ValueComparison, string>(VariableConditionBase.ValueComparison.LessThanEqual, "<="));
                    allComparisons.Add(new System.Tuple<VariableConditionBase.ValueComparison, string>(VariableConditionBase.ValueComparison.GreaterThan, ">"));
                    allComparisons.Add(new System.Tuple<VariableConditionBase.ValueComparison, string>(VariableConditionBase.ValueComparison.GreaterThanEqual, ">="));
                }
                return allComparisons;
            }
        }

        /// <summary>
        /// Gets the boolean comparisons.
        /// </summary>
        private static List<System.Tuple<VariableConditionBase.ValueComparison, string>> BoolComparisons
        {
            get
            {
                // These Equal and NotEqual tuples are separate instances from those in
                // AllComparisons, so a tuple from one list is not reference-equal to its
                // counterpart in the other.
                if (boolComparisons == null)
                {
                    boolComparisons = new List<System.Tuple<VariableConditionBase.ValueComparison, string>>();
                    boolComparisons.Add(new System.Tuple<VariableConditionBase.ValueComparison, string>(VariableConditionBase.ValueComparison.Equal, "=="));
                    boolComparisons.Add(new System.Tuple<VariableConditionBase.ValueComparison, string>(VariableConditionBase.ValueComparison.NotEqual, "!="));
                }
                return boolComparisons;
            }
        }

        #endregion

        private System.Tuple<VariableConditionBase.ValueComparison, string> GetComparison(VariableConditionBase.ValueComparison comparison)
        {
            // FirstOrDefault returns the first tuple whose enum value matches, or null when the
            // list lacks it; it is called only once Condition is non-null.
            return Comparisons.FirstOrDefault(c => c.Item1 == comparison);
        }

        public override string ToString()
        {
            if (Variable != null && Condition != null)
            {
                if (Condition is BoolVariableCondition boolVariableCondition)
                {
                    // Produces text such as "Speed >= 5": the variable name, the comparison
                    // symbol, then the target; booleans show the dictionary text for "true" or
                    // "false" in upper case.
                    return $"{Name} {SelectedComparison.Item2} {(boolVariableCondition.TargetValue ? Translation.dictionary.Instance["true"].ToUpper() : Translation.dictionary.Instance["false"].ToUpper())}";
                }
                else if (Condition is LongVariableCondition longVariable)
                {
                    return $"{Name} {SelectedComparison.Item2} {longVariable.TargetValue}";
                }
                else if (Condition is DoubleVariableCondition doubleVariable)
                {
                    // The interpolated double is formatted with the current culture, so the
                    // decimal separator can differ between machines.
                    return $"{Name} {SelectedComparison.Item2} {doubleVariable.TargetValue}";
                }
                else if (Condition is CounterVariableCondition counterVariable)
                {
                    return $"{Name} {SelectedComparison.Item2} {counterVariable.TargetValue}";
                }
            }

            // Returns object's default text, the type name, when the variable or the condition is
            // missing.
            return base.ToString();
        }
    }
}
