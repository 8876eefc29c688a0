/*
 * Trouble cache for fire-panel damage entries. When a trouble is restored, it also finds the
 * matching opposite active entry and raises a remove event carrying that entry's description.
 */
using Calsavex.NIS.Common.DeviceTrouble;

namespace Calsavex.NIS.Common.Essential.Integrations.Polon
{
    class PolonTroubleStatusCache : DeviceTroubleStatusCache
    {
        /// <summary>
        /// The opposite entry is looked up before removeAllRelevantTrouble changes the cache, so
        /// its description is still available for the remove event. Arguments that are not
        /// PolonDamageInfo are ignored.
        /// </summary>
        protected override void handleRestoreTrouble(ITroubleStatus arg)
        {
            var status = arg as PolonDamageInfo;
            if (status != null)
            {
                var oppositeTStatus = getOppositeElement(status);
                removeAllRelevantTrouble(status);
                if (oppositeTStatus != null)
                {
                    fireEvent(TroubleAction.remove, oppositeTStatus.Description);
                }
            }
        }

        /// <summary>
        /// Returns the first active PolonDamageInfo for which IsCorrespondentOpposite is true, or
        /// null if there is none. The loop still visits every entry, but once a match is found
        /// later ones are skipped.
        /// </summary>
        private PolonDamageInfo getOppositeElement(PolonDamageInfo status)
        {
            PolonDamageInfo result = null;
            foreach (var itStatus in active)
            {
                if (result == null)
                {
                    var damageInfo = itStatus as PolonDamageInfo;
                    if (damageInfo != null)
                    {

                        if (damageInfo.IsCorrespondentOpposite(status))
                        {
                            result = damageInfo;
                        }
                    }
                }
            }
            return result;
        }
    }
}
