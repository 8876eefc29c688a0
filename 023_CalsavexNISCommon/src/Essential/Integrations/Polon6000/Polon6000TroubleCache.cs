/*
 * Represents Polon 6000 faults as per-device bit records and handles their restores in a trouble
 * cache. Polon6000DamageInfo identifies a fault by device id and bit position, and two records
 * with the same identity but a different IsDamageActive are opposites. On restore the cache finds
 * the first opposite record in the active list and removes the relevant entries. It then fires a
 * remove event carrying the description of the listed record.
 */
using Calsavex.NIS.Common.DeviceTrouble;

namespace Calsavex.NIS.Common.Essential.Integrations.Polon6000
{
    public class Polon6000DamageInfo : ITroubleStatus
    {
        public Polon6000DamageInfo(long id, int bit, bool isDamageActive, string defaultDesc)
        {
            this.devId = id;
            BitPos = bit;
            IsDamageActive = isDamageActive;
            Description = defaultDesc;
        }

        public int BitPos
        {
            get;
            private set;
        }

        public long devId
        {
            get;
            private set;
        }

        public bool IsDamageActive
        {
            get;
            private set;
        }

        public string Description
        {
            get;
            private set;
        }

        public bool IsCorrespondentOpposite(Polon6000DamageInfo compare)
        {
            if (CheckIfPropertiesAreEqual(compare))
            {
                if (IsStatusOpposite(compare))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when exactly one of the two records is active.
        /// </summary>
        private bool IsStatusOpposite(Polon6000DamageInfo compare)
        {
            return !(compare.IsDamageActive == this.IsDamageActive);
        }

        private bool CheckIfPropertiesAreEqual(Polon6000DamageInfo compare)
        {
            return this.devId == compare.devId && this.BitPos == compare.BitPos;
        }

        /// <summary>
        /// Casts without a type check, so a status of another ITroubleStatus type throws
        /// InvalidCastException, and null throws NullReferenceException when its fields are read.
        /// </summary>
        public bool IsSimilar(ITroubleStatus status)
        {
            return CheckIfPropertiesAreEqual((Polon6000DamageInfo)status);
        }
    }

    class Polon6000TroubleStatusCache : DeviceTroubleStatusCache
    {
        protected override void handleRestoreTrouble(ITroubleStatus arg)
        {
            Polon6000DamageInfo status = arg as Polon6000DamageInfo;
            if (status != null)
            {
                // Looked up before removal so the listed record is still at hand; its description,
                // not the incoming one, is reported.
                Polon6000DamageInfo opposite = getOppositeElement(status);
                removeAllRelevantTrouble(status);
                if (opposite != null)
                {
                    fireEvent(TroubleAction.remove, opposite.Description);
                }
            }
        }

        /// <summary>
        /// The first match in active-list order wins; returns null when nothing matches.
        /// </summary>
        private Polon6000DamageInfo getOppositeElement(Polon6000DamageInfo status)
        {
            Polon6000DamageInfo opposite = null;
            foreach (ITroubleStatus el in active)
            {
                if (opposite == null)
                {
                    Polon6000DamageInfo v = el as Polon6000DamageInfo;
                    if (v != null)
                    {
                        if (v.IsCorrespondentOpposite(status))
                        {
                            opposite = v;
                        }
                    }
                }
            }
            return opposite;
        }
    }
}
