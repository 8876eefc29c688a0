/*
 * Supplies the token list for a manual trigger condition: GetConditions returns a new
 * ManualCondition, followed by the selected operator token when one is chosen, so with no operator
 * selected the list holds one element.
 */
namespace Calsavex.NIS.Client.ActionTriggers
{
    #region NameSpaces
    using System.Collections.Generic;

    using Calsavex.NIS.Common;
    #endregion

    internal class ManualConditionViewModel : ConditionViewModelBase
    {
        #region Public Methods

        public void Initialize(ManualCondition condition)
        {
        }

        public override List<ConditionToken> GetConditions()
        {
            List<ConditionToken> conditions = new List<ConditionToken>();
            conditions.Add(new ManualCondition());
            if (SelectedOperator != null)
            {
                conditions.Add(SelectedOperator.Item1);
            }

            return conditions;
        }

        #endregion
    }
}
