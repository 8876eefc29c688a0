/*
 * Condition that follows a schedule. It accepts a ScheduleContext whose Id equals ScheduleId, and
 * SetContext copies the context's bool into Active, so the same context type both raises and
 * lowers it. ResetContext keeps the base no-op.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class ScheduleCondition : TriggerConditionBase
    {
        public ScheduleCondition()
        {
        }

        public ScheduleCondition(long scheduleId)
        {
            ScheduleId = scheduleId;
        }

        public long ScheduleId { get; set; }

        public override bool CanUseContext(TriggerContextBase triggerContext)
        {
            var scheduleContext = triggerContext as ScheduleContext;
            return scheduleContext != null && ScheduleId == scheduleContext.Id;
        }

        public override void SetContext(TriggerContextBase triggerContext)
        {
            // Relies on CanUseContext having accepted this context; any other context type throws
            // on the cast.
            var scheduleContext = (ScheduleContext)triggerContext;
            Active = scheduleContext.Value;
        }

        public override bool Equals(ConditionToken other)
        {
            if (!(other is ScheduleCondition))
            {
                return false;
            }
            // Equality rests on ScheduleId alone.
            return ScheduleId == ((ScheduleCondition)other).ScheduleId;
        }
    }
}
