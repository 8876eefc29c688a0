/*
 * Groups CDG damage types for callers and resolves restore events for CDG troubles. When a restore
 * arrives, the cache searches its active troubles for the first CDGTroubleStatus that matches on
 * damage type, element type and bit position but has the opposite active flag. It then removes the
 * relevant troubles and fires a remove event carrying the matched entry's description. The
 * matching rules live in CDGTroubleStatus, which the cache reaches through
 * IsCorrespondentOpposite.
 */
using System.Diagnostics.CodeAnalysis;
using Calsavex.NIS.Common.DeviceTrouble;

namespace Calsavex.NIS.Common
{
    public class CDGStatusCache : DeviceTroubleStatusCache
    {
        /// <summary>
        /// Each call builds a new array, so a caller can change the result without affecting later
        /// calls.
        /// </summary>
        public CDGDamageType[] GetInputDamages()
        {
            return new CDGDamageType[] { CDGDamageType.ShortCircuit, CDGDamageType.Break };
        }

        public CDGDamageType[] GetAlarms()
        {
            return new CDGDamageType[] { CDGDamageType.FirstAlarm, CDGDamageType.SecondAlarm, CDGDamageType.ThirdAlarm };
        }

        public CDGDamageType[] GetInputOtherStates()
        {
            return new CDGDamageType[] { CDGDamageType.StateX, CDGDamageType.StateY, CDGDamageType.StateZ, CDGDamageType.DeviceStateChange };
        }

        /// <summary>
        /// Arguments that are not CDGTroubleStatus are ignored. The opposite entry is looked up
        /// before removeAllRelevantTrouble runs, so it comes from the active list as it stood
        /// before removal. No event fires when no entry was found.
        /// </summary>
        protected override void handleRestoreTrouble(ITroubleStatus arg)
        {
            CDGTroubleStatus compareStatus = arg as CDGTroubleStatus;
            if (compareStatus != null)
            {
                var oppositeElement = getOppositeElement(compareStatus);
                removeAllRelevantTrouble(compareStatus);
                if (oppositeElement != null)
                {
                    fireEvent(TroubleAction.remove, oppositeElement.Description);
                }
            }
        }

        private CDGTroubleStatus getOppositeElement(CDGTroubleStatus status)
        {
            CDGTroubleStatus torRet = null;
            // Only the first match is kept; later items are still visited but skipped, and null is
            // returned when nothing matches.
            foreach (var item in active)
            {
                if (torRet == null)
                {
                    var elemItem = item as CDGTroubleStatus;
                    if (elemItem != null && elemItem.IsCorrespondentOpposite(status))
                    {
                        torRet = elemItem;
                    }
                }
            }
            return torRet;
        }
    }

    public class CDGTroubleStatus : ITroubleStatus
    {
        public bool IsDamageActive { get; private set; }
        public string Description { get; private set; }
        public CDGDamageType DamageType { get; set; }
        public CDGElemType ElementType { get; set; }
        public long DeviceId { get; set; }
        public int BitPos { get; set; }

        public CDGTroubleStatus(CDGElemType type, long centralId, int bit, CDGDamageType damage, bool isactive, string desc)
        {
            ElementType = type;
            DeviceId = centralId;
            DamageType = damage;
            BitPos = bit;
            Description = desc;
            IsDamageActive = isactive;
        }

        public bool IsCorrespondentOpposite(CDGTroubleStatus compare)
        {
            if (IsSimilar(compare) && IsStatusOpposite(compare))
            {
                return true;
            }
            return false;
        }

        private bool IsStatusOpposite(CDGTroubleStatus compare)
        {
            return !(compare.IsDamageActive == IsDamageActive);
        }

        /// <summary>
        /// DeviceId and Description are not compared, so the same bit and damage on two devices
        /// counts as similar. Any other ITroubleStatus type gives false.
        /// </summary>
        public bool IsSimilar(ITroubleStatus status)
        {
            if (status is CDGTroubleStatus)
            {
                var cdgStatus = (CDGTroubleStatus)status;
                if (cdgStatus.DamageType == DamageType
                    && cdgStatus.ElementType == ElementType
                    && cdgStatus.BitPos == BitPos)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
