/*
 * LiveStream serves frames from a camera's live buffer to one client session. RequestData stores
 * the timeout, fps and audio settings, refreshes the request timestamp and registers one active
 * connection on the RTP source. IsReady stays true only while the camera is alive and requests
 * keep arriving within the timeout; once they stop, it closes the stream. GetNextFrame walks the
 * buffer by frame id and waits for a full video frame before sending anything. After that it
 * either thins video to the requested rate or passes every frame while the delta chain is
 * unbroken.
 */
using System;
using System.Linq;
using Seldelor.Utilities.Date;
using Quasaren.Common.Static;
using Quasaren.Common.Base.DataStream;
using Quasaren.Common.Enums;
using Quasaren.Common.QuasarenLogger;

namespace DorteZa
{
    public class LiveStream : SessionStream
    {

        /// <summary>
        /// Buffer position of the next read. RequestData resets it to 0 when the stream is not
        /// ready, and GetNextFrame jumps it ahead when the buffer fills.
        /// </summary>
        private int nextID = 0;
        /// <summary>
        /// IsReady multiplies this by 0.001 before checking, so a request of 5000 is tested as 5.0.
        /// </summary>
        private int timeoutRequest = 0;
        /// <summary>
        /// A value of 0 passes every video frame in sequence; a positive value sends only full
        /// frames, spaced by a 1/fps interval.
        /// </summary>
        private int fpsRequest = 0;
        private bool audioRequest = false;

        private DataFrame lastVideoFrame = null;
        /// <summary>
        /// Stays true until a full video frame arrives, and is set again when a delta frame breaks
        /// the id sequence. This keeps the client from starting on, or continuing from, an
        /// incomplete picture.
        /// </summary>
        private bool WaitForFirstFrame { get; set; } = true;


        public LiveStream(Quasaren.Common.Interfaces.Devices.ICamera cam) : base(cam) { }

        public override string PathId { get { return RtpStream.Path; } }
        public override bool IsReady
        {
            get
            {
                bool result = false;
                if (Camera.State == Quasaren.Common.Enums.Devices.ECameraState.Alive) result = true;
                // Reading IsReady has a side effect: once the last request is older than the
                // timeout, the stream is closed, which also drops its active-connection count.
                if(result && Time.IsTimeout(timeoutRequest*0.001, TimestampDataRequest))
                {
                    result = false;
                    OnStopLive();
                }
                return result;
            }
        }
        
        /// <summary>
        /// isPlay pairs the connection counter calls, so RequestData increases the count once and
        /// Close decreases it once.
        /// </summary>
        private bool isPlay = false;
        protected override DataFrame GetNextFrame()
        {
            // When IsFreeProcent for the current position falls below 50, reading jumps to the
            // buffer's last added frame and drops the backlog.
            if (Camera.DataBuffer.IsFreeProcent(nextID) < 50) nextID = Camera.DataBuffer.LastAddFrame;
            int outID = 0;
            int id = nextID;
            DataFrame df = Camera.DataBuffer.GetFrame(id, ref outID, false) as DataFrame;
            // A positive outID becomes the next read position; otherwise nextID is unchanged and
            // the same id is tried on the next call.
            if (outID > 0) nextID = outID;
            if (df != null)
            {
                if(WaitForFirstFrame)
                {
                    // Frames before the first full video frame are discarded by nulling df, so the
                    // switch matches nothing and the method returns null.
                    if (df.IsVideoFrame && df.IsFullFrame) WaitForFirstFrame = false;
                    else df = null;
                }
                switch (df?.head.StreamType)
                {
                    case StreamType.Video:
                        if(fpsRequest > 0)
                        {
                            if (df.IsFullFrame)
                            {
                                UpdateStreamInfo(df);
                                bool send = true;
                                if (lastVideoFrame != null)
                                {
                                    // With fps 5 the interval is 1/5 = 0.2 s, measured between the
                                    // timestamp of the last sent frame and this one.
                                    send = Time.IsTimeout(1 / (double)fpsRequest, lastVideoFrame.DataTimeStamp, df.DataTimeStamp);
                                }
                                if (send)
                                {
                                    lastVideoFrame = df;
                                    return df;
                                }
                            }
                        }
                        else
                        {
                            if (!df.IsFullFrame)
                            {
                                // A delta frame is sent only if it directly follows the last sent
                                // frame, such as id 41 after 40. Any gap restarts the wait for a
                                // full frame.
                                if (lastVideoFrame == null || lastVideoFrame.FrameId + 1 != df.FrameId)
                                {
                                    WaitForFirstFrame = true;
                                    return null; // Idalje ceka neki novi full frame
                                }
                            }
                            if (df.IsFullFrame) UpdateStreamInfo(df);
                            lastVideoFrame = df;
                            return df;
                        }
                        break;
                    case StreamType.Audio:
                        // Audio is passed only when requested; any other stream type falls through
                        // to return null.
                        if (audioRequest)
                        {
                            UpdateStreamInfo(df);
                            return df;
                        }
                        break;
                }
                
            }

            return null;
        }

        /// <summary>
        /// Funkcija za generisanje Quasaren.Common.MobileServerView.Command.DataMessage na osnovu prosledjenog Base.DataStream.DataFrame
        /// </summary>
        /// <param name="path">Ulazni argument je putanja streama koji se isporucuje</param>
        /// <param name="df">Ulazni podatak frame, od njega se generise MSV DataMessage</param>
        /// <returns></returns>
        public override Command.Command CreateDataMessage(string path, DataFrame df)
        {
            Command.LiveDataPackage dp = Command.LiveDataPackage.Create(df);
            dp.StreamPath = path;
            Command.Command com = Command.Command.CreateAnswer(Command.CommandParameters.LiveData, dp);
            return com;
        }

        #region StreamInfo / Handling of stream describe refreshing

        /// <summary>
        /// Metoda proverava da li je doslo do promene u parametrima levea ili videa
        /// </summary>
        /// <param name="df">Primljeni frame, from whom we take important NSD infomation (changes)</param>
        private void UpdateStreamInfo(DataFrame df)
        {
            // Compares the frame's size and codec (video) or its bits, codec, rate and channels
            // (audio) with the current StreamInfo. A difference, or a missing StreamInfo, triggers
            // an update.
            bool parChanged = false;
            if (StreamInfo != null)
            {
                if (df.IsVideoFrame)
                {
                    if (df.VideoHeader.Resolution.Width != StreamInfo.VideoWidth
                    || df.VideoHeader.Resolution.Height != StreamInfo.VideoHeight
                    || df.VideoHeader.Codec != StreamInfo.VideoCodec) parChanged = true;
                }
                else if (df.head.StreamType == StreamType.Audio)
                {
                    if (df.AudioHeader.BitsPerSample != StreamInfo.AudioBits
                    || df.AudioHeader.Codec != StreamInfo.AudioCodec
                    || df.AudioHeader.SamplingFrequency != StreamInfo.AudioSampling
                    || df.AudioHeader.Channel != StreamInfo.AudioChannels)
                    {
                        parChanged = true;
                    }
                }
            }
            else parChanged = true;

            if (parChanged)
            {
                // Reusing the existing description keeps the other media's fields, so a video
                // change keeps the audio settings and vice versa. Reassigning StreamInfo sets
                // StreamChanged through the base setter.
                Command.StreamDescribe s = StreamInfo ?? new Command.StreamDescribe();
                if (df.IsVideoFrame)
                {
                    s.Path = PathId;
                    s.VideoCodec = df.VideoHeader.Codec;
                    s.VideoWidth = df.VideoHeader.Resolution.Width;
                    s.VideoHeight = df.VideoHeader.Resolution.Height;
                }
                else if (df.head.StreamType == StreamType.Audio)
                {
                    s.AudioBits = df.AudioHeader.BitsPerSample;
                    s.AudioCodec = df.AudioHeader.Codec;
                    s.AudioChannels = df.AudioHeader.Channel;
                    s.AudioSampling = df.AudioHeader.SamplingFrequency;
                }
                StreamInfo = s;
            }
        }
        #endregion

        public void RequestData(int timeout, int fps, bool enableAudio)
        {
            // A stream that is not ready (new, timed out or with its camera down) restarts reading
            // at buffer position 0.
            if(!IsReady) nextID = 0;
            timeoutRequest = timeout;
            fpsRequest = fps;
            audioRequest = enableAudio;
            // Every request refreshes the timestamp that IsReady checks, so the client must keep
            // calling RequestData for the stream to stay open.
            TimestampDataRequest = DateTime.Now;
            if(!isPlay)
            {
                isPlay = true;
                RtpStream?.ActiveConnectionCountIncrease();
            }
        }

        private void OnStopLive()
        {
            Close();
        }

        /// <summary>
        /// Clearing isPlay first means repeated Close calls decrease the connection count only
        /// once.
        /// </summary>
        public override void Close()
        {
            if (isPlay)
            {
                isPlay = false;
                RtpStream?.ActiveConnectionCountDecrease();
            }
            base.Close();
        }
    }
}
