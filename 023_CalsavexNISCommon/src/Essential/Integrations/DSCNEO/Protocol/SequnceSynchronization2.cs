/*
 * Counter pair like SequnceSynchronization, with helpers that move the remote number in both
 * directions and compute a next value without storing it.
 */
namespace Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Protocol
{
    public class SequnceSynchronization2
    {
        public byte sequnceNumber { get; set; }

        public void DecreaseRemoteSequenceNuber()
        {
            remoteSequnceNumber--;
            // Moving down from 1 or from 0 both end at 255, so 0 is skipped in this direction too.
            if (remoteSequnceNumber == 0)
            {
                remoteSequnceNumber = 255;
            }
        }
        /// <summary>
        /// Returns val plus one, with 255 wrapping to 1, and leaves the stored numbers untouched.
        /// </summary>
        public byte IncreaseVal(byte val)
        {
            val++;
            if (val == 0)
            {
                val = 1;
            }
            return val;
        }

        public void IncreaseRemoteSequenceNuber()
        {
            remoteSequnceNumber++;
            if (remoteSequnceNumber == 0)
            {
                remoteSequnceNumber = 1;
            }
        }


        public void ResetSequnce()
        {
            sequnceNumber = 0;
            remoteSequnceNumber = 0;
        }

        public byte remoteSequnceNumber { get; set; }
    }
}
