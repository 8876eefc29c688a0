/*
 * Connects a camera channel to an RTSP client. It opens, plays, pauses and closes the RTSP
 * session, and turns the RTP frames it receives into the application's data frames. InitVar builds
 * the shared per-camera state (client, frame counters, frame buffer, init event) and has to run
 * first, because almost every other member reads varRtsp. PlayStream drives the client from INIT
 * through setup to PLAYING. FillBuffer is then polled: it pulls up to five frames per track, sorts
 * them by RTP timestamp, and passes each to CreateVideoFrame, CreateAudioFrame or CreateEventFrame
 * before adding the result to DataBuffer. OnEverySecond and the IsWatching setter start, pause or
 * resume the stream on background delegates; SyncPlay keeps at most one pending action of each
 * kind, SyncRtsp serialises work on the client, and talkback encodes PCM to G.711 for the
 * back-channel track.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.IO;
using System.Drawing;
using System.Xml.Serialization;

using Quasaren.Common;
using Quasaren.Common.Base;
using Quasaren.Common.Base.DataStream;
using Quasaren.Common.Enums;
using Quasaren.Common.Enums.Devices;
using Quasaren.Common.Interfaces.Devices;
using Quasaren.Common.Interfaces.NBuffer;
using Quasaren.Common.Net;

using Quasaren.Audio;
using Quasaren.Audio.G711;

using Quasaren.Net;
using Quasaren.Net.NvRTP;
using Quasaren.Net.NvRTP.Common;
using Quasaren.Net.NvRTP.Rtp;
using Quasaren.Net.NvRTP.Rtsp;
using Quasaren.Net.RtspClient;

using Quasaren.Devices.Camera;

using Codec = Quasaren.Net.NvRTP.Common.Codec;

namespace Quasaren.Devices
{
    /// <summary>
    /// The class is serializable, but its NonSerialized fields (lock objects, pending actions, the
    /// client) come back empty. They are rebuilt on demand by the lazy lock properties and by
    /// InitVar.
    /// </summary>
    [Serializable]
    public abstract class RtspCamera : CameraChannel, Common.Interfaces.Devices.IP.IRtspCamera, Common.Interfaces.Devices.IMediaPath, Common.Interfaces.Devices.ICameraSpeaker
    {
        #region class RtspCameraStats
        /// <summary>
        /// Statistics of the NVR IP Camera.
        /// <para>Branch of 'Camera Stats'.</para>
        /// <para>This indicate the maximum value and the current value of all transferer bit rate, frame rate and other information.</para>
        /// </summary>
        public class RtspCameraStats : CameraStats
        {
            /// <summary>
            /// Indicates frames received since camera initiated
            /// </summary>
            private int framesReceived;
            /// <summary>
            /// FillBuffer increments this once per queued frame and InitCamera resets it to zero.
            /// rtsp_Bye reads it to decide whether a stream-lost event should be queued.
            /// </summary>
            public int FramesReceived
            {
                get { return framesReceived; }
                set { framesReceived = value; }
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="RtspCameraStats"/> class.
            /// </summary>
            public RtspCameraStats()
            {
            }
        }
        #endregion

        #region class CompleteFrame
        /// <summary>
        /// Pairs a received frame with its RTP timestamp so that List.Sort can put a batch from
        /// several tracks into timestamp order.
        /// </summary>
        public class CompleteFrame : IComparable<CompleteFrame>
        {
            public uint timestamp;
            public MediaFrame frame;

            public CompleteFrame(uint timestamp, MediaFrame frame)
            {
                this.timestamp = timestamp;
                this.frame = frame;
            }

            /// <summary>
            /// Orders by the unsigned RTP timestamp alone, ascending, so a frame stamped 3000 sorts
            /// before one stamped 6000 whatever track it came from.
            /// </summary>
            public int CompareTo(CompleteFrame other)
            {
                return timestamp.CompareTo(other.timestamp);
            }
        }
        #endregion

        /// <summary>
        /// Groups the per-camera streaming state. The NonSerialized members (event, client, frame
        /// buffer) are null after deserialisation, and InitVar recreates each one that is missing.
        /// </summary>
        [Serializable]
        protected class RtspCameraVar
        {
            [NonSerialized]
            public System.Threading.ManualResetEvent eInit;

            [NonSerialized]
            public RtspClient rtsp = null;
            /// <summary>
            /// Each counter is written into the next frame header as its Id and then
            /// post-incremented, so the first video frame after InitCamera gets Id 0.
            /// </summary>
            public uint videoFrameId = 0;
            public uint audioFrameId = 0;
            public uint eventFrameId = 0;
            /// <summary>
            /// Holds the raw RTP timestamp of the most recent video or audio frame that was turned
            /// into a DataFrame.
            /// </summary>
            public uint timestampLastFrame = 0;
            public DateTime t = DateTime.Now; // for testing only

            /// <summary>
            /// Scratch list that FillBuffer clears at the start and at the end of every call.
            /// </summary>
            [NonSerialized]
            public List<CompleteFrame> frameBuffer = new List<CompleteFrame>();

            /// <summary>
            /// Set when an incomplete video frame is rejected. While it is true, FillBuffer
            /// discards every video frame. It is cleared by an MPEG-4 frame not marked as VS, a
            /// JPEG frame, an H.264 frame with SPS or IDR markers, or any frame whose IsFullFrame
            /// is true.
            /// </summary>
            public bool bVideoStreamError = false;

            /// <summary>
            /// An empty value means the Path property falls back to the device address path.
            /// </summary>
            public string Path = "";

            /// <summary>
            /// Raised by rtsp_Bye once frames have been received. The next FillBuffer consumes it
            /// by queuing one StreamLost event frame and then resetting it.
            /// </summary>
            [NonSerialized]
            public bool bMakeEventConnection = false;
            
            public RecordInfo remoteRecordInf = null;
        }

        [NonSerialized] private bool isAVPaused = false;
        
        protected RtspCameraVar varRtsp;

        /// <summary>
        /// Backing field for SyncRtsp, created on first use because it is not serialized.
        /// </summary>
        [NonSerialized] private object syncPausing;
        /// <summary>
        /// Backing field for SyncPlay, created on first use for the same reason.
        /// </summary>
        [NonSerialized] private object syncPlay;

        /// <summary>
        /// Each of these holds a pending background delegate and is null when none is running.
        /// While one is set, further requests of the same kind are ignored.
        /// </summary>
        [NonSerialized] private Action actionPause;
        [NonSerialized] private Action actionResume;
        [NonSerialized] private Action actionPlay;
        
        private bool isAudioDisabled = false;
        
        [XmlIgnore]
        public bool IsAudioDisabled
        {
            get { return isAudioDisabled; }
            set { isAudioDisabled = value; }
        }

        /// <summary>
        /// Non-null while a reconnect attempt started by OnEverySecond is still running, so only
        /// one attempt runs at a time.
        /// </summary>
        [NonSerialized]
        private Action actionRestoreConnection = null;

        /// <summary>
        /// Reusable probe that NeedRunning passes to the recording schedule.
        /// </summary>
        [NonSerialized]
        private Quasaren.Common.Base.Schedule.ScheduleRun scheduleTest = null;

        /// <summary>
        /// Number of leading bytes of an H.264 frame that are searched for SPS or IDR markers.
        /// InitRtspClient resets it to 128, and each match narrows it to the match offset plus 10
        /// (a match at offset 4 gives 14).
        /// </summary>
        [NonSerialized]
        private int searchIframeLen = 128;
        /// <summary>
        /// Receives the computed timestamp of every video frame built by CreateVideoFrame.
        /// </summary>
        [NonSerialized]
        private DateTime lastVideoTime;
        /// <summary>
        /// Set when PlayStream begins an attempt; timePlayStream below is set only when the attempt
        /// returns OK.
        /// </summary>
        private DateTime timePlayStreamBegin;
        private DateTime timePlayStream;

        /// <summary>
        /// The constructors set no RTSP state of their own; varRtsp is filled in by InitVar.
        /// </summary>
        public RtspCamera(RtspDev owner, int id)
            : base(owner, id)
        {
        }

        public RtspCamera(Common.Interfaces.Devices.IP.IDeviceIP owner, int id)
            : base(owner, id)
        {
        }

        /// <summary>
        /// Exposes the scratch list that ReadRtpMediaTracks fills and FillBuffer drains.
        /// </summary>
        protected List<CompleteFrame> FrameBuffer
        {
            get { return varRtsp.frameBuffer; }
        }

        /// <summary>
        /// Null when the parent is not an IDeviceIP.
        /// </summary>
        public Common.Interfaces.Devices.IP.IDeviceIP Device
        {
            get { return parent as Common.Interfaces.Devices.IP.IDeviceIP; }
        }

        internal RtspClient RtspClient
        {
            get { return varRtsp.rtsp; }
        }

        /// <summary>
        /// The cast holds because CreateStats returns an RtspCameraStats.
        /// </summary>
        public new RtspCameraStats Stats
        {
            get { return (RtspCameraStats)base.Stats; }
        }

        #region Talkback

        /// <summary>
        /// A codec of 0 means the codec of the client's active talkback track is used. Only PCMA
        /// and PCMU are encoded (through the A-law and mu-law encoders); any other codec returns
        /// false and nothing is sent.
        /// </summary>
        protected virtual bool SendAudio(short[] pcm, Codec encode = 0)
        {
            Codec codec = encode;
            
            if (codec == 0)
                codec = ((RtspTrack)RtspClient.GetActiveTalkbacTrack()).Codec;

            byte[] data = null;
            switch (codec)
            {
                case Codec.PCMA: data = ALawEncoder.ALawEncode(pcm); break;
                case Codec.PCMU: data = MuLawEncoder.MuLawEncode(pcm); break;
                default:
                    return false;
            }

            return RtspClient.SendAudio(codec, data);
        }

        /// <summary>
        /// Reports support only when a client exists and its back-audio track has a media stream.
        /// </summary>
        protected virtual bool IsTalkbackSupported()
        {
            if (RtspClient != null)
            {
                if (RtspClient.BackAudioTrack.mediaStream != null)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region IMediaPath
        /// <summary>
        /// Reading returns the camera's own path, or the device's primary path when none is set.
        /// </summary>
        public virtual string Path
        {
            get
            {
                // return primary path
                if (string.IsNullOrEmpty(varRtsp.Path))
                {
                    // return Device primary stream
                    return Device.Address.Path;
                }

                return varRtsp.Path;
            }
            set
            {
                // The stream is replayed only when the value actually changes, the device is
                // connected and the camera is enabled; assigning the same path again has no other
                // effect.
                bool changed = varRtsp.Path != value;

                varRtsp.Path = value;

                if (changed && Device != null)
                {
                    if (Device.IsConnected && Enabled)
                        DeviceIP.AsyncCameraPlay(this, true);
                }
            }
        }
        #endregion

        public long TotalRtpPacketsReceived
        {
            get { return RtspClient.TotalRtpPacketsReceived; }
        }

        /// <summary>
        /// Works on a clone, so the device address itself is never changed. Only the path is
        /// replaced with this camera's Path before formatting; with no device the result is an
        /// empty string.
        /// </summary>
        public virtual string FullPath
        {
            get
            {
                Common.Interfaces.Devices.IP.IDeviceIP device = Device;

                if (device != null)
                {
                    AddressIP address = device.Address.Clone();
                    address.Path = Path;
                    return string.Format("{0}", address.ToStringNoTypeUrl());
                }

                return "";
            }
        }

        /// <summary>
        /// The base class offers no list; subclasses return null unless they override this.
        /// </summary>
        [XmlIgnore]
        public virtual List<string> AvailablePaths
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// PlayStream copies this into the client's EnableMetadataStreams before each play attempt.
        /// </summary>
        protected virtual bool AllowMetadata
        {
            get { return false; }
        }

        /// <summary>
        /// Reset by ConnectRtspClient before a new session starts and set by rtsp_ReplySetup when
        /// the SETUP reply arrives.
        /// </summary>
        protected ManualResetEvent EventInit
        {
            get { return varRtsp.eInit; }
        }

        protected override Stats CreateStats()
        {
            return new RtspCameraStats();
        }

        /// <summary>
        /// On video-on-demand devices this always returns false. Otherwise it reports loss only
        /// when the camera is Live while the RTSP session is no longer connected.
        /// </summary>
        protected virtual bool DetectStreamLost()
        {
            if (((IDeviceVideo)Device).VideoOnDemand)
                return false; // strem type lost can not be detected on vod

            if (State == ECameraState.Live && !RtspClient.RtspSession.IsConnected)
            {
                return true;
            }
            return false;
        }

        #region IsWatching

        /// <summary>
        /// The setter starts the stream only on a false-to-true change.
        /// </summary>
        public override bool IsWatching
        {
            get
            {
                return base.IsWatching;
            }

            set
            {
                // Reads the old value, because base.IsWatching is assigned only at the end of the
                // setter.
                bool restart = value && !IsWatching;

                if (Device != null && Device.IsConnected)
                {
                    if (restart)
                    {
                        // A stopped camera gets a full asynchronous play. A camera that is already
                        // live or starting is only resumed, and only when the subclass supports
                        // stream pausing.
                        if (!State.IsLiveOrStarting())
                            AsyncPlay();
                        else if (IsStreamPauseSupport)
                            OpenLiveStream();
                    }

                }

                base.IsWatching = value;
            }
        }

        protected virtual bool IsStreamPauseSupport
        {
            get { return false; }
        }

        /// <summary>
        /// True only for video-on-demand devices without pause support. In that case a pause closes
        /// the client outright and a resume runs a full PlayStream.
        /// </summary>
        protected virtual bool StopOnPause
        {
            get
            {
                if (Device is IDeviceVideo)
                    if ((Device as IDeviceVideo).VideoOnDemand && !IsStreamPauseSupport)
                    {
                        // RTSP-based devices does not support live opened\closed events
                        // UDP-based devices must paused live connection - otherwise UDP-based device wiull stuck 
                        return true;
                    }
                return false;
            }
        }

        [XmlIgnore]
        public bool IsLiveOpened
        {
            // A missing client counts as not opened.
            get { return RtspClient?.State == RtspClient.States.PLAYING; }
        }

        private void OpenLiveStream()
        {
            AsyncResumeAV();
        }

        private void CloseLiveStream()
        {
            AsyncPauseAV();
        }
        #endregion

        #region live play: sync and async operations
        /// <summary>
        /// Serialises every operation that connects, sets up, pauses, resumes or closes the client.
        /// Monitor locks are re-entrant, so nested calls such as InitRtspClient calling
        /// ConnectRtspClient do not deadlock.
        /// </summary>
        private object SyncRtsp
        {
            get
            {
                if (syncPausing == null)
                    syncPausing = new object();
                return syncPausing;
            }
        }

        /// <summary>
        /// Guards only the check-and-set of the pending action fields, not the RTSP work itself.
        /// </summary>
        private object SyncPlay
        {
            get
            {
                if (syncPlay == null)
                    syncPlay = new object();
                return syncPlay;
            }
        }

        /// <summary>
        /// Queues one pause on a thread-pool thread through BeginInvoke. A second call made while
        /// the first is still pending does nothing. The delegate takes SyncRtsp for the pause and
        /// then clears actionPause so that a later pause can be queued.
        /// </summary>
        private void AsyncPauseAV()
        {
            lock (SyncPlay)
            {
                if (actionPause == null)
                {
                    Action a = delegate
                    {
                        lock (SyncRtsp)
                        {
                            PauseRtspAV(StopOnPause);
                        }

                        actionPause = null;
                    };

                    actionPause = a;
                    a.BeginInvoke(null, null);
                }
            }
        }

        /// <summary>
        /// Mirror of AsyncPauseAV for resuming, using actionResume as its pending marker.
        /// </summary>
        private void AsyncResumeAV()
        {
            lock (SyncPlay)
            {
                if (actionResume == null)
                {
                    Action a = delegate
                    {
                        lock (SyncRtsp)
                        {
                            ResumeRtspAV(StopOnPause);
                        }

                        actionResume = null;
                    };

                    actionResume = a;
                    a.BeginInvoke(null, null);
                }
            }
        }

        /// <summary>
        /// Plays this camera, then its division stream if there is one. actionPlay is cleared only
        /// after a further 3-second sleep, so repeated play requests are ignored for at least that
        /// long after the plays finish.
        /// </summary>
        private void AsyncPlay()
        {
            lock (SyncPlay)
            {
                if (actionPlay == null)
                {
                    Action a = delegate
                    {
                        DeviceIP.PlayCamera(this);

                        if (HasDivisionStream)
                        {
                            DeviceIP.PlayCamera(StreamDivision);
                        }

                        Thread.Sleep(3000);

                        actionPlay = null;
                    };

                    actionPlay = a;
                    a.BeginInvoke(null, null);
                }
            }
        }
        #endregion

        /// <summary>
        /// Built lazily from RecorderSettings and reused on every NeedRunning evaluation.
        /// </summary>
        private Common.Base.Schedule.ScheduleRun ScheduleTest
        {
            get
            {
                if (scheduleTest == null)
                    scheduleTest = new Common.Base.Schedule.ScheduleRun(RecorderSettings);
                return scheduleTest;
            }
        }


        /// <summary>
        /// True while no video key frame is held yet, or when someone is watching, there are active
        /// connections, or recording is forced. Otherwise it is true only for video-on-demand
        /// devices with an open record whose schedule says to record under the current conditions.
        /// </summary>
        protected override bool NeedRunning
        {
            get
            {
                if (NeededFirstVideoFrame())
                    return true;

                if (!IsWatching && ActiveConnectionCount <= 0 && !ForceRecording)
                {
                    // vod devices have own logic for recording by vod source
                    if (Device is IDeviceVideo)
                        if ((Device as IDeviceVideo).VideoOnDemand && Record.IsOpen)
                        {
                            // The probe is reset and refilled on every evaluation, so it reflects
                            // the current motion, analytics and alarm flags and the present time.
                            ScheduleTest.Reset();
                            ScheduleTest.IsMotion = IsMotion;
                            ScheduleTest.IsAnalyticDetected = IsAnalyticDetected;
                            ScheduleTest.DigitalInputHighState = IsAlarm;
                            ScheduleTest.FrameType = FrameType.JPEGVideo;
                            ScheduleTest.FrameDateTime = DateTime.Now;
                            if (Schedule != null)
                            {
                                if (Schedule.Record(ScheduleTest, DynamicFPS.On))
                                    return true;
                            }
                        }
                    
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Stays true until GetLastVideoKeyFrame returns a frame. That keeps NeedRunning true until
        /// a first key frame has been captured.
        /// </summary>
        protected virtual bool NeededFirstVideoFrame()
        {
            if (GetLastVideoKeyFrame() == null)
                return true;

            return false;
        }

        /// <summary>
        /// Runs once a second. On video-on-demand devices it opens or closes the stream to match
        /// NeedRunning. It then either starts a reconnect when GoingStreamLost is set, or raises a
        /// StreamLost event when DetectStreamLost reports a loss.
        /// </summary>
        protected override void OnEverySecond()
        {
            base.OnEverySecond();

            if ((Device as IDeviceVideo)?.VideoOnDemand == true)
            {
                if (NeedRunning)
                {
                    if (!State.IsLiveOrStarting())
                    {
                        // A new play is requested only if the last play start is more than 5
                        // seconds old. For example, a start 3 seconds ago is left alone.
                        if (Stats.TimeStampLastPlayStart.AddSeconds(5) < DateTime.Now)
                            AsyncPlay();
                    }

                    if (!IsLiveOpened)
                        OpenLiveStream();
                }
                else
                {
                    if (IsLiveOpened)
                        CloseLiveStream();

                    // With the base DetectStreamLost this always holds on video-on-demand devices,
                    // so the last-frame time is refreshed every second while the stream is closed
                    // on purpose.
                    if (!DetectStreamLost())
                        Stats.TimeStampLastVideoFrameReceived = DateTime.Now;
                }
            }

            if (GoingStreamLost)
            {
                if (actionRestoreConnection == null)
                {
                    // The reconnect attempt runs on a thread pool thread. It calls PlayStream only
                    // when the client is not PLAYING or its session is disconnected, and it
                    // swallows any exception so the marker is still cleared.
                    actionRestoreConnection = delegate
                    {
                        try
                        {
                            if (RtspClient.State != RtspClient.States.PLAYING || !RtspClient.RtspSession.IsConnected)
                                PlayStream();
                        }
                        catch
                        {
                        }

                        actionRestoreConnection = null;
                    };

                    actionRestoreConnection.BeginInvoke(null, null);
                }
            }
            else if (DetectStreamLost())
            {
                // Raised again every second for as long as DetectStreamLost reports a loss. The
                // event carries no payload.
                HeadFrameEvent head = new HeadFrameEvent();
                head.ChannelId = (sbyte)Number;
                head.FrameType = (FrameType)CameraEvents.StreamLost;
                head.TimeStamp = DateTime.Now;
                head.DataLength = 0;

                OnDataEventFrameDetected(new DataFrame(head, new byte[0]));
            }
        }

        protected override IDataItem LastVideoKeyFrame
        {
            get => base.LastVideoKeyFrame;
            // After storing a key frame, a camera that supports pausing, is not watched and still
            // has live open is paused, but only if NeededFirstVideoFrame still reports true after
            // the assignment.
            set
            {
                base.LastVideoKeyFrame = value;

                if (value != null)
                {
                    if (IsStreamPauseSupport)
                    {
                        if (!IsWatching && IsLiveOpened)
                        {
                            if(NeededFirstVideoFrame())
                                AsyncPauseAV();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Polled to move received media into DataBuffer. It returns Busy when frames were queued
        /// or DoSendReceive returned true, and OK otherwise.
        /// </summary>
        protected override ReturnCode FillBuffer()
        {
            DataFrame frame = null;

            // send rrsp keep live msg (previously before rtp receiving)
            bool txError = RtspClient.RtspSession.DoSendReceive();
            int framesReceived = 0;

            FrameBuffer.Clear();
            ReadRtpMediaTracks();

            // Sorting merges the frames from all tracks into one timeline by RTP timestamp.
            FrameBuffer.Sort();

            byte[] data = null;

            try
            {
                foreach (CompleteFrame cf in FrameBuffer)
                {
                    MediaFrame mframe = cf.frame;

                    // On an H.264 or HEVC IDR frame that asks for it, the header attached to the
                    // media frame is applied as the custom header before assembly.
                    if (mframe.Header != null) // cpecify h.264 extention header received from onvif Metadata 
                    {
                        if (mframe.Frame is H264Frame)
                        {
                            H264Frame h264 = mframe.Frame as H264Frame;
                            if (h264.IsIDR && h264.CustomHeaderNeeded)
                                mframe.Frame.SetCustomHeader(mframe.Header);
                        }
                        else if (mframe.Frame is HevcFrame)
                        {
                            HevcFrame hevc = mframe.Frame as HevcFrame;
                            if (hevc.IsIDR && hevc.CustomHeaderNeeded)
                                mframe.Frame.SetCustomHeader(mframe.Header);
                        }
                    }

                    // A null assembly yields no DataFrame, but the media frame is still disposed
                    // further down.
                    data = mframe.Frame.GetAssembledFrame();

                    if (data != null)
                    {
                        if (mframe.IsVideo)
                        {
                            frame = CreateVideoFrame(mframe, data);

                            // The frame is still built first so that CreateVideoFrame can clear
                            // the error flag when a key frame arrives; only while the flag remains
                            // set is the frame discarded.
                            if (varRtsp.bVideoStreamError)
                                frame = null; // drop frame
                        }
                        else if (mframe.IsAudio)
                            frame = CreateAudioFrame(mframe, data);
                        else
                            frame = CreateEventFrame(mframe, data);

                        if (frame != null)
                        {
                            DataBuffer.AddFrame(frame);
                            framesReceived++;
                            Stats.FramesReceived++;
                        }
                        frame = null;
                    }

                    // Each media frame is disposed after use, whether or not it produced a
                    // DataFrame.
                    mframe.Dispose();
                } // foreach
            }
            catch (System.Exception)
            {
            }

            frame = null;

            FrameBuffer.Clear();

            if (varRtsp.bMakeEventConnection)
            {
                HeadFrameEvent head = new HeadFrameEvent();
                head.ChannelId = (sbyte)Number;
                head.FrameType = (FrameType)CameraEvents.StreamLost;
                head.TimeStamp = DateTime.Now;
                head.DataLength = 0;

                // The StreamLost frame flagged by rtsp_Bye is queued with no data, and the flag is
                // reset so it is queued only once per Bye.
                DataBuffer.AddFrame(new DataFrame(head, null));
                varRtsp.bMakeEventConnection = false;
            }

            // The non-short-circuit | evaluates both operands; neither has side effects here.
            if (framesReceived > 0 | txError)
                return ReturnCode.Busy;
            else
                return ReturnCode.OK;
        }

        /// <summary>
        /// Moves at most five frames from one track per call and stops at the first null. A track
        /// with 8 ready frames gives 5 now and 3 on the next FillBuffer.
        /// </summary>
        protected void FillBufferMedia(RtspTrack track)
        {
            int count = 0;
            MediaFrame mframe = null;

            if (track.StreamType == TrackType.Metadata)
                mframe = null;

            do
            {
                mframe = track.GetNextFrame();
                if (mframe != null)
                {
                    count++;
                    FrameBuffer.Add(new RtspCamera.CompleteFrame(mframe.Timestamp, mframe));
                }
                else
                {
                    // done
                    break;
                }
            }
            while (count < 5);
        }

        /// <summary>
        /// The order in which tracks are read does not matter, because FillBuffer sorts the
        /// combined list afterwards.
        /// </summary>
        protected virtual void ReadRtpMediaTracks()
        {
            FillBufferMedia(RtspClient.VideoTrack);
            FillBufferMedia(RtspClient.AudioTrack);
            FillBufferMedia(RtspClient.EventTrack);
            FillBufferMedia(RtspClient.MetadataTrack);
        }

        /// <summary>
        /// Creates or overwrites the file at path with the whole buffer. A null buffer returns
        /// false without touching the disk.
        /// </summary>
        private bool WriteFrame(string path, byte[] frame)
        {
            if (frame == null)
                return false;

            FileStream f = File.Create(path);
            f.Write(frame, 0, frame.Length);
            f.Close();

            return true;
        }

        /// <summary>
        /// Allows virtual-frame detection when the stats report a positive VirtualGOP, or while
        /// fewer than 300 video frames have been built since InitCamera (frame Id 299 still
        /// qualifies). A null Stats or varRtsp makes the lifted comparison false.
        /// </summary>
        private bool DetectSmartCodecVirtualFrame
        {
            get
            {
                if (Stats?.VirtualGOP > 0) // detect false virtualframe
                    return true;

                if (varRtsp?.videoFrameId < 300) // don't detect I-frame while smartcodec is not activated in device
                    return true;

                return false;
            }
        }

        /// <summary>
        /// Returns null for data shorter than 10 bytes, for rejected incomplete frames, and for
        /// short H.264 frames kept as a header. Every other case gets a header with a running Id, a
        /// fixed FPS of 25 and a type chosen from the codec and the frame contents.
        /// </summary>
        protected virtual DataFrame CreateVideoFrame(MediaFrame frame, byte[] data)
        {
            if (data.Length < 10)
                return null;

            int off;

            HeadFrameVideo head = new HeadFrameVideo();
            head.DataLength = data.Length;
            head.Id = varRtsp.videoFrameId++;
            head.StreamType = StreamType.Video_Internal;
            head.FPS = 25;

            if (!frame.Frame.FrameComplete)
            {
                // An incomplete frame is always logged. It is dropped and the stream error flag is
                // set unless the setup allows corrupted RTP frames through.
                RtspSession.AddLogToFile("Stream corrupted " + ToString() + ", " + Device.ToString(), true);

                if (Root.Setup.RtpFrameCorrupted == false)
                {
                    varRtsp.bVideoStreamError = true; // drop frame
                    return null;
                }
            }

            switch (frame.Codec)
            {
                case Codec.MP4V_ES:
                    // Byte 3 equal to 0xB6 marks an MPEG-4 VOP start code; non-zero top two bits
                    // in byte 4 mean the VOP is not intra-coded, so the frame is typed
                    // MPEG4Video_VS. Anything else is treated as MPEG4Video and clears the error
                    // flag.
                    if (data[3] == 0xB6 && (data[4] & 0xC0) != 0)
                        head.FrameType = Common.Enums.FrameType.MPEG4Video_VS;
                    else
                    {
                        head.FrameType = FrameType.MPEG4Video;
                        varRtsp.bVideoStreamError = false;
                    }
                    break;
                case Codec.JPEG:
                    head.FrameType = FrameType.JPEGVideo;
                    varRtsp.bVideoStreamError = false;
                    break;
                case Codec.H264:
                    // The three markers are tried in order within the first searchIframeLen bytes.
                    // A match makes the frame an I-frame and narrows later searches to its offset
                    // plus 10.
                    if (Quasaren.Net.NvRTP.Common.BitStream.FindBytes(data, 0, searchIframeLen, H264Frame.NAL_SPS, out off)
                        || Quasaren.Net.NvRTP.Common.BitStream.FindBytes(data, 0, searchIframeLen, H264Frame.NAL_IDR_SLICE, out off)
                        || Quasaren.Net.NvRTP.Common.BitStream.FindBytes(data, 0, searchIframeLen, H264Frame.NAL_SPS1, out off)
                        )
                    {
                        searchIframeLen = off + 10;

                        head.FrameType = Common.Enums.FrameType.VideoMP4_I;
                        varRtsp.bVideoStreamError = false;

                        Size size;
                        // A readable SPS updates the track resolution when it differs from the
                        // stored one.
                        if (this.ReadH264Resolution(data, out size))
                        {
                            if (!size.Equals(RtspClient.VideoTrack.VideoInfo.Resolution))
                            {
                                RtspClient.VideoTrack.VideoInfo.Width = size.Width;
                                RtspClient.VideoTrack.VideoInfo.Height = size.Height;
                            }

                            // A frame under 100 bytes that carries a readable SPS is kept as the
                            // video track's CustomHeader and is not emitted as a frame.
                            if (data.Length < 100)
                            {
                                RtspClient.VideoTrack.CustomHeader = data;
                                return null;
                            }
                        }
                    }
                    else if (DetectSmartCodecVirtualFrame && data[6] == 0xE4)
                        head.FrameType = FrameType.VideoMP4_PVIRTUAL;
                    else
                        head.FrameType = FrameType.VideoMP4_P;

                    break;
                case Codec.H265:

                    // On an IDR frame, a parsed SPS updates the stored track resolution in the
                    // same way as for H.264.
                    if (((HevcFrame)frame.Frame).IsIDR)
                    {
                        head.FrameType = Common.Enums.FrameType.VideoMP4_HEVC_I;

                        byte[] sps = HevcFrame.FindSPS(data);
                        if (sps != null)
                        {
                            AvcParser.HEVC_SPS hsps = AvcParser.HEVC_SPS.FromBinary(sps, 0);
                            if(hsps!=null)
                            {
                                Size size = new Size(hsps.Width, hsps.Height);

                                if (!size.Equals(RtspClient.VideoTrack.VideoInfo.Resolution))
                                {
                                    RtspClient.VideoTrack.VideoInfo.Width = size.Width;
                                    RtspClient.VideoTrack.VideoInfo.Height = size.Height;
                                }
                            }
                        }
                    }
                    else
                    {
                        // The byte pattern is searched with FindBytes starting at offset 8, and
                        // only while virtual-frame detection is enabled.
                        if (DetectSmartCodecVirtualFrame && Quasaren.Net.NvRTP.Common.BitStream.FindBytes(data, 8, 8, new byte[] { 0x00, 0x13, 0x48 }, out off))
                            head.FrameType = Common.Enums.FrameType.VideoMP4_HEVC_PVIRTUAL;
                        else
                            head.FrameType = Common.Enums.FrameType.VideoMP4_HEVC_P;
                    }
                    break;
            }
            // Taken from the track after any SPS-driven update above, so an IDR frame already
            // carries its own resolution.
            head.Resolution = new Size(RtspClient.VideoTrack.VideoInfo.Width, RtspClient.VideoTrack.VideoInfo.Height);

            varRtsp.t = varRtsp.t.AddMilliseconds(40);

            // RTP video uses a 90 kHz clock, so dividing by 90 gives milliseconds, added to
            // DateTime.MinValue. A timestamp of 900000 gives 10000 ms, that is MinValue plus 10
            // seconds; the integer division drops fractions of a millisecond.
            TimeSpan ts = new TimeSpan((frame.Timestamp / 90) * TimeSpan.TicksPerMillisecond);
            varRtsp.timestampLastFrame = frame.Timestamp;
            head.TimeStamp = DateTime.MinValue + ts;

            lastVideoTime = head.TimeStamp;

            DataFrame vframe = new DataFrame(head, data);
            // DataTimeStamp records local arrival time, separate from the RTP-derived TimeStamp.
            vframe.DataTimeStamp = DateTime.Now;

            if (vframe.IsFullFrame)
                varRtsp.bVideoStreamError = false;

            return vframe;
        }

        /// <summary>
        /// Returns null when audio is disabled. Otherwise the header takes its channel count,
        /// sample rate and bit depth from the client's audio track, and its frame type from the
        /// codec; codecs not listed keep the header's default type.
        /// </summary>
        protected virtual DataFrame CreateAudioFrame(MediaFrame frame, byte[] data)
        {
            if (IsAudioDisabled)
                return null;

            HeadFrameAudio head = new HeadFrameAudio();
            head.DataLength = data.Length;
            head.Id = varRtsp.audioFrameId++;

            head.StreamType = StreamType.Audio_Smart; // for future have to separate Int and Ext 
            head.Channel = (byte)RtspClient.AudioTrack.AudioInfo.Channels;
            head.SamplingFrequency = (ushort)RtspClient.AudioTrack.AudioInfo.SamplingFrequency;
            head.BitsPerSample = (byte)RtspClient.AudioTrack.AudioInfo.Bits;

            if (frame.Codec == Codec.PCMU)
            {
                head.FrameType = FrameType.GMulaw;
            }
            else if (frame.Codec == Codec.PCMA)
            {
                head.FrameType = FrameType.GAlaw;
            }
            else if (frame.Codec == Codec.MP4A_ADTS)
            {
                head.FrameType = FrameType.Aac;
            }
            else if (frame.Codec == Codec.MP4A_LATM)
            {
                head.FrameType = FrameType.MPEG4Audio; //FrameType.MPEG4Audio - raw; 
                //ADTS - ADTS container contains valid AAC audio attached header
                //LATM - Enables low bitrate audio streaming;

                // Prepare raw LittleEndian audio stream
                // Ony 16 bit can big-endian can be supplied 
                if (head.BitsPerSample == 16)
                {
                    // For 16-bit LATM audio the bytes of each pair are swapped in place: 0x12,0x34
                    // becomes 0x34,0x12. With an odd length the last byte is left as it is.
                    for (int i = 0; i < data.Length - 1; i += 2)
                    {
                        byte tmp = data[i];
                        data[i] = data[i + 1];
                        data[i + 1] = tmp;
                    }
                }
                else
                {
                    // undefined big-endians
                }
            }
            else if (frame.Codec == Codec.AMR)
            {
                head.FrameType = FrameType.GAMR;
            }

            // The divider turns RTP ticks into milliseconds. 8000 Hz gives 8, so timestamp 16000
            // becomes 2000 ms; a rate below 1000 Hz yields 0 and falls back to 8, and 44100 Hz
            // yields 44 through integer division.
            int divider = head.SamplingFrequency / 1000;
            if (divider == 0)
                divider = 8;

            TimeSpan ts = new TimeSpan((frame.Timestamp / divider) * TimeSpan.TicksPerMillisecond);
            varRtsp.timestampLastFrame = frame.Timestamp;
            head.TimeStamp = DateTime.MinValue + ts;
            return new DataFrame(head, data);
        }

        /// <summary>
        /// Only EventFormat payloads are parsed with DataFrame.FromBinary; other codecs return null
        /// and are not queued. An event Id is used up only when parsing succeeds.
        /// </summary>
        protected virtual DataFrame CreateEventFrame(MediaFrame frame, byte[] data)
        {
            if (frame.Codec == Codec.EventFormat)
            {
                DataFrame df = DataFrame.FromBinary(data);
                if (df != null)
                    df.head.Id = varRtsp.eventFrameId++;
                return df;
            }
            else
                return null;
        }

        /// <summary>
        /// Extracts the SPS with the first marker, or with the second if the first is absent, and
        /// reports its width and height. It returns false when no SPS is found, its NAL type is not
        /// TYPE_SPS, or parsing fails.
        /// </summary>
        public bool ReadH264Resolution(byte[] config, out Size resolution)
        {
            byte[] sps;
            byte[] profile_compatibility = new byte[3];
            resolution = new Size();

            sps = GetNalValue(H264Frame.NAL_SPS, config);
            if (sps == null)
                sps = GetNalValue(H264Frame.NAL_SPS1, config);

            if (sps == null)
                return false;

            Array.Copy(sps, 1, profile_compatibility, 0, 3);

            // SPS header is 0
            int pos = 0;
            // When NAL_INDICATOR is found, pos moves three bytes past its start, onto the NAL
            // header byte.
            bool frame4bytes = !Quasaren.Net.NvRTP.Common.BitStream.FindBytes(sps, 0, sps.Length, AvcParser.NAL_INDICATOR, out pos);
            if (!frame4bytes)
                pos += 3;

            // The NAL unit type is held in the low five bits of the header byte; parsing starts at
            // the byte after the header.
            byte nalTypeSPS = (byte)(sps[pos] & 0x1f);
            if (nalTypeSPS == H264Frame.TYPE_SPS)
            {
                AvcParser.H264_SPS H264_SPS = AvcParser.H264_SPS.FromBinary(sps, pos + 1);

                if (H264_SPS != null)
                {
                    resolution.Width = H264_SPS.Width;
                    resolution.Height = H264_SPS.Height;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Finds nal_type within the first 512 bytes and starts at its last byte. It then copies
        /// everything up to the next NAL_INDICATOR, and returns null when either search fails. For
        /// example, a 4-byte marker at offset 0 with the next indicator at 20 copies 17 bytes
        /// (offsets 3 to 19).
        /// </summary>
        private byte[] GetNalValue(byte[] nal_type, byte[] buffer)
        {
            int iframeLen = 512;
            int offIframe;
            if (Quasaren.Net.NvRTP.Common.BitStream.FindBytes(buffer, 0, iframeLen, nal_type, out offIframe) == false)
                return null;
            offIframe += nal_type.Length - 1;

            int end;
            if (Quasaren.Net.NvRTP.Common.BitStream.FindBytes(buffer, offIframe, iframeLen, AvcParser.NAL_INDICATOR, out end) == false)
                return null;

            byte[] nal_value = new byte[end - offIframe];
            Array.Copy(buffer, offIframe, nal_value, 0, nal_value.Length);
            return nal_value;
        }

        /// <summary>
        /// Maps a track codec to a frame type for the VideoCodec and AudioCodec properties. H.264
        /// is reported as VideoMP4_I at codec level, and any codec not listed, H.265 included,
        /// gives Unknown.
        /// </summary>
        private FrameType TranslateCodec(Codec codec)
        {
            switch (codec)
            {
                case Codec.MP4V_ES: return Common.Enums.FrameType.MPEG4Video;
                case Codec.JPEG: return Common.Enums.FrameType.JPEGVideo;
                case Codec.H264: return Common.Enums.FrameType.VideoMP4_I;
                case Codec.MP4V: return Common.Enums.FrameType.MPEG4Video;

                case Codec.PCMU: return FrameType.GMulaw;
                case Codec.L16: return Common.Enums.FrameType.AudioLineal;

                case Codec.AMR: return FrameType.GAMR;
                case Codec.MP4A_ADTS: return FrameType.Aac;

                case Codec.PCMA: return FrameType.GAlaw;
                case Codec.MP4A_LATM: return FrameType.MPEG4Audio;
            }
            return Common.Enums.FrameType.Unknown;
        }
        #region PCM testing
        private byte[] PCMGenerator(int freq, int samplerate, int bits, int channels)
        {
            uint count = (uint)(samplerate * channels);
            short[] data = new short[count];

            int amplitude = 32760; // Max amplitude for 16 bit audio

            double freqRadians = freq * (2.0 * Math.PI) / (samplerate * 2);

            // Write sinewave samples into the array
            for (uint i = 0; i < (count - 1); i++)
            {                     // The "Trick" ( * numchannels ) to write same sample to each channel).
                for (int j = 0; j < channels; j++)
                {                 // Fill in the audio array.
                    data[i + j] = Convert.ToInt16(amplitude * Math.Sin(freqRadians * i));
                }
            }

            byte[] byteData = new byte[data.Length * 2];

            for (int i = 0; i < data.Length; ++i)
            {
                byteData[i + 1] = (byte)(data[i] & 0xff);
                byteData[i] = (byte)((data[i] >> 8) & 0xFF);
            }

            return byteData;
        }
        #endregion

        /// <summary>
        /// InitRtspClient copies this into the session before connecting, so it selects ONVIF
        /// two-way audio handling for that session.
        /// </summary>
        protected virtual bool IsOnvifBackAudio
        {
            get { return false; }
        }

        protected virtual string MakeUrl()
        {
            if (Device == null)
                return null;

            if (Device.Address == null)
                return null;

            AddressIP address = Device.Address;

            StringBuilder s = new StringBuilder();
            if (string.IsNullOrEmpty(address.TypeUrl))
                s.Append("rtsp://");
            else
                s.Append(string.Format("{0}://", address.TypeUrl.Replace("://", "")));

            s.Append(string.Format("{0}:{1}", (address.GetAddress()), address.Port));

            if (!string.IsNullOrEmpty(this.Path))
                s.Append("/" + this.Path);

            return s.ToString();
        }

        /// <summary>
        /// Under SyncRtsp it applies the device credentials, closes any current session and starts
        /// a new one on MakeUrl. EventInit is reset before the new session so that a wait on it
        /// sees only the new SETUP reply. It returns false when there is no client.
        /// </summary>
        protected bool ConnectRtspClient()
        {
            lock (SyncRtsp)
            {
                if (RtspClient != null)
                {
                    RtspClient.RtspSession.SetCredentials(Device.Login, Device.Password);
                    CloseRtspClient();
                    EventInit.Reset();

                    return RtspClient.InitSession(MakeUrl());
                }

                return false;
            }
        }

        /// <summary>
        /// Reuses a session that is connected and past INIT, connecting first otherwise, and then
        /// runs setup. A failed setup marks the camera ePermissionDenied when the client is
        /// UNAUTHORIZED, and closes the client in any case.
        /// </summary>
        protected bool InitRtspClient()
        {
            lock (SyncRtsp)
            {
                if (RtspClient != null)
                {
                    // Every new setup restarts the I-frame marker search over the first 128 bytes.
                    searchIframeLen = 128; // start parsing

                    RtspClient.RtspSession.IsOnvif2WayAudio = IsOnvifBackAudio;

                    bool sessionReady = RtspClient.RtspSession.IsConnected && RtspClient.State != RtspClient.States.INIT;

                    if (!sessionReady)
                        sessionReady = ConnectRtspClient();

                    if (!sessionReady)
                        return false;

                    if (RtspClient.InitSetup())
                    {
                        return true;
                    }
                    else if (varRtsp.rtsp != null)
                    {
                        if (varRtsp.rtsp.State == RtspClient.States.UNAUTHORIZED)
                        {
                            State = ECameraState.ePermissionDenied;
                        }

                        CloseRtspClient();
                    }

                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Closes on a thread pool thread so the caller does not wait; any exception is logged
        /// rather than rethrown.
        /// </summary>
        protected void CloseRtspClientAsync()
        {
            new Action(() =>
            {
                try
                {
                    CloseRtspClient();
                }
                catch(Exception e)
                {
                    Root.LogException("CloseRtspClientAsync: "+e.ToString()); 
                }
            })
                .BeginInvoke(null, null);
        }

        protected void CloseRtspClient()
        {
            lock (SyncRtsp)
            {
                // Does nothing when no client exists.
                RtspClient?.Close(true);
            }
        }

        /// <summary>
        /// Called by InitVar only while varRtsp.rtsp is null; subclasses override it to supply
        /// their own client type.
        /// </summary>
        protected virtual RtspClient CreateRtspClient()
        {
            return new RtspClient();
        }

        #region Camera Control Code

        /// <summary>
        /// Frame Ids and the received-frame count restart from zero on every InitCamera.
        /// </summary>
        public override ReturnCode InitCamera()
        {
            ReturnCode rc = base.InitCamera();

            varRtsp.videoFrameId = 0;
            varRtsp.audioFrameId = 0;
            varRtsp.eventFrameId = 0;

            Stats.FramesReceived = 0;

            return rc;
        }

        /// <summary>
        /// The base result is ignored; this always reports OK after closing the client.
        /// </summary>
        public override ReturnCode DeinitCamera()
        {
            base.DeinitCamera();
            CloseRtspClient();
            return ReturnCode.OK;
        }

        protected override ReturnCode DoPlayLive()
        {
            // Clearing the pending markers lets pause and resume requests be queued again after a
            // new play.
            actionPause = null;
            actionResume = null;

            base.DoPlayLive();

            ReturnCode rc = PlayStream();

            // None means PlayStream reached no decision; the client state then settles the result,
            // Error if still INIT and OK otherwise.
            if (rc != ReturnCode.None)
                return rc;

            if (RtspClient.State == RtspClient.States.INIT)
                return ReturnCode.Error;
            else
                return ReturnCode.OK;
        }

        /// <summary>
        /// Resets the per-play frame state, then moves the client toward PLAYING: it sets up from
        /// INIT, accepts READY or PLAYING as already set up, and re-initialises in any other state.
        /// It returns OK on a successful play, or an error code that tells failed init, a 404, or a
        /// login problem apart.
        /// </summary>
        protected virtual ReturnCode PlayStream()
        {
            ReturnCode rc = ReturnCode.None;
            bool initState = false;

            if (RtspClient != null)
            {
                try
                {
                    frameNumber = 0;
                    timePlayStreamBegin = DateTime.Now;
                    firstFrame = null;

                    // Queued frames from a previous session are discarded before the new play.
                    DataBuffer?.Clear();

                    RtspClient.EnableMetadataStreams = AllowMetadata;

                    if (RtspClient.State == RtspClient.States.INIT)
                    {
                        initState = InitRtspClient();

                        // InitNotCompite is reported only when setup failed and the client is
                        // still in INIT.
                        if (initState == false && RtspClient.State == RtspClient.States.INIT)
                            rc = ReturnCode.InitNotCompite;
                    }
                    else if (RtspClient.State == RtspClient.States.READY)
                        initState = true;
                    else if (RtspClient.State == RtspClient.States.PLAYING) // already playing
                        initState = true;
                    else
                        initState = InitRtspClient();

                    if (initState)
                    {
                        if (Play())
                            rc = ReturnCode.OK;
                        else
                        {
                            // A failed PLAY while UNAUTHORIZED marks the camera ePermissionDenied;
                            // the client is closed on any failed play.
                            if (RtspClient.State == RtspClient.States.UNAUTHORIZED)
                            {
                                State = ECameraState.ePermissionDenied;
                            }
                            CloseRtspClient();
                        }
                    }
                    else if (rc == ReturnCode.None)
                    {
                        // With no code chosen yet, a 404 in the last RTSP response maps to
                        // OnvifNotCompatible.
                        if (RtspClient != null && RtspClient.LastResponse != null)
                            if (RtspClient.LastResponse.ResponseLine != null)
                                if (RtspClient.LastResponse.ResponseLine.ResponseCode == 404)
                                {
                                    rc = ReturnCode.OnvifNotCompatible; // troubles with URL: invalid video path in URL expression
                                }
                    }
                }
                catch (System.Exception)
                {
                }
            }

            // Any permission-denied state, set here or earlier, overrides the result with
            // LoginIncorrect.
            if (State == ECameraState.ePermissionDenied)
            {
                rc = ReturnCode.LoginIncorrect;
            }

            if (rc == ReturnCode.OK)
            {
                timePlayStream = DateTime.Now;
            }

            return rc;
        }

        protected override ReturnCode DoStopLive()
        {
            return base.DoStopLive();
        }

        /// <summary>
        /// Closes the client before the base stop and drops any pending stream-lost flag, so no
        /// StreamLost frame is queued afterwards.
        /// </summary>
        public override ReturnCode StopLive()
        {
            CloseRtspClient();
            varRtsp.bMakeEventConnection = false;
            return base.StopLive();
        }

        public override ReturnCode PlayLive()
        {
            return base.PlayLive();
        }

        protected virtual bool Play()
        {
            return RtspClient.Play();
        }

        protected virtual bool PlayNoAV()
        {
            return RtspClient.PlayNoAV();
        }

        /// <summary>
        /// Assigns the client's connection type and always reports OK.
        /// </summary>
        public ReturnCode SetStreamingMode(Quasaren.Net.NvRTP.Rtsp.StreamingMode mode)
        {
            RtspClient.ConnectionType = mode;
            return ReturnCode.OK;
        }

        protected override void OnLiveLost()
        {
            base.OnLiveLost();
            CloseRtspClient();
        }

        /// <summary>
        /// In stop mode the client is closed instead of paused. In either mode DataBuffer is
        /// emptied on success, and exceptions give false.
        /// </summary>
        protected virtual bool PauseRtspAV(bool stop = false)
        {
            try
            {
                if (stop)
                {
                    CloseRtspClient();
                    DataBuffer?.Clear();
                    return true;
                }
                else
                {
                    if (RtspClient.PauseAV())
                    {
                        DataBuffer?.Clear();
                        return true;
                    }
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// In stop mode the client was closed by the pause, so a full PlayStream is needed;
        /// otherwise PLAY is sent on the existing session. Exceptions give false.
        /// </summary>
        protected virtual bool ResumeRtspAV(bool stop = false)
        {
            try
            {
                if (stop)
                {
                    if (PlayStream() == ReturnCode.OK)
                    {
                        return true;
                    }
                }
                else
                {
                    if (RtspClient.Play())
                    {
                        return true;
                    }
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Safe to call repeatedly because each piece is created only when missing. Client events
        /// are subscribed only when the client is created, so repeat calls do not add handlers
        /// twice.
        /// </summary>
        protected override ReturnCode InitVar()
        {
            if (varRtsp == null)
                varRtsp = new RtspCameraVar();

            if (varRtsp.rtsp == null)
            {
                varRtsp.rtsp = CreateRtspClient();
                varRtsp.rtsp.IsAudioDisabled = IsAudioDisabled;
                varRtsp.rtsp.RtspSession.IsExternalThread = true;
                varRtsp.rtsp.AuthorizationFailed += new EventHandler(rtsp_AuthorizationFailed);
                varRtsp.rtsp.Bye += new MediaStreamEventHandler(rtsp_Bye);
                varRtsp.rtsp.ReplySetup += new EventHandler(rtsp_ReplySetup);
            }

            if (varRtsp.eInit == null)
                varRtsp.eInit = new ManualResetEvent(false);

            if (varRtsp.frameBuffer == null)
                varRtsp.frameBuffer = new List<CompleteFrame>();

            return base.InitVar();
        }

        void rtsp_AuthorizationFailed(object sender, EventArgs e)
        {
            OnAuthorizationFailed();
        }

        /// <summary>
        /// Signals EventInit so that code waiting on it knows the SETUP reply has arrived.
        /// </summary>
        protected virtual void rtsp_ReplySetup(object sender, EventArgs e)
        {
            EventInit.Set();
        }

        /// <summary>
        /// A stream-lost event is flagged only if frames had been received before the Bye. A Live
        /// camera moves to StreamLost.
        /// </summary>
        void rtsp_Bye(object sender, MediaStreamEventArgs e)
        {
            if (Stats.FramesReceived > 0)
                varRtsp.bMakeEventConnection = true;

            if (State == ECameraState.Live)
                State = ECameraState.StreamLost;
        }

        /// <summary>
        /// The authorization-failed frame is passed on only when the owner is a Device; other
        /// owners receive nothing.
        /// </summary>
        protected virtual void OnAuthorizationFailed()
        {
            if (Device is Device)
                (Device as Device).ProcessEventFrame(this,
                    new DataFlowEventArgs(DataFrame.CreateFrame_eAuthorizationFailed()));
        }

        /// <summary>
        /// Guarded by disposed so repeat calls do nothing. The client is disposed only on the
        /// managed path and then released so it is not reused.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                base.Dispose(disposing);

                if (disposing)
                {
                    if (varRtsp.rtsp != null)
                    {
                        varRtsp.rtsp.Dispose();
                        varRtsp.rtsp = null;
                    }
                }

                disposed = true;
            }
        }

        private bool disposed = false;
        #endregion

        public bool IsOnvifMetadataStream
        {
            get { return RtspClient.MetadataTrack.IsInitialized; }
        }

        protected Size VideoResolution
        {
            get { return this.RtspClient.VideoTrack.VideoInfo.Resolution; }
        }

        /// <summary>
        /// Returns 0 when there is no client or video track; otherwise the codec is mapped through
        /// TranslateCodec.
        /// </summary>
        protected FrameType VideoCodec
        {
            get { return this.RtspClient == null || this.RtspClient.VideoTrack == null ? 0 : TranslateCodec(RtspClient.VideoTrack.Codec); }
        }

        protected FrameType AudioCodec
        {
            get { return this.RtspClient == null || this.RtspClient.AudioTrack == null ? 0 : TranslateCodec(RtspClient.AudioTrack.Codec); }
        }

        /// <summary>
        /// Set to null at the start of every PlayStream.
        /// </summary>
        private DataFrame firstFrame = null;


        /// <summary>
        /// Returns false when the device is disconnected or sending throws. The sample is encoded
        /// with the active talkback track's codec.
        /// </summary>
        public virtual bool PlayAudioSampleOnCamera(short[] data)
        {
            try
            {
                if (!Device.IsConnected)
                    return false;
                return this.SendAudio(data);
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// The base implementation has nothing to disconnect and reports success.
        /// </summary>
        public virtual bool DisconnectBackAudio() => true;

        public virtual bool CanSpeak => true;
    }
}
