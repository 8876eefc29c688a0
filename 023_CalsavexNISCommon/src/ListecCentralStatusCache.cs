/*
 * Keeps trouble statuses reported by a Listec central and handles their restore. When a restore
 * arrives, it first looks through the active entries for the first one with the same bit position
 * and source but the opposite active flag. It then removes the relevant troubles and, only if such
 * an entry was found, fires a remove event carrying that entry's description. It also supplies a
 * fixed list of five information texts.
 */
using Calsavex.NIS.Common.DeviceTrouble;
using System.Collections.Generic;

namespace Calsavex.NIS.Common
{
    public class ListecCentralStatusCache : DeviceTroubleStatusCache
    {
        public List<string> Informations()
        {
            return new List<string>() { "initializing",
                                        "Event log overflow",
                            "Service date expired",
                            "One or more sensors disabled",
                            "One or more zones disabled" };
        }

        protected override void handleRestoreTrouble(ITroubleStatus arg)
        {
            ListecCentralTroubleStatus status = arg as ListecCentralTroubleStatus;
            if (status != null) {
                // The opposite entry is looked up before removeAllRelevantTrouble runs, so the
                // search sees the active collection as it was before the removal.
                ListecCentralTroubleStatus oppositeStatus = getOppositeElement(status);
                removeAllRelevantTrouble(status);
                if (oppositeStatus != null) {
                    // Nothing is fired when no opposite entry exists, such as a restore for a bit
                    // that was never reported active.
                    fireEvent( TroubleAction.remove, oppositeStatus.Description );
                }
            }
        }


        private ListecCentralTroubleStatus getOppositeElement(ListecCentralTroubleStatus status)
        {
            ListecCentralTroubleStatus statusReturn = null;
        
            // Entries of other ITroubleStatus types are skipped. Once a match is found, later
            // entries are passed over, so the first match in the active collection's order wins;
            // the result is null if none match.
            foreach (ITroubleStatus statusCompare in active)
            {
                if ( statusReturn == null )
                {
                    ListecCentralTroubleStatus statusActive = statusCompare as ListecCentralTroubleStatus;
                    if (statusActive != null)
                    {
                        if (statusActive.IsCorrespondentOpposite(status))
                        {
                            statusReturn = statusActive;
                        }
                    }
                }
            }

            return statusReturn;
        }

    }
}
