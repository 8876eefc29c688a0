/*
 * Plays back a camera's recorded video by pulling frames from a recorder reader into a playable
 * buffer that the player consumes. Each instance wraps a base camera, builds a reader and a
 * 200-item buffer in its constructor, and creates a background thread that ThreadStart starts on
 * the first Playable* call. That thread polls State and runs a forward, reverse or pause loop.
 * Each loop stages one frame in SharedItem and pushes it through AddFrame once its stamp fits the
 * target time MinMaxDateTime that the player keeps moving. Large jumps are not handled in place:
 * they set timeRequest or bResetReader, and ResetRederIfReqested then reinitializes the reader
 * under the syncWithPlayer lock. The class also keeps frame statistics, fills a POS text overlay,
 * filters days and calendars by user permissions, and forwards fisheye joystick moves.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;

using Quasaren.Common;
using Quasaren.Common.Base;
using Quasaren.Common.Base.Time;
using Quasaren.Common.Base.Accounts;
using Quasaren.Common.Base.Schedule;
using Quasaren.Common.Base.Fisheye;
using Quasaren.Common.Base.DataStream;
using Quasaren.Common.Base.Recorder;
using Quasaren.Common.Base.Motion;
using Quasaren.Common.Interfaces;
using Quasaren.Common.Interfaces.Devices;
using Quasaren.Common.Interfaces.NBuffer;
using Quasaren.Common.Interfaces.Net;
using Quasaren.Common.Interfaces.PTZ;
using Quasaren.NBuffer2;
using Quasaren.Common.Enums;
using Quasaren.Common.Enums.Devices;
using Quasaren.Common.Enums.PTZ;
using Quasaren.Common.Static;

using Quasaren.Controller.Interfaces;

using Quasaren.FileSystem.Recorder;

using static Quasaren.Common.Base.Accounts.Permission;

namespace Quasaren.Devices.VirtualCamera
{
    /// <summary>
    /// Base class for all virtual cameras.
    /// </summary>
    public abstract class VirtualCamera : IVirtualCamera, ICamera, IChannel, IQuasarenObject, IInit, IPlayable, IDisposable, IPos, ICameraPTZ, IFisheye
    {
        #region Constants & internal properties
        const int MAX_GOP = 15;

        /// <summary>
        /// Static, so a single value is shared by every virtual camera in the process through
        /// ForceFullVideo.
        /// </summary>
        private static bool forceFullVideo = false;

        private static int decoder_threads = Environment.ProcessorCount;

        /// <summary>
        /// Backing field for CurrentDay, created on first read and replaced only when the
        /// permission check in the setter accepts the new day.
        /// </summary>
        Day day = null;

        /// <summary>
        /// Stamp of the most recent frame that AddFrame saw flagged as motion-detected.
        /// </summary>
        protected DateTime timeMotion;

        IDevice device;

        /// <summary>
        /// The target time ResetReader last initialized the reader at; InitializeReader and
        /// ResetReader both return early when asked for this same instant, so a repeated request
        /// leaves the buffer and reader untouched.
        /// </summary>
        [NonSerialized]
        DateTime timeLastInit;

        public IDataItem ActiveItem;

        bool isWatching;

        protected int testDecCnt;
        protected uint testDecVideoCnt;

        bool overwriteMode;

        [Obsolete]
        protected RunState myRunState;

        /// <summary>
        /// Copied from the base camera in the constructor and exposed through StreamMain and
        /// StreamDivision.
        /// </summary>
        protected ICamera streamMain = null;
        protected ICamera streamDivision = null;

        /// <summary>
        /// Guards reader reinitialization and MinMaxDateTime writes between the caller's thread and
        /// the playback thread; ResetReader takes it again while InitializeReader already holds it,
        /// which Monitor locks allow because they are reentrant.
        /// </summary>
        object syncWithPlayer = new object();

        /// <summary>
        /// Starts true so the first ResetRederIfReqested pass on the playback thread initializes
        /// the reader; cleared at the end of every such pass.
        /// </summary>
        protected bool bResetReader = true;
        /// <summary>
        /// Set once a frame has been pushed after the last seek; OnDirectionChanged does nothing
        /// until then, and the pause window accepts a frame up to 1 s ahead of the player only
        /// while it is false.
        /// </summary>
        bool isFirstFrame = false;
        /// <summary>
        /// Pause-mode switch: turned on when a key or virtual key frame within 5 s of the player is
        /// pushed so the following P-frames render, turned off when the staged frame is more than 5
        /// s away.
        /// </summary>
        bool renderPFrames = false;
        /// <summary>
        /// When true, NeedFullVideoFrame and SetNextVideoSharedItem ask only for key frames; the
        /// SharedItem setter clears it as soon as a full frame is staged.
        /// </summary>
        protected bool isFullVideoNeeded = false;

        VirtualCameraState virtualCameraStat = VirtualCameraState.Stop;

        int quasarenId = -1;

        /// <summary>
        /// Rolling list of POS text lines shown over the video, capped by the POS engine's line
        /// count in AddPosLine.
        /// </summary>
        [NonSerialized]
        List<PosListView> posBuffer = new List<PosListView>();
        /// <summary>
        /// Time the last POS line was added; OnPlayingForward appends a blank line when no line has
        /// arrived for 10 s.
        /// </summary>
        DateTime posStamp = DateTime.Now;

        public abstract int PlayableFillDay(DateTime date, bool onlyCache);

        public VirtualCamera()
        {
        }

        /// <summary>
        /// Wires playback to the base camera: opens its recorder if closed, builds the reader over
        /// it, allocates the buffer and creates the playback thread without starting it. The thread
        /// only runs after a Playable* call reaches ThreadStart.
        /// </summary>
        public VirtualCamera(ICamera bCamera)
        {
            // baseCamera must be set first: QuasarenId, Record, Device and ThreadName all read it.
            baseCamera = bCamera;
            QuasarenId = ((IQuasarenObject)bCamera).QuasarenId;
            // The recorder is opened before CreateReader, which builds the reader over this same
            // record.
            if (bCamera.StreamMain.Record != null && !bCamera.StreamMain.Record.IsOpen)
                bCamera.StreamMain.Record.Open();
            CreateReader();
            dataBuffer = new NPlayableBuffer(200);
            this.Device = ((IChannel)bCamera.StreamMain).Device;
            Name = ThreadName();
            State = ECameraState.Stop;
            cs = new Quasaren.Devices.Camera.CameraStats();
            // Background thread, so it does not keep the process alive; PlayingWork exits when
            // work turns false.
            playThread = new Thread(new System.Threading.ThreadStart(PlayingWork));
            playThread.Name = ThreadName();
            playThread.IsBackground = true;
            streamMain = BaseCamera.StreamMain;
            streamDivision = BaseCamera.StreamDivision;
        }

        /// <summary>
        /// The default reader needs the concrete Recorder type, so the cast throws
        /// InvalidCastException for any other IRecorder; subclasses override this to supply a
        /// different reader.
        /// </summary>
        protected virtual void CreateReader()
        {
            reader = new Quasaren.FileSystem.Recorder.Reader((Quasaren.FileSystem.Recorder.Recorder)Record);
        }

        /// <summary>
        /// Used for both the camera Name and the thread name; with no base camera it yields just "
        /// [P]".
        /// </summary>
        protected virtual string ThreadName()
        {
            string cameraName = "";
            if (baseCamera != null)
                cameraName = ((IQuasarenObject)baseCamera).Name;
            return cameraName + " [P]";
        }

        public virtual PlaybackSetup PlaybackConfig
        {
            get
            {
                return PlaybackSetup.CONFIG;
            }
        }

        [XmlIgnore]
        public User CurrentUser { get; set; }

        /// <summary>
        /// The group of CurrentUser when one is set, otherwise the user manager's current group;
        /// null when neither is available.
        /// </summary>
        [XmlIgnore]
        private Group CurrentGroup
        {
            get
            {
                Group group = CurrentUser != null ? CurrentUser.OwnerGroup : Root.BaseQuasarenRoot?.UserManager?.CurrentGroup;
                return group;
            }
        }

        public static bool ForceFullVideo
        {
            get
            {
                return forceFullVideo;
            }
            set
            {
                forceFullVideo = value;
            }
        }

        /// <summary>
        /// Static, shared by all instances; in pause mode frames pushed before initialization get
        /// DoNotRender = !RenderAllFrames, so setting it shows those frames too.
        /// </summary>
        public static bool RenderAllFrames { get; set; }

        /// <summary>
        /// Set by AddFrame when a virtual key frame arrives; while true SetNextFullVideo seeks
        /// through GetNextVirtualFrame instead of reader.GetNextFullVideo. ResetReader and the
        /// backward branch of UpdateReaderPostition clear it.
        /// </summary>
        private bool HasVirtualFrames { get; set; }

        /// <summary>
        /// Current day, used for controlling current position and calendars.
        /// </summary>
        public virtual Day CurrentDay { 
            // Created lazily, so readers never get null from this getter.
            get
            {
                if(day == null){
                    day = new Day();
                }
               
                return day; }
            // A day rejected by IsDayAllowedInPlayback is dropped silently and the previous day
            // stays. Only CurrentUser's group is passed here, with null when there is no user, so
            // this check does not fall back to the user manager's group the way CurrentGroup does.
            set { 

                Group group = CurrentUser != null ? CurrentUser.OwnerGroup : null;

                if(!UserPermisions.IsDayAllowedInPlayback(value, group))
                {                    
                    return;
                }

                day = value;
            }
        }

        /// <summary>
        /// Helper for global player search.
        /// </summary>
        static int lastVirtulaCameraIndex = 0;
        public static int LastVirtulaCameraIndex
        {
            get
            {
                return lastVirtulaCameraIndex;
            }
            set
            {
                lastVirtulaCameraIndex = value;
            }
        }

        /// <summary>
        /// The camera (recorded or live or remote) that will be used for data.
        /// All inherited classes must process the base camera after making their data.
        /// </summary>
        ICamera baseCamera = null;
        /// <summary>
        /// Record, Device, MotionRegions, IsWatching, MaskRectangles and the stream flags all read
        /// through this, so those members throw if it is null.
        /// </summary>
        public ICamera BaseCamera
        {
            get { return baseCamera; }
            set { baseCamera = value; }
        }

        bool isEnable = false;
        public bool IsEnable
        {
            get
            {
                return isEnable;
            }
            set
            {
                isEnable = value;
            }
        }

        /// <summary>
        /// Set by SetEndOfRecords and cleared when the forward or reverse loop starts or the reader
        /// is reinitialized. While it is true the MinMaxDateTime setter drops new values and the
        /// pause loop stops fetching.
        /// </summary>
        private bool endOfRecords = false;
        public bool IsEndOfRecords
        {
            get
            {
                return endOfRecords;
            }

        }

        int number = -1;
        public int Number
        {
            get { return number; }
            set { number = value; }
        }

        Schedule schedule;
        public Schedule Schedule
        {
            get { return schedule; }
            set { schedule = value; }
        }

        int index = -1;
        public int Index
        {
            get { return index; }
            set { index = value; }
        }
        #endregion

        #region PTZ section
        /// <inheritdoc />
        public ReturnCode PlayLive()
        {
            // A playback channel has no live stream, so PlayLive and StopLive both report
            // NoDataAccepted.
            return ReturnCode.NoDataAccepted;
        }

        /// <inheritdoc />
        public ReturnCode StopLive()
        {
            return ReturnCode.NoDataAccepted;
        }

        bool isPtzControl;
        /// <inheritdoc />
        public bool IsPtzControl
        {
            get
            {
                return isPtzControl;
            }
            set
            {
                isPtzControl = value;
            }
        }

        /// <inheritdoc />
        public byte PtzKeyboardSpeed
        {
            get
            {
                // Playback has no keyboard PTZ speed: the getter reports 0 and the setter discards
                // the value.
                return 0;
            }
            set
            {
            }
        }

        PTZprotocolType ptzProtocol;
        /// <inheritdoc />
        public PTZprotocolType PtzProtocol
        {
            get
            {
                return ptzProtocol;
            }
            set
            {
                ptzProtocol = value;
            }
        }

        byte ptzId;
        /// <inheritdoc />
        public byte PtzId
        {
            get
            {
                return ptzId;
            }
            set
            {
                ptzId = value;
            }
        }

        DateTime ptzLastTimeStamp = DateTime.MinValue;

        string statusPTZ = "";

        /// <summary>
        /// Default priority reported before any PTZ command has set one.
        /// </summary>
        int ptzLastPriority = 5;

        int ptzLastId = 0;

        [XmlIgnore]
        public DateTime PtzLastTimeStamp
        {
            get
            {
                return ptzLastTimeStamp;
            }
            set
            {
                ptzLastTimeStamp = value;
            }
        }

        [XmlIgnore]
        public string StatusPTZ
        {
            get
            {
                // The status text expires: once the last PTZ stamp is older than PtzIdleTime
                // seconds it is cleared. With an idle time of 30 and a stamp 40 s old, the getter
                // returns an empty string.
                if (PtzLastTimeStamp < DateTime.Now.AddSeconds(-Quasaren.Common.Static.Version.PtzIdleTime))
                    statusPTZ = "";
                return statusPTZ;
            }
            set
            {
                statusPTZ = value;
            }
        }

        [XmlIgnore]
        public int PtzLastPriority
        {
            get
            {
                return ptzLastPriority;
            }
            set
            {
                ptzLastPriority = value;
            }
        }

        [XmlIgnore]
        public int PtzLastId
        {
            get
            {
                return ptzLastId;
            }
            set
            {
                ptzLastId = value;
            }
        }

        /// <inheritdoc />
        public VirtualCameraState VirtualCameraStat
        {
            get
            {
                return virtualCameraStat;
            }
            set
            {
                virtualCameraStat = value;
            }
        }

        /// <inheritdoc />
        public ReturnCode PTZsendCommand(int X, int Y, int Z, PTZfunctionMain functionMain, PTZcameraFunction function, params int[] param)
        {
            // Recorded video cannot be steered, so every PTZ command is refused with
            // NoDataAccepted.
            return ReturnCode.NoDataAccepted;
        }

        #endregion

        #region FrameStatisticBuilder

        /// <summary>
        /// Keeps per-camera frame statistics. Video frame count and bytes accumulate until a window
        /// of at least one second has passed, and then FPS and bytes per second are computed. It
        /// also keeps a budget counter that grows by each frame's size and drains with elapsed
        /// time. The forward and reverse loops read InLimit and issue no new seek while it is
        /// false.
        /// </summary>
        public class FrameStatisticBuilder
        {
            public int VideoFPS;
            public int BandwidthVideo;
            private int cntVideo = 0;
            private int bytesVideoPerSec = 0;

            /// <summary>
            /// Both the amount drained from the budget per second of elapsed time and the threshold
            /// InLimit compares against.
            /// </summary>
            private const int READ_LIMIT = 999750000;
            private int bandwitdthLimit = 0;
            /// <summary>
            /// The setter clamps negative values to 0, so draining more than was accumulated never
            /// leaves a negative budget.
            /// </summary>
            private int BandwitdthLimit
            {
                get {
                    return bandwitdthLimit;
                }
                set
                {
                    if (value > 0)
                        bandwitdthLimit = value;
                    else
                        bandwitdthLimit = 0;
                }
            }

            /// <summary>
            /// PlayingWork calls this on every dispatch, so the budget starts empty whenever a run
            /// loop is entered.
            /// </summary>
            internal void zero_BandwitdthLimit() {
                bandwitdthLimit = 0;
            }


            /// <summary>
            /// True while the accumulated budget is below READ_LIMIT.
            /// </summary>
            public bool InLimit
            {
                get { return bandwitdthLimit < READ_LIMIT; }
            }



            /// <summary>
            /// AddFrame calls this for each video frame; it feeds both the statistics window and
            /// the budget.
            /// </summary>
            public void AddFrames(int frameSize)
            {
                cntVideo++;
                bytesVideoPerSec += frameSize;
                bandwitdthLimit += frameSize;
            }

            private DateTime timeLastStat = DateTime.MinValue;
            private DateTime timeLastUpdate = DateTime.MinValue;

            public int milisecondInSec = 0;
            /// <summary>
            /// A getter with side effects: every read drains the budget by the time since the
            /// previous read and may close the statistics window. For example, 250 ms elapsed
            /// drains 250 × 999750000 / 1000 = 249,937,500. The multiplication runs in long because
            /// of the 0L operand, so it does not overflow int.
            /// </summary>
            public bool NewStatsAvalable
            {
                get {

                    DateTime now = DateTime.Now;

                    int passedMiliSec = (int)(now - timeLastUpdate).TotalMilliseconds;
                    
                    timeLastUpdate = now;

                    BandwitdthLimit = (int)Math.Min(int.MaxValue, Math.Max(0L, bandwitdthLimit - Math.Max(0L, passedMiliSec) * READ_LIMIT / 1000));
                    
                    // Length of the current statistics window, measured from the last
                    // ResetStatistic.
                    milisecondInSec = (int)(now - timeLastStat).TotalMilliseconds;

                    // Example: 30 frames and 1,500,000 bytes over 1200 ms give VideoFPS = 30000 /
                    // 1200 = 25 and BandwidthVideo = 1,500,000 × 1000 / 1200 = 1,250,000 bytes per
                    // second. The long casts keep bytes × 1000 from overflowing.
                    if(milisecondInSec >= 1000){
                        VideoFPS = cntVideo*1000 / milisecondInSec;
                        BandwidthVideo = (int)((long)bytesVideoPerSec * 1000 / (long)milisecondInSec);
                        ResetStatistic(now);
                        return true;
                    }
                    else
                    {
                        // A negative window, for instance after the system clock moved back,
                        // restarts the window instead of producing negative rates.
                        if(milisecondInSec < 0)
                            ResetStatistic(now);
                        return false;
                    }  
                }
            }
            /// <summary>
            /// Clears only the window counters; the bandwidth budget is left as it is.
            /// </summary>
            public void ResetStatistic(DateTime now)
            {
                cntVideo = 0;
                bytesVideoPerSec = 0;
                timeLastStat = now;                
            }


        }

        /// <summary>
        /// Created lazily by FStatisticBuilder so every access gets an instance.
        /// </summary>
        private FrameStatisticBuilder fStatisticBuilder = null;
        public FrameStatisticBuilder FStatisticBuilder
        {
            get
            {
                if(fStatisticBuilder == null)
                    fStatisticBuilder = new FrameStatisticBuilder();
                return fStatisticBuilder; 
            }
            set { fStatisticBuilder = value; }
        }
        /// <summary>
        /// Copies FPS and bandwidth into the camera stats only when a window has closed, so between
        /// windows cs keeps the last completed values. Called at the start of every pass of the
        /// forward, reverse and pause loops.
        /// </summary>
        void UpdateStats()
        {
            if(FStatisticBuilder.NewStatsAvalable)
            {
                cs.VideoFPS = FStatisticBuilder.VideoFPS;
                cs.BandwidthVideo = FStatisticBuilder.BandwidthVideo;
            }                
        }
        #endregion

        /// <summary>
        /// Held as the concrete NPlayableBuffer; the DataBuffer setter casts, so assigning another
        /// INBuffer2 implementation throws.
        /// </summary>
        protected NPlayableBuffer dataBuffer;
        public INBuffer2 DataBuffer
        {
            get {
                return dataBuffer;
            }
            set
            {
                dataBuffer = (NPlayableBuffer)value; 
            }
        }
        /// <summary>
        /// All frames reach the buffer through this method. Video frames update the statistics, and
        /// full frames update the buffer's last key frame and the stats' video info. Virtual key
        /// frames mark HasVirtualFrames. Fisheye settings are taken from each video frame's header,
        /// and motion-flagged frames stamp timeMotion. With no buffer nothing happens. Video items
        /// are assumed to be DataFrame instances, because the casts throw otherwise.
        /// </summary>
        protected void AddFrame(IDataItem frame)
        {
            if(dataBuffer!=null){
                
                if(frame.IsVideoFrame){
                    FStatisticBuilder.AddFrames(frame.Size);
                    if(frame.IsFullFrame)
                    {
                        // UpdateReaderPostition reads this frame to find where to resume after a
                        // direction change.
                        dataBuffer.lastKeyVideoFrame = frame;
                        Stats.VideoInfo = ((DataFrame)frame).head as HeadFrameVideo;
                    }
                    else if (frame.IsVirtualKeyFrame)
                        HasVirtualFrames = true;

                    // Refreshed from every video frame, so IsFisheye and Params always follow the
                    // most recently pushed frame.
                    IsFisheye = ((DataFrame)frame).VideoHeader.IsFisheye;
                    Params = ((DataFrame)frame).FisheyeParams;
                }

                if (frame.IsMotionDetectedFrame == true)
                    timeMotion = frame.DataTimeStamp;

                ((Quasaren.NBuffer2.NBuffer2)dataBuffer).AddFrame(frame);
                // Marks the underlying device as in use each time a frame is buffered.
                this.Device.SetDeviceInUseTimeStamp();
            }
        }

        /// <summary>
        /// Delegates to the base camera; the setter discards its value.
        /// </summary>
        public IRecorder Record
        {
            get
            {
                return BaseCamera.Record;
            }
            set
            {
            }
        }

        /// <summary>
        /// The device always comes from the base camera's main channel; the setter discards its
        /// value, so assignments such as the one in the constructor leave it unchanged.
        /// </summary>
        public Quasaren.Common.Interfaces.Devices.IDevice Device
        {
            get
            {
                return ((IChannel)BaseCamera).Device;
            }
            set
            {
            }
        }

        /// <summary>
        /// The field starts as (3, 5), so the Schedule-based settings are built only after
        /// something has set it to null; with no schedule the getter then returns null.
        /// </summary>
        public StreamRecordingSettings RecorderSettings { 
            get {
                if (recorderSettings == null)
                    if (Schedule != null)
                        recorderSettings = new StreamRecordingSettings(Schedule.PreAlarm, Schedule.Interval);
                return recorderSettings; 
            }

            set
            {
                recorderSettings = value;
            } 
        }
        StreamRecordingSettings recorderSettings = new StreamRecordingSettings(3, 5);

        public void AddHeaderLine(PosListView newLine)
        {

        }


        #region IDataSource Members

        string description;
        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
            }
        }

        string name;
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        /// <summary>
        /// Playback channels always report themselves enabled, and assignments are ignored.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return true;
            }
            set
            {
            }
        }
        #endregion

        bool isRecording;
        public bool IsRecording
        {
            get
            {
                return isRecording;
            }
            set
            {
                isRecording = value;
            }
        }

        /// <summary>
        /// False for the base class; subclasses may override it.
        /// </summary>
        public virtual bool IsRecordSpace
        {
            get
            {
                return false;
            }
        }

        public void ProcessDataInput()
        {

        }

        IReader reader = null;
        [XmlIgnore]
        public IReader Reader
        {
            get { return reader; }
            set { reader = value; }
        }

        /// <summary>
        /// The Initialized setter acts only on a real change: it then resets lastTimeSet and stamps
        /// timestampInitialized. It becomes false when InitializeReader starts a seek, and true
        /// when ResetReader finishes without a pending earlier key frame or when the pause loop
        /// pushes a frame in the same second as the player.
        /// </summary>
        bool initialized = false;
        DateTime timestampInitialized = DateTime.MinValue;
        public bool Initialized
        {
            get { return initialized;  }
            protected set
            {
                if (value != initialized)
                {
                    initialized = value;
                    lastTimeSet = DateTime.MinValue;
                    timestampInitialized = DateTime.Now;
                    
                }
            }
        }

        /// <summary>
        /// Initializes the record reader reading. Protected by virtual camera synchronizing lock.
        /// </summary>
        /// <param name="selectDay">Does not fire reader init if selectDay equals to the last initialized time.</param>
        public void InitializeReader(DateTime selectDay, int hour, int min, int sec, bool setPosition)
        {
            // Pushes blank lines so the POS overlay scrolls clear; this happens even when no
            // reader exists.
            if (posBuffer != null)
                if (posBuffer.Count != 0)
                    ResetPosOSD();

            if (Reader == null)
                return;

            lock (syncWithPlayer)
            {
                // Compared against the time the last ResetReader actually used, so repeating a
                // request for that instant neither clears the buffer nor reinitializes.
                if (timeLastInit == selectDay)
                    return;
                   
                if (DataBuffer != null)
                    DataBuffer.ClearData();

                // endOfRecords must be cleared before MinMaxDateTime is written below, or the
                // setter would drop the new target.
                endOfRecords = false;
                Initialized = false;

                // With setPosition false the seek is deferred: timeRequest stays set and
                // ResetRederIfReqested on the playback thread moves it into MinMaxDateTime and
                // resets there. With setPosition true the reset runs now on the caller's thread,
                // and timeRequest is cleared afterwards so it is not replayed.
                timeRequest = selectDay;
                if (setPosition == true)
                {

                    bResetReader = false;

                    // ResetReader reads its target from MinMaxDateTime, so this has to be assigned
                    // first.
                    MinMaxDateTime = selectDay;

                    ResetReader();

                    timeRequest = DateTime.MinValue;

                }
                else
                    bResetReader = true;
            }
        }
        /// <summary>
        /// Synchronoue reader reset call.
        /// </summary>
        protected virtual void ResetReader()
        {
            // Repositions the reader at the target MinMaxDateTime. It looks in CurrentDay for the
            // first recorded second from 3 s before the target, initializes the reader there, and
            // clears the buffer and all per-seek state. When recorded data lies within 5 s of the
            // target, a key frame is prefetched; otherwise a no-video marker is pushed so the
            // player shows a gap.
            if (Reader == null)
                return;

            lock (syncWithPlayer)
            {

                try
                {
                    DateTime newDateTime = MinMaxDateTime;
                    // Skips a reset to the same instant, and records the new target before the
                    // work so a nested request for it also returns.
                    if (timeLastInit == newDateTime)
                    {
                        return;
                    }
                    timeLastInit = newDateTime;

                    // Example: target 10:00:10 with recording from 10:00:08 starts the reader at
                    // 10:00:08. With nothing recorded that day, GetNextRecord returns MaxValue and
                    // the target itself is used.
                    DateTime nextFrameTime = GetNextRecord(newDateTime.AddSeconds(-3));

                    if (nextFrameTime < DateTime.MaxValue)
                        newDateTime = nextFrameTime;

                    // Example: target 10:00:00 with the next record at 10:00:07 gives 7 > 5, so no
                    // key frame is prefetched. The MaxValue case also yields a huge difference and
                    // takes the same path.
                    bool showDisconnected = (nextFrameTime - MinMaxDateTime).TotalSeconds > 5;
                    endOfRecords = false;
                    Reader.Initialize(newDateTime, newDateTime.Hour, newDateTime.Minute, newDateTime.Second);

                    ((Quasaren.NBuffer2.NBuffer2)dataBuffer).ClearData();

                    // Per-seek state is reset so direction detection, pause skipping and stale
                    // frames do not carry over from the previous position.
                    cntFrame = 0;
                    isFirstFrame = false;
                    SharedItem = null;
                    timeLastPause = DateTime.MinValue;
                    dfPause = null;

                    HasVirtualFrames = false;

                    // If the next key frame lies after the target, the previous full frame at or
                    // before the target is staged instead, so the picture at the target can be
                    // rebuilt. When the staged frame is earlier than the target, the method
                    // returns with Initialized still false, and the pause loop sets it once a
                    // frame reaches the player's second.
                    if (Reader.IsInitialize && !showDisconnected)
                    {
                        SharedItem = null;
                        SetNextFullVideo(DateTime.MinValue);

                        // try to see this Frame
                        if (SharedItem?.DataTimeStamp > MinMaxDateTime)
                        {
                            SharedItem = null;
                            SetSharedItemPrev(MinMaxDateTime);
                        }
                        dataBuffer.flushReq = true;
                        lastFrameForward = true;

                        if (SharedItem?.DataTimeStamp < MinMaxDateTime)
                            return;
                    }

                    dataBuffer.AddFrameNoVideo(MinMaxDateTime);
                    Initialized = true;
                    lastFrameForward = true;
                }
                catch (System.Threading.ThreadAbortException)
                {
                }
                catch (Exception exc)
                {
                    Root.LogSystemObject.AddLogException(
                        "VirtualCamera: function: "
                        + exc.TargetSite?.ToString() + "\n"
                        + exc.ToString());
                }
                finally
                {
                    // Every reset leaves the camera facing forward, whatever the outcome.
                    IsForwardDirection = true;
                }
            }
        }


        /// <summary>
        /// Runs on the playback thread at the start of every loop pass. It moves a pending
        /// timeRequest (MinValue and MaxValue mean none) into MinMaxDateTime and forces a reset
        /// when the staged frame is more than 300 s behind the target. After resetting it pads the
        /// pass to at least 40 ms: a 15 ms reset sleeps 25 ms more.
        /// </summary>
        protected void ResetRederIfReqested()
        {
            lock (syncWithPlayer)
            {
                if (timeRequest != DateTime.MinValue && timeRequest != DateTime.MaxValue)
                {
                    MinMaxDateTime = timeRequest;
                    bResetReader = true;
                    timeRequest = DateTime.MinValue;
                }

                if (SharedItem != null)
                if (SharedItem.DataTimeStamp.AddSeconds(300) < MinMaxDateTime)
                {
                    bResetReader = true;
                }

                if (bResetReader)
                {
                    DateTime rderStartTime = DateTime.Now;
                    ResetReader();
                    int bResetReaderLength = (int)(DateTime.Now - rderStartTime).TotalMilliseconds;
                    if (bResetReaderLength < 40 && bResetReaderLength >= 0)
                        Thread.Sleep(40 - bResetReaderLength);
                }
                bResetReader = false;
            }
        }

        /// <summary>
        /// Fills an empty slot going forward: a key frame at the target when needFullFrame is set,
        /// otherwise the reader's next item. A next item more than the allowed gap behind the
        /// target is discarded and a reset is requested instead. When nothing is read and the
        /// target lies past the end of the recording, playback switches to end-of-records.
        /// </summary>
        protected virtual void SetNextSharedItem(bool needFullFrame)
        {
            if (reader == null)
                return;

            IDataItem tempDataItem = null;

            if (SharedItem == null)
            {
                if (needFullFrame)
                {
                    tempDataItem = reader.GetNextFullVideo(MinMaxDateTime);
                }
                else
                {
                    tempDataItem = reader.GetNextFrame(DateTime.MinValue);

                    if (tempDataItem != null)
                        if (lastFrameForward)
                        if (SetResetRequestIfNeeded(tempDataItem.DataTimeStamp, true))
                        {
                            tempDataItem = null;
                            return;
                        }

                }
                lastFrameForward = true;

                SharedItem = tempDataItem;
                
                if (SharedItem == null)
                    if (MinMaxDateTime > GetTimeEndRecord())
                        SetEndOfRecords();
            }
        }

        /// <summary>
        /// Switch playback to "Threre is no records" mode.
        /// </summary>
        protected void SetEndOfRecords()
        {
            // Sets the Stop state, so PlayingWork leaves the running loop; MinMaxDateTime stays
            // frozen until endOfRecords is cleared again.
            endOfRecords = true;
            PlayableStop();
            return;
        }

        /// <summary>
        /// Virtual request reset monitoring
        /// </summary>
        /// <param name="stamp"></param>
        /// <param name="forward"></param>
        /// <returns></returns>
        protected bool SetResetRequestIfNeeded(DateTime stamp, bool forward)
        {
            // Example: forward at speed 2, frame stamp 10:00 and target 10:06 gives 10:05 < 10:06,
            // so timeRequest becomes 10:06 and the frame should be dropped. Above speed 4 the
            // allowed gap widens to 30 minutes. The backward case is the mirror image, and
            // sentinel stamps are never treated as too far.
            int maxDiffMin = 5;

            if (Speed > 4)
                maxDiffMin = 30;

            if (forward)
            {
                if (stamp < DateTime.MaxValue)
                    if (stamp.AddMinutes(maxDiffMin) < MinMaxDateTime)
                    {
                        timeRequest = MinMaxDateTime;
                        return true;
                    }
            }
            else
            {
                if (stamp > DateTime.MinValue)
                    if (stamp.AddMinutes(-maxDiffMin) > MinMaxDateTime)
                    {
                        timeRequest = MinMaxDateTime;
                        return true;
                    }
            }

            return false;
        }

        /// <summary>
        /// Single staging slot between reader and buffer. Replacing a non-null item first records
        /// it as the buffer's LastSharedItem, so that reflects the last frame staged, whether it
        /// was pushed or discarded. Staging a full frame ends any forced key-frame-only mode.
        /// </summary>
        IDataItem sharedItem = null;
        protected IDataItem SharedItem
        {
            get { return sharedItem; }
            set
            {
                if (sharedItem != null)
                    dataBuffer.LastSharedItem = sharedItem;

                sharedItem = value;

                if (sharedItem != null)
                    if (sharedItem.IsFullFrame == true)
                        isFullVideoNeeded = false;
            }
        }

        /// <summary>
        /// Reads the slot once into a local, so a concurrent clear from the other thread cannot
        /// null it between the check and the use; returns MinValue when empty.
        /// </summary>
        public DateTime GetSharedItemStamp()
        {

            IDataItem sharedItemCopy = SharedItem;
            if (sharedItemCopy != null)
            {
                return sharedItemCopy.DataTimeStamp;
            }
            return DateTime.MinValue;
        }
        /// <summary>
        /// Has a side effect: an empty slot is first filled by searching backward from the end.
        /// Returns MaxValue when nothing is found or the item's Stamp is 0.
        /// </summary>
        public DateTime GetSharedItemStampPrev()
        {
            if (SharedItem == null)
                SetSharedItemPrev();
            if (SharedItem != null)
            {
                if (SharedItem.Stamp != 0)
                    return SharedItem.DataTimeStamp;
            }
            return DateTime.MaxValue;
        }

        /// <summary>
        /// An item whose Stamp is 0 is treated as no item at all.
        /// </summary>
        private void SharedItem_StampEqualMaybeZero()
        {
            if (SharedItem != null)
                if (SharedItem.Stamp == 0)
                    SharedItem = null;
        }
        #region Properties

        /// <summary>
        /// Stamp the buffer keeps for the last staged item; the pause loop compares it with the
        /// target to decide whether to poll quickly.
        /// </summary>
        public DateTime LastSharedItemStamp {
            get {
                return dataBuffer.LastSharedItemStamp;
            }
        }

        #endregion


        /// <summary>
        /// Reads forward until a virtual key frame or full frame appears, at most 101 reads. It
        /// returns null at the end of data, or the last frame read, which may not be a key frame,
        /// when the limit runs out.
        /// </summary>
        private DataFrame GetNextVirtualFrame(DateTime minTime)
        {
            DataFrame df = null;
            int max = 100;

            do
            {
                df = reader.GetNextFrame(DateTime.MinValue) as DataFrame;

            } while (df != null && !df.IsVirtualKeyFrame && !df.IsFullFrame && max-- > 0);

            return df;

        }

        /// <summary>
        /// In pause mode, the last video frame pushed and the wall-clock time it was pushed.
        /// </summary>
        DateTime timeStampLastPauseFrame = DateTime.MinValue;
        IDataItem dfPause = null;
        protected DateTime timeLastPause = DateTime.MinValue;

        public void SetBufferedFullVideo(DateTime stamp)
        {
            SetNextFullVideo(stamp);
        }

        /// <summary>
        /// Acts only on an empty slot. When no key frame is found, timeRequest is set to stamp so
        /// the next ResetRederIfReqested reinitializes there; ResetReader passes MinValue, which
        /// that method ignores, so a miss there does not loop. A found frame too far behind the
        /// target is dropped in favour of a reset.
        /// </summary>
        protected virtual void SetNextFullVideo(DateTime stamp)
        {
            if (reader == null)
                return;

            IDataItem tempDataItem = null;

            int validFrameMaxSearch = 100;
            if (Speed > 10)
                validFrameMaxSearch = 500;

            if (SharedItem == null)
            {
                if (HasVirtualFrames)
                    tempDataItem = GetNextVirtualFrame(stamp);
                else
                    tempDataItem = reader.GetNextFullVideo(stamp);

                if (tempDataItem == null)
                    timeRequest = stamp;
                else
                {
                    if (SetResetRequestIfNeeded(tempDataItem.DataTimeStamp, true))
                        return;

                    SharedItem = tempDataItem;
                    lastFrameForward = true;
                }
            }
        }

        /// <summary>
        /// Stages the next key frame from the reader's current position, without any gap check.
        /// </summary>
        protected virtual void SetNextFullVideoItem()
        {
            if(reader == null)
                return;

            IDataItem tempDataItem = null;

            int max = baseDelay;

            if (SharedItem == null)
                SharedItem = reader.GetNextFullVideo(DateTime.MinValue);
        }

        /// <summary>
        /// Forward step for pause mode: key frames only while isFullVideoNeeded is set, otherwise
        /// the next video item, skipping audio and other items. Reaching the end leaves the slot
        /// empty. This branch locks the instance itself, not syncWithPlayer.
        /// </summary>
        protected void SetNextVideoSharedItem()
        {
            if (isFullVideoNeeded)
            {
                SetNextFullVideoItem();
            }
            else
            {
                if (reader == null)
                    return;

                IDataItem tempDataItem = null;
                lock (this)
                    if (SharedItem == null)
                    {
                        do
                        {
                            tempDataItem = reader.GetNextFrame(DateTime.MinValue);
                            if (tempDataItem == null)
                                return;
                        } while (!tempDataItem.IsVideoFrame);

                        SharedItem = tempDataItem;
                        lastFrameForward = true;
                    }
            }

        }
        protected void SetSharedItemPrev()
        {
            // MaxValue asks for the last full frame available; a miss sets timeRequest to
            // MaxValue, which ResetRederIfReqested ignores.
            SetSharedItemPrev(DateTime.MaxValue);
        }
        /// <summary>
        /// Stages the previous full frame before time. The distance check runs only when the last
        /// step was already backward, so the first frame after turning back is accepted however far
        /// it is.
        /// </summary>
        protected void SetSharedItemPrev(DateTime time)
        {
            if (reader == null)
                return;

            if (SharedItem == null)
            {
                IDataItem tempDataItem = reader.GetPrevFullFrame(time);
                if (tempDataItem == null)
                    timeRequest = time;
                else
                {
                    if (!lastFrameForward)
                        if (SetResetRequestIfNeeded(tempDataItem.DataTimeStamp, false))
                        {
                            tempDataItem = null;
                            return;
                        }

                    SharedItem = tempDataItem;
                    lastFrameForward = false;
                }

            }
        }

        /// <summary>
        /// Pushes in whichever direction the last frame was staged, then waits 20 ms.
        /// </summary>
        private void TryPlaybackIncrementSharedItem()
        {
            if (lastFrameForward)
                TryIncrementSharedItemForward(ECameraState.Pause, minMaxDateTime);
            else
                TryIncrementSharedItemPrev(MinMaxDateTime);

            Thread.Sleep(20);

        }

        private void TryIncrementSharedItemOnForwardX1()
        {
            TryIncrementSharedItemForward(ECameraState.Forward, minMaxDateTime);
        }

        /// <summary>
        /// Pushes the staged frame once its stamp reaches timeMax. A frame still far ahead instead
        /// produces a no-video marker so the player shows a gap: the limit is 5 s at speed 1 or
        /// below and 25 + speed seconds above, so 29 s at speed 4. A failing AddFrame still empties
        /// the slot, so one bad frame cannot stall the loop.
        /// </summary>
        private void TryIncrementSharedItemForward(ECameraState state, DateTime timeMax)
        {
            if (SharedItem != null)
                if (SharedItem.Stamp != 0)
                    if (SharedItem.DataTimeStamp <= timeMax)
                    {
                        try
                        {
                            isFirstFrame = true;
                            AddFrame(SharedItem);
                        }
                        catch
                        {
                        }
                        SharedItem = null;
                    }
                    else
                    {
                        if (Speed <= 1)
                        {
                            if (timeMax.AddSeconds(5) < SharedItem.DataTimeStamp)
                                dataBuffer.AddFrameNoVideo(MinMaxDateTime);
                        }
                        else
                            if (timeMax.AddSeconds(25 + Speed) < SharedItem.DataTimeStamp)
                        {
                            dataBuffer.AddFrameNoVideo(MinMaxDateTime);
                        }
                    }
        }

        /// <summary>
        /// Pause and scrub logic: measures how far the staged frame lies behind the player's
        /// current time in the direction of travel and pushes it only when inside the window below.
        /// Example: forward, player 10:00:10, frame 10:00:07 gives diff 3, accepted. A frame
        /// outside the window returns without touching the slot or timeLastPause; an empty slot
        /// pushes a no-video marker.
        /// </summary>
        private void TryIncrementSharedItemOnPause(DateTime timeMinMax)
        {
            DateTime playerStamp = ((IPlayer)Player).CurrentTime;
            
            if (SharedItem != null)
            {
                double diff=0;
                // direction position searcher
                if (!IsForwardDirection)
                    diff = (SharedItem.DataTimeStamp - playerStamp).TotalSeconds;
                else
                    diff = (playerStamp - SharedItem.DataTimeStamp).TotalSeconds;

                // The window is under 300 s behind the player, and it may reach 1 s ahead only
                // until the first frame has been shown after a seek.
                if (diff < 300 && diff >= (isFirstFrame ? 0 : -1))
                {
                    try
                    {
                        bool skip = false;

                        DataFrame dSharedItem = SharedItem as DataFrame;
                        // More than 5 s away only full frames are worth decoding, and P-frame
                        // rendering is switched off until the next key frame close to the player.
                        if (Math.Abs(diff) > 5)
                        {
                            renderPFrames = false;
                            if (!dSharedItem.IsFullFrame)
                                skip = true;
                        }
                        else
                        {
                            if (dSharedItem.IsVirtualKeyFrame || dSharedItem.IsFullFrame)
                                renderPFrames = true;
                            else
                            if (!renderPFrames)
                                skip = true;
                            
                        }

                        if (!skip)
                        {
                            // Before initialization, frames in a different second from the player
                            // go to the decoder with DoNotRender unless RenderAllFrames is set, so
                            // references build up without being shown. The first frame in the
                            // player's own second marks playback initialized.
                            if (!Initialized && Date.ClipToSecond(SharedItem.DataTimeStamp) != Date.ClipToSecond(playerStamp))
                                (SharedItem as DataFrame).DoNotRender = !RenderAllFrames;
                            else
                            {
                                Initialized = true;
                                isFirstFrame = true;
                            }

                            AddFrame(SharedItem);

                            if(SharedItem?.IsVideoFrame == true)
                            {
                                dfPause = SharedItem;
                                timeStampLastPauseFrame = DateTime.Now;
                            }
                        }
                    }
                    catch
                    {
                    }
                    SharedItem = null;
                }
                else
                    return;
            }
            else
                dataBuffer.AddFrameNoVideo(MinMaxDateTime);

            timeLastPause = timeMinMax;
        }

        /// <summary>
        /// Backward counterpart of the forward push: the staged frame goes out once its stamp is at
        /// or after timeMax, with no gap marker.
        /// </summary>
        private void TryIncrementSharedItemPrev(DateTime timeMax)
        {
            if (SharedItem != null)
                if (SharedItem.Stamp != 0)
                    if (SharedItem.DataTimeStamp >= timeMax)
                    {
                        try
                        {
                                isFirstFrame = true;
                                AddFrame(SharedItem);
                            
                        }
                        catch
                        {
                        }
                        SharedItem = null;
                    }


        }
        
        
        #region IDataSource Members

        [Obsolete]
        private bool isForward = false;

        /// <summary>
        /// Direction of the last staged frame; compared with State in IsDirectionChanged and by the
        /// pause loop to detect a turnaround.
        /// </summary>
        protected bool lastFrameForward = true;

        /// <summary>
        /// Pending reposition target; MinValue and MaxValue both mean no request.
        /// </summary>
        protected DateTime timeRequest = DateTime.MinValue;

        /// <summary>
        /// Special function for SetOneVideoFrameNext
        /// </summary>
        public void PlayOneVideoFrameNext(bool useTime, ECameraState state)
        {
            // Stages, without pushing, the next video item on the caller's thread; the pause loop
            // pushes it later. After a backward step the buffer's stamps are cleared first. Up to
            // baseDelay (50) items are read, and if none is video the last one read stays staged.
            if (reader == null)
                return;

            if (lastFrameForward == false)
            {
                ((Quasaren.NBuffer2.NBuffer2)dataBuffer).ClearStamp();
            }

            if (reader.IsInitialize)
            {
                SharedItem_StampEqualMaybeZero();

                if (SharedItem == null)
                {
                    int max = baseDelay;
                    do
                    {
                        int trys = 0;
                        SharedItem = reader.GetNextFrame(DateTime.MinValue);
                        max--;
                        if (SharedItem == null)
                            return;
                    } while (!SharedItem.IsVideoFrame & max > 0);
                }
            }
        }

        double speed = 1;
        /// <summary>
        /// Current speed
        /// </summary>
        public virtual double Speed
        {
            get { return speed; }
            set
            {
                speed = value;
            }
        }

        /// <summary>
        /// Besides its use as a constant, baseDelay caps the read loop in PlayOneVideoFrameNext and
        /// sets how many blank lines ResetPosOSD pushes.
        /// </summary>
        int defaultDelay = 50;
        const int baseDelay = 50;

        protected int id = -1;

        /// <summary>
        /// Key frames only are requested when forced, when playing above speed 1 with more open
        /// playbacks than the smallest FromCountGet setting, when speed exceeds the smallest
        /// F1ModeFromSpeed, or in the Stop and Back states.
        /// </summary>
        bool NeedFullVideoFrame
        {
            get
            {
                if (isFullVideoNeeded)
                    return true;


                if (speed > 1 &&
                        Root.PlaybackContainer.Count > Root.PlaybackContainer.GetLeastValueOfPlaybackSetupField(PlaybackSetupField.FromCountGet))
                    return true;

                if (speed > Root.PlaybackContainer.GetLeastValueOfPlaybackSetupField(PlaybackSetupField.F1ModeFromSpeed))
                    return true;

                switch (State)
                {
                    case ECameraState.Stop:
                    case ECameraState.Back:
                        return true;
                }

                return false;
            }
        }

        ECameraState state = ECameraState.Stop;
        /// <summary>
        /// Target playback time driven by the player; all loops compare staged stamps against it.
        /// </summary>
        DateTime minMaxDateTime = DateTime.MinValue;
        DateTime lastTimeSet = DateTime.MinValue;
        bool isForwardDirection = true;
        protected Thread playThread = null;
        private int cntFrame = 0;

        /// <summary>
        /// Returns MinValue when the buffer's stamp is not a valid binary DateTime or when there is
        /// no buffer, because the exception is caught.
        /// </summary>
        public DateTime GetLastTime()
        {
            try
            {
                return DateTime.FromBinary(DataBuffer.LastGetStamp);
            }
            catch
            {

            }

            return DateTime.MinValue;
        }


        #endregion

        public void Delete()
        {
        }

        public bool IsAudioIn { get { return false; } }

        public bool IsAudioOut { get { return false; } }

        public string PublicIndex { get { return ""; } }

        public bool IsPlayback { get { return true; } }

        public RecMode RecordingMode { get { return RecMode.rtp; } set { } }

        protected Quasaren.Devices.Camera.CameraStats cs;
        public ICameraStats CameraStats { get { return cs; } set { } }

        /// <summary>
        /// Same object as CameraStats, cast to the concrete stats type; AddFrame and the loops
        /// write through it.
        /// </summary>
        public Quasaren.Devices.Camera.CameraStats Stats
        {
            get
            {
                return CameraStats as Quasaren.Devices.Camera.CameraStats;
            }
        }

        public ISetupVideo SetupVideo { get { return null; } }

        /// <summary>
        /// Delegates to the base camera, like IsWatching below.
        /// </summary>
        public List<MotionRegion> MotionRegions { get { return baseCamera.MotionRegions; } }

        public bool IsWatching
        {
            get
            {
                return baseCamera.IsWatching;
            }
            set
            {
                baseCamera.IsWatching = value;
            }
        }


        public ISetupAudio SetupAudio { get { return null; } }

        public bool IsPanic
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        public bool IsSequence
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        public IDataItem GetLastVideoKeyFrame()
        {
            return null;
        }
        public bool IsDisabled
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        public bool IsInFilter
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        /// <summary>
        /// Playback channels are not initialized as cameras; the call reports DeviceBusy.
        /// </summary>
        public ReturnCode InitCamera() { return ReturnCode.DeviceBusy; }

        IControllerPlayerNavigator player = null;
        public IControllerPlayerNavigator Player
        {
            get
            {
                return player;
            }
            set
            {
                player = value;
            }
        }

        /// <summary>
        /// Back and Forward also set IsForwardDirection. Pause and Stop leave it unchanged, so
        /// pause stepping continues in the last direction. The playback thread polls this value to
        /// leave its run loops.
        /// </summary>
        public virtual ECameraState State
        {
            get
            {
                return state;
            }
            set
            {
                state = value;
                if (value == ECameraState.Back)
                    IsForwardDirection = false;
                else if (value == ECameraState.Forward)
                    IsForwardDirection = true;
            }
        }

        public DateTime MinMaxDateTime
        {
            get
            {
                return minMaxDateTime;
            }
            // Writes are serialized with reader resets. A write is dropped while end-of-records is
            // set or when the value is unchanged, and the previous target is kept in lastTimeSet.
            set
            {
                lock (syncWithPlayer)
                {
                    if (!endOfRecords && minMaxDateTime != value)
                    {
                        DateTime previous = minMaxDateTime;
                        minMaxDateTime = value;
                        lastTimeSet = previous;
                    }
                }
            }
        }

        public bool IsForwardDirection
        {
            get
            {
                return isForwardDirection;
            }
            set
            {
                isForwardDirection = value;
            }
        }

        /// <summary>
        /// Every Playable* entry starts the thread first, because the constructor leaves it idle.
        /// </summary>
        public virtual void PlayablePlay()
        {
            ThreadStart();
            InternalPlayablePlay();
        }

        public virtual void PlayableStop()
        {
            InternalPlayableStop();
        }

        /// <summary>
        /// Stages the next frame right away on the caller's thread; the playback thread pushes it
        /// in its pause loop.
        /// </summary>
        public void PlayableNextFrame(bool useTime)
        {
            ThreadStart();
            PlayOneVideoFrameNext(useTime, ECameraState.Pause);
        }

        public void PlayableNextFullFrame()
        {
            ThreadStart();
        }

        public void PlayableBack()
        {
            ThreadStart();
            State = ECameraState.Back;
        }

        /// <summary>
        /// Acts only when the buffer is more than half free and the reader is ready. The ref call
        /// writes straight into the sharedItem field, bypassing the SharedItem setter, so
        /// LastSharedItem and isFullVideoNeeded are not updated for that replacement.
        /// </summary>
        public void PlayableBackFrame()
        {
            ThreadStart();
            if (DataBuffer.IsFreeProcent() > 50)
                if (reader.IsInitialize)
                {
                    SharedItem = DataBuffer.UseDataItem();
                    int result = reader.GetPrevFullFrame(ref sharedItem);
                }
        }

        /// <summary>
        /// The three pause variants set the same state; the direction used while paused comes from
        /// IsForwardDirection.
        /// </summary>
        public virtual void PlayablePause()
        {
            ThreadStart();
            State = ECameraState.Pause;
        }

        public void PlayablePauseForward()
        {
            ThreadStart();
            State = ECameraState.Pause;
        }

        public void PlayablePauseBack()
        {
            ThreadStart();
            State = ECameraState.Pause;
        }

        /// <summary>
        /// Trims the day map shown to the player. For User groups with a non-negative minute limit,
        /// everything before now minus the limit is cleared, so a 60 minute limit at 14:30 clears
        /// before 13:30. Then everything before the main stream's recording start is cleared. A
        /// division stream uses the main stream's RecordFrom and falls back to MinValue when the
        /// main stream is not a CameraChannel.
        /// </summary>
        public virtual void HideDailyRecordsOnPlayer(ref Day day)
        {
            if (day != null)
            {
                DateTime recordFrom;
                if (Root.BaseQuasarenRoot != null)
                {
                    if (CurrentGroup != null && CurrentGroup.GroupType == GroupType.User)
                    {
                        int limitMinutes = UserPermisions.PlaybackMinutesLimit(CurrentGroup);
                        if (limitMinutes >= 0)
                        {
                            DateTime limitTime = DateTime.Now.AddMinutes(-limitMinutes);
                            day.ClearBefor(limitTime);
                        }
                    }
                }

                recordFrom = DateTime.MinValue;
                if (IsDivisionStream)
                {
                    DateTime? mainRecordFrom = (StreamMain as CameraChannel)?.RecordFrom;
                    if (mainRecordFrom.HasValue)
                        recordFrom = mainRecordFrom.Value;
                }
                else
                    recordFrom = ((CameraChannel)BaseCamera).RecordFrom;

                day.ClearBefor(recordFrom);
            }
        }

        /// <summary>
        /// Removes whole calendar days for User groups with a non-negative limit. The comparison
        /// uses the limit's date, so the day containing the limit survives: a 90 minute limit at
        /// 01:00 keeps the previous day and drops earlier ones. Removal runs in a second pass
        /// because modifying a List while enumerating it throws.
        /// </summary>
        public virtual void HideCalendarRecordsOnPlayer(ref List<DateTimeAndCount> calendarRecords)
        {
            if (calendarRecords != null)
                if (CurrentGroup != null && CurrentGroup.GroupType == GroupType.User)
                {
                    int limitMinutes = UserPermisions.PlaybackMinutesLimit(CurrentGroup);
                    if (limitMinutes >= 0)
                    {
                        DateTime limitTime = DateTime.Now.AddMinutes(-limitMinutes);
                        List<DateTimeAndCount> toRemove = new List<DateTimeAndCount>();
                        foreach (DateTimeAndCount record in calendarRecords)
                        {
                            if (record.Stamp < limitTime.Date)
                                toRemove.Add(record);
                        }
                        foreach (DateTimeAndCount record in toRemove)
                        {
                            calendarRecords.Remove(record);
                        }
                    }
                }
        }

        public virtual string ErrorMessage
        {
            get
            {
                return "";
            }
        }

        private void InternalPlayableStop()
        {
            State = ECameraState.Stop;
        }

        private void InternalPlayablePlay()
        {
            State = ECameraState.Forward;
        }

        /// <summary>
        /// True when the requested direction differs from the direction of the last staged frame.
        /// </summary>
        protected bool IsDirectionChanged
        {
            get
            {
                if (!lastFrameForward && State == ECameraState.Forward)
                    return true;
                if (lastFrameForward && State == ECameraState.Back)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Ignored until a frame has been pushed after the last seek. Otherwise it empties the
        /// buffer and slot, pushes a flush marker at the target, and repositions the reader for the
        /// new direction.
        /// </summary>
        protected virtual void OnDirectionChanged()
        {
            if (isFirstFrame == false)
                return;

            if(DataBuffer != null)
            {
                DataBuffer.ClearData();
                cntFrame = 0;
            }

            isFirstFrame = false;

            SharedItem = null;
            dataBuffer.AddFrameFlushVideo(MinMaxDateTime);

            UpdateReaderPostition();
        }

        protected virtual void UpdateReaderPostition()
        {
            // Turning backward: the last buffered key frame is fetched again through
            // GetNextFullVideo, because HasVirtualFrames is cleared first, and pushed so reverse
            // play starts from that picture.
            if(!lastFrameForward)
            {                
                // we move to history
                
                if(dataBuffer.lastKeyVideoFrame != null)
                {
                    HasVirtualFrames = false;
                    SetNextFullVideo(dataBuffer.lastKeyVideoFrame.DataTimeStamp);

                    if (SharedItem != null)
                        AddFrame(SharedItem);
                }
                    
                SharedItem = null;
                
            }
            else
            {
                // we move to the future

                int find_best_item=5;
                // Turning forward: up to six backward full-frame reads look for one at or before
                // the last buffered key frame, discarding each that is later. If all six pass
                // without a match and something was rendered before, the reader is reinitialized
                // synchronously at that frame's time. A match is kept staged only when the last
                // rendered item was not a full frame.
                IDataItem lastRendered = dataBuffer.LastSharedItem;

                do
                {
                    SetSharedItemPrev();

                    if (SharedItem == null)
                        break;

                    if (dataBuffer.lastKeyVideoFrame != null)
                        if (SharedItem.DataTimeStamp <= dataBuffer.lastKeyVideoFrame.DataTimeStamp)
                            break;

                    SharedItem = null;

                } while (find_best_item-- > 0);


                if(lastRendered != null)
                {
                    if (find_best_item < 0)
                    if (SharedItem == null)
                    {
                        DateTime lastTime = lastRendered.DataTimeStamp;
                        InitializeReader(lastTime, lastTime.Hour, lastTime.Minute, lastTime.Second, true);
                    }

                    if (!lastRendered.IsFullFrame)
                        return;
                }

                SharedItem = null;
            }
        }

        /// <summary>
        /// Loop flag for PlayingWork: ThreadStart sets it and KillTheard clears it.
        /// </summary>
        bool work = false;

        /// <summary>
        /// Body of the playback thread. Every 10 ms it dispatches on State. Each run loop keeps
        /// going until State changes, so this loop mostly re-dispatches on transitions. Exceptions
        /// are swallowed so the thread survives, and the bandwidth budget is emptied before each
        /// dispatch.
        /// </summary>
        protected void PlayingWork()
        {

            while (work)
            {
                Thread.Sleep(10);
                try
                {

                    if (Reader != null)
                    {
                        if (State == ECameraState.Stop)
                        {
                            OnPlaybackStopped();
                        }
                        else
                        {

                            FStatisticBuilder.zero_BandwitdthLimit();
                            if (IsDirectionChanged)
                                OnDirectionChanged();

                            switch (State)
                            {
                                case ECameraState.Forward:
                                    RunPlayForward();
                                    break;

                                case ECameraState.Back:
                                    RunPlayReverse();

                                    break;

                                case ECameraState.Pause:
                                    RunPlayPause();
                                    break;
                                default:
                                    OnPlaybackStopped();
                                    break;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// At speeds up to F1ModeFromSpeed, frames are stepped one by one through
        /// SetNextSharedItem. Above it, a key frame is sought at the target only when the target
        /// has moved since the last seek and the budget allows, and playback ends once the target
        /// passes the recording end. A pass that added nothing to the buffer waits 5 ms.
        /// </summary>
        protected virtual void RunPlayForward()
        {
            endOfRecords = false;

            // Placeholder rate shown until UpdateStats closes its first one-second window.
            cs.VideoFPS = 25;

            DateTime minMaxAddRequest = DateTime.MinValue;

            while (State == ECameraState.Forward)
            {
                OnPlayingForward();
                IDataItem lastFrame = dataBuffer.LastAddFrame;
                if (State == ECameraState.Forward &&
                    Speed <= Root.PlaybackContainer.GetLeastValueOfPlaybackSetupField(PlaybackSetupField.F1ModeFromSpeed))
                {
                    SetNextSharedItem(NeedFullVideoFrame);
                    TryIncrementSharedItemOnForwardX1();
                }
                else
                {
                    DateTime minMax = MinMaxDateTime;

                    if (minMaxAddRequest != minMax && FStatisticBuilder.InLimit)
                    {
                        if (minMax > GetTimeEndRecord())
                            SetEndOfRecords();

                        else if (SharedItem == null)
                        {
                            SetNextFullVideo(minMax);
                            minMaxAddRequest = minMax;
                        }
                    }

                    TryIncrementSharedItemForward(ECameraState.Forward, minMax);
                }

                // this processing throug forward ending
                if (lastFrame == dataBuffer.LastAddFrame)
                    Thread.Sleep(5);
            }
        }

        /// <summary>
        /// Walks backward by full frames. After a seek the last-request stamp becomes the staged
        /// frame's time, so no new seek is issued until the target moves past it. Playback ends
        /// once the target falls before the recording start.
        /// </summary>
        protected virtual void RunPlayReverse()
        {
            try
            {
                endOfRecords = false;

                cs.VideoFPS = 25;

                DateTime minMaxAddRequest = DateTime.MinValue;

                while (State == ECameraState.Back)
                {
                    OnPlayingReverse();
                    DateTime minMax = MinMaxDateTime;

                    if (minMaxAddRequest != minMax && FStatisticBuilder.InLimit)
                    {
                        if (minMax < GetTimeBeginRecord())
                            SetEndOfRecords();
                        else
                        {
                            SetSharedItemPrev(minMax);
                            minMaxAddRequest = minMax;
                            if (SharedItem != null)
                                minMaxAddRequest = SharedItem.DataTimeStamp;
                        }
                    }

                    TryIncrementSharedItemPrev(minMax);

                    try
                    {
                        Thread.Sleep(5);
                    }
                    catch (Exception)
                    {

                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Pause and scrub loop: as the player moves the target, it fetches frames in the current
        /// direction, handles a turnaround through OnDirectionChanged, applies pending resets and
        /// pushes frames near the player's time. It polls every 1 ms while the buffer lags the
        /// target or a frame is staged, otherwise every 100 ms, which also covers end-of-records.
        /// </summary>
        protected virtual void RunPlayPause()
        {
            DateTime lastTime = DateTime.Now;

            bool bRequest = false;

            while (State == ECameraState.Pause)
            {
                if (!endOfRecords)
                {
                    OnPlayingPause();

                    DateTime minMax = MinMaxDateTime;

                    DateTime sharedItemStamp = GetSharedItemStamp();

                    bool forward = IsForwardDirection;

                    bRequest = false;

                    if (forward)
                    {
                        if (LastSharedItemStamp < minMax)
                            bRequest = true;
                    }
                    else
                    {
                        if (LastSharedItemStamp > minMax)
                            bRequest = true;
                    }
                    if (SharedItem != null)
                        bRequest = true;

                    // Without a ready reader it pushes a no-video marker and waits 200 ms instead
                    // of fetching.
                    if (!Reader.IsInitialize)
                    {
                        dataBuffer.AddFrameNoVideo(MinMaxDateTime);
                        Thread.Sleep(200);
                    }
                    else
                    {
                        // needed for fast direction change

                        if (forward)
                        {
                            if (lastFrameForward == false)
                                OnDirectionChanged();
                            SetNextVideoSharedItem();
                            lastFrameForward = true;
                        }
                        else
                        {
                            if (lastFrameForward == true)
                                OnDirectionChanged();
                            SetSharedItemPrev();
                            lastFrameForward = false;
                        }

                        ResetRederIfReqested();

                        TryIncrementSharedItemOnPause(MinMaxDateTime);
                    }


                }

                if (bRequest)
                    Thread.Sleep(1);
                else
                    Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Hook for subclasses; PlayingWork calls it every 10 ms while stopped and for states its
        /// switch does not handle.
        /// </summary>
        virtual protected void OnPlaybackStopped()
        {
        }

        
        /// <summary>
        /// This function will be call once per second when Play can process this camera
        /// </summary>
        protected virtual void OnPlayingForward()
        {
            // RunPlayForward calls this at the start of every loop pass. An uninitialized reader
            // gets a no-video marker, a forced reset and a 200 ms wait. Once something has been
            // staged, the POS engine is asked for text at the target time.
            UpdateStats();
            ResetRederIfReqested();
            if(!Reader.IsInitialize)
            {
                dataBuffer.AddFrameNoVideo(MinMaxDateTime);
                bResetReader = true;
                Thread.Sleep(200);
            }
            if (dataBuffer.LastSharedItem != null)
            {
                try
                {
                    if (Root.PosssEngine != null && BaseCamera != null)
                    {
                        string platePos = Root.PosssEngine.GetPosTextFromDB(MinMaxDateTime, ((IQuasarenObject)BaseCamera).QuasarenId).Line;

                        // After 10 s without a new POS line, a blank line is appended so old text
                        // scrolls away.
                        if (PosBuffer != null)
                            if (posBuffer.Count != 0)
                                if (TimestampPosBuffer < DateTime.Now.AddSeconds(-10))
                                    AddPosLine(new PosListView(" "));

                        if (platePos != null)
                        {
                            // Each text line is added separately, so a multi-line entry scrolls
                            // the overlay by several lines.
                            string[] lines = platePos.Split('\n');
                            if (lines.Length != 0)
                            {
                                foreach (string line in lines)
                                {
                                    if (line != null)
                                        AddPosLine(new PosListView(line, Color.Yellow));
                                }
                            }
                        }
                    }   
                }
                catch (Exception)
                {
                }
            }
        }
        protected virtual void OnPlayingReverse()
        {
            // Same per-pass housekeeping as forward play, without the POS overlay and without
            // forcing a reset.
            UpdateStats();
            ResetRederIfReqested();
            if (!Reader.IsInitialize)
            {
                dataBuffer.AddFrameNoVideo(MinMaxDateTime);
                Thread.Sleep(200);
            }
        }

        protected virtual void OnPlayingPause()
        {
            UpdateStats();
            ResetRederIfReqested();
        }

        /// <summary>
        /// Clears the loop flag and sets Closed so every run loop exits, waits up to 500 ms and
        /// then aborts. Afterwards playThread is null, so ThreadStart returns false and playback
        /// cannot restart on this instance.
        /// </summary>
        private void KillTheard()
        {
            work = false;
            State = ECameraState.Closed;
            if (playThread != null)
            {
                try
                {
                    if (playThread.IsAlive && !playThread.Join(500))
                        playThread.Abort();
                    playThread = null;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// If the thread had already ended, Start throws because a thread cannot be restarted, and
        /// the catch tears it down and reports false.
        /// </summary>
        protected virtual bool ThreadStart()
        {
            if (playThread == null)
                return false;

            try
            {
                work = true;
                if (!playThread.IsAlive)
                    playThread.Start();
            }
            catch
            {
                KillTheard();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Unwraps a virtual camera to its base camera; anything else gives null.
        /// </summary>
        public static ICamera GetCamera(ICamera camera)
        {
            if (camera is IVirtualCamera)
            {
                IVirtualCamera virtualCamera = (IVirtualCamera)camera;
                return virtualCamera.BaseCamera;
            }
            return null;
        }

        /// <summary>
        /// Factory: a server-class channel whose record has a non-empty RootFolder gets an
        /// SVirtualCamera, other channels get an EmptyVirtualCamera, and non-channel cameras give
        /// null.
        /// </summary>
        public static IVirtualCamera GetVirtualCamera(ICamera camera)
        {
            if (camera is CameraChannel)
            {
                CameraChannel channel = (CameraChannel)camera;
                IVirtualCamera virtualCamera = null;
                if (channel is IServerClass)
                {
                    if (camera.Record.RootFolder == "")
                        virtualCamera = new EmptyVirtualCamera(channel);
                    else
                        virtualCamera = new SVirtualCamera((ICamera)channel);
                }
                else
                {
                    virtualCamera = new EmptyVirtualCamera(channel);
                }
                return virtualCamera;
            }
            return null;
        }

        public IQuasarenObject CloneNewParent(IQuasarenObject NewParent)
        {
            throw new Exception("The method : public object CloneNoParent(object NewParent) needs implementation");
        }

        public int QuasarenId
        {
            get
            {
                return quasarenId;
            }
            set
            {
                quasarenId = value;
            }
        }

        /// <summary>
        /// Stops the thread before releasing the reader so the loops are not mid-read; clearing the
        /// slot goes through the setter and records the last item in the buffer.
        /// </summary>
        public virtual void Release()
        {
            KillTheard();
            if (reader != null)
                Reader.Release();
            SharedItem = null;
        }

        public virtual void Initialize()
        {
        }

        /// <summary>
        /// Only acts when the given recorder is this camera's. The Unknown state makes PlayingWork
        /// route to OnPlaybackStopped, since its switch has no case for it.
        /// </summary>
        public void DestroyVirtualCamera(IRecorder irec)
        {
            if (Record == irec)
            {
                reader.Release();
                Description = "Stop";
                State = ECameraState.Unknown;
            }
        }

        public int QuasarenDBId
        {
            get
            {
                return -1;
            }
            set
            {
            }
        }

        /// <summary>
        /// The recorder's dates are filtered through the same permission limit as the calendar.
        /// </summary>
        public virtual List<DateTimeAndCount> GetRecordedDate()
        {
            List<DateTimeAndCount> recordedDates = baseCamera.Record.GetRecordedDate();
            HideCalendarRecordsOnPlayer(ref recordedDates);
            return recordedDates;
        }

        /// <summary>
        /// False when no reader exists.
        /// </summary>
        public bool IsRemotePlayer
        {
            get
            {
                if (reader != null)
                    return reader.IsRemoteReader;
                return false;
            }
        }

        public string CameraName
        {
            get
            {
                if (BaseCamera != null)
                    return BaseCamera.ToString();
                return "";
            }
        }

        public virtual string Info
        {
            get
            {
                return TextState;
            }
        }

        public override string ToString()
        {
            if (BaseCamera != null)
                return BaseCamera.ToString() + "_playback";
            return "Camera playback";
        }

        public bool SetBufforSize(int size)
        {
            return false;
        }

        public bool Visible
        {
            get
            {
                return true;
            }
            set
            {
            }
        }

        /// <summary>
        /// Looks up the recorder's minute summary at the target time and reads the flag for that
        /// second; the three properties below follow the same pattern.
        /// </summary>
        public virtual bool IsMotion
        {
            get
            {
                DateTime time = minMaxDateTime;
                DbMinInfo minInfo = BaseCamera.Record.GetMinInfo(time);
                if (minInfo != null)
                    return minInfo.IsMotion(time.Second);
                return false;
            }
        }

        public bool IsThermalDetected
        {
            get
            {
                DateTime time = minMaxDateTime;
                DbMinInfo minInfo = BaseCamera.Record.GetMinInfo(time);
                if (minInfo != null)
                    return minInfo.IsThermalDetected(time.Second);
                return false;
            }
        }

        public bool IsAnalyticDetected
        {
            get
            {
                DateTime time = minMaxDateTime;
                DbMinInfo minInfo = BaseCamera.Record.GetMinInfo(time);
                if (minInfo != null)
                    return minInfo.IsAnalyticDetected(time.Second);
                return false;
            }
        }

        public virtual bool IsComunicate
        {
            get
            {
                DateTime time = minMaxDateTime;
                DbMinInfo minInfo = BaseCamera.Record.GetMinInfo(time);
                if (minInfo != null)
                    return minInfo.IsComunicate(time.Second);
                return false;
            }
        }

        public bool IsFixed
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// RunPlayReverse compares the target with this to detect the start of the recording, as
        /// RunPlayForward and SetNextSharedItem do with the end.
        /// </summary>
        public virtual DateTime GetTimeBeginRecord()
        {
            return Record.RecordFrom;
        }

        public virtual DateTime GetTimeEndRecord()
        {
            return Record.RecordTo;
        }

        /// <summary>
        /// Scans CurrentDay forward from time for the first recorded second, skipping a missing
        /// hour or minute in one step: a missing hour 10 moves 10:15:30 to 11:00:00. In overwrite
        /// mode only a multirecord hour's overwrite minutes count. Returns MaxValue when time is on
        /// another day or nothing is found before 23:59:59.
        /// </summary>
        public DateTime GetNextRecord(DateTime time)
        {
            Day currentDay = CurrentDay;
            if (currentDay != null && Date.ClipToDay(time) == currentDay.DayStamp)
            {
                DateTime current = time;
                DateTime dayEnd = Date.ClipToDay(time).AddDays(1).AddSeconds(-1);
                do
                {
                    Hour hour = currentDay.Hours[current.Hour];
                    if (hour != null)
                    {
                        Min minute = hour.minuts[current.Minute];
                        if (OverwriteMode)
                        {
                            minute = null;
                            if (hour.HasMultirecords)
                                if (hour.MinutesOverwrite[current.Minute] != null)
                                    minute = hour.MinutesOverwrite[current.Minute];
                        }

                        if (minute != null && minute.Seconds != null)
                        {
                            if (minute.Seconds[current.Second].Writed)
                                return new DateTime(time.Year, time.Month, time.Day, current.Hour, current.Minute, current.Second);
                            current = current.AddSeconds(1);
                        }
                        else
                            current = Date.ClipToMinute(current).AddMinutes(1);
                    }
                    else
                        current = Date.ClipToHour(current).AddHours(1);
                } while (current < dayEnd);
            }
            return DateTime.MaxValue;
        }

        /// <summary>
        /// Mirror of GetNextRecord going backward. A missing minute jumps to the last second of the
        /// previous one, so 10:15:30 becomes 10:14:59. Returns MinValue when time is on another day
        /// or the scan reaches midnight.
        /// </summary>
        public DateTime GetPrevRecord(DateTime time)
        {
            Day currentDay = CurrentDay;
            if (currentDay != null && Date.ClipToDay(time) == currentDay.DayStamp)
            {
                DateTime current = time;
                DateTime dayStart = Date.ClipToDay(time);
                do
                {
                    Hour hour = currentDay.Hours[current.Hour];
                    if (hour != null)
                    {
                        Min minute = hour.minuts[current.Minute];
                        if (OverwriteMode)
                        {
                            minute = null;
                            if (hour.HasMultirecords)
                                if (hour.MinutesOverwrite[current.Minute] != null)
                                    minute = hour.MinutesOverwrite[current.Minute];
                        }

                        if (minute != null && minute.Seconds != null)
                        {
                            if (minute.Seconds[current.Second].Writed)
                                return new DateTime(time.Year, time.Month, time.Day, current.Hour, current.Minute, current.Second);
                            current = current.AddSeconds(-1);
                        }
                        else
                            current = Date.ClipToMinute(current).AddSeconds(-1);
                    }
                    else
                        current = Date.ClipToHour(current).AddSeconds(-1);
                } while (current > dayStart);
            }
            return DateTime.MinValue;
        }

        /// <summary>
        /// Consults only the regular minute table, whatever OverwriteMode is, and indexes
        /// CurrentDay by time's hour, minute and second alone.
        /// </summary>
        public bool IsRecord(DateTime time)
        {
            Day currentDay = CurrentDay;
            if (currentDay != null)
                if (currentDay.Hours[time.Hour] != null)
                    if (currentDay.Hours[time.Hour].minuts[time.Minute] != null)
                        return currentDay.Hours[time.Hour].minuts[time.Minute].Seconds[time.Second].Writed;
            return false;
        }

        /// <summary>
        /// Release exceptions are swallowed so disposing never throws.
        /// </summary>
        public virtual void Dispose()
        {
            try
            {
                Release();
            }
            catch
            {
            }
        }

        public ICamera StreamMain
        {
            get
            {
                return streamMain;
            }
            set
            {
                streamMain = value;
            }
        }

        public ICamera StreamDivision
        {
            get
            {
                return streamDivision;
            }
            set
            {
                streamDivision = value;
            }
        }

        public virtual CameraStreamMode CameraStreamMode
        {
            get
            {
                return CameraStreamMode.Main;
            }
            set
            {
            }
        }

        public bool IsDivisionStream
        {
            get
            {
                return BaseCamera.IsDivisionStream;
            }
        }

        public bool HasDivisionStream
        {
            get
            {
                return BaseCamera.HasDivisionStream;
            }
        }

        /// <summary>
        /// The flag is also pushed to the reader, so frame reading and the day-map searches use the
        /// same table.
        /// </summary>
        public bool OverwriteMode
        {
            get
            {
                return overwriteMode;
            }
            set
            {
                overwriteMode = value;
                if (Reader != null)
                    Reader.OverwriteReading = value;
            }
        }

        public bool IsAlarm
        {
            get
            {
                return false;
            }
        }

        public DateTime TimestampPosBuffer
        {
            get
            {
                return posStamp;
            }
        }

        public void UpdatePosBuffer()
        {
            posStamp = DateTime.Now;
        }

        /// <summary>
        /// Recreates the list if it is missing. The lock is released as soon as the reference is
        /// returned, so callers that modify the list take their own lock on it, as AddPosLine does.
        /// </summary>
        public List<PosListView> PosBuffer
        {
            get
            {
                if (posBuffer == null)
                {
                    posBuffer = new List<PosListView>();
                }
                lock (posBuffer)
                {
                    return posBuffer;
                }
            }
        }

        /// <summary>
        /// Only admins and users with the Pos right get lines; for anyone else the buffer is
        /// cleared. The list is capped at the engine's line count L: at exactly L the oldest line
        /// is dropped before appending, and above L the list is cleared first. With L = 4, a 4-line
        /// list stays at 4 and a 6-line list becomes 1.
        /// </summary>
        public void AddPosLine(PosListView newLine)
        {
            if (Root.BaseQuasarenRoot.UserManager != null)
                if (Root.BaseQuasarenRoot.UserManager.CurrentGroup != null)
                {
                    Group currentGroup = Root.BaseQuasarenRoot.UserManager.CurrentGroup;
                    if (currentGroup.GroupType == GroupType.Admin || currentGroup.GroupType == GroupType.User && currentGroup.Pos)
                    {
                        if (newLine != null)
                        {
                            lock (PosBuffer)
                            {
                                int lineCount = Root.PosssEngine.GetLineCount();
                                if (posBuffer.Count - (lineCount - 1) > 1)
                                    posBuffer.Clear();
                                if (posBuffer.Count > lineCount - 1)
                                {
                                    posBuffer.RemoveAt(0);
                                    posBuffer.Add(newLine);
                                }
                                else
                                    posBuffer.Add(newLine);
                                UpdatePosBuffer();
                            }
                        }
                    }
                    else
                    {
                        PosBuffer.Clear();
                    }
                }
        }

        /// <summary>
        /// Pushes 50 blank lines; once the list is full each push drops the oldest, so all earlier
        /// text is gone when the engine's line count is 50 or less.
        /// </summary>
        public void ResetPosOSD()
        {
            for (int i = 0; i < baseDelay; i++)
                AddPosLine(new PosListView(" "));
        }

        public string OpenInit(ICmd cmd)
        {
            // Opening drops any staged frame so the next fetch starts fresh.
            SharedItem = null;

            return "";
        }

        public string CloseInit(ICmd cmd)
        {
            return "";
        }

        /// <summary>
        /// Executes in WatchThread context, used for objects initialization (like Render3d).
        /// </summary>
        /// <param name="o"></param>
        /// <param name="sender">Should be set to "this"</param>
        /// <param name="client"></param>
        /// <returns></returns>
        public virtual ReturnCode SendO(object o, ref object sender, ref IClient client)
        {
            // The base class does no watch-thread setup and reports DeviceBusy; subclasses
            // override it.
            return ReturnCode.DeviceBusy;
        }


        /// <summary>
        /// Executes in WatchThread context, used for object cleanup (like Render3d).
        /// </summary>
        /// <param name="o"></param>
        /// <param name="client"></param>
        /// <returns></returns>
        public virtual ReturnCode ReceiveO(object o, ref IClient client)
        {
            // Likewise no cleanup in the base class.
            return ReturnCode.DeviceBusy;
        }


        [Serializable]
        public class Message
        {
            public Command cmd;
            public object index;
            public object value;
        }

        [Serializable]
        public enum Command
        {
            CreateNewVC,
            FillDay
        }

        [Obsolete]
        protected enum RunState
        {
            Play,
            Back,
            No
        }

        string txtState = null;

        /// <summary>
        /// To currently display state information to user.
        /// </summary>
        public virtual string TextState
        {
            // Info returns this text; subclasses may override either property.
            get
            {
                return txtState;
            }
            set
            {
                txtState = value;
            }
        }

        public bool AllowControl
        {
            set
            {

            }
            get
            {
                return false;

            }
        }

        public virtual bool IsDisposedQuasarenObject
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        /// <summary>
        /// Founds Quasaren Object in current child hierarchy by quasarenId.
        /// </summary>
        /// <param name="_quasarenId"></param>
        /// <returns></returns>
        public IQuasarenObject GetQuasarenObject(int _quasarenId)
        {
            // A virtual camera has no children, so only its own id matches.
            if (quasarenId == _quasarenId)
                return this;

            return null;
        }

        #region Fisheye Configuration section
        /// <summary>
        /// Gets or sets fisheye configuration (mask setuping) enabled flag
        /// </summary>
        bool fisheyeConfigEnabled = false;
        public bool IsFisheyeConfigurationEnabled
        {
            get
            {
                return fisheyeConfigEnabled;
            }
            set
            {
                fisheyeConfigEnabled = value;
            }
        }

        bool bIsFisheye = false;
        /// <summary>
        /// Set from each pushed video frame's header; EnabledPtz reports it, so the PTZ controls
        /// are enabled only for fisheye recordings.
        /// </summary>
        public bool IsFisheye
        {
            get
            {
                return bIsFisheye;
            }
            set
            {
                bIsFisheye = value;
            }
        }
        #endregion


        /// <summary>
        /// Enable/disable all control buttons
        /// </summary>
        public bool EnabledPtz
        {
            get
            {
                return IsFisheye;
            }
            set
            {

            }
        }
        
        /// <summary>
        /// Executes special PTZ function
        /// </summary>
        public bool PTZFunction(PTZcameraFunction function, int num, Common.Base.Accounts.User user = null)
        {
            // On a playback channel this performs no camera action and returns true in both
            // branches.
            if (!CameraChannel.IsPtzControlAllowed(user, this))
                return true;

            return true;
        }

        FisheyeParameters fisheyeParams;
        public FisheyeParameters Params
        {
            get { return fisheyeParams; }
            set { fisheyeParams = value; }
        }


        [NonSerialized]
        IVideoParams videoControl;
        [XmlIgnore]
        public IVideoParams VideoControl
        {
            get { return videoControl; }
            set { videoControl = value; }
        }

        /// <summary>
        /// Executes PTZ_Joystick
        /// </summary>
        /// <param name="x">X movement: Between -64...64 but for Analog it can be more (e.g. -80...80 etc)</param>
        /// <param name="y">Y movement: The same as for X</param>
        /// <param name="z">Z movement: The same as for X</param>
        /// <param name="a"></param>
        public virtual bool PTZSpeed(int x, int y, int z, int a, bool turbo, Common.Base.Accounts.User user = null)
        {
            // Scales joystick input by 64 and sends it to the fisheye view: x = 32 becomes 0.5,
            // and analog inputs beyond ±64 give magnitudes above 1. Returns true even when the
            // permission check fails or no view is attached.
            if (!CameraChannel.IsPtzControlAllowed(user, this))
                return true;

            IVideoParams vc = VideoControl;
            if (vc != null)
            {
                double _x = ((double)x / 64);
                double _y = ((double)y / 64);
                double _z = ((double)z / 64);
                vc.FisheyeMoveJoy(_x, _y, _z);
            }
            return true;
        }

        /// <summary>
        /// Stops PTZ_Joystick
        /// </summary>
        public virtual bool PTZStop(Common.Base.Accounts.User user = null)
        {
            // A zero vector halts fisheye movement in the attached view.
            if (!CameraChannel.IsPtzControlAllowed(user, this))
                return true;

            IVideoParams vc = VideoControl;
            if (vc != null)
            {
                vc.FisheyeMoveJoy(0, 0, 0);
            }

            return true;
        }


        /// <summary>
        /// Returns list of Rectangles, which defines parts of camera frame that is masked in player.
        /// </summary>
        public List<RectangleF> MaskRectangles { 
            // Delegated to the base camera; the setter discards its value.
            get
            {
                return BaseCamera.MaskRectangles;
            }
            set
            {

            }
        }

        /// <summary>
        /// Notification and alarm algorithms sets here margins of detected from camera images
        /// </summary>
        /// <returns></returns>
        public MotionZone[] MotionZones { get { return null; } }


        /// <summary>
        /// Notification and alarm algorithms sets here margins of detected tripware events.
        /// </summary>
        /// <returns></returns>
        public Analytics[] Analytics { get { return null; } }

        public ThermalAnalytics[] Thermal { get { return null; } }

        /// <summary>
        /// Changes asppect ratio
        /// </summary>
        public AspectRatio VideoAspectRatio {
            // Reads and writes go straight through to the base camera.
            get
            {
                return BaseCamera.VideoAspectRatio;
            }
            set
            {
                BaseCamera.VideoAspectRatio = value;
            }
        }

        /// <summary>
        /// The base class always reports a full buffer; subclasses override it.
        /// </summary>
        public virtual int GetBufferFill()
        {
            return 100;
        }


        /// <summary>
        /// Reports whether the reader is initialized; throws if there is no reader.
        /// </summary>
        public virtual bool IsDownloading
        {
            get
            {
                if (!Reader.IsInitialize)
                    return false;
                return true;
            }
        }

        bool readyForPlaying = true;
        /// <summary>
        /// The getter returns true regardless of the value the setter stores.
        /// </summary>
        public virtual bool IsReady
        {
            get
            {
                return true;
            }
            set
            {
                readyForPlaying = value;
            }
        }
        /// <summary>
        /// Explicit interface members that expose the public arrays and discard assignments.
        /// </summary>
        Analytics[] ICamera.Analytics
        {
            get
            {
                return Analytics;
            }
            set
            {
            }
        }

        ThermalAnalytics[] ICamera.Thermal
        {
            get
            {
                return Thermal;
            }
            set
            {
            }
        }

        public virtual bool DoesPreviewRecordingExists()
        {
            return false;
        }


        public void ActivateAlarm()
        {

        }

        /// <summary>
        /// A playback channel is its own playback channel; the base class offers no export channel.
        /// </summary>
        public IVirtualCamera CreatePlaybackChannel()
        {
            return this;
        }
        public virtual IVirtualCamera CreateExportChannel()
        {
            return null;
        }

        public void SetDefaultFisheyeParams()
        {
        }

        /// <summary>
        /// No resolution is known to the base class, so Size.Empty is returned.
        /// </summary>
        public Size VideoResolution
        {
            get
            {
                return Size.Empty;
            }
        }
    }
}
