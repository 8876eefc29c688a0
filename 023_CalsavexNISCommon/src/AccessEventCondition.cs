/*
 * Matches card access events, carried as AccessEvent trigger contexts, against a granted or denied
 * outcome, a person and an application object on the event's path.
 */
using System;
using Logs.Enum;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// ObjectEventCondtion wich considers events on persons.
    /// </summary>
    [Serializable]
    public class AccessEventCondition : AppObjectEventCondition
    {
        public AccessEventCondition()
        {
        }

        public AccessEventCondition(long appObjectId, LogType activateLogType, long personId)
            :base(appObjectId, activateLogType, null, null)
        {
            PersonId = personId;
        }

        public long PersonId { get; set; }

        public bool IsDenied { get { return ActivateLogType == LogType.CardDenied; } }
        public bool IsGranted { get { return ActivateLogType == LogType.CardGranted; } }

        public override bool CanUseContext(TriggerContextBase triggerContext)
        {
            var context = triggerContext as TriggerContext<Common.AccessEvents.AccessEvent>;

            if (context == null)
                return false;

            // A denied-card condition matches any denied event, whatever the person. Otherwise the
            // granted flags must agree and PersonId must equal the event's CompositePersonId.
            if ((IsDenied && context.Value.IsDenied) || (IsGranted == context.Value.IsGranted && this.PersonId == context.Value.CompositePersonId))
            {
                if (context.Value.Path != null)
                {
                    // The path is scanned from its last element back. The event passes if any
                    // element's Id equals AppObjectId; a null path fails.
                    for (int i = context.Value.Path.Count - 1; i >= 0 ; i-- )
                    {
                        if (context.Value.Path[i].Id == AppObjectId)
                            return true;
                    }
                }
            }

            return false;
        }

        public override bool Equals(ConditionToken other)
        {
            if (!(other is AccessEventCondition))
                return false;

            var v = (AccessEventCondition)other;

            // Equality ignores AppObjectId and compares only the person and the outcome.
            return PersonId == v.PersonId && ((IsDenied && v.IsDenied) || IsGranted == v.IsGranted);
        }
    }
}
