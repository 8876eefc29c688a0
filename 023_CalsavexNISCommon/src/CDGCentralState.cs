/*
 * Decodes a 16-bit word from a CDG central into three alarm flags, one for each of the top three
 * bits, plus a connection flag. IsAlarm is true when any alarm flag is set.
 */
namespace Calsavex.NIS.Common
{
    public class CDGCentralState: ICDGAlarmingElemState, ICDGElemState
    {      
        public bool IsAlarm
        {
            get
            {
                if (IsFirstAlarm || IsSecondAlarm || IsThirdAlarm)
                    return true;
                else
                    return false;
            }
        }
       

        public bool IsFirstAlarm { get; private set; }
        public bool IsSecondAlarm { get; private set; }
        public bool IsThirdAlarm { get; private set; }
        public CDGCentralState() { }

        public bool CanConnect { get; private set; }
        public CDGCentralState(ushort val) 
        {
            CanConnect = val >= 0;
            // Example: val 0x6000 has bits 13 and 14 set, so first and second alarm are true and
            // third is false.
            IsFirstAlarm = (0x2000 & val) == 0x2000;
            IsSecondAlarm = (0x4000 & val) == 0x4000;
            IsThirdAlarm = (0x8000 & val) == 0x8000;
        }
    }
}
