/*
 * Reports a changed virtual zone composition for one element id together with a reaction type; all
 * three values come from the only constructor.
 */
using System;

namespace Calsavex.NIS.Common.Comunication
{
    [Serializable]
    public class VirtualZoneCompositionChangePacket
    {
        public long ElementId { get; set; }
        public VirtualZoneComposition Composition { get; set; }
        public VirtualZoneReactionType ReactionType { get; set; }

        public VirtualZoneCompositionChangePacket(long elementId, VirtualZoneComposition composition, VirtualZoneReactionType reactionType)
        {
            this.ElementId = elementId;
            this.Composition = composition;
            ReactionType = reactionType;
        }
    }
}
