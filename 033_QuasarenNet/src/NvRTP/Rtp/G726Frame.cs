namespace Quasaren.Net.NvRTP.Rtp
{
    /// <summary>
    /// A G.726 audio frame; SampleBits (2 to 5) is the code word size the decoder needs.
    /// </summary>
    public class G726Frame : RtpFrame
    {
        public byte SampleBits { get; set; }
    }
}
