/*
 * Keeps the local and remote sequence numbers plus both session keys for one connection.
 */
namespace Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Protocol
{
    public class SequnceSynchronization
    {
        public byte sequnceNumber { get; set; }

        public void IncreaseSequenceNuber()
        {
            sequnceNumber++;
            // Wrapping past 255 skips 0 and goes to 1, so 0 appears only after ResetSequnce.
            if (sequnceNumber == 0)
            {
                sequnceNumber = 1;
            }
        }

        public void ResetSequnce()
        {
            // Session keys are left unchanged by the reset.
            sequnceNumber = 0;
            remoteSequnceNumber = 0;
        }

        public byte remoteSequnceNumber { get; set; }
        public byte[] PcSessionKey { get; set; }
        public byte[] PanelSessionKey { get; set; }
    }
}
