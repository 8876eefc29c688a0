/*
 * Builds trigger conditions from a list of Trigger objects, keeping the checked state on the
 * Trigger objects themselves rather than on adapters. Initialize marks the trigger named by a
 * stored condition. GetConditions, through SaveTriggers, emits one TriggerCondition per checked
 * trigger with the selected operator between them.
 */
namespace Calsavex.NIS.Client.ActionTriggers
{
    #region NameSpaces
    using System.Collections.Generic;
    using System.Linq;

    using Calsavex.NIS.Common;

    using DorsaTor.Essential;

    #endregion

    internal class TimeTriggerConditionViewModel : ConditionViewModelBase
    {
        #region Constructors

        public TimeTriggerConditionViewModel(List<Trigger> timeTriggers)
        {
            // Keeps the caller's list rather than a copy, so checking a trigger here changes the
            // caller's Trigger objects.
            Triggerss = timeTriggers;
        }
        #endregion

        #region Public Methods

        public override List<ConditionToken> GetConditions()
        {
            List<ConditionToken> conditions = new List<ConditionToken>();
            SaveTriggers(conditions);
            return conditions;
        }
        #endregion

        #region Public Properties

        public List<Trigger> Triggerss
        {
            get;
            private set;
        }

        #endregion

        #region Private Methods

        private void CheckTriggerss(long triggerId)
        {
            foreach (Trigger Trigger in Triggerss)
            {
                // The first matching id wins; an unknown id changes nothing, and triggers checked
                // earlier stay checked.
                if (Trigger.Id == triggerId)
                {
                    Trigger.IsChecked = true;
                    return;
                }
            }
        }

        #endregion

        public void Initialize(TriggerCondition triggerCondition)
        {
            CheckTriggerss(triggerCondition.TriggerId);
        }

        private void SaveTriggers(List<ConditionToken> tokens)
        {
            List<Trigger> trgList = Triggerss.Where(adapter => adapter.IsChecked).ToList();
            for (int i = 0; i < trgList.Count; i++)
            {
                TriggerCondition timeTriggerCondition = new TriggerCondition(trgList[i].Id);
                tokens.Add(timeTriggerCondition);
                // The operator goes only between conditions: checked triggers 2 and 5 give
                // [Trigger 2, operator, Trigger 5], and with no operator selected the conditions
                // sit side by side.
                if (i < trgList.Count - 1)
                {
                    if (SelectedOperator != null)
                    {
                        tokens.Add(SelectedOperator.Item1);
                    }
                }
            }
        }
    }
}
