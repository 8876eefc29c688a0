/*
 * Holds the fixed byte sequences that PlaybackSession writes before and after every frame it
 * sends.
 */
namespace Quasaren.Net.PlaybackServer.PlaybackServer_Common
{
    public class ConstInfo
    {
        public ConstInfo()
        { }
        public static byte[] NOVUSHEADER = new byte[] { 78, 79, 86, 85,
                    83, 66, 69, 71, 73, 78};
        public static byte[] NOVUSEND = new byte[] { 35, 35, 35, 35,
                    35, 35, 35, 35};
    }
}
