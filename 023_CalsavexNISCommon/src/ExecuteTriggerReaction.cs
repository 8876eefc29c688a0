/*
 * Starts a stored action trigger (scenario) manually. Execute looks the trigger up by TriggerId
 * and hands it a ManualContext that wraps this reaction. A trigger that no longer exists is
 * skipped without error.
 */
using System;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class ExecuteTriggerReaction : TriggerReactionBase
    {
        public ExecuteTriggerReaction()
        {
        }

        public ExecuteTriggerReaction(ActionTrigger trigger)
            : base(trigger)
        {
        }

        public override void Execute(object source)
        {
            var trigger = ActionTriggers.Instance.GetActionTriggerById(TriggerId);
            if (trigger != null)
            {
                // The context wraps this reaction, so the trigger can tell this run was started by
                // a reaction and not by its usual conditions.
                ManualContext context = new ManualContext(this);
                trigger.ProcessContext(context);
            }
        }

        public override string Desc
        {
            get
            {
                // A null TriggerName gives a label ending in ": ".
                var triggerDesc = (TriggerName != null) ? TriggerName : string.Empty;
                return Translation.dictionary.Instance["Execute scenario"] + ": " + triggerDesc;
            }
        }
    }
}
