/*
 * Condition on a composition appearing in a virtual zone. CanUseContext accepts a
 * VirtualZoneAppearanceContext for the same zone, and SetContext copies the context's bool into
 * Active through ChangeStateValue.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class VirtualZoneAppearanceCondition : TriggerConditionBase
    {
        public VirtualZoneAppearanceCondition()
        {
        }

        public VirtualZoneAppearanceCondition(long virtualZoneId, long compositionId, Choice c)
        {
            VirtualZoneId = virtualZoneId;
            CompositionId = compositionId;
            Choice = c;
        }

        public long VirtualZoneId { get; set; }

        public long CompositionId { get; set; }

        public Calsavex.NIS.Common.Choice Choice { get; set; }

        public override bool CanUseContext(TriggerContextBase triggerContext)
        {
            var virtualZoneAppearanceContext = triggerContext as VirtualZoneAppearanceContext;

            // Because && binds tighter than ||, Specified requires CompositionId to match, Random
            // accepts any composition, and Any needs the context's Value to be true. Example:
            // Choice Any with Value false fails.
            return virtualZoneAppearanceContext != null &&
                       VirtualZoneId == virtualZoneAppearanceContext.VirtualZoneId &&
                       (CompositionId == virtualZoneAppearanceContext.CompositionId &&
                        Choice == Calsavex.NIS.Common.Choice.Specified
                        || Choice == Calsavex.NIS.Common.Choice.Random
                        || Choice == Calsavex.NIS.Common.Choice.Any && virtualZoneAppearanceContext.Value);
        }

        public override void SetContext(TriggerContextBase triggerContext)
        {
            // The cast assumes CanUseContext accepted this context.
            var virtualZoneAppearanceContext = (VirtualZoneAppearanceContext)triggerContext;
            ChangeStateValue(virtualZoneAppearanceContext.Value);
        }

        public override bool Equals(ConditionToken other)
        {
            if (!(other is VirtualZoneAppearanceCondition))
            {
                return false;
            }
            var val = ((VirtualZoneAppearanceCondition) other);
            // Choice is not part of equality, so conditions that differ only in Choice compare
            // equal.
            return val.VirtualZoneId == VirtualZoneId
                    && val.CompositionId == CompositionId;
        }
        public void ChangeStateValue(bool value)
        {
            Active = value;
        }
    }
}
