/*
 * Describes one trouble bit reported by a Listec central: its bit position, its status source, its
 * description and whether the damage is active. Two statuses are similar when the bit position and
 * source match, and they are correspondent opposites when they are also opposite in their active
 * flags. The central status cache uses this to pair a restore with the active trouble it clears.
 */
using Calsavex.NIS.Common.DeviceTrouble;
using Calsavex.NIS.Common.Essential.Integrations.Listec.ProtocolInfo;

namespace Calsavex.NIS.Common
{
    public class ListecCentralTroubleStatus : ITroubleStatus
    {
        public ListecDamageStatusSource StatusSource { get; set; }
        public bool IsDamageActive { get; private set; }

        public string Description { get; private set; }

        public int BitPos { get; set; }

        public ListecCentralTroubleStatus(int bit, bool isactive, string desc, ListecDamageStatusSource stSource)
        {
           StatusSource = stSource;
           BitPos = bit;
           Description = desc;
           IsDamageActive = isactive;
        }
        
        public bool IsCorrespondentOpposite(ListecCentralTroubleStatus compare) 
        {
            if (IsSimilar(compare) && IsStatusOpposite(compare)) {
               return true;
            }
            return false;
        }

        /// <summary>
        /// Example: an active status compared with an inactive one gives true; two active statuses
        /// give false.
        /// </summary>
        private bool IsStatusOpposite(ListecCentralTroubleStatus compare)
        {
            return !(compare.IsDamageActive == IsDamageActive);
        }


        /// <summary>
        /// Only BitPos and StatusSource are compared; Description and IsDamageActive are ignored. A
        /// null or any other ITroubleStatus type gives false.
        /// </summary>
        public bool IsSimilar(ITroubleStatus status)
        {
            if (status is ListecCentralTroubleStatus)
            {
                ListecCentralTroubleStatus casted = (ListecCentralTroubleStatus)status;
                if (casted.BitPos == BitPos && casted.StatusSource == StatusSource)
                {
                    return true;
                }
                
            }
            return false;
        }
    }
}
