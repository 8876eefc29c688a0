using Calsavex.NIS.Common.DeviceTrouble;

namespace Calsavex.NIS.Common.Essential.Integrations.Polon
{
    /// <summary>
    /// Trouble cache for Polon panels: a restore removes the matching troubles and reports the
    /// opposite entry still active.
    /// </summary>
    class PolonTroubleStatusCache : DeviceTroubleStatusCache
    {
        protected override void handleRestoreTrouble(ITroubleStatus arg)
        {
            var status = arg as PolonDamageInfo;
            if (status != null)
            {
                // The opposite entry is found before removal, since removeAllRelevantTrouble may
                // take it out of active.
                var oppositeTStatus = getOppositeElement(status);
                removeAllRelevantTrouble(status);
                if (oppositeTStatus != null)
                {
                    fireEvent(TroubleAction.remove, oppositeTStatus.Description);
                }
            }
        }

        /// <summary>
        /// Returns the first active PolonDamageInfo that IsCorrespondentOpposite accepts, or null
        /// if none does.
        /// </summary>
        private PolonDamageInfo getOppositeElement(PolonDamageInfo status)
        {
            PolonDamageInfo tresult = null;
            foreach (var itStatus in active)
            {
                if (tresult == null)
                {
                    var pit = itStatus as PolonDamageInfo;
                    if (pit != null)
                    {

                        if (pit.IsCorrespondentOpposite(status))
                        {
                            tresult = pit;
                        }
                    }
                }
            }
            return tresult;
        }
    }
}
