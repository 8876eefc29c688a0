/*
 * Removes the compositions applied to the inherited virtual zone element by calling
 * VirtualZoneManager.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class RevertZoneCompositionReaction : VirtualZoneReaction
    {
        public RevertZoneCompositionReaction() : base() { }

        public override void Execute(object source)
        {
            VirtualZoneManager.Instance.removeCompostions(virtualZoneElementId);
        }
    }
}
