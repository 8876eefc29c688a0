namespace Quasaren.Common.Enums
{
    /// <summary>
    /// Stream a frame belongs to; it is stored in byte 13 of the frame header (see HeadFrame), so
    /// the values must fit a byte and must not change.
    /// </summary>
    public enum StreamType : byte
    {
        Unknown = 0,
        Video = 1,
        Audio = 2,
        Events = 3,
        Controls = 4,
        Text = 5,
        alarm = 6,

        UnknownDataType = Unknown,
        VIDEO = Video,
        video = Video,
        Video_Internal = Video,
        AUDIO = Audio,
        audio = Audio,
        Audio_Smart = Audio,
        Event = Events,
        EVENT = Events,
        events = Events,
        StreamEvent = Events,
        Control = Controls
    }

    /// <summary>
    /// Video compression of a frame (see FrameTypeConst.GetVideoCodecType).
    /// </summary>
    public enum VideoCodecType
    {
        None = 0,
        MJPEG,
        MPEG2,
        MPEG4,
        H264,
        H265
    }
}
