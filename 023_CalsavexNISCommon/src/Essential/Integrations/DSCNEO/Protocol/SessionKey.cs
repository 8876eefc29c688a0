/*
 * Holds the PC and panel session keys; Reset clears both to null.
 */
namespace Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Protocol
{
    public class SessionKey
    {
        public byte[] PcSessionKey { get; set; }
        public byte[] PanelSessionKey { get; set; }

        public void Reset()
        {
            PcSessionKey = null;
            PanelSessionKey = null;
        }
    }
}
