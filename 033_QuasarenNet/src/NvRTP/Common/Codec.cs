namespace Quasaren.Net.NvRTP.Common
{
    /// <summary>
    /// Media codec of an RTP track. The order carries meaning: MediaFrame counts RawVideo..H264
    /// as video and Pcmu..Aac444_1ChannelADTS as audio; events and metadata come after both.
    /// Several spellings the code uses for one codec are joined as aliases.
    /// </summary>
    public enum Codec
    {
        Unknown = 0,
        NoDefined = Unknown,
        /// <summary>A known media type that has no RTP track.</summary>
        _null,

        RawVideo,
        MJPEG,
        MJpeg = MJPEG,
        /// <summary>JPEG over RTP (RFC 2435, payload 26).</summary>
        JPEG,
        MjpegRtp = JPEG,
        MP4V,
        MP4V_ES,
        MPEG4ES = MP4V_ES,
        Mpeg4_ES = MP4V_ES,
        H263,
        H265,
        H264,

        PCMU,
        Pcmu = PCMU,
        G711U = PCMU,
        G711_ULAW = PCMU,
        PCMA,
        G711A = PCMA,
        G711_ALAW = PCMA,
        g711a = PCMA,
        /// <summary>Linear PCM (L8 or L16, by the bit depth).</summary>
        PCM,
        L16 = PCM,
        L8 = PCM,
        ADPCM,
        DVI4 = ADPCM,
        G726,
        g726_16 = G726,
        g722,
        MPA,
        AMR,
        AAC,
        MP4A_ADTS,
        MP4A_LATM,
        Aac444_1ChannelADTS,

        EVENT,
        Event = EVENT,
        DigitalEvent = EVENT,
        EventFormat = EVENT,
        Metadata,
        GeneralMetadata = Metadata,
    }
}
