/*
 * Builds variable conditions from a list of numeric variables, with one VariableAdapter per
 * variable. Initialize checks the adapter whose variable matches a stored condition and hands that
 * condition object to it. GetConditions emits the checked adapters' conditions in list order, with
 * the selected operator between them.
 */
namespace Calsavex.NIS.Client.ActionTriggers
{
    #region NameSpaces
    using System.Collections.Generic;
    using System.Linq;

    using Calsavex.NIS.Common;
    #endregion

    internal class VariableConditionViewModel : ConditionViewModelBase
    {
        #region Constructors

        public VariableConditionViewModel(List<NumericVariableBase> variables)
        {
            // One adapter per variable, in the same order; a null list throws when
            // CreateVariableAdapters reads its Count.
            VariableAdapters = CreateVariableAdapters(variables);
        }
        #endregion

        #region Public Properties

        public List<VariableAdapter> VariableAdapters
        {
            get;
            private set;
        }

        public bool HasVariables
        {
            get
            {
                // True only while the base class's selected trigger is the Variable trigger type.
                return SelectedTrigger != null && SelectedTrigger.Item1 == TriggerType.Variable;
            }
        }

        #endregion

        #region Public Methods

        public override List<ConditionToken> GetConditions()
        {
            List<ConditionToken> conditions = new List<ConditionToken>();
            List<VariableAdapter> adapters = VariableAdapters.Where(adapter => adapter.IsChecked).ToList();
            for (int i = 0; i < adapters.Count; i++)
            {
                // Adds the adapter's own condition object rather than a copy, so later edits
                // through the adapter also change the token already returned.
                VariableConditionBase variableCondition = adapters[i].Condition;
                conditions.Add(variableCondition);
                // Operators go only between entries: checked a, b and c with operator X give [a,
                // X, b, X, c].
                if (i < adapters.Count - 1)
                {
                    if (SelectedOperator != null)
                    {
                        conditions.Add(SelectedOperator.Item1);
                    }
                }
            }

            return conditions;
        }

        public void Initialize(VariableConditionBase variableCondition)
        {
            // Matches on variable id; a condition whose variable is not in the list is ignored.
            VariableAdapter existingAdapter = VariableAdapters.FirstOrDefault(a => a.Variable.Id == variableCondition.VariableId);
            if (existingAdapter != null)
            {
                existingAdapter.IsChecked = true;
                // Assigning Condition replaces the adapter's default condition with the stored one
                // and rebuilds SelectedComparison from its Comparison.
                existingAdapter.Condition = variableCondition;
            }
        }

        #endregion

        #region Private Methods

        private void CheckVariableAdapter(long variableId)
        {
            foreach (VariableAdapter variableAdapter in VariableAdapters)
            {
                if (variableAdapter.Variable.Id == variableId)
                {
                    variableAdapter.IsChecked = true;
                    return;
                }
            }
        }

        private static List<VariableAdapter> CreateVariableAdapters(List<NumericVariableBase> variables)
        {
            List<VariableAdapter> variableAdapters = new List<VariableAdapter>(variables.Count);
            foreach (NumericVariableBase numericVariable in variables)
            {
                variableAdapters.Add(new VariableAdapter(numericVariable));
            }

            return variableAdapters;
        }

        #endregion
    }
}
