/*
 * Condition triggered manually: any ManualContext matches regardless of its source. SetContext
 * sets Active and ResetContext clears it.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class ManualCondition : TriggerConditionBase
    {
        public override bool CanUseContext(TriggerContextBase triggerContext)
        {
            return triggerContext is ManualContext;
        }

        public override void SetContext(TriggerContextBase triggerContext)
        {
            Active = true;
        }

        public override void ResetContext(TriggerContextBase triggerContext)
        {
            Active = false;
        }

        /// <summary>
        /// All ManualCondition instances are equal, since the type is the only thing compared.
        /// </summary>
        public override bool Equals(ConditionToken other)
        {
            return other is ManualCondition;
        }
    }
}
