/*
 * Condition bound to one trigger id. CanUseContext accepts only a TriggContext whose Id equals
 * TriggerId. SetContext then copies that context's bool Value into Active. Equality compares
 * trigger ids only.
 */
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{   [System.Serializable]
    public class TriggerCondition : TriggerConditionBase
    {
        public TriggerCondition()
        { }
        public TriggerCondition(long triggerId)
        {
            TriggerId = triggerId;
        }

        #region PROPERTYS
        public long TriggerId { get; set; }

        #endregion

        #region ABSTRACT METHOD IMPLEMENTATION
        public override bool CanUseContext(TriggerContextBase triggerContext)
        {
            TriggContext t = triggerContext as TriggContext;
            return t != null && TriggerId == t.Id;
        }
        public override void SetContext(TriggerContextBase triggerContext)
        {
            // Casts without checking, so the context must first pass CanUseContext; any other type
            // throws InvalidCastException.
            Active = ((TriggContext)triggerContext).Value;
        }
        #endregion

        #region IEQUATABLE<CONDITIONTOKEN> IMPLEMENTATION
        public override bool Equals(ConditionToken other)
        {
            if (!(other is TriggerCondition))
                return false;
            return this.TriggerId == ((TriggerCondition)other).TriggerId;
        }
        #endregion
    }
}
