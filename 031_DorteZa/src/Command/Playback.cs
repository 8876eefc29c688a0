using System;
using System.Collections.Generic;
using Quasaren.Common.Base.DataStream;
using Quasaren.Common.Base.Time;
using Quasaren.Common.Enums;
using Quasaren.Common.Enums.Devices;

namespace DorteZa.Command
{
    /// <summary>
    /// A request or answer about one stream, named by its path.
    /// </summary>
    [Serializable]
    public class StreamPath
    {
        public string Path { get; set; }
    }

    /// <summary>
    /// The format of a stream's video and audio, sent before its frames and again when it changes.
    /// </summary>
    [Serializable]
    public class StreamDescribe : StreamPath
    {
        public VideoCodecType VideoCodec { get; set; }
        public int VideoWidth { get; set; }
        public int VideoHeight { get; set; }
        public AspectRatio VideoAspectRatio { get; set; }
        public AudioCodecType AudioCodec { get; set; }
        public byte AudioBits { get; set; }
        public byte AudioChannels { get; set; }
        public ushort AudioSampling { get; set; }
    }

    [Serializable]
    public class LiveDataPackage : DataPackage
    {
        public static LiveDataPackage Create(DataFrame df)
        {
            return Create<LiveDataPackage>(df);
        }
    }

    [Serializable]
    public class PlaybackDataPackage : DataPackage
    {
        public static PlaybackDataPackage Create(DataFrame df)
        {
            return Create<PlaybackDataPackage>(df);
        }
    }

    [Serializable]
    public class PlaybackRequest : StreamPath
    {
    }

    /// <summary>
    /// Plays Count frames from Time (forward or backward by State), or stops the playback.
    /// </summary>
    [Serializable]
    public class PlaybackDataRequest : PlaybackRequest
    {
        public ECameraState State { get; set; }
        public DateTime Time { get; set; }
        public int Count { get; set; }
        public bool EnableAudio { get; set; }
        public double Speed { get; set; } = 1;
        public bool FullFrameOnly { get; set; }
    }

    [Serializable]
    public class PlaybackPictureRequest : PlaybackRequest
    {
        public DateTime Time { get; set; }
    }

    [Serializable]
    public class PlaybackRecordsListRequest : PlaybackRequest
    {
        public DateTime From { get; set; }
        public DateTime To { get; set; }
    }

    [Serializable]
    public class PlaybackRecordExistsRequest : PlaybackRequest
    {
        public DateTime Time { get; set; }

        public PlaybackRecordExistsRequest()
        {
        }

        public PlaybackRecordExistsRequest(string path, DateTime time)
        {
            Path = path;
            Time = time;
        }
    }

    [Serializable]
    public class PlaybackResponse : StreamPath
    {
        public PlaybackResponseCode Code { get; set; }
        public ECameraState State { get; set; }
    }

    [Serializable]
    public class PlaybackDaysListResponse : PlaybackResponse
    {
        public List<DateTime> RecordsDays { get; set; }
    }

    [Serializable]
    public class PlaybackRecordsListResponse : PlaybackResponse
    {
        public RecRange RecordsRange { get; set; }
    }

    /// <summary>
    /// The recording of one hour: the states of its 60 minutes (DefaultStates, Empty where
    /// nothing was recorded).
    /// </summary>
    [Serializable]
    public class RecHour
    {
        public DateTime Time { get; set; }
        public DefaultStates[] Minutes { get; set; } = new DefaultStates[60];

        public void SetMinute(Min min, int minute)
        {
            if (min != null && minute >= 0 && minute < 60 && (min.IsWrited || min.FileIndex >= 0))
                Minutes[minute] = min.ScheduleState;
        }
    }

    /// <summary>
    /// The recorded hours of a time range.
    /// </summary>
    [Serializable]
    public class RecRange
    {
        public List<RecHour> Hours { get; set; } = new List<RecHour>();

        public void AddHour(RecHour hour)
        {
            Hours.Add(hour);
        }
    }
}
