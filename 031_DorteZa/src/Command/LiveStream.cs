/*
 * LiveDataRequest carries a live stream's timeout, frame-rate limit and audio flag. DataPackage
 * converts between the internal DataFrame and a serializable form: Create copies header fields and
 * the payload out of a frame, and ToDataFrame rebuilds a typed header from StreamType. Only the
 * fields that ToDataFrame sets on the header survive the round trip back into a frame.
 */
using System;
using Quasaren.Common.Enums;
using Quasaren.Common.Base.DataStream;
using System.Drawing;

namespace DorteZa.Command
{
    [Serializable]
    public class LiveDataRequest : StreamPath
    {
        public int Timeout { get; set; }
        public int FPS { get; set; }
        public bool EnableAudio { get; set; }
    }

    [Serializable]
    public class DataPackage
    {

        /// <summary>
        /// Putanja videostreama
        /// </summary>
        public string StreamPath { get; set; }
        public uint FrameId { get; set; }
        public FrameType FrameType { get; set; }
        public StreamType StreamType { get; set; }

        public DateTime TimeStamp { get; set; }
        public bool InMotion { get; set; }
        public bool InAlarm { get; set; }
        public bool InPanic { get; set; }
        public int VideoWidth { get; set; }
        public int VideoHeight { get; set; }
        public AUDIO_INFO AudioConfig { get; set; }
        public byte[] Data { get; set; }

        /// <summary>
        /// Being generic lets derived package types reuse the copy;
        /// Activator.CreateInstance&lt;T&gt; needs a public parameterless constructor on T.
        /// Non-video frames get width and height 0, and non-audio frames get a default AUDIO_INFO.
        /// </summary>
        public static T Create<T>(DataFrame df) where T : DataPackage
        {
            T dp = Activator.CreateInstance<T>();
            dp.StreamType = df.head.StreamType;
            dp.FrameType = df.head.FrameType;
            dp.TimeStamp = df.DataTimeStamp;
            dp.InMotion = df.IsInMotion;
            dp.VideoWidth = df.IsVideoFrame ? df.VideoHeader.Resolution.Width : 0;
            dp.VideoHeight = df.IsVideoFrame ? df.VideoHeader.Resolution.Height : 0;
            dp.AudioConfig = df.IsAudioFrame? df.AudioHeader.AudioInfo : new AUDIO_INFO(); 
            dp.FrameId = df.FrameId;
            dp.InPanic = df.IsInPanic;
            dp.Data = df.data;

            return dp;
        }

        /// <summary>
        /// The header type follows StreamType: video keeps the resolution and audio keeps rate,
        /// bits and channels. Any stream type without a case leaves head null, and the method then
        /// returns null.
        /// </summary>
        public DataFrame ToDataFrame()
        {
            HeadFrame head = null;

            switch(StreamType)
            {
                case StreamType.Video:
                    head = new HeadFrameVideo()
                    {
                        Resolution = new Size(VideoWidth,VideoHeight)
                    };
                    break;
                case StreamType.Audio:
                    head = new HeadFrameAudio()
                    {
                        SamplingFrequency = AudioConfig.SamplingFrequency,
                        BitsPerSample = AudioConfig.BitsPerSample,
                        Channel = AudioConfig.Channel
                    };
                    break;
                case StreamType.Event:
                    head = new HeadFrameEvent();
                    break;
                case StreamType.Text:
                    head = new HeadFrame();
                    break;
            }
            if(head != null)
            {
            // Fields common to every header type are set after the switch, so each case fills in
            // only its own extra fields.
            head.FrameType = FrameType;            
            head.Id = FrameId;            
            DataFrame df = new DataFrame(head, Data);
            df.DataTimeStamp = TimeStamp;
            return df;
            }
            return null;
        }
    }
}
