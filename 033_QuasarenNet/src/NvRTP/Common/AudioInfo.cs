namespace Quasaren.Net.NvRTP.Common
{
    /// <summary>
    /// Audio parameters of a track as read from its media description. Talkback marks a
    /// send-only (back channel) section.
    /// </summary>
    public class AudioInfo
    {
        public int Bits { get; set; }
        public int SamplingFrequency { get; set; }
        public int Channels { get; set; }
        public bool Talkback { get; set; }
    }
}
