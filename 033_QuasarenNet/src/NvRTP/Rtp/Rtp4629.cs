namespace Quasaren.Net.NvRTP.Rtp
{
    /// <summary>
    /// A received packet taken over as it is, for the streams the receiver handles this way.
    /// </summary>
    public class Rtp4629 : RtpPacket
    {
        public Rtp4629(RtpPacket pkt) : base(pkt)
        {
        }
    }
}
