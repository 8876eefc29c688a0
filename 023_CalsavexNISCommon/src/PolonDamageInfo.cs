/*
 * Holds one fault state of a Polon element and matches it against others. Two states are similar
 * when element, central and master numbers agree, plus the loop number when the element number is
 * -1. IsCorrespondentOpposite further requires that exactly one of the two is active.
 */
using Calsavex.NIS.Common.DeviceTrouble;

namespace Calsavex.NIS.Common
{
    public class PolonDamageInfo : ITroubleStatus
    {
        /// <summary>
        /// loopNb is stored in LoopNb for the loop comparison.
        /// </summary>
        public PolonDamageInfo(int elemNb, int centNb, long masterId, bool isDamageActive, string defaultDesc, int loopNb)
        {
            ElemNb = elemNb;
            LoopNb = loopNb;
            this.centNb = centNb;
            this.masterId = masterId;
            IsDamageActive = isDamageActive;
            Description = defaultDesc;
        }

        public int ElemNb { get; private set; }
        public int centNb { get; private set; }
        public long masterId { get; private set; }
        public bool IsDamageActive { get; private set; }
        public int LoopNb { get; private set; }
        public string Description { get; private set; }

        public bool IsCorrespondentOpposite(PolonDamageInfo compare)
        {
            if (CheckIfPropertiesAreEqual(compare) && IsStatusOpposite(compare))
            {
                return true;
            }
            return false;
        }

        private bool IsStatusOpposite(PolonDamageInfo compare)
        {
            return compare.IsDamageActive != IsDamageActive;
        }

        private bool CheckIfPropertiesAreEqual(PolonDamageInfo compare)
        {
            return ElemNb == compare.ElemNb &&
                   centNb == compare.centNb &&
                   masterId == compare.masterId &&
                   compareLoopNbOnlyWhenIsValidate(compare);
        }

        private bool compareLoopNbOnlyWhenIsValidate(PolonDamageInfo compare)
        {
            // Loops count only for element -1. For example, ElemNb 5 matches ElemNb 5 on any
            // loops, but ElemNb -1 on loop 2 does not match ElemNb -1 on loop 3. Testing only this
            // ElemNb is enough because the caller also requires equal ElemNb.
            return ElemNb != -1 || LoopNb == compare.LoopNb;
        }

        public bool IsSimilar(ITroubleStatus status)
        {
            // The cast throws InvalidCastException for any other ITroubleStatus type.
            return CheckIfPropertiesAreEqual((PolonDamageInfo)status);
        }
    }
}
