/*
 * Applies a stored composition to a virtual zone element through VirtualZoneManager. Desc is built
 * from the composition's name, which it fetches from the server's composition list each time it is
 * read. An id that no longer exists shows as "Unknown". The zone part of the label comes from the
 * inherited GetVirtualZone.
 */
using System;
using System.Collections.Generic;
using Utilities.StaticClasses;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class ChangeZoneCompositionReaction : VirtualZoneReaction
    {
        public ChangeZoneCompositionReaction() : base() { }

        public Int64 virtualZoneCompositionId { get; set; }

        public override void Execute(object source)
        {
            // virtualZoneElementId is inherited from VirtualZoneReaction; this one call replaces
            // the element's compositions with the chosen one.
            VirtualZoneManager.Instance.setCompositions(virtualZoneElementId, virtualZoneCompositionId);
        }

        public override string Desc
        {
            get
            {
                // This is a remote request made on every read of Desc. EnsureList gives the list
                // that Find runs on below.
                List<VirtualZoneComposition> virtualZoneCompositions = GenericStatic.EnsureList(
                    Calsavex.NIS.Common.ClientSide.MessagesSender.Instance.GetVirtualZoneCompositions());

                String compositionName = "";

                VirtualZoneComposition composition = virtualZoneCompositions.Find(x => x.Id == virtualZoneCompositionId);

                if (composition == null)
                {
                    compositionName = Translation.dictionary.Instance["Unknown"];
                }
                else
                {
                    compositionName = composition.Name;
                }

                string virtualZoneElementNameDescrDoubleColonIfNeeded = GetVirtualZone();

                return String.Format("{0} {1} - {2}",
                    Translation.dictionary.Instance["Change:"],
                    compositionName,
                    virtualZoneElementNameDescrDoubleColonIfNeeded);
            }
        }
    }
}
