/*
 * Reactions that act on an action trigger by its id. TriggerReactionBase copies the trigger's Id
 * and Name when constructed from a trigger. The name keeps Desc readable without a lookup.
 * CancelTriggerReaction resolves the trigger by id at run time and asks it to cancel its commands.
 * A trigger that no longer exists is ignored.
 */
using System;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    [XmlInclude(typeof(CancelTriggerReaction))]
    [XmlInclude(typeof(ExecuteTriggerReaction))]
    public abstract class TriggerReactionBase : CommandReaction
    {
        protected TriggerReactionBase()
        {
        }

        protected TriggerReactionBase(ActionTrigger trigger)
        {
            TriggerId = trigger.Id;
            TriggerName = trigger.Name;
        }

        public long TriggerId { get; set; }

        public string TriggerName { get; set; }
    }

    [Serializable]
    public class CancelTriggerReaction : TriggerReactionBase
    {
        public CancelTriggerReaction()
        {
        }

        public CancelTriggerReaction(ActionTrigger trigger)
            : base(trigger)
        {
        }

        public override void Execute(object source)
        {
            // The trigger is looked up at execution time, not construction time, so a deleted
            // trigger yields null and the null-conditional call then does nothing.
            var trigger = ActionTriggers.Instance.GetActionTriggerById(TriggerId);
            trigger?.CancelCommands();
        }

        public override string Desc
        {
            get
            {
                return Translation.dictionary.Instance["Cancel"] + ": " + TriggerName;
            }
        }
    }
}
