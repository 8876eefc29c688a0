/*
 * Drives one camera stream: a worker thread started by StartThread runs Work, which on every pass
 * lets the subclass's FillBuffer add frames to DataBuffer and then reads the next frame at the
 * stored read position. Each frame read updates per-second statistics, and event frames are handed
 * to OnDataEventFrameDetected. When recording is allowed, frames go to the recorder, checked
 * against the schedule and backed by a pre-alarm buffer; when RTSP is on, they are also fed into
 * per-stream-type RTP tracks. PlayLive and StopLive move the State machine, and the State setter
 * keeps the previous value, so the nested Input_* classes can report edges by comparing State,
 * LastState and timestamps in Stats. A division stream passes its name, schedule, recording mode
 * and RTSP flags to StreamMain. A static table shared by all channels keeps each RTSP path bound
 * to one owner.
 */
using Seldelor.Utilities.Date;
using Newtonsoft.Json;
using Quasaren.Common;
using Quasaren.Common.Base;
using Quasaren.Common.Base.Accounts;
using Quasaren.Common.Base.DataStream;
using Quasaren.Common.Base.DIO;
using Quasaren.Common.Base.Events.Device;
using Quasaren.Common.Base.InputOutput;
using Quasaren.Common.Base.Motion;
using Quasaren.Common.Base.Schedule;
using Quasaren.Common.Enums;
using Quasaren.Common.Enums.Devices;
using Quasaren.Common.Enums.InputOutput;
using Quasaren.Common.Enums.LogSystem;
using Quasaren.Common.Enums.PTZ;
using Quasaren.Common.Interfaces;
using Quasaren.Common.Interfaces.Devices;
using Quasaren.Common.Interfaces.Devices.IP;
using Quasaren.Common.Interfaces.InputOutput;
using Quasaren.Common.Interfaces.InputOutput.Common;
using Quasaren.Common.Interfaces.InputOutput.Recorder;
using Quasaren.Common.Interfaces.NBuffer;
using Quasaren.Common.Interfaces.PTZ;
using Quasaren.Common.Interfaces.Users;
using Quasaren.Common.Net;
using Quasaren.Common.Static;
using Quasaren.Common.VssCommon.VideoEvents;
using Quasaren.Devices.Camera.ImageCache;
using Quasaren.FileSystem.Recorder;
using Quasaren.Net.NvRTP.Common;
using Quasaren.Net.NvRTP.Rtp;
using Quasaren.Net.NvRTP.Sdp;
using Quasaren.Net.RtspServer;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Security;
using System.Threading;
using System.Xml.Serialization;

namespace Quasaren.Devices
{
    /// <summary>
    /// Fields marked NonSerialized come back null or default after deserialization, which is why
    /// several getters (SyncRun, RtpTracks, PosBufferObject, DynamicFPS) create their object on
    /// first use instead of relying on the field initializer.
    /// </summary>
    [Serializable]
    public abstract class CameraChannel : QuasarenObject, Quasaren.Common.Interfaces.InputOutput.IInputElementList, ICamera, IPos, IRtpMediaSource, IPictureSource, IRecorderInfo, IStatusReport
    {
        #region Veriables

        /// <summary>
        /// Input element objects are created once by InitInputsCollection and then reused on every
        /// rebuild, so the edge-detection state each one keeps between polls survives a rebuild of
        /// the key list.
        /// </summary>
        private Input_MotionDetection input_MotionDetection;
        private Input_ComunicateDetection input_ComunicateDetection;
        private Input_ExtendedMotionDetection input_ExtendedMotionDetection;
        private Input_ExtendedAnalytics input_ExtendedAnalytics;
        private Input_CounterMotionDetection input_CounterMotionDetection;
        private Input_StreamLost input_StreamLost;
        private Input_StreamRecovered input_StreamRecovered;
        private Input_ThermalExtras input_Termal;
        private Input_ThermalWithAreasExtras input_TermalWithAreas;

        private static DateTime TimeStampUpdatePtz = DateTime.MinValue;
        /// <summary>
        /// Process-wide map from RTSP path to the QuasarenId of the channel that owns it. Every
        /// read and write takes a lock on the dictionary itself, which keeps paths unique across
        /// all channels in the process.
        /// </summary>
        private static Dictionary<string, int> REGISTERED_RTSP_PATHS = new Dictionary<string, int>();

        /// <summary>
        /// These texts are public static and not readonly because the static constructor passes
        /// this type to the translator, which can overwrite them with localized values before first
        /// use.
        /// </summary>
        public static string text_CameraDefaultName = "Camera";
        public static string text_LogRecordPanicOn = "Panic record on";
        public static string text_LogRecordScheduleOn = "Schedule record on";
        public static string text_LogRecordOff = "Recording off";
        public static string text_LogMotionDetected = "Motion detected";
        public static string text_LogComunicateDetected = "Comunicate detected";
        public static string text_ScheduleRecordOn = "Recording from schedule on";
        public static string text_ScheduleRecordOff = "Recording from schedule off";
        public static string text_playCamera = "Play camera";
        public static string text_cameraChannelClosing = "CameraChannel: Closing... ";
        public static string text_closingDescription = "Description: ";
        public static string text_closingRecorderPath = "Recoredr path : ";
        public static string text_cameraChannelClosed = "CameraChannel: Closed.";
        public static string text_InitCamera = "Initialize camera {0}: {1} ";
        public static string text_RecorderPath = "Recoredr path : ";
        public static string text_Description = "Description: ";
        public static string text_StateGoToLive = "Initializing...";
        public static string text_StateLiveLost = "Stream lost";
        public static string text_StreamDefaultName = "Stream";

        /// <summary>
        /// Runs once, before the type is first used, so every text_ field below already holds its
        /// translated value whenever an instance reads it.
        /// </summary>
        static CameraChannel()
        {
            Quasaren.Globalizator.Globalizator.TranslateStaticStrings(typeof(CameraChannel), "");
        }

        //buffer
        public const int MIN_BUFFER_SIZE = 50;
        /// <summary>
        /// SetBufforSize clamps every requested size into this range together with MIN_BUFFER_SIZE;
        /// for example a request of 20 becomes 50 and a request of 800 becomes 500.
        /// </summary>
        public const int MAX_BUFFER_SIZE = 500;
        /// <summary>
        /// Guards starting and stopping the worker thread. It is read through SyncRun, which
        /// creates it when it is null, for example after deserialization.
        /// </summary>
        [NonSerialized]
        protected object syncRun;
        /// <summary>
        /// Maps input number to input element. The numbers are fixed: 0 recorder, 1 motion, 2
        /// stream lost, 3 communicate, 4 analytics (only when any analytics exist), 5 stream
        /// recovered, 6 thermal, 7 thermal with areas. Subclasses add more through
        /// AddElementsToKeyList.
        /// </summary>
        [NonSerialized]
        protected Dictionary<int, IInputBaseElement> keyList = null;
        /// <summary>
        /// Loop condition of Work. StartThread and Work set it true. StopThread clears it, and so
        /// does the loop itself when State falls to Unknown or LiveLost. PlayLive reads it after
        /// DoPlayLive to see whether the worker is still alive.
        /// </summary>
        [NonSerialized]
        protected bool isRunning = false;

        /// <summary>
        /// stores the default name
        /// </summary>
        private string defaultName = "";

        #region Variables (Serialized)

        /// <summary>
        /// Holds most of the persisted settings together with runtime state such as
        /// State/LastState, the data buffer, the RTP tracks and the worker thread. GetImage and
        /// GetImageBytes lock on this object rather than on LockObject.
        /// </summary>
        protected VariablesCameraChannel varCameraChannel = new VariablesCameraChannel();

        #endregion Variables (Serialized)

        #region Variables (non Serialized)

        /// <summary>
        /// Only the schedule's identifier is stored; the Schedule getter resolves it against
        /// Root.RecorderSchedules the first time it is read.
        /// </summary>
        private Guid scheduleGUID;
        [NonSerialized]
        private Schedule schedule;
        /// For thread sychronizing
        [NonSerialized]
        protected object pulseDataReady = new object();
        /// <summary>
        /// Becomes true once an H.265 VPS frame has been accepted as track configuration.
        /// InitializeRtpStreams clears it, so the next VPS configures the new track.
        /// </summary>
        [NonSerialized]
        protected bool isRtspH265Initialized = false;

        #endregion Variables (non Serialized)

        #region Variables - packet

        /// <summary>
        /// Last time where motion was detected
        /// </summary>
        private DateTime detectionLast = new DateTime();

        /// <summary>
        /// Flaga, czy bylo cos utracone
        /// </summary>
        [NonSerialized]
        [Obsolete]
        private bool StreamWaslost = false;

        #endregion Variables - packet

        /// <summary>
        /// Part of the external actions for this video stream
        /// </summary>
        [NonSerialized]
        private System.Action actionStreamLost;

        #region Variables - motion detection

        /// <summary>
        /// Created fresh at the start of each Work run from RecorderSettings and updated with every
        /// frame considered for recording. RecBuffer copies its RecordTo into tmpScheduleInfo.
        /// </summary>
        [NonSerialized]
        private ScheduleRun schInfo;
        /// <summary>
        /// tymczasowe dane o harmonogramie, potrzebne do zapisu w buforze
        /// aby po kilku wejsciach w bufor nie tworzyc nowych an kazdym wejsciu
        /// </summary>
        [NonSerialized]
        private ScheduleRun tmpScheduleInfo;

        #endregion Variables - motion detection

        #endregion Veriables

        #region Events

        /// <summary>
        /// Raised once per worker loop pass through OnLoopThread, on the worker thread. Work
        /// swallows any exception a handler throws, so a failing subscriber cannot stop the loop.
        /// </summary>
        [field: NonSerialized]
        public virtual event CameraEventHandler LoopThread;

        #endregion Events

        #region Properties

        /// <summary>
        /// Precedence: a disabled device gives false, then Disabled stream mode gives false, then
        /// Live gives true, then a division stream mirrors its main stream, and only then is the
        /// base flag used. For example, a Live channel whose base flag is false still reports true.
        /// </summary>
        public override bool Enabled
        {
            get
            {
                if (this.Device != null && !((IQuasarenObject)this.Device).Enabled)
                    return false;
                else if (CameraStreamMode == CameraStreamMode.Disabled)
                    return false;
                else if (State == ECameraState.Live)
                    return true;
                else if (IsDivisionStream)
                    return ((IQuasarenObject)StreamMain).Enabled;
                else
                    return base.Enabled;
            }
            // Only the base flag is written; the getter can still report something else, because
            // the rules above are checked before the base flag.
            set
            {
                base.Enabled = value;
            }
        }

        /// <summary>
        /// A division stream has no name of its own: it shows its main stream's name followed by a
        /// dot, for example "Gate" becomes "Gate.".
        /// </summary>
        public override string Name
        {
            get
            {
                if (IsDivisionStream)
                    return string.Format("{0}{1}", ((IQuasarenObject)StreamMain).Name, ".");
                else
                    return base.Name;
            }
            // Setting a name on a division stream is ignored. The first name set while the base
            // name is blank is also kept as defaultName. On devices that are not IDradeRa, a
            // changed name goes through Root.GetUniqueCameraName so that it does not collide with
            // another camera's name.
            set
            {
                if (IsDivisionStream)
                    return;
                if (string.IsNullOrWhiteSpace(base.Name))
                    defaultName = value;
                if (this.Device != null)
                    if (!(this.Device is IDradeRa) && value != base.Name)
                        value = Root.GetUniqueCameraName(value, this);
                base.Name = value;
            }
        }

        #region Properties - PTZ

        /// <summary>
        /// PTZ settings live in varCameraChannel; PTZsendCommand casts the protocol and function
        /// values to bytes before passing them to the packet maker.
        /// </summary>
        public PTZprotocolType PtzProtocol
        {
            get { return varCameraChannel.ptzProtocol; }
            set { varCameraChannel.ptzProtocol = value; }
        }

        public byte PtzId
        {
            get { return varCameraChannel.ptzId; }
            set { varCameraChannel.ptzId = value; }
        }

        public virtual byte PtzKeyboardSpeed
        {
            get { return varCameraChannel.ptzKeyboardSpeed; }
            set { varCameraChannel.ptzKeyboardSpeed = value; }
        }

        #endregion Properties - PTZ

        /// <summary>
        /// When the stored value is null, for example after deserialization or after null was
        /// assigned, a default instance with dynamic FPS off is created and stored, so callers in
        /// Work never get null.
        /// </summary>
        public virtual DynamicFPSParams DynamicFPS
        {
            get
            {
                if (varCameraChannel.dynamicFPS == null)
                    varCameraChannel.dynamicFPS = new DynamicFPSParams();
                return varCameraChannel.dynamicFPS;
            }
            set
            {
                varCameraChannel.dynamicFPS = value;
            }
        }

        public Guid ScheduleGUID
        {
            get
            {
                return scheduleGUID;
            }
            set
            {
                scheduleGUID = value;
            }
        }

        /// <summary>
        /// watek
        /// </summary>
        protected Thread WorkerThread
        {
            // Stored in varCameraChannel.thrWork, which is NonSerialized. StartThread and
            // StopThread replace or clear it while holding SyncRun.
            get { return varCameraChannel.thrWork; }
            set { varCameraChannel.thrWork = value; }
        }

        /// <summary>
        /// Schedule
        /// </summary>
        [XmlIgnore]
        public Schedule Schedule
        {
            // Resolution order: a division stream returns its main stream's schedule; a cached
            // schedule is returned as is. Otherwise a stored GUID is looked up by identifier (a
            // failed lookup leaves the cache null, so the next read tries again). An embedded
            // schedule is matched by content against the global list or else added to it. With
            // neither, the first global schedule is used, or a new empty one if the list is empty.
            get
            {
                if (IsDivisionStream)
                    return StreamMain.Schedule;

                if (schedule == null)
                {
                    if (!ScheduleGUID.Equals(Guid.Empty))
                    {
                        this.Schedule = Root.RecorderSchedules.FindByGUID(ScheduleGUID);
                    }
                    else
                    {
                        if (varCameraChannel.schedule != null)
                        {
                            Schedule s = Root.RecorderSchedules.FindByContent(varCameraChannel.schedule);
                            if (s != null)
                            {
                                this.Schedule = s;
                            }
                            else
                            {
                                // The embedded schedule is moved into the global list under the
                                // default schedule name; nulling varCameraChannel.schedule
                                // afterwards makes sure it is added only once.
                                varCameraChannel.schedule.Name = Quasaren.Common.Static.StaticTexts.text_schedule;
                                Root.RecorderSchedules.Add(varCameraChannel.schedule);
                                this.Schedule = varCameraChannel.schedule;
                                varCameraChannel.schedule = null;
                            }
                        }
                        else
                        {
                            // A new Schedule created here is not added to Root.RecorderSchedules;
                            // it stays private to this channel until a schedule is assigned.
                            if (Root.RecorderSchedules.Count > 0)
                                this.Schedule = Root.RecorderSchedules[0];
                            else
                                this.Schedule = new Schedule();
                        }
                    }
                }
                return schedule;
            }
            // Assigning through this setter keeps scheduleGUID in step with the cached object;
            // assigning null resets the GUID to Guid.Empty, so the next read runs the fallback
            // resolution again.
            set
            {
                schedule = value;
                if (value != null)
                    ScheduleGUID = value.Identifier;
                else
                    ScheduleGUID = Guid.Empty;
            }
        }

        [XmlIgnore]
        public bool DebugMode
        {
            get
            {
                return varCameraChannel.debugMode;
            }
            set
            {
                varCameraChannel.debugMode = value;
            }
        }

        #region Properties - MPEG4

        /// <summary>
        /// Collects the parsed MPEG-4 VOL configuration across frames until it reports IsCompleted.
        /// It is reset to null by InitializeRtpStreams and at the start of Work.
        /// </summary>
        protected Mpeg4ConfigRtsp Mpeg4ConfigData
        {
            get { return varCameraChannel.mpeg4Config; }
            set { varCameraChannel.mpeg4Config = value; }
        }

        #endregion Properties - MPEG4

        #region Properties - h264

        /// <summary>
        /// True once an H.264 SPS frame has been accepted by the video track; later SPS frames are
        /// not applied again until InitializeRtpStreams resets the flag.
        /// </summary>
        protected bool IsInitRtspForH264
        {
            get { return varCameraChannel.bInitRtspForH264; }
            set { varCameraChannel.bInitRtspForH264 = value; }
        }

        #endregion Properties - h264

        /// <summary>
        /// Returns the channel itself, so lock(LockObject) in PlayLive and SetBufforSize and
        /// Monitor.TryEnter(this) in StopLive all contend for the same monitor.
        /// </summary>
        public override object LockObject
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        /// Last received full video frame
        /// </summary>
        protected virtual IDataItem LastVideoKeyFrame
        {
            get { return varCameraChannel.lastRecivingFullFrameDataItem; }
            // Non-key frames are ignored but null is accepted, so assigning every frame in turn
            // leaves the last key frame in place while null still clears it. GetImage,
            // GetImageBytes and the RTSP branch of Work all read this value.
            set
            {
                if (value != null && !value.IsFullFrame)
                    return;
                varCameraChannel.lastRecivingFullFrameDataItem = value;
            }
        }

        #endregion Properties

        #region Input elements

        /// <summary>
        /// Access to record entry interface
        /// </summary>
        public IInput_DirectoryNotExist DirectoryNotExist
        {
            // Null when the recorder is null or does not implement this interface.
            get
            {
                IInput_DirectoryNotExist ext = this.@record as IInput_DirectoryNotExist;
                return ext;
            }
        }

        /// <summary>
        /// Access to record entry interface
        /// </summary>
        public IInput_DirectoryChangeSize DirectoryChangeSize
        {
            get
            {
                IInput_DirectoryChangeSize ext = this.@record as IInput_DirectoryChangeSize;
                return ext;
            }
        }

        /// <summary>
        /// Called last by InitInputsCollection. Subclasses add their own inputs here under keys
        /// above 7; Dictionary.Add throws if a key is already used.
        /// </summary>
        protected virtual void AddElementsToKeyList()
        {
        }

        /// <summary>
        /// Always builds a new dictionary but keeps the element objects it already has. Slot 1
        /// takes the zone-based motion list when MotionZones is non-empty, and the single motion
        /// input otherwise.
        /// </summary>
        private void InitInputsCollection()
        {
            keyList = new Dictionary<int, IInputBaseElement>();

            if (input_MotionDetection == null)
                input_MotionDetection = new Input_MotionDetection(this);
            if (input_ExtendedMotionDetection == null)
                input_ExtendedMotionDetection = new Input_ExtendedMotionDetection(this);
            if (input_ExtendedAnalytics == null)
                input_ExtendedAnalytics = new Input_ExtendedAnalytics(this);
            if (input_Termal == null)
                input_Termal = new Input_ThermalExtras(this);
            if (input_TermalWithAreas == null)
                input_TermalWithAreas = new Input_ThermalWithAreasExtras(this);
            if (input_CounterMotionDetection == null)
                input_CounterMotionDetection = new Input_CounterMotionDetection(this);
            if (input_StreamLost == null)
                input_StreamLost = new Input_StreamLost(this);
            if (input_StreamRecovered == null)
                input_StreamRecovered = new Input_StreamRecovered(this);

            // The recorder is stored under key 0 through an interface cast; a null recorder is
            // stored as null.
            keyList.Add(0, (IInputBaseElement)@record);

            if (MotionZones != null && MotionZones.Length != 0)
                keyList.Add(1, input_ExtendedMotionDetection);
            else
                keyList.Add(1, input_MotionDetection);

            keyList.Add(2, input_StreamLost);
            keyList.Add(5, input_StreamRecovered);

            if (input_ComunicateDetection == null)
                input_ComunicateDetection = new Input_ComunicateDetection(this);
            keyList.Add(3, input_ComunicateDetection);

            // Key 4 is only present when analytics exist, so the keys are not always contiguous
            // and callers must not index them as 0..Count-1.
            if (Analytics != null && Analytics.Length != 0)
                keyList.Add(4, input_ExtendedAnalytics);

            keyList.Add(6, input_Termal);
            keyList.Add(7, input_TermalWithAreas);

            AddElementsToKeyList();
        }

        /// <summary>
        /// Built on first call only. Later changes to MotionZones or Analytics show up only after
        /// InitInputs rebuilds the map, which OpenInit does.
        /// </summary>
        public Dictionary<int, IInputBaseElement> GetInputsCollection()
        {
            if (keyList == null)
                InitInputsCollection();
            return keyList;
        }

        public string NameElement
        {
            get { return Quasaren.Common.Static.StaticTexts.text_inputsList; }
        }

        public string DescriptionElement
        {
            get { return Quasaren.Common.Static.StaticTexts.text_inputsList; }
        }

        /// <summary>
        /// Edge detector for the loss of a live stream. IsOn returns HighImpuls on the single poll
        /// where the lost condition first appears and LowImpuls on every other poll, so the caller
        /// must poll to see the pulse.
        /// </summary>
        [Serializable]
        protected class Input_StreamLost : IInput_StreamLost
        {
            private CameraChannel camera;

            public Input_StreamLost(CameraChannel _camera)
            {
                camera = _camera;
            }

            [NonSerialized]
            private bool isDisconnect = false;
            /// <summary>
            /// The lost condition holds for Live to LiveLost and for LiveLost to Unknown. Trace:
            /// State is LiveLost with LastState Live, so c is true while isDisconnect is false; the
            /// flag is set, lastOnStamp is taken and HighImpuls is returned. The next poll returns
            /// LowImpuls. Once the state moves on, for example to GoLive, c becomes false and the
            /// detector re-arms without a pulse.
            /// </summary>
            public InputOutputState IsOn
            {
                get
                {
                    InputOutputState ret = InputOutputState.LowImpuls;
                    bool c = false;
                    if (this.camera.State == ECameraState.LiveLost && this.camera.LastState == ECameraState.Live)
                        c = true;
                    if (this.camera.State == ECameraState.Unknown && this.camera.LastState == ECameraState.LiveLost)
                        c = true;
                    if (c != isDisconnect)
                    {
                        isDisconnect = c;
                        if (isDisconnect)
                        {
                            lastOnStamp = DateTime.Now;
                            ret = InputOutputState.HighImpuls;
                        }
                    }
                    return ret;
                }
            }

            /// <summary>
            /// Variable storage
            /// </summary>
            private DateTime lastOnStamp;

            /// <summary>
            /// Last modification time
            /// </summary>
            public DateTime LastOnStamp
            {
                get
                {
                    return lastOnStamp;
                }
            }
            static Input_StreamLost()
            {
                Quasaren.Globalizator.Globalizator.TranslateStaticStrings(typeof(CameraChannel.Input_StreamLost), "");
            }

            public string NameElement
            {
                get { return Quasaren.Common.Static.StaticTexts.text_streamLost; }
            }

            public string DescriptionElement
            {
                get { return NameElement; }
            }
        }

        /// <summary>
        /// Edge detector for the GoLive to Live transition that PlayLive produces when a stream
        /// starts; it pulses HighImpuls once per such transition.
        /// </summary>
        [Serializable]
        protected class Input_StreamRecovered : IInput_StreamRecovered
        {
            private CameraChannel camera;

            public Input_StreamRecovered(CameraChannel _camera)
            {
                camera = _camera;
            }

            [NonSerialized]
            private bool? isConnect = false;
            /// <summary>
            /// isConnect is NonSerialized, so after deserialization it is null; the first poll then
            /// only records the current condition as a baseline, without a pulse. A freshly built
            /// instance starts from false, so its first GoLive to Live transition does pulse.
            /// </summary>
            public InputOutputState IsOn
            {
                get
                {
                    InputOutputState ret = InputOutputState.LowImpuls;
                    bool c = false;
                    if (this.camera.State == ECameraState.Live && this.camera.LastState == ECameraState.GoLive)
                        c = true;
                    if (!isConnect.HasValue)
                        isConnect = c;
                    else if (c != isConnect.Value)
                    {
                        isConnect = c;
                        if (isConnect == true)
                        {
                            ret = InputOutputState.HighImpuls;
                        }
                    }
                    return ret;
                }
            }

            private void LogAdd(LogType logType, string description)
            {
                ICurrentLogin cl = null;
                if (Root.BaseQuasarenRoot != null)
                    cl = Root.BaseQuasarenRoot.CurrentLogin;
                Root.LogSystemObject.AddLogDevice(logType, Priority.Info, DevTypes.Camera, Confirm.NoConfirm, cl, camera.Device, camera, description);
            }

            /// <summary>
            /// The timestamp comes from the channel's Stats rather than being kept here, so it
            /// reflects whatever code updates TimeStampStreamRecovered.
            /// </summary>
            public DateTime LastOnStamp
            {
                get { return camera.Stats.TimeStampStreamRecovered; }
            }
            static Input_StreamRecovered()
            {
            }

            public string NameElement
            {
                get { return Quasaren.Common.Static.StaticTexts.text_streamRecovered; }
            }

            public string DescriptionElement
            {
                get { return NameElement; }
            }
        }

        /// <summary>
        /// Groups one child input per motion zone, keyed by zone index from 0 to
        /// MotionZonesCount-1. The child array is kept between rebuilds so that each child's edge
        /// state persists.
        /// </summary>
        [Serializable]
        protected class Input_ExtendedMotionDetection : IInputElementList
        {
            private CameraChannel camera;
            public Input_ExtendedMotionDetection(CameraChannel _camera)
            {
                camera = _camera;
            }

            private Input_MotionDetectionZone[] input_MotionDetectionNaStrefie = null;

            [NonSerialized]
            protected Dictionary<int, IInputBaseElement> keyList = null;

            private void InitInputsCollection()
            {
                if (input_MotionDetectionNaStrefie == null)
                    input_MotionDetectionNaStrefie = new Input_MotionDetectionZone[camera.MotionZonesCount];

                keyList = new Dictionary<int, IInputBaseElement>();

                for (int i = 0; i < camera.MotionZonesCount; i++)
                    if (input_MotionDetectionNaStrefie[i] == null)
                        input_MotionDetectionNaStrefie[i] = new Input_MotionDetectionZone(camera, i);

                for (int i = 0; i < camera.MotionZonesCount; i++) keyList.Add(i, input_MotionDetectionNaStrefie[i]);
            }
            public Dictionary<int, IInputBaseElement> GetInputsCollection()
            {
                if (keyList == null)
                    InitInputsCollection();
                return keyList;
            }

            public string NameElement
            {
                get { return Quasaren.Common.Static.StaticTexts.text_motionDetection; }
            }

            public string DescriptionElement
            {
                get
                {
                    return Quasaren.Common.Static.StaticTexts.text_motionDetection;
                }
            }

            /// <summary>
            /// Pulses HighImpuls on the first poll where Time.DateEqualsNow reports true for this
            /// zone's timestamp, and LowImpuls on every other poll. The zone timestamps are written
            /// by OnMotionDetected from the motion event data.
            /// </summary>
            [Serializable]
            protected class Input_MotionDetectionZone : IInput_MotionDetectionZone
            {
                private CameraChannel camera;
                public Input_MotionDetectionZone(CameraChannel _camera, int ZoneNumber)
                    : base()
                {
                    camera = _camera;
                    zoneNumber = ZoneNumber;
                }

                private int zoneNumber = -1;

                [NonSerialized]
                private bool isMotion = false;
                public InputOutputState IsOn
                {
                    get
                    {
                        bool m = Time.DateEqualsNow(camera.MotionZones[zoneNumber].timestamp);
                        if (m != isMotion)
                        {
                            isMotion = m;
                            if (isMotion) return InputOutputState.HighImpuls;
                        }
                        return InputOutputState.LowImpuls;
                    }
                }

                public DateTime LastOnStamp
                {
                    get { return camera.MotionZones[zoneNumber].timestamp; }
                }

                static Input_MotionDetectionZone()
                {
                    Quasaren.Globalizator.Globalizator.TranslateStaticStrings(typeof(CameraChannel.Input_ExtendedMotionDetection.Input_MotionDetectionZone), "");
                }
                /// <summary>
                /// Public static so that the static constructor's translation pass can replace it;
                /// it is not used by the members shown here.
                /// </summary>
                public static string text_motionDetectionDesctiptionElement = "Motion detection input";

                public string NameElement
                {
                    get { return Quasaren.Common.Static.StaticTexts.text_MotionZone + " " + zoneNumber.ToString(); }
                }

                public string DescriptionElement
                {
                    get
                    {
                        return Quasaren.Common.Static.StaticTexts.text_MotionZone;
                    }
                }

                public int Id { get { return zoneNumber; } }
            }
        }

        /// <summary>
        /// Exposes one input per thermal analytic without area support, keyed by its index in
        /// camera.Thermal. Analytics with area support are handled by Input_ThermalWithAreasExtras
        /// instead.
        /// </summary>
        [Serializable]
        protected class Input_ThermalExtras : IInputElementList
        {
            private CameraChannel camera;
            public Input_ThermalExtras(CameraChannel _camera)
            {
                camera = _camera;
            }

            private Input_ThermalActionElement[] ThermalThreshold = null;

            [NonSerialized]
            protected Dictionary<int, IInputBaseElement> keyList = null;
            public Dictionary<int, IInputBaseElement> GetInputsCollection()
            {
                if (keyList == null)
                    InitICollection();
                return keyList;
            }

            /// <summary>
            /// Keys follow the Thermal array index, and every index gets a key. Entries for
            /// analytics with area support stay null in this map, because only the others get an
            /// element here.
            /// </summary>
            private void InitICollection()
            {
                keyList = new Dictionary<int, IInputBaseElement>();

                if (camera.Thermal != null)
                {
                    if (ThermalThreshold == null)
                        ThermalThreshold = new Input_ThermalActionElement[camera.Thermal.Length];

                    for (int i = 0; i < camera.Thermal.Length; i++)
                        if (!camera.Thermal[i].areasSupport)
                            if (ThermalThreshold[i] == null)
                                ThermalThreshold[i] = new Input_ThermalActionElement(camera, i);

                    for (int i = 0; i < ThermalThreshold.Length; i++)
                        keyList.Add(i, ThermalThreshold[i]);
                }
            }

            public string NameElement
            {
                get { return Quasaren.Common.Static.StaticTexts.text_thermal; }
            }

            public string DescriptionElement
            {
                get { return NameElement; }
            }

            /// <summary>
            /// klasa dla pojedynczego analityka
            /// </summary>
            [Serializable]
            protected sealed class Input_ThermalActionElement : Input_BoolCamera, IInput_ThermalActionElement
            {
                public Input_ThermalActionElement(CameraChannel _camera, int ElementNumber)
                    : base(_camera)
                {
                    elementNumber = ElementNumber;
                }

                private int elementNumber = -1;

                /// <summary>
                /// Supplies the condition that the Input_BoolCamera base evaluates: whether thermal
                /// analytic elementNumber reports an event still in progress.
                /// </summary>
                protected override bool CheckCondition()
                {
                    return camera.Thermal[elementNumber].IsEventContinues;
                }

                protected override bool externalConditionMode
                {
                    get
                    {
                        return false;
                    }
                }

                public override string NameElement
                {
                    get { return camera.Thermal[elementNumber].Name; }
                }

                public int Id
                {
                    get { return elementNumber; }
                }
            }
        }

        /// <summary>
        /// Exposes, for each thermal analytic with area support, a nested list of per-area inputs;
        /// keys follow the Thermal array index in the same way as Input_ThermalExtras.
        /// </summary>
        [Serializable]
        public class Input_ThermalWithAreasExtras : IInputElementList
        {

            private CameraChannel camera;
            public Input_ThermalWithAreasExtras(CameraChannel _camera)
            {
                camera = _camera;
            }

            private Input_ThermalWithAreasActionList[] ThermalThreshold = null;

            [NonSerialized]
            protected Dictionary<int, IInputBaseElement> keyList = null;
            public Dictionary<int, IInputBaseElement> GetInputsCollection()
            {
                if (keyList == null)
                    InitICollection();
                return keyList;
            }

            private void InitICollection()
            {
                keyList = new Dictionary<int, IInputBaseElement>();

                if (camera.Thermal != null)
                {
                    if (ThermalThreshold == null)
                        ThermalThreshold = new Input_ThermalWithAreasActionList[camera.Thermal.Length];

                    for (int i = 0; i < camera.Thermal.Length; i++)
                        if (camera.Thermal[i].areasSupport)
                            if (ThermalThreshold[i] == null)
                                ThermalThreshold[i] = new Input_ThermalWithAreasActionList(camera, i);

                    for (int i = 0; i < ThermalThreshold.Length; i++)
                        keyList.Add(i, ThermalThreshold[i]);
                }
            }

            public string NameElement
            {
                get { return Quasaren.Common.Static.StaticTexts.text_thermal; }
            }

            public string DescriptionElement
            {
                get { return NameElement; }
            }

            /// <summary>
            /// Lists the area inputs of one thermal analytic, named after that analytic in
            /// NameElement.
            /// </summary>
            [Serializable]
            public class Input_ThermalWithAreasActionList : IInputElementList
            {
                private CameraChannel camera;
                public Input_ThermalWithAreasActionList(CameraChannel _camera, int thermalAnalyticIndex)
                {
                    camera = _camera;
                    this.thermalAnalyticIndex = thermalAnalyticIndex;
                }

                private int thermalAnalyticIndex = -1;

                private Input_ThermalAreaActionElement[] ThermalAreas = null;

                [NonSerialized]
                protected Dictionary<int, IInputBaseElement> keyList = null;
                public Dictionary<int, IInputBaseElement> GetInputsCollection()
                {
                    if (keyList == null)
                        InitICollection();
                    return keyList;
                }

                private void InitICollection()
                {
                    // A fixed 10 areas are exposed per analytic, keys 0 to 9, whatever the
                    // analytic itself supports; each area input asks IsEventContinuesWithArea with
                    // its own area index.
                    int count = 10;
                    keyList = new Dictionary<int, IInputBaseElement>();

                    if (camera.Thermal != null)
                    {
                        if (ThermalAreas == null)
                            ThermalAreas = new Input_ThermalAreaActionElement[count];

                        for (int i = 0; i < count; i++)
                            if (ThermalAreas[i] == null)
                                ThermalAreas[i] = new Input_ThermalAreaActionElement(camera, thermalAnalyticIndex, i);

                        for (int i = 0; i < ThermalAreas.Length; i++)
                            keyList.Add(i, ThermalAreas[i]);
                    }
                }

                public string NameElement
                {
                    get { return camera.Thermal[thermalAnalyticIndex].Name; }
                }

                public string DescriptionElement
                {
                    get { return NameElement; }
                }


                /// <summary>
                /// klasa dla pojedynczego analityka
                /// </summary>
                [Serializable]
                protected sealed class Input_ThermalAreaActionElement : Input_BoolCamera, IInput_ThermalAreaActionElement
                {
                    public Input_ThermalAreaActionElement(CameraChannel _camera, int thermalAnalyticIndex, int areasIndex)
                        : base(_camera)
                    {
                        this.thermalAnalyticIndex = thermalAnalyticIndex;
                        this.areasIndex = areasIndex;
                    }

                    private int thermalAnalyticIndex = -1;
                    private int areasIndex = -1;

                    /// <summary>
                    /// True while the analytic reports an event continuing in this area; the
                    /// Input_BoolCamera base turns that into the input's state.
                    /// </summary>
                    protected override bool CheckCondition()
                    {
                        return camera.Thermal[thermalAnalyticIndex].IsEventContinuesWithArea(areasIndex);
                    }

                    protected override bool externalConditionMode
                    {
                        get
                        {
                            return false;
                        }
                    }

                    public override string NameElement
                    {
                        // Shown as the localized area label followed by the index, for example the
                        // label, a colon and "3" for area 3.
                        get { return Quasaren.Common.Static.StaticTexts.text_area + ": " + areasIndex.ToString(); }
                    }

                    public int ThermalAnalyticIndex
                    {
                        get { return thermalAnalyticIndex; }
                    }
                    public int AreaIndex
                    {
                        get { return areasIndex; }
                    }
                }
            }
        }

        /// <summary>
        /// A second view over the same motion zone timestamps, one counter input per zone keyed by
        /// zone index, with fixed English names.
        /// </summary>
        [Serializable]
        protected class Input_CounterMotionDetection : IInputElementList
        {
            private CameraChannel camera;
            public Input_CounterMotionDetection(CameraChannel _camera)
            {
                camera = _camera;
            }

            private Input_MotionDetectionCounter[] input_MotionDetectionLicznik = null;

            [NonSerialized]
            protected Dictionary<int, IInputBaseElement> keyList = null;

            private void InitInputsCollection()
            {
                if (input_MotionDetectionLicznik == null)
                    input_MotionDetectionLicznik = new Input_MotionDetectionCounter[camera.MotionZonesCount];

                keyList = new Dictionary<int, IInputBaseElement>();

                for (int i = 0; i < camera.MotionZonesCount; i++)
                    if (input_MotionDetectionLicznik[i] == null)
                        input_MotionDetectionLicznik[i] = new Input_MotionDetectionCounter(camera, i);

                for (int i = 0; i < camera.MotionZonesCount; i++) keyList.Add(i, input_MotionDetectionLicznik[i]);
            }
            public Dictionary<int, IInputBaseElement> GetInputsCollection()
            {
                if (keyList == null)
                {
                    InitInputsCollection();
                }
                return keyList;
            }

            public string NameElement
            {
                get { return "Licznik"; }
            }

            public string DescriptionElement
            {
                get { return "Licznik"; }
            }

            [Serializable]
            protected class Input_MotionDetectionCounter : IInput_MotionDetectionCounter
            {
                private CameraChannel camera;
                public Input_MotionDetectionCounter(CameraChannel _camera, int CounterNumber)
                    : base()
                {
                    camera = _camera;
                    counterNumber = CounterNumber;
                }

                private int counterNumber = -1;

                [NonSerialized]
                private bool isCounter = false;
                /// <summary>
                /// Same edge logic as the zone input: HighImpuls only on the poll where
                /// Time.DateEqualsNow first reports true for the zone timestamp, LowImpuls
                /// otherwise.
                /// </summary>
                public InputOutputState IsOn
                {
                    get
                    {
                        bool m = Time.DateEqualsNow(camera.MotionZones[counterNumber].timestamp);
                        if (m != isCounter)
                        {
                            isCounter = m;
                            if (isCounter) return InputOutputState.HighImpuls;
                        }
                        return InputOutputState.LowImpuls;
                    }
                }

                public DateTime LastOnStamp
                {
                    get { return camera.MotionZones[counterNumber].timestamp; }
                }

                static Input_MotionDetectionCounter()
                {
                    Quasaren.Globalizator.Globalizator.TranslateStaticStrings(typeof(CameraChannel.Input_CounterMotionDetection.Input_MotionDetectionCounter), "");
                }
                public static string text_motionDetectionDesctiptionElement = "Motion counter input";

                public string NameElement
                {
                    get { return "Motion counter " + counterNumber.ToString(); }
                }

                public string DescriptionElement
                {
                    get
                    {
                        return "Motion counter";
                    }
                }

                public int Id { get { return counterNumber; } }
            }
        }

        /// <summary>
        /// Single motion input used when no motion zones exist. It pulses HighImpuls when
        /// channel-level motion starts, judged from Stats.TimeStampLastMotion.
        /// </summary>
        [Serializable]
        protected class Input_MotionDetection : IInput_MotionDetection
        {
            private CameraChannel camera;
            protected bool externalConditionMode
            {
                get
                {
                    return true;
                }
            }

            [NonSerialized]
            protected Input_MotionDetection.InputState condition = new Input_MotionDetection.InputState();

            protected Input_MotionDetection.InputState Condition
            {
                get
                {
                    if (condition == null)
                        condition = new Input_MotionDetection.InputState();
                    return condition;
                }
                set
                {
                    condition = value;
                }
            }
            static Input_MotionDetection()
            {
                Quasaren.Globalizator.Globalizator.TranslateStaticStrings(typeof(CameraChannel.Input_MotionDetection), "");
            }
            public static string text_motionDetectionDesctiptionElement = "Motion detection input";
            public Input_MotionDetection(CameraChannel _camera)
            {
                camera = _camera;
            }

            /// <summary>
            /// Tracks an externally set condition. ConditionState raises ChangesStateFlag only on a
            /// false to true change, and raising the flag stamps the time.
            /// </summary>
            protected class InputState
            {
                private bool? lastConditionState = false;
                public bool ConditionState
                {
                    get
                    {
                        return lastConditionState.GetValueOrDefault();
                    }
                    set
                    {
                        if (value == true && lastConditionState == false)
                            ChangesStateFlag = true;
                        lastConditionState = value;
                    }
                }

                private bool changesStateFlag = false;
                public bool ChangesStateFlag
                {
                    get
                    {
                        return changesStateFlag;
                    }
                    set
                    {
                        if (value)
                            stamp = DateTime.Now;
                        changesStateFlag = value;
                    }
                }

                private DateTime stamp;
                public DateTime Stamp
                {
                    get
                    {
                        return stamp;
                    }
                }
            }

            /// <summary>
            /// Called by OnMotionDetected on each rising edge of IsMotion; because
            /// externalConditionMode is always true here, the flag is always raised and Stamp is
            /// set.
            /// </summary>
            public void SetOnChangesState()
            {
                if (externalConditionMode)
                    this.Condition.ChangesStateFlag = true;
            }

            [NonSerialized]
            private bool isMotion = false;
            public InputOutputState IsOn
            {
                get
                {
                    // Motion counts as active when the last motion stamp is at most 1 second old;
                    // for example a stamp 0.4 s old gives true and one 1.3 s old gives false.
                    // IsMotion on the channel uses a 2 second window instead.
                    bool m = !Time.IsTimeout(1d, camera.Stats.TimeStampLastMotion);
                    if (m != isMotion)
                    {
                        isMotion = m;
                        if (isMotion)
                        {
                            stamp = DateTime.Now;
                            return InputOutputState.HighImpuls;
                        }
                    }
                    return InputOutputState.LowImpuls;
                }
            }

            private DateTime stamp = DateTime.MinValue;
            public DateTime LastOnStamp
            {
                get
                {
                    return stamp;
                }
            }

            public string NameElement
            {
                get { return Quasaren.Common.Static.StaticTexts.text_motionDetection; }
            }

            public string DescriptionElement
            {
                get
                {
                    return text_motionDetectionDesctiptionElement;
                }
            }
        }

        /// <summary>
        /// Pulses HighImpuls on the first poll where Time.DateEqualsNow reports true for the
        /// channel's last communicate stamp. Its Id stays -1 because nothing here assigns
        /// comunicateDetectionNumber.
        /// </summary>
        [Serializable]
        protected class Input_ComunicateDetection : IInput_ComunicateDetection
        {
            private CameraChannel camera;
            public Input_ComunicateDetection(CameraChannel _camera)
            {
                camera = _camera;
            }

            private int comunicateDetectionNumber = -1;

            [NonSerialized]
            private bool isComunicate = false;
            public InputOutputState IsOn
            {
                get
                {
                    bool m = Time.DateEqualsNow(camera.Stats.TimeStampLastComunicate);
                    if (m != isComunicate)
                    {
                        isComunicate = m;
                        if (isComunicate) return InputOutputState.HighImpuls;
                    }

                    return InputOutputState.LowImpuls;
                }
            }

            public DateTime LastOnStamp
            {
                get { return camera.Stats.TimeStampLastComunicate; }
            }
            static Input_ComunicateDetection()
            {
                Quasaren.Globalizator.Globalizator.TranslateStaticStrings(typeof(CameraChannel.Input_ComunicateDetection), "");
            }
            public static string text_comunicationDetectionDesctiptionElement = "Comunicate detection input";
            public string NameElement
            {
                get { return Quasaren.Common.Static.StaticTexts.text_communicateDetection; }
            }

            public string DescriptionElement
            {
                get { return Quasaren.Common.Static.StaticTexts.text_comunicateDetectionInput; }
            }

            public int Id { get { return comunicateDetectionNumber; } }
        }

        /// <summary>
        /// Analytics common input
        /// </summary>
        [Serializable]
        protected class Input_ExtendedAnalytics : IInputElementList
        {
            /// <summary>
            /// One child input per entry of camera.Analytics, keyed by array index.
            /// </summary>
            private CameraChannel camera;
            public Input_ExtendedAnalytics(CameraChannel _camera)
            {
                camera = _camera;
            }

            private Input_Analytics[] input_AnalyticsNaStrefie = null;

            [NonSerialized]
            protected Dictionary<int, IInputBaseElement> keyList = null;

            /// <summary>
            /// The child array is reallocated whenever the analytics count differs from its length,
            /// which drops all existing children together with their edge state.
            /// </summary>
            private void InitICollection()
            {
                if (input_AnalyticsNaStrefie == null || input_AnalyticsNaStrefie.Length != camera.Analytics.Length)
                    input_AnalyticsNaStrefie = new Input_Analytics[camera.Analytics.Length];

                keyList = new Dictionary<int, IInputBaseElement>();

                for (int i = 0; i < camera.Analytics.Length; i++)
                    if (input_AnalyticsNaStrefie[i] == null)
                        input_AnalyticsNaStrefie[i] = new Input_Analytics(camera, i);

                for (int i = 0; i < camera.Analytics.Length; i++) keyList.Add(i, input_AnalyticsNaStrefie[i]);
            }

            public Dictionary<int, IInputBaseElement> GetInputsCollection()
            {
                if (keyList == null)
                    InitICollection();
                return keyList;
            }

            public string NameElement
            {
                get { return "Analytics"; }
            }

            public string DescriptionElement
            {
                get { return "analytics"; }
            }

            /// <summary>
            /// Pulses for one analytic. A rising edge of "timestamp within 2 seconds of now" gives
            /// HighImpuls, and for test-type analytics every new timestamp does too, even while the
            /// window state has not changed.
            /// </summary>
            [Serializable]
            protected class Input_Analytics : IInput_Analytics
            {
                private CameraChannel camera;
                [NonSerialized]
                private DateTime lastTimestamp;
                public bool Test { get { return camera.Analytics[analyticsNumber].Type == Atype.TestEvent; } }

                [XmlIgnore]
                private DateTime Timestamp
                {
                    get { return lastTimestamp; }
                    set { lastTimestamp = value; }
                }
                public Input_Analytics(CameraChannel _camera, int AnalyticsNumber)
                {
                    camera = _camera;
                    analyticsNumber = AnalyticsNumber;
                }

                private int analyticsNumber = -1;

                [NonSerialized]
                private bool detectedState = false;
                public InputOutputState IsOn
                {
                    get
                    {
                        bool m = false;
                        // The absolute difference is used, so a timestamp up to 2 s in the future
                        // also counts as detected. For example, 1.5 s ago gives true, and so does
                        // 1.5 s ahead.
                        var ts = DateTime.Now - camera.Analytics[analyticsNumber].Timestamp;
                        if (ts < TimeSpan.Zero)
                            ts = -ts;
                        if (ts.TotalSeconds <= 2)
                            m = true;
                        else
                            m = false;

                        if (m != detectedState)
                        {
                            detectedState = m;
                            if (detectedState && TempIsGood)
                                return InputOutputState.HighImpuls;
                        }
                        else
                        {
                            // Test events can arrive faster than the 2 second window clears, so
                            // each distinct timestamp is pulsed on its own; MinValue means no
                            // event yet and never pulses.
                            if (Test && Timestamp != camera.Analytics[analyticsNumber].Timestamp)
                            {
                                Timestamp = camera.Analytics[analyticsNumber].Timestamp;
                                if (Timestamp != DateTime.MinValue && TempIsGood)
                                    return InputOutputState.HighImpuls;
                            }

                        }

                        return InputOutputState.LowImpuls;
                    }
                }

                private bool TempIsGood { get { return true; } }

                public DateTime LastOnStamp
                {
                    get
                    {
                        return camera.Analytics[analyticsNumber].Timestamp;
                    }
                }
                public static string text_analyticsDesctiptionElement = "Analytics input";

                public string NameElement
                {
                    get { return camera.Analytics[analyticsNumber].ToString(); }
                }

                public string DescriptionElement
                {
                    get { return "Analytics"; }
                }

                public int Id { get { return analyticsNumber; } }

                /// <summary>
                /// A negative index gives null; otherwise the analytic's detection details, or null
                /// when the camera reference is null.
                /// </summary>
                public IDetectionData Data
                {
                    get
                    {
                        if (analyticsNumber >= 0)
                            return camera?.Analytics[analyticsNumber].AnalyticsDetectedDetails;
                        else
                            return null;
                    }
                }

                public Type GetTypeOfData()
                {
                    if (analyticsNumber >= 0)
                        return camera?.Analytics[analyticsNumber].GetTypeOfData();
                    else
                        return null;
                }
            }
        }

        #endregion Input elements

        #region Live control

        /// <summary>
        /// Method preparing package for PTZ camera movement
        /// </summary>
        /// <param name="X">X-axis</param>
        /// <param name="Y">Y-axis</param>
        /// <param name="Z">Z-axis</param>
        /// <param name="functionMain">set specific functions</param>
        /// <param name="function">functionen</param>
        /// <param name="param">opcjonalne parametry</param>
        /// <returns></returns>
        public virtual ReturnCode PTZsendCommand(int X, int Y, int Z, PTZfunctionMain functionMain, Quasaren.Common.Enums.PTZ.PTZcameraFunction function, params int[] param)
        {
            // The command time is recorded before the packet is built, even when building fails. A
            // null packet (nothing built for this protocol or function) or any exception yields
            // GeneralError. Ok is returned only when SendPtzData returns Ok, and the base
            // SendPtzData returns NotImplemented, so a subclass must override it for PTZ to work.
            DateTime ts = DateTime.Now;
            try
            {

                varCameraChannel.timestampLastPtzCommand = ts;
                byte[] packet = varCameraChannel.ptzPacketMaker.Packet((byte)varCameraChannel.ptzProtocol, PtzId, X, Y, Z, (byte)functionMain, (byte)function, param);
                if (packet != null)
                {
                    if (SendPtzData(packet) == ReturnCode.Ok)
                        return ReturnCode.Ok;
                }
                return ReturnCode.GeneralError;
            }
            catch
            {
                return ReturnCode.GeneralError;
            }
        }

        /// <summary>
        /// Method directly sending current position to the device
        /// </summary>
        /// <param name="cmd">packet to send</param>
        /// <returns>return code</returns>
        protected virtual ReturnCode SendPtzData(byte[] cmd)
        {
            return ReturnCode.NotImplemented;
        }

        /// <summary>
        /// odtworzenie zadanego strumienia, inicjalizacja
        /// </summary>
        /// <returns></returns>
        public virtual ReturnCode PlayLive()
        {
            // Guard order: a disabled channel returns NotImplemented. A disconnected IP device
            // returns NetErrorConnection, also setting LiveLost after a connecting error. A
            // channel already in GoLive or Live returns NotImplemented. ConnectionsLimitExceeded
            // is retried at most once per 30 seconds. Only then does the start sequence run under
            // the channel lock.
            ReturnCode ret = ReturnCode.NotImplemented;
            try
            {
                if (IsDisabled)
                    return ReturnCode.NotImplemented;

                if (Device is IDeviceIP)
                    if (!(Device as IDeviceIP).IsConnected)
                    {
                        if ((Device as IDeviceIP).State == DeviceIPState.ConnectingError)
                            State = ECameraState.LiveLost;
                        return ReturnCode.NetErrorConnection;
                    }
                if (State == ECameraState.GoLive || State == ECameraState.Live)
                {
                    return ReturnCode.NotImplemented;
                }
                if (State == ECameraState.ConnectionsLimitExceeded)
                {
                    if (!Time.IsTimeout(30, timestampLastPlayAttempt))
                        return ReturnCode.ConnectionsLimitExceeded;
                }
                timestampLastPlayAttempt = DateTime.Now;
                ECameraState lastStateTmp = State;
                // State is set before taking the lock, so a second call that reads State after
                // this line stops at the GoLive/Live check above instead of queuing on the lock.
                State = ECameraState.GoLive;
                lock (this.LockObject)
                {
                    Stats.VideoInfo = null;
                    Stats.AudioInfo = null;
                    InitCamera();
                    // Passing through GoingLive and back to GoLive means LastState is GoLive when
                    // Live is finally set, which is the transition OnStateChanged and
                    // Input_StreamRecovered look for. StopThread runs only after a LiveLost, to
                    // drop the old worker before a new one starts.
                    State = ECameraState.GoingLive;
                    if (lastStateTmp == ECameraState.LiveLost)
                        StopThread();
                    if (this.State != ECameraState.GoLive)
                        this.State = ECameraState.GoLive;
                    if (isRunning == false)
                        StartThread();
                    ret = DoPlayLive();
                    if (ret == ReturnCode.Ok)
                    {
                        Stats.TimeStampLastFrameReceived = DateTime.Now;
                        // Ok from DoPlayLive is not enough: if the worker has already stopped (for
                        // example because it saw Unknown or LiveLost), the start is reported as
                        // lost.
                        if (isRunning == false)
                        {
                            State = ECameraState.LiveLost;
                            return ReturnCode.GeneralError;
                        }
                        State = ECameraState.Live;
                    }
                    else if (ret == ReturnCode.DeviceNotFound)
                        State = ECameraState.StreamNotFound;
                    else if (ret == ReturnCode.ConnectionsLimitExceeded)
                        State = ECameraState.ConnectionsLimitExceeded;
                    else
                        State = ECameraState.LiveLost;
                }
            }
            catch (Exception ex)
            {
                Root.LogException("CameraChannel: PlayLive: " + ex);
                State = ECameraState.LiveLost;
            }
            return ret;
        }

        /// <summary>
        /// Empties the frame buffer and the packet buffer of every RTP track, so a new play session
        /// does not send data left over from the previous one.
        /// </summary>
        protected virtual void ClearBuffers()
        {
            DataBuffer?.Clear();
            RtpTracks.Values.ToList().ForEach(t =>
            {
                if (t == null)
                    return;
                ((Quasaren.Net.NvRTP.Common.Buffer<RtpPacketizedFrame>)t.Packets)?.Clear();
            });
        }

        /// <summary>
        /// The base version only clears buffers and resets frameNumber. Returning Ok lets PlayLive
        /// move to Live as long as the worker is still running.
        /// </summary>
        protected virtual ReturnCode DoPlayLive()
        {
            ClearBuffers();
            frameNumber = 0;
            return ReturnCode.Ok;
        }

        /// <summary>
        /// stop live
        /// </summary>
        /// <returns></returns>
        public virtual ReturnCode StopLive()
        {
            // The worker is stopped first (joined for up to 5 s) so it no longer touches the
            // buffers. Clearing actionStreamLost makes a pending delayed stream-lost action quit
            // at its next 10 ms check. The channel monitor (the same one LockObject uses) is
            // awaited for at most 2 s; if it cannot be taken, GeneralError is returned and nothing
            // is reset.
            StopThread();
            actionStreamLost = null;
            if (Monitor.TryEnter(this, 2000))
            {
                try
                {
                    DoStopLive();
                    State = ECameraState.Unknown;
                    LastVideoKeyFrame = null;
                    if (groupFrames != null)
                        groupFrames.Clear();
                    return ReturnCode.Ok;
                }
                catch (Exception)
                {
                }
                finally
                {
                    // Reached even when DoStopLive throws, so the channel still ends in Unknown
                    // unless it was LiveLost.
                    if (State != ECameraState.LiveLost)
                        State = ECameraState.Unknown;
                    Monitor.Exit(this);
                }
            }
            return ReturnCode.GeneralError;
        }

        /// <summary>
        /// Runs inside StopLive's monitor: it raises the stream configuration hook and then empties
        /// the frame and RTP buffers.
        /// </summary>
        protected virtual ReturnCode DoStopLive()
        {
            OnStreamConfigurationChanged(new EventArgs());
            ClearBuffers();
            return ReturnCode.Ok;
        }

        /// <summary>
        /// Disabling stops live and forces Unknown. Enabling a channel in Unknown moves it to
        /// LiveLost, one of the two states InitCamera accepts as a start point. Both directions are
        /// logged.
        /// </summary>
        protected override void OnEnabledChanged()
        {
            base.OnEnabledChanged();

            if (!Enabled)
            {
                StopLive();
                State = ECameraState.Unknown;
                Root.LogCamera(LogType.StreamSource, Priority.Info, Confirm.NoConfirm, this, Quasaren.Common.Static.StaticTexts.text_StreamDisabled, null);
            }
            else
            {
                if (State == ECameraState.Unknown)
                    State = ECameraState.LiveLost;

                Root.LogCamera(LogType.StreamSource, Priority.Info, Confirm.NoConfirm, this, Quasaren.Common.Static.StaticTexts.text_StreamEnabled, null);
            }
        }

        /// <summary>
        /// True when the recorder is open and allowed to write; it throws if Record is null.
        /// </summary>
        public virtual bool IsRecordSpace
        {
            get
            {
                if (Record.IsOpen && Record.AllowWriter)
                    return true;

                return false;
            }
        }

        [XmlIgnore]
        public virtual bool IsRecording
        {
            // True only when a recorder exists, the mode is not Off, the recorder is open and
            // allowed to write, the worker is running, and RecFrame stored a frame within the last
            // 5 s. For example, a last recorded frame 6 s ago gives false even while every other
            // condition holds.
            get
            {
                bool separateToLocalFile = true;
                if (this.Record == null) return false;

                if (varCameraChannel.recordMode == RecMode.Off) return false;

                separateToLocalFile = Record.IsOpen && Record.AllowWriter;

                if (isRunning == false) return false;
                DateTime ts = lastRecordTime.AddSeconds(5);
                if (DateTime.Now > ts)
                    separateToLocalFile = false;
                if (!separateToLocalFile) return false;
                return true;
            }
            // Only toggles the recorder's writer permission; the getter still needs a recent
            // recorded frame before it reports true.
            set
            {
                Record.AllowWriter = value;
            }
        }

        [XmlIgnore]
        public int Number
        {
            // Index of this channel in its device's camera list (VideoEncoderIP) or channel list,
            // which is -1 when it is not in the list; without a device, the stored id. Work casts
            // it to sbyte as ChannelId on the event frames it creates.
            get
            {
                if (this.Device != null)
                {
                    if (Device is VideoEncoderIP)
                        return (this.Device as VideoEncoderIP).Cameras.IndexOf(this);
                    else
                        return this.Device.Channels.IndexOf(this);
                }
                else
                    return varCameraChannel.id;
            }
        }

        [XmlIgnore]
        IDevice IChannel.Device
        {
            get { return parent as IDevice; }
        }

        /// <summary>
        /// The state that was current before the last assignment to varCameraChannel.State. Through
        /// the State property that happens only on a real change, so LastState then holds the
        /// previous distinct state.
        /// </summary>
        public ECameraState LastState
        {
            get
            {
                return varCameraChannel.LastState;
            }
        }

        /// <summary>
        /// bufor
        /// </summary>
        [XmlIgnore]
        public virtual INBuffer2 DataBuffer
        {
            get { return varCameraChannel.dataBuffer; }
            set { varCameraChannel.dataBuffer = value; }
        }

        /// <summary>
        /// Strumien stan
        /// </summary>
        [Browsable(false)]
        [Category("Status information")]
        public ECameraState State
        {
            get
            {
                return varCameraChannel.State;
            }
            // Assigns and notifies only on a real change. LastState is read after the assignment,
            // so it is the old state: a Live to LiveLost change on a DeviceIP lets the device mark
            // its connection lost when no other stream is left. OnStateChanged then runs on the
            // caller's thread.
            set
            {
                if (varCameraChannel.State != value)
                {
                    varCameraChannel.State = value;
                    if (LastState == ECameraState.Live)
                        if ((value == ECameraState.LiveLost) && (this.Device is DeviceIP))
                            (this.Device as DeviceIP).SetConnectionLostIfNoStreams();
                    OnStateChanged(new CameraEventArgs(this));
                }
            }
        }

        /// <summary>
        /// Region ruchu
        /// </summary>
        [XmlIgnore]
        public List<MotionRegion> MotionRegions
        {
            get { return motionRegions; }
            set { motionRegions = value; }
        }

        /// <summary>
        /// metoda akwizycji strumienia video
        /// </summary>
        /// <returns>kod wykonania</returns>
        public virtual ReturnCode InitCamera()
        {
            // Only Unknown and LiveLost are accepted as starting states; any other state returns
            // GeneralError.
            if ((State != ECameraState.Unknown) && (State != ECameraState.LiveLost))
                return ReturnCode.GeneralError;
            return ReturnCode.Ok;
        }

        /// <summary>
        /// metoda akwizycji strumienia video
        /// </summary>
        /// <returns>kod wykonania</returns>
        public virtual ReturnCode DeinitCamera()
        {
            return ReturnCode.Ok;
        }
        [XmlIgnore]
        [JsonIgnore]
        public IDevice Device
        {
            // Null when the parent object is not an IDevice.
            get { return parent as IDevice; }
        }

        [XmlIgnore]
        public virtual bool IsWatching
        {
            // Viewers keep this true by setting it at least every 2 seconds; for example the last
            // set 1.5 s ago reads true and 2.5 s ago reads false. Setting false clears the stamp
            // at once.
            get
            {
                bool Lret = !Time.IsTimeout(2, Stats.TimestampWatching);

                return Lret;
            }
            set
            {
                if (value)
                {
                    Stats.TimestampWatching = DateTime.Now;
                }
                else
                {
                    Stats.TimestampWatching = DateTime.MinValue;
                }
            }
        }

        [XmlIgnore]
        public bool IsSequence
        {
            get { return varCameraChannel.isSequence; }
            set { varCameraChannel.isSequence = value; }
        }

        [XmlIgnore]
        public bool IsDisabled
        {
            get { return varCameraChannel.isDisabled; }
            // Disabling a LiveLost channel moves it to Unknown, so the lost-stream status text is
            // no longer shown; PlayLive already refuses disabled channels.
            set
            {
                varCameraChannel.isDisabled = value;
                if (value && State == ECameraState.LiveLost)
                    State = ECameraState.Unknown;
            }
        }

        [XmlIgnore]
        public bool IsInFilter
        {
            get { return varCameraChannel.isInFilter; }
            set { varCameraChannel.isInFilter = value; }
        }

        /// <summary>
        /// rozmiary buforu
        /// </summary>
        /// <param name="size">new size</param>
        /// <returns>result</returns>
        public bool SetBufforSize(int size)
        {
            // Outside TestMode the argument is ignored and Root.Setup.DataBufferSize is used
            // instead; the size is then clamped to 50..500. Equal sizes return false with no
            // change. Otherwise the buffer is resized and cleared, and the read position moves to
            // the buffer's last-added frame, so the worker does not read positions that no longer
            // exist.
            lock (LockObject)
            {
                if (!Quasaren.Common.Static.Version.TestMode) size = Root.Setup.DataBufferSize;

                if (size < MIN_BUFFER_SIZE) size = MIN_BUFFER_SIZE;
                if (size > MAX_BUFFER_SIZE) size = MAX_BUFFER_SIZE;

                if (DataBuffer.BufforSize == size) return false;

                DataBuffer.BufforSize = size;
                varCameraChannel.bufforSize = DataBuffer.BufforSize;

                DataBuffer.Clear();
                varCameraChannel.currnetRecFrame = DataBuffer.LastAddFrame;
            }
            return true;
        }

        /// <summary>
        /// Odkrywa kanał ktory jest w trybie playback
        /// </summary>
        public bool IsPlayback
        {
            // True when any playback device in Root.PlaybackContainer has this channel as its base
            // camera.
            get
            {
                if (Root.BaseQuasarenRoot != null && Root.PlaybackContainer != null)
                {
                    ICamera cam = this;
                    foreach (var device in Root.PlaybackContainer)
                        if (device.BaseCamera == cam) return true;
                }
                return false;
            }
        }

        public virtual string PublicIndex
        {
            get { return Number.ToString(); }
        }

        public bool IsClientSide
        {
            get
            {
                if (Device.Type == DeviceType.QuasarenClient) return true;

                return false;
            }
        }

        /// <summary>
        /// The setter is empty; statistics are replaced only through base.Stats, as Work does at
        /// start.
        /// </summary>
        [XmlIgnore]
        public ICameraStats CameraStats { get { return (ICameraStats)base.Stats; } set { } }

        public Camera.CameraStats Stats { get { return base.Stats as Camera.CameraStats; } }

        /// <summary>
        /// Work assigns a fresh instance of this at every worker start, so bandwidth, FPS and time
        /// stamps start over with each run.
        /// </summary>
        protected override Stats CreateStats()
        {
            return new Quasaren.Devices.Camera.CameraStats();
        }

        /// <summary>
        /// The worker is stopped before the recorder and the data buffer are disposed, so it cannot
        /// use them afterwards; the main and division links are dropped first.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                StreamMain = null;
                StreamDivision = null;
                StopThread();
                QuasarenObject n = null;
                n = this.Record as QuasarenObject;
                if (n != null)
                    n.Dispose();

                if (DataBuffer is IDisposable)
                    (DataBuffer as IDisposable).Dispose();

                if (groupFrames != null)
                    groupFrames.Dispose();
                groupFrames = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the PTZ packet maker and the data buffer only when missing. The stored
        /// bufforSize (or 50) is passed on, though SetBufforSize replaces it with the setup value
        /// outside TestMode.
        /// </summary>
        protected override ReturnCode InitVar()
        {
            if (varCameraChannel.ptzPacketMaker == null)
                varCameraChannel.ptzPacketMaker = new Quasaren.PTZcontrol.PTZ();

            if (varCameraChannel.dataBuffer == null)
            {
                varCameraChannel.dataBuffer = new Quasaren.NBuffer2.NBuffer2();
                if (varCameraChannel.bufforSize > 0)
                    SetBufforSize(varCameraChannel.bufforSize);
                else
                    SetBufforSize(MIN_BUFFER_SIZE);
            }
            return base.InitVar();
        }

        protected void InitInputs()
        {
            InitInputsCollection();
        }

        /// <summary>
        /// Gives the device text, two spaces, the channel name and " : ".
        /// </summary>
        public override string ToFullString()
        {
            string name = Name;
            string retString = this.Device.ToString();
            return retString + "  " + name + " : ";
        }

        public void Delete()
        {
        }

        /// <summary>
        /// Order matters: texts, then the input map, then InitVar (which creates the buffer), then
        /// the status lines, then registration of the stored RTSP path (silently refused if another
        /// channel owns it), then recorder init with writing turned off. Errors from recorder init
        /// are reported through cmd instead of being thrown.
        /// </summary>
        public override string OpenInit(ICmd cmd)
        {
            InitializeText();

            InitInputs();

            InitVar();

            if (cmd != null)
                cmd.AddText(string.Format("{0} {1}: {2} {3}", text_InitCamera, Number + 1, Name, Description), WarningsCode.Info, this);

            if (cmd != null)
                cmd.AddText(String.Format("{0} {1}", Quasaren.Common.Static.StaticTexts.text_state, State.ToString()), WarningsCode.Info, this);
            if (cmd != null)
                cmd.AddText(String.Format("{0}: {1}", Quasaren.Common.Static.StaticTexts.text_schedule, Schedule), WarningsCode.Info, this);

            RegisterRtspPath(varCameraChannel.rtspPath);

            if (this.Record != null)
            {
                try
                {
                    this.Record.CameraChannel = this;
                    Record.AllowWriter = false;
                    ((IInit)this.Record).OpenInit(cmd);
                }
                catch (Exception ex)
                {
                    if (cmd != null) cmd.AddText(text_RecorderPath + Record.RootFolder + " " + ex.Message, WarningsCode.Error, this);
                }
            }
            else
            {
                if (cmd != null) cmd.AddText(String.Format("{0} {1}", Quasaren.Common.Static.StaticTexts.text_recorder, Quasaren.Common.Static.StaticTexts.text_NotExist.ToLower()), WarningsCode.Error, this);
            }

            // These runtime fields are NonSerialized, so they are set again here before any
            // PlayLive can start a worker.
            pulseDataReady = new object();
            isRunning = false;

            // These first adjustments write varCameraChannel.State directly, bypassing the State
            // setter, so no state-change handling runs: an enabled channel in Unknown becomes
            // LiveLost, and a disabled one becomes Unknown.
            if (!Enabled)
                this.varCameraChannel.State = ECameraState.Unknown;
            if (this.Enabled && this.varCameraChannel.State == ECameraState.Unknown)
            {
                this.varCameraChannel.State = ECameraState.LiveLost;
                TextState = text_StateLiveLost;
            }
            else if (!this.Enabled && this.varCameraChannel.State != ECameraState.Unknown)
            {
                this.varCameraChannel.State = ECameraState.Unknown;
                TextState = "";
            }

            // A stored live-type state cannot be true right after init, so it is walked through
            // GoingLive to LiveLost via the property, which runs OnStateChanged for each step.
            if (State == ECameraState.GoLive || State == ECameraState.Live || State == ECameraState.GoingLive)
            {
                State = ECameraState.GoingLive;
                State = ECameraState.LiveLost;
            }
            State = State;

            // Any remaining state other than LiveLost turns the channel off. Trace: an enabled
            // channel stored as StreamNotFound passes the checks above unchanged, then becomes
            // Unknown with Enabled set to false here.
            if (State != ECameraState.LiveLost)
            {
                State = ECameraState.Unknown;
                Enabled = false;
            }

            return "";
        }

        /// <summary>
        /// Only logs and closes the recorder; the worker thread and RTSP path registration are left
        /// as they are.
        /// </summary>
        public override string CloseInit(ICmd cmd)
        {
            if (cmd != null) cmd.AddText(text_cameraChannelClosing + ": " + Name + " " + Description, WarningsCode.Debug, this);

            if (this.Record != null) ((IInit)this.Record).CloseInit(cmd);

            return "";
        }

        [Browsable(true)]
        [Category("Stream configuration")]
        public RecMode RecordingMode
        {
            // A division stream uses its main stream's mode; the setter raises
            // OnRecordingStateChanged only when the stored mode actually changes.
            get
            {
                if (IsDivisionStream)
                    return StreamMain.RecordingMode;
                else
                    return varCameraChannel.recordMode;
            }
            set
            {
                if (varCameraChannel.recordMode != value)
                {
                    varCameraChannel.recordMode = value;
                    OnRecordingStateChanged(new CameraEventArgs(this));
                }
            }
        }

        [Browsable(false)]
        [Category("Status information")]
        public int Index
        {
            get { return varCameraChannel.id; }
            set { varCameraChannel.id = value; }
        }

        #endregion Live control

        #region RS

        protected virtual void OnStreamConfigurationChanged(EventArgs e)
        {
        }

        /// <summary>
        /// Sorted list of RTP tracks
        /// </summary>
        protected SortedList<Quasaren.Common.Enums.StreamType, IRtpMediaTrack> RtpTracks
        {
            // Created on first access; keyed by StreamType, so at most one track exists per stream
            // type, and iteration follows StreamType order.
            get
            {
                if (varCameraChannel.tracks == null)
                    varCameraChannel.tracks = new SortedList<Quasaren.Common.Enums.StreamType, IRtpMediaTrack>();

                return varCameraChannel.tracks;
            }
        }

        private static int GetIndexFromDefaultPath(string Lpath)
        {
            if (Lpath == null)
                return -1;
            if (!Lpath.Contains(defalutBasePath))
                return -1;

            string number = Lpath.Replace(defalutBasePath, "");
            int index = -1;
            int.TryParse(number, out index);
            return index;
        }

        /// <summary>
        /// Probing starts one past the number of registered paths and walks upward until a path can
        /// be registered. For example, with 3 paths registered it tries stream_4, then stream_5 and
        /// so on. The returned path is already owned by this channel. The nested lock in
        /// RegisterRtspPath is the same monitor and re-enters it without blocking.
        /// </summary>
        private string GetNewRtspPath()
        {
            int index = -1;
            string path;
            lock (REGISTERED_RTSP_PATHS)
            {
                index = REGISTERED_RTSP_PATHS.Count;
                do
                {
                    index++;
                    path = defalutBasePath + index.ToString();
                } while (!RegisterRtspPath(path));
            }
            return path;
        }

        /// <summary>
        /// A null or empty path is refused. A free path is claimed for this channel.
        /// </summary>
        private bool RegisterRtspPath(string path)
        {
            if (string.IsNullOrEmpty(path))
                return false;

            lock (REGISTERED_RTSP_PATHS)
            {
                if (!REGISTERED_RTSP_PATHS.ContainsKey(path))
                {
                    REGISTERED_RTSP_PATHS[path] = QuasarenId;
                    return true;
                }
                // Registering a path this object already owns succeeds again. A path owned by
                // another QuasarenId is refused.
                return REGISTERED_RTSP_PATHS[path] == QuasarenId;
            }
        }

        /// <summary>
        /// Only the owning channel can release a path; releasing an unknown path or another
        /// channel's path returns false.
        /// </summary>
        private bool UnregisterRtspPath(string path)
        {
            if (string.IsNullOrEmpty(path))
                return false;

            lock (REGISTERED_RTSP_PATHS)
            {
                if (!REGISTERED_RTSP_PATHS.ContainsKey(path))
                    return false;

                if (REGISTERED_RTSP_PATHS[path] == QuasarenId)
                {
                    REGISTERED_RTSP_PATHS.Remove(path);
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Returns the stored path as it is, which can be null, whereas the IRtpMediaSource.Path
        /// getter first assigns a generated path when none is set.
        /// </summary>
        public string GetPathWithoutGenerateDefaultName()
        {
            return varCameraChannel.rtspPath;
        }

        #region IRtpMediaSource Members

        /// <summary>
        /// Part of the path to reach directly to the stream
        /// </summary>
        string IRtpMediaSource.Path
        {
            get
            {
                // Reading the path has a side effect: a channel without a path gets a newly
                // registered default one.
                CheckAndUpdateRtspPath();
                return varCameraChannel.rtspPath;
            }
            set
            {
                // The new path is claimed before the old one is released; if another channel owns
                // the new path, nothing changes and the old path stays. For example, setting
                // "stream_2" while another channel owns it keeps the current path.
                if (varCameraChannel.rtspPath != value)
                    if (RegisterRtspPath(value))
                    {
                        UnregisterRtspPath(varCameraChannel.rtspPath);
                        varCameraChannel.rtspPath = value;
                    }
            }
        }

        /// <summary>
        /// Hints Descriptive
        /// </summary>
        string IRtpMediaSource.RtspDescription
        {
            // Goes through the Name property, so setting it is subject to the division-stream and
            // unique-name rules there.
            get { return this.Name; }
            set { this.Name = value; }
        }

        /// <summary>
        /// Anounce
        /// </summary>
        bool IRtpMediaSource.Enable
        {
            get
            {
                // A division stream follows its main stream; a disabled stream is never announced;
                // otherwise the stored flag decides.
                if (IsDivisionStream)
                    return ((IRtpMediaSource)StreamMain).Enable;
                else if (IsStreamDisabled)
                    return false;
                else
                    return varCameraChannel.rtspEnable;
            }
            set
            {
                // One switch drives all three media flags and the division stream. Clearing
                // LastVideoKeyFrame and rtspInitialized makes Work rebuild the tracks, starting at
                // the next key frame, since Work feeds RTP only once a key frame is present.
                varCameraChannel.rtspEnable = value;
                RTSPVideoStreamEnable = value;
                RTSPAudioStreamEnable = value;
                RTSPOtherStreamEnable = value;
                LastVideoKeyFrame = null;
                rtspInitialized = false;
                if (HasDivisionStream)
                    ((IRtpMediaSource)StreamDivision).Enable = value;
                CheckAndUpdateRtspPath();
            }
        }
        /// <summary>
        /// Gives the channel a generated path when none is stored, so a channel with RTSP on always
        /// has a path.
        /// </summary>
        private void CheckAndUpdateRtspPath()
        {
            if (varCameraChannel.rtspPath == null || varCameraChannel.rtspPath == "")
                (this as IRtpMediaSource).Path = GetNewRtspPath();
        }
        /// <summary>
        /// Prefix of generated paths, followed by a number, for example stream_4.
        /// </summary>
        private const string defalutBasePath = "stream_";

        /// <summary>
        /// Konfigurowalna anonsowanie video od uzytkownika
        /// </summary>
        public bool RTSPVideoStreamEnable
        {
            // A division stream reports its main stream's video flag, so one setting covers both
            // streams.
            get
            {
                if (IsDivisionStream)
                    return ((IRtpMediaSource)StreamMain).RTSPVideoStreamEnable;
                else
                    return varCameraChannel.videoStreamEnable;
            }
            set
            {
                varCameraChannel.videoStreamEnable = value;
            }
        }
        /// <summary>
        /// Konfigurowalna reklama audio uzytkownika
        /// </summary>
        public bool RTSPAudioStreamEnable
        {
            get
            {
                if (IsDivisionStream)
                    return ((IRtpMediaSource)StreamMain).RTSPAudioStreamEnable;
                else
                    return varCameraChannel.audioStreamEnable;
            }
            set
            {
                varCameraChannel.audioStreamEnable = value;
            }
        }
        /// <summary>
        /// Konfigurowalna ogłoszenie innych mediow uzytkownika
        /// </summary>
        public bool RTSPOtherStreamEnable
        {
            get
            {
                if (IsDivisionStream)
                    return ((IRtpMediaSource)StreamMain).RTSPOtherStreamEnable;
                else
                    return varCameraChannel.otherStreamEnable;
            }
            set
            {
                varCameraChannel.otherStreamEnable = value;
            }
        }

        /// <summary>
        /// Division streams use their main stream's value.
        /// </summary>
        public bool AllowUnauthorized
        {
            get
            {
                if (IsDivisionStream)
                    return ((IRtpMediaSource)StreamMain).AllowUnauthorized;
                else
                    return varCameraChannel.bAllowRtspUnauthorized;
            }
            set
            {
                varCameraChannel.bAllowRtspUnauthorized = value;
            }
        }

        /// <summary>
        ///  N.A.
        /// </summary>
        uint IRtpMediaSource.TimeCreation
        {
            get { return 0; }
        }

        /// <summary>
        /// Initialize rtp-rtcp
        /// </summary>
        public void InitializeRtpStreams()
        {
            // Does nothing unless the RTSP server runs and this source is enabled. Clearing the
            // first-seen video and audio parameters lets the next frames set them again. Only an
            // event track is created here; video and audio tracks appear in AddFrameToRtpStream.
            // The new-segment flag makes video wait for a key frame.
            if (!IsRtspEnabled)
                return;

            rtpVideoResolution = System.Drawing.Size.Empty;
            rtpVideoCodec = Quasaren.Net.NvRTP.Common.Codec.Unknown;
            rtpAudioBit = 0;
            rtpAudioFrequency = 0;
            rtpAudioCodec = Quasaren.Net.NvRTP.Common.Codec.Unknown;
            Mpeg4ConfigData = null;
            IsInitRtspForH264 = false;
            isRtspH265Initialized = false;

            if (RtpTracks != null)
            {
                CloseRtpTracks();
                lock (RtpTracks)
                {
                    RtpTracks[StreamType.Event] = CreateMediaTrack(FrameType.Motion1);
                }
            }

            rtspInitialized = true;
            rtpStreamNewSegment = true;
            lastVideoRtpFrame = null;
        }

        /// <summary>
        /// Tracks are marked closed before the list is cleared, so code that still holds a track
        /// reference can see that it is closed.
        /// </summary>
        protected void CloseRtpTracks()
        {
            lock (RtpTracks)
            {
                foreach (var i in RtpTracks.Values)
                {
                    i.IsClosed = true;
                }
                RtpTracks.Clear();
            }
        }

        /// <summary>
        /// Get information about the SDP
        /// </summary>
        /// <returns><see cref="SdpMessage"/></returns>
        SdpMessage IRtpMediaSource.GetSdpMessage()
        {
            // An SDP is built only while Live. Up to 5 s are spent waiting for a video track, and
            // the result of that wait is ignored. Tracks are skipped by the per-media flags, and
            // tracks without a media description are left out.
            SdpMessage sdpMessage = new SdpMessage();
            if ((this as IRtpMediaSource).Tracks != null && State == ECameraState.Live)
            {
                if (!VideoRtpTrackExist)
                    WaitForVideoRtpTrack();
                lock (RtpTracks)
                    for (var i = 0; i < RtpTracks.Count; i++)
                    {
                        IRtpMediaTrack track = RtpTracks.Values[i];
                        if (track.IsAudio && !RTSPAudioStreamEnable)
                            continue;
                        if (track.IsVideo && !RTSPVideoStreamEnable)
                            continue;
                        if (!track.IsVideo && track.IsAudio && !RTSPOtherStreamEnable)
                            continue;
                        if (track.MediaDescription != null)
                            sdpMessage.Fields.Add(track.MediaDescription);
                    }
            }
            return sdpMessage;
        }

        /// <summary>
        /// Проверка наличия видеорттрэка в списке. lock RtpTracks
        /// </summary>
        /// <returns></returns>
        private bool VideoRtpTrackExist
        {
            // Takes the RtpTracks lock, which the worker also takes when it adds tracks.
            get
            {
                lock (RtpTracks)
                {
                    return RtpTracks.Values.FirstOrDefault(x => x.IsVideo) != null;
                }
            }
        }
        /// <summary>
        /// Wait for the appearance of the path in VideoRtptrack
        /// </summary>
        /// <returns>if video track is in list true</returns>
        private bool WaitForVideoRtpTrack(int timeout = 5000)
        {
            // Two phases, polling every 10 ms: wait up to the timeout (5000 ms by default) for a
            // video track; once one appears, the clock restarts with 500 ms, and if audio is
            // enabled the wait continues for an audio track. With audio disabled it returns true
            // as soon as video is found. Trace: video at 1.2 s and no audio gives false at about
            // 1.7 s.
            DateTime startWait = DateTime.Now;
            bool firstRound = true, firstOfAll = RTSPAudioStreamEnable;
            do
            {
                lock (RtpTracks)
                {
                    if (firstRound)
                    {
                        var videoRtpTrack = RtpTracks.Values.FirstOrDefault(x => x.IsVideo);
                        if (videoRtpTrack != null)
                        {
                            firstRound = false;
                            startWait = DateTime.Now;
                            timeout = 500;
                        }
                    }
                    else if (firstOfAll)
                    {
                        var audioRtpTrack = RtpTracks.Values.FirstOrDefault(x => x.IsAudio);
                        if (audioRtpTrack != null)
                            firstOfAll = false;
                    }
                    if (!firstRound && !firstOfAll)
                        return true;
                }
                Thread.Sleep(10);
            } while (!Time.IsTimeout(timeout / 1000.0d, startWait));
            return false;
        }

        /// <summary>
        /// List of all RTP tracks 
        /// </summary>
        ICollection<IRtpMediaTrack> IRtpMediaSource.Tracks
        {
            // Returns the list's live value view, not a copy; the setter ignores assignments.
            get { return RtpTracks.Values; }
            set { }
        }

        #endregion IRtpMediaSource Members

        #region Private Variables

        /// <summary>
        /// Indicates the channel readiness RTSP
        /// </summary>
        [NonSerialized]
        private bool rtspInitialized = false;

        /// <summary>
        /// Set on a gap in frame ids or by InitializeRtpStreams; while it is set, non-key video
        /// frames are refused with Rtp_newSegment, so a client's stream always starts at a key
        /// frame.
        /// </summary>
        [NonSerialized]
        private bool rtpStreamNewSegment = false;
        private const int videoKeyFrameTimeLimit = 5;
        [NonSerialized]
        private Quasaren.Common.Base.DataStream.DataFrame lastVideoRtpFrame;
        /// <summary>
        /// Time of the last play attempt
        /// </summary>
        [NonSerialized]
        private DateTime timestampLastPlayAttempt;
        /// <summary>
        /// Communicate frame put in the buffer by OnEverySecond and the stamp it replaced
        /// </summary>
        [NonSerialized]
        private DataFrame comunicateRenewFrame;
        [NonSerialized]
        private DateTime comunicateRenewStamp;

        #endregion Private Variables

        #endregion RS

        #region Variables - decoding

        [NonSerialized]
        private Bitmap lastDecodeBitmap = null;
        [NonSerialized]
        private DateTime lastDecodeBitmapStamp = DateTime.MinValue;

        #endregion Variables - decoding

        #region Variables - RTP

        /// <summary>
        /// Created on the first ActiveConnectionCountIncrease; guards both connection counters.
        /// </summary>
        [NonSerialized]
        private object syncActiveConnection;
        /// <summary>
        /// First-seen RTP video and audio parameters; a later frame whose resolution, codec, bit
        /// depth or frequency differs makes the RTP streams reinitialize.
        /// </summary>
        [NonSerialized]
        private Size rtpVideoResolution = Size.Empty;
        [NonSerialized]
        private Quasaren.Net.NvRTP.Common.Codec rtpVideoCodec = Quasaren.Net.NvRTP.Common.Codec.Unknown;
        [NonSerialized]
        private Quasaren.Net.NvRTP.Common.Codec rtpAudioCodec = Quasaren.Net.NvRTP.Common.Codec.Unknown;
        [NonSerialized]
        private int rtpAudioFrequency = 0;
        [NonSerialized]
        private int rtpAudioBit = 0;
        protected List<MotionRegion> motionRegions = new List<MotionRegion>();

        #endregion Variables - RTP

        #region External_Software

        /// <summary>
        /// NonSerialized; the PosBufferObject and PosBuffer getters create it again when it is
        /// null.
        /// </summary>
        [NonSerialized]
        private PosBufferClass posBufferObject = new PosBufferClass();

        #endregion External_Software

        private CameraStreamMode cameraStreamMode = CameraStreamMode.ContentBothStreams;

        /// <summary>
        /// varQuasarenObject.bInitComplete is false while the recorder link and id are set and true
        /// afterwards; the id given here is what Number returns when the channel has no device.
        /// </summary>
        public CameraChannel(IDevice owner, int id)
            : base(owner as QuasarenObject)
        {
            varQuasarenObject.bInitComplete = false;
            Record.CameraChannel = this;
            this.varCameraChannel.id = id;
            varQuasarenObject.bInitComplete = true;
        }

        private ICamera streamMain;

        /// <summary>
        /// An unset main stream means the channel is its own main. Assigning another camera
        /// switches the mode to DivisionStream; assigning null does not switch it back.
        /// </summary>
        [XmlIgnore]
        public ICamera StreamMain
        {
            get
            {
                if (streamMain == null) return this;
                else return streamMain;
            }
            set
            {
                streamMain = value;
                if (StreamMain != this)
                    CameraStreamMode = CameraStreamMode.DivisionStream;
            }
        }

        /// <summary>
        /// Indicates the timing of the last position buffer entry
        /// </summary>
        public DateTime TimestampPosBuffer
        {
            // Time of the last entry in the POS buffer; OnEverySecond compares it with now to
            // detect 10 s of silence.
            get { return PosBufferObject.TimestampPosBuffer; }
        }

        private PosBufferClass PosBufferObject
        {
            get
            {
                if (posBufferObject == null)
                    posBufferObject = new PosBufferClass();
                return posBufferObject;
            }
        }

        public void UpdatePosBuffer()
        {
            posBufferObject.UpdatePosBuffer();
        }

        [XmlIgnore]
        public List<PosListView> PosBuffer
        {
            get
            {
                if (posBufferObject == null)
                    posBufferObject = new PosBufferClass();
                return posBufferObject.PosBuffer;
            }
        }

        /// <summary>
        /// Goes through PosBufferObject so the buffer exists even after deserialization.
        /// </summary>
        public void AddPosLine(PosListView newLine)
        {
            PosBufferObject.AddPosLine(newLine);
        }

        public void AddHeaderLine(PosListView newLine)
        {
            PosBufferObject.AddHeaderLine(newLine);
        }

        public void AddOSDText(string text)
        {
            PosListView plv = new PosListView(text);
            AddPosLine(plv);  //trick zeby do bufora wpadl jeden wiersz
        }

        #region Motion masking
        /// <summary>
        /// Rectangles of motion masks.
        /// </summary>
        [XmlIgnore]
        public List<RectangleF> MaskRectangles
        {
            // Created empty on first read; the list is NonSerialized, so masks set here are not
            // kept by serialization.
            get
            {
                if (maskRectangles == null)
                    maskRectangles = new List<RectangleF>();
                return maskRectangles;
            }
            set
            {
                maskRectangles = value;
            }
        }
        [XmlIgnore]
        [NonSerialized]
        private List<RectangleF> maskRectangles;
        #endregion

        #region stream main-division

        /// <summary>
        /// Division stream
        /// </summary>
        private ICamera streamDivision;

        /// <summary>
        /// Another stream to record in separate stream(s)
        /// </summary>
        [XmlIgnore]
        public ICamera StreamDivision
        {
            // An unset division stream means this channel itself; HasDivisionStream compares with
            // this to detect a real one.
            get
            {
                if (streamDivision == null) return this;
                else return streamDivision;
            }
            set
            {
                streamDivision = value;
            }
        }

        public CameraStreamMode CameraStreamMode
        {
            get { return cameraStreamMode; }
            // When a main stream that still has no name is switched to StreamMain, it gets a
            // generated unique camera name.
            set
            {
                cameraStreamMode = value;
                if (!IsDivisionStream)
                    if (string.IsNullOrWhiteSpace(Name))
                        if (value == CameraStreamMode.StreamMain)
                            Name = Root.GetUniqueCameraName();
            }
        }

        /// <summary>
        /// True for Disabled and DivisionStream modes. The RTSP Enable getter checks division
        /// streams first, so there only Disabled leads to this check returning true.
        /// </summary>
        public bool IsStreamDisabled
        {
            get
            {
                if (CameraStreamMode == CameraStreamMode.Disabled ||
                    CameraStreamMode == CameraStreamMode.DivisionStream)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Disabled mode wins: a disabled channel is never reported as a division stream, even with
        /// another main stream assigned.
        /// </summary>
        public bool IsDivisionStream
        {
            get
            {
                if (CameraStreamMode == CameraStreamMode.Disabled) return false;
                if (StreamMain != null && StreamMain != this)
                    return true;
                return false;
            }
        }

        public bool HasDivisionStream
        {
            get
            {
                if (StreamDivision != null && StreamDivision != this)
                    return true;
                return false;
            }
        }

        #endregion stream main-division

        #region Stream Lost 

        /// <summary>
        /// Stream resolution in pixels
        /// </summary>
        [NonSerialized]
        private System.Drawing.Size videoResolution = System.Drawing.Size.Empty;

        /// <summary>
        /// True while a delayed stream-lost action is pending, from when OnDataEventFrameDetected
        /// starts it until the action ends or is cancelled.
        /// </summary>
        protected bool GoingStreamLost
        {
            get
            {
                if (actionStreamLost != null) return true;
                else return false;
            }
        }

        public System.Drawing.Size VideoResolution
        {
            get { return videoResolution; }
        }

        /// <summary>
        /// Return true if the video resolution is new
        /// </summary>
        /// <param name="hf"></param>
        /// <returns></returns>
        protected bool IsVideoResolutionChanged(HeadFrameVideo hf)
        {
            // A null header gives false. The first video frame of a run also counts as changed,
            // because OnWorkBegin empties the stored resolution; Work then stores it directly
            // without calling OnResolutionChenged.
            if (hf == null) return false;
            if (!hf.Resolution.Equals(videoResolution))
                return true;
            return false;
        }

        /// <summary>
        /// Triggered when resolution changes
        /// </summary>
        protected virtual void OnResolutionChenged(System.Drawing.Size resolution)
        {
            // Subclasses that override this must call the base version or store the resolution
            // themselves, since Work compares every new frame against videoResolution.
            videoResolution = resolution;
        }

        #endregion Stream Lost 

        #region Recorder

        /// <summary>
        /// Set by RecFrame on each stored frame; IsRecording reports true only within 5 s of it.
        /// </summary>
        [NonSerialized]
        private DateTime lastRecordTime = DateTime.MinValue;

        /// <summary>
        /// Reset to 0 by DoPlayLive and set to 1 by ActiveConnectionCountIncrease.
        /// </summary>
        [NonSerialized]
        protected int frameNumber = 0;

        #endregion Recorder

        #region Time stuff fields
        // Last time we forced recording!
        [NonSerialized]
        private DateTime TimeStampLastForce = DateTime.MinValue;
        /// <summary>
        /// Written as a side effect of reading ForceRecording; Work reads it to go back to normal
        /// FPS once forced recording ends.
        /// </summary>
        [NonSerialized]
        private bool forceRecordingWas = false;
        #endregion

        #region Options in the recording fields

        /// <summary>
        /// Recording settings
        /// </summary>
        private StreamRecordingSettings recorderSettings = new StreamRecordingSettings(3, 5);

        #endregion Options in the recording fields

        #region Hdd status

        /// <summary>
        /// Last drive status found for the recorder folder; HddStatus refreshes it from
        /// Root.CurrentHddStatus on each read.
        /// </summary>
        [NonSerialized]
        private ParamStatus hddStatus = ParamStatus.Empty;

        #endregion Hdd status

        #region Motion zone fields

        /// <summary>
        /// NonSerialized and XmlIgnore, so zones are not kept by serialization; OnMotionDetected
        /// writes their timestamps.
        /// </summary>
        [XmlIgnore]
        [NonSerialized]
        private MotionZone[] motionZones;

        #endregion

        #region Video sersor

        /// <summary>
        /// Aspect Ratio
        /// </summary>
        private AspectRatio videoAspectRatio;

        #endregion Video sersor

        #region Motion & Analytics

        /// <summary>
        /// Read directly by AnalyticsCount and IsRecordableAnalyticDetected; the Analytics property
        /// replaces null with an empty array.
        /// </summary>
        [Obsolete]
        protected Analytics[] analytics;
        protected Quasaren.Common.Base.Motion.ThermalAnalytics[] thermalAnalytics;

        #endregion Motion & Analytics

        /// <summary>
        /// Called once per worker loop pass to move data from the source into DataBuffer. NewData
        /// marks the pass busy (no sleep), updates TimeStampLastFrameReceived and calls
        /// OnNewFrameInBuffer; other return codes count as no new data. Exceptions are shown
        /// through Messager and the loop continues.
        /// </summary>
        protected abstract ReturnCode FillBuffer();

        #region Devices Thread

        /// <summary>
        /// Wakes one thread waiting with Monitor.Wait on pulseDataReady; with no waiter the pulse
        /// is lost, as Monitor.Pulse does not queue.
        /// </summary>
        public void UpdateBuffer()
        {
            lock (pulseDataReady)
            {
                Monitor.Pulse(pulseDataReady);
            }
        }

        /// <summary>
        /// Any running worker is stopped first, so at most one worker runs per channel; the thread
        /// is a background thread, so it does not keep the process alive.
        /// </summary>
        public void StartThread()
        {
            StopThread();

            if (IsDisposed) return;

            lock (SyncRun)
            {
                isRunning = true;
                WorkerThread = new Thread(new ThreadStart(Work));
                WorkerThread.Name = "CameraWorker device=" + Device.ToString() + " id" + Number.ToString() + ", " + Name;
                WorkerThread.IsBackground = true;
                WorkerThread.Start();
            }
        }

        /// <summary>
        /// Returns at once when no worker is marked running. Otherwise the worker gets up to 5 s to
        /// leave its loop before Abort is called; exceptions from the join or abort are ignored.
        /// </summary>
        public void StopThread()
        {
            if (!isRunning)
                return;

            lock (SyncRun)
            {
                isRunning = false;
                if (WorkerThread != null)
                {
                    try
                    {
                        if (WorkerThread.IsAlive)
                            if (!WorkerThread.Join(5000))
                                WorkerThread.Abort();
                    }
                    catch { }
                    WorkerThread = null;
                }
            }
        }

        protected virtual void OnEveryHalfSecond()
        {
        }

        /// <summary>
        /// Once the POS buffer has been idle for 10 s and still holds lines, administrators and
        /// normal users with POS rights get a blank line added; for everyone else the buffer is
        /// cleared.
        /// </summary>
        protected virtual void OnEverySecond()
        {
            if (PosBuffer != null)
                if (TimestampPosBuffer < DateTime.Now.AddSeconds(-10))
                    if (PosBuffer.Count > 0)
                    {
                        if (Root.BaseQuasarenRoot.UserManager != null && Root.BaseQuasarenRoot.UserManager.CurrentGroup != null)
                            if (Root.BaseQuasarenRoot.UserManager.CurrentGroup.GroupType == GroupType.Admin ||
                                (Root.BaseQuasarenRoot.UserManager.CurrentGroup.GroupType == GroupType.Normal && Root.BaseQuasarenRoot.UserManager.CurrentGroup.Pos))
                                AddPosLine(new PosListView(" "));
                            else
                                PosBuffer.Clear();
                    }

            // While communication is active, the stamp is cleared and a Communicate event frame is
            // put in the buffer. When the worker reads that frame back, the earlier stamp is
            // restored, so the state still ends 5 seconds after the last real event.
            if (IsComunicate)
            {
                comunicateRenewStamp = Stats.TimeStampLastComunicate;
                Stats.TimeStampLastComunicate = DateTime.MinValue;
                HeadFrameEvent hf = new HeadFrameEvent();
                hf.ChannelId = (sbyte)Number;
                hf.FrameType = FrameType.Communicate;
                hf.TimeStamp = DateTime.Now;
                hf.DataLength = 0;
                comunicateRenewFrame = new DataFrame(hf, new byte[0]);
                DataBuffer.AddFrame(comunicateRenewFrame);
            }
        }

        protected virtual void OnEvery3Seconds()
        {
        }

        /// <summary>
        /// Old recordings are pruned from the worker thread every 5 seconds.
        /// </summary>
        protected virtual void OnEvery5Second()
        {
            if (Record != null)
                Record.RemoveOldRecordings();
        }

        /// <summary>
        /// Hook for the dynamic FPS requests made in Work; the base version ignores them, so
        /// requested rates take effect only in subclasses that override it.
        /// </summary>
        public virtual void SetFps(int value)
        {
        }

        /// <summary>
        /// Worker loop. Each pass: timers and statistics, FillBuffer, read one frame from
        /// DataBuffer, classify it, record it per mode and schedule, feed RTSP, log recording
        /// changes, raise LoopThread, sleep. It runs until isRunning is cleared or State becomes
        /// Unknown or LiveLost, then flushes the pre-alarm buffer and closes the tracks.
        /// </summary>
        public virtual void Work()
        {
            if (IsDisposed) return;

            isRunning = true;

            // A new stats object per run, so every counter and stamp starts over with this play
            // session.
            base.Stats = CreateStats();

            ReturnCode ret = ReturnCode.NotImplemented;
            IDataItem lastDataItem = null;

            schInfo = new ScheduleRun(RecorderSettings);

            IDataItem item;
            DataFrame frame;
            // Holds frames while the schedule does not allow recording, sized in seconds from
            // RecorderSettings.PreAlarm, so that recording which starts later also contains the
            // seconds before it.
            PreBuffer preBuffer = new PreBuffer();
            bool flushOld = true;

            DateTime now = DateTime.Now;
            DateTime loopNow = now;
            DateTime timestampLastBufferSize = now;
            DateTime timestampLastEveryFullSecondMieredzona = now;
            DateTime timestampLastEvery3Seconds = now;
            DateTime timestampLastEvery5Seconds = now;
            DateTime timestampHalfSecond = now;
            Stats.TimeStampLastFrameReceived = now;
            Stats.TimeStampLastVideoFrameReceived = now;

            int millis = 0;
            bool secondTriggered = false;
            bool every3SecondsTriggered = false;
            bool every5SecondsTriggered = false;

            int downloadBytesVideo = 0;
            int downloadBytesAudio = 0;
            int downloadBytesEvents = 0;
            int downloadBytesUnknown = 0;

            int framesTotal = 0;
            int framesVideo = 0;
            int framesAudio = 0;
            // Reading starts at the buffer's newest position, so frames left over from before this
            // run are skipped.
            varCameraChannel.currnetRecFrame = DataBuffer.LastAddFrame;
            bool wasRec = false;
            bool wasRecordState = false;
            bool wasRecording = false;
            bool downloadingStream = false;
            rtspInitialized = false;
            IsAudioIn = false;
            bool justSleepMethodType = true;
            int mainWorkCounter = 0; //every iteration in loop +1

            int bitrateResetCounter = 0;
            LastVideoKeyFrame = null;

            CameraEventArgs cea = new CameraEventArgs(this);

            try
            {
                // Tracks and codec configuration are cleared so each run builds its RTSP state
                // from the first frames it sees.
                CloseRtpTracks();
                Mpeg4ConfigData = null;
                IsInitRtspForH264 = false;

                OnWorkBegin();

                while (isRunning)
                {
                    // This is how a state change ends the worker: OnEventConnection setting
                    // LiveLost, or StopLive setting Unknown, exits the loop at the start of the
                    // next pass.
                    if (State == ECameraState.Unknown || State == ECameraState.LiveLost)
                    {
                        isRunning = false;
                        break;
                    }

                    mainWorkCounter++;
                    justSleepMethodType = true;

                    secondTriggered = false;
                    every3SecondsTriggered = false;
                    every5SecondsTriggered = false;

                    loopNow = DateTime.Now;

                    // Runs about once per second. millis is the real time since the last run, at
                    // least 1 to avoid division by zero.
                    if (DateTimeExtension.IsTimeout(timestampLastBufferSize, 1000, loopNow))
                    {
                        millis = (int)TimeSpan.FromTicks(loopNow.Ticks - timestampLastBufferSize.Ticks).TotalMilliseconds;
                        if (millis < 1)
                            millis = 1;

                        //дропаем если слишком долго не приходят видеофреймы
                        if (State == ECameraState.Live &&
                            Quasaren.Common.Static.Time.IsTimeout(7, Stats.TimeStampLastVideoFrameReceived, loopNow))
                        {
                            // Counts one-second checks while Live with no video for 7 s. Once the
                            // count passes 3 (the fourth check, about 11 s after the last video
                            // frame) a synthetic StreamLost event frame is handled, and again each
                            // second after that until video returns or the state changes.
                            bitrateResetCounter++;

                            if (bitrateResetCounter > 3)
                            {
                                HeadFrameEvent hf = new HeadFrameEvent();
                                hf.ChannelId = (sbyte)Number;
                                hf.FrameType = FrameType.StreamLost;
                                hf.TimeStamp = loopNow;
                                hf.DataLength = 0;

                                OnDataEventFrameDetected(new DataFrame(hf, new byte[0]));

                            }
                        }
                        else
                            bitrateResetCounter = 0;

                        timestampLastBufferSize = loopNow;
                        secondTriggered = true;

                        // Bytes per second, computed with long to avoid int overflow of bytes
                        // times 1000. For example 250,000 bytes in 1,250 ms gives 200,000.
                        Stats.BandwidthAudio = (int)(downloadBytesAudio * 1000L / millis);
                        Stats.BandwidthEvents = (int)(downloadBytesEvents * 1000L / millis);
                        Stats.BandwidthUnknown = (int)(downloadBytesUnknown * 1000L / millis);
                        Stats.BandwidthVideo = (int)(downloadBytesVideo * 1000L / millis);

                        // Integer frame rates: 31 frames in 1,240 ms gives 31000/1240 = 25.
                        Stats.TotalFPS = framesTotal * 1000 / millis;
                        Stats.VideoFPS = framesVideo * 1000 / millis;
                        Stats.AudioFPS = framesAudio * 1000 / millis;

                        downloadBytesVideo = 0;
                        downloadBytesAudio = 0;
                        downloadBytesEvents = 0;
                        downloadBytesUnknown = 0;

                        framesTotal = 0;
                        framesVideo = 0;
                        framesAudio = 0;
                        mainWorkCounter = 0;
                    }

                    if (DateTimeExtension.IsTimeout(timestampLastEvery3Seconds, 3000, loopNow))
                    {
                        timestampLastEvery3Seconds = loopNow;
                        every3SecondsTriggered = true;
                    }

                    if (DateTimeExtension.IsTimeout(timestampLastEvery5Seconds, 5000, loopNow))
                    {
                        timestampLastEvery5Seconds = loopNow;
                        every5SecondsTriggered = true;
                    }

                    // Half-second timer, kept separate from the one-second statistics timer.
                    if (DateTimeExtension.IsTimeout(timestampLastEveryFullSecondMieredzona, 500, loopNow))
                    {
                        timestampLastEveryFullSecondMieredzona = loopNow;
                        OnEveryHalfSecond();
                    }

                    if (secondTriggered)
                    {
                        OnEverySecond();
                    }

                    if (every3SecondsTriggered)
                    {
                        OnEvery3Seconds();
                    }

                    if (every5SecondsTriggered)
                    {
                        OnEvery5Second();

                        // Every 5 s a closed recorder is reopened when recording is allowed
                        // globally and a root folder is configured.
                        if (Root.AllowREC && !Record.IsOpen)
                            if (!string.IsNullOrEmpty(Record.RootFolder))
                            {
                                Record.Open();
                            }
                    }

                    #region Fill the buffer
                    try
                    {
                        ret = FillBuffer();

                        if (ret == ReturnCode.NewData)
                        {
                            justSleepMethodType = false;

                            Stats.TimeStampLastFrameReceived = loopNow;
                            OnNewFrameInBuffer(new CameraEventArgs(this));
                        }

                    }
                    catch (Exception ex)
                    {
                        Messager.MsgShow(ex.ToString(), MessageType.Critical);
                    }
                    #endregion

                    #region Pull from buffer
                    try // allow dispose
                    {
                        int laststamp = 0;

                        StreamType itemStreamType;

                        int currentRecFrameOld = varCameraChannel.currnetRecFrame;

                        // laststamp receives the position after the frame read; the read position
                        // only moves when it is positive. Buffer fill is reported from the
                        // position before the read.
                        item = DataBuffer.GetFrame(varCameraChannel.currnetRecFrame, ref laststamp, false);

                        if (laststamp > 0)
                            varCameraChannel.currnetRecFrame = laststamp;

                        Stats.Buffer = DataBuffer.IsFreeProcent(currentRecFrameOld);
                        Stats.LastFrame = item;

                        // An item identical to the one processed in the previous pass is not
                        // processed again.
                        if (item is DataFrame
                            && item != lastDataItem)
                        {
                            justSleepMethodType = false;
                            lastDataItem = item;
                            Stats.FramesProccesed = DataBuffer.LastAddFrame;
                            frame = (DataFrame)item;

                            HeadFrame header = frame.head;
                            itemStreamType = header.StreamType;

                            #region Downloaded stream data

                            switch (itemStreamType)
                            {
                                #region Video
                                case StreamType.Video:

                                    // A real video frame cancels any pending delayed stream-lost
                                    // action and resets the no-video counter.
                                    actionStreamLost = null;
                                    bitrateResetCounter = 0;
                                    // The device is marked in use only while someone watches, an
                                    // RTSP client is connected, or a recording folder is set.
                                    if (IsWatching || ActiveConnectionCount > 0 || !string.IsNullOrEmpty(Record.RootFolder))
                                        Device.SetDeviceInUseTimeStamp();
                                    framesVideo++;
                                    downloadBytesVideo += header.DataLength; //wszystkie odebrane Video meta+normal daje bitrate
                                    Stats.TimeStampLastVideoFrameReceived = loopNow;

                                    // The downloading log entry is written once per worker run, on
                                    // its first video frame.
                                    if (!downloadingStream)
                                    {
                                        Root.LogCamera(LogType.StreamDownloading, Priority.Info, Confirm.NoConfirm, this, Quasaren.Common.Static.StaticTexts.text_DownloadingStream, null);
                                    }
                                    downloadingStream = true;

                                    if (frame.IsFullFrame)
                                    {
                                        Stats.VideoInfo = header as HeadFrameVideo;
                                    }

                                    // A change on a known resolution goes through
                                    // OnResolutionChenged; the first resolution of the run is only
                                    // stored.
                                    if (this.IsVideoResolutionChanged(header as HeadFrameVideo))
                                    {
                                        if (!videoResolution.IsEmpty)
                                            OnResolutionChenged(((HeadFrameVideo)header).Resolution);
                                        else
                                            videoResolution = ((HeadFrameVideo)header).Resolution;
                                    }

                                    break;
                                #endregion
                                #region Audio

                                case StreamType.Audio:
                                    if (IsWatching || ActiveConnectionCount > 0 || !string.IsNullOrEmpty(Record.RootFolder))
                                        Device.SetDeviceInUseTimeStamp();
                                    downloadBytesAudio += header.DataLength;
                                    framesAudio++;
                                    IsAudioIn = true;
                                    Stats.AudioInfo = header as HeadFrameAudio;
                                    break;
                                #endregion
                                #region Event

                                // Event frames include synthetic ones put in the buffer by
                                // OnEverySecond and AddEventFrame, so their handlers run here on
                                // the worker thread.
                                case StreamType.Event:
                                    downloadBytesEvents += header.DataLength; //oblicz bitrate z innych ramek
                                    OnDataEventFrameDetected(frame);
                                    break;
                                #endregion
                                #region Unknow

                                case StreamType.Unknown:
                                    downloadBytesUnknown += header.DataLength; //liczac bitrate szkielet 
                                    break;
                                #endregion
                            }
                            #endregion

                            framesTotal++;

                            // Only key frames reach LastVideoKeyFrame, which GetImage and the RTSP
                            // gate below read.
                            if (item.IsFullFrame)
                            {
                                LastVideoKeyFrame = frame;
                            }

                            #region Save frames

                            bool isRec = false;
                            bool recordStateChange = false;

                            // Recording runs only when global recording is allowed and the
                            // recorder is open with writing permitted.
                            if (Root.AllowREC)
                            {
                                if (Record.IsOpen && Record.AllowWriter)
                                {
                                    if (!flushOld)
                                        RecordingMode = RecordingMode; // send event

                                    flushOld = true;
                                    isRec = frame.IsFullFrame;

                                    // The frame is tagged with the current panic, motion, thermal,
                                    // analytics, alarm and communicate states before any write, so
                                    // stored frames carry them.
                                    frame.IsInPanic = Root.IsPanic;
                                    frame.IsInMotion = IsMotion;
                                    frame.IsInThermalDetection = this.IsThermalDetected;
                                    frame.IsInAnalyticDetection = this.IsAnalyticDetected;
                                    frame.IsInAlarm = IsAlarm;
                                    frame.IsInComunicate = IsComunicate;

                                    schInfo.Update(frame, item.DataTimeStamp, CameraStats.TimeStampLastFrameRecorded, IsRecordableAnalyticDetected, IsRecordablethermalAnalyticDetected);
                                    int requestedFPS = 0;

                                    switch (RecordingMode)
                                    {
                                        #region Recording OFF
                                        case RecMode.Off:
                                            break;
                                        #endregion Recording OFF

                                        #region Recording ON
                                        // Decision order: forced recording (panic or a forced
                                        // window) always records, optionally at alarm FPS;
                                        // otherwise the schedule decides through schInfo. With
                                        // full-frame-only scheduling and dynamic FPS off,
                                        // recording is refused while the recorder state is
                                        // Playing.
                                        case RecMode.AlarmRecord:
                                            bool recordAllowed = true;

                                            if (RecorderSettings.PreAlarm != preBuffer.SecondsCapacity)
                                                preBuffer.SecondsCapacity = RecorderSettings.PreAlarm;

                                            // True when the previous frame was not recorded, so
                                            // each start of recording first writes out the
                                            // pre-alarm buffer.
                                            bool addToRecord = !wasRec;

                                            #region Schedule record update
                                            if (ForceRecording)
                                            {
                                                recordAllowed = true;
                                                if (DynamicFPS.On)
                                                    requestedFPS = DynamicFPS.AlarmFPS;
                                            }
                                            else
                                            {
                                                if (Schedule != null)
                                                {
                                                    recordAllowed = Schedule.Record(schInfo, DynamicFPS.On);
                                                    if (schInfo.Recorder_OnlyFullFrame && !DynamicFPS.On)
                                                        recordAllowed &= schInfo.Recorder_RecordState != RecorderRecordState.Playing;//full frame

                                                    if (schInfo.Recorder_RecordState == RecorderRecordState.Playing)
                                                        if (schInfo.FullFrameChange())
                                                        {
                                                            if (DynamicFPS.On)
                                                            {
                                                                if (schInfo.Recorder_OnlyFullFrame)
                                                                    requestedFPS = DynamicFPS.NormalFPS;
                                                                else
                                                                    requestedFPS = DynamicFPS.AlarmFPS;
                                                            }
                                                        }
                                                }
                                            }
                                            // Forced recording has just ended without schedule
                                            // permission, so the normal frame rate is requested
                                            // again.
                                            if (!recordAllowed && forceRecordingWas)
                                            {
                                                if (DynamicFPS.On)
                                                    requestedFPS = DynamicFPS.NormalFPS;
                                            }
                                            #endregion

                                            if (recordAllowed)
                                            {
                                                if (addToRecord) //pre alarm buffer to record
                                                {
                                                    List<IDataItem> lf = preBuffer.Flush();

                                                    if (lf != null && lf.Count > 0)
                                                        RecBuffer(lf, false, ForceRecording);
                                                }

                                                // A frame already marked as recorded counts as
                                                // recorded without being written a second time.
                                                if (item.IsRec)
                                                    recordStateChange = true;
                                                else
                                                    recordStateChange = RecFrame(item);
                                            }
                                            else
                                            {
                                                // Frames that may not be recorded go to the
                                                // pre-alarm buffer; frames pushed out of it are
                                                // written as key frames only, and only while the
                                                // schedule's record state is Playing.
                                                if (preBuffer.SecondsCapacity > 0) //add fullframe to preBuffer
                                                {
                                                    List<IDataItem> lfPre = preBuffer.AddFrame(item);

                                                    if (lfPre != null && lfPre.Count > 0)
                                                        if (schInfo.Recorder_RecordState == RecorderRecordState.Playing)
                                                            RecBuffer(lfPre, true, ForceRecording);
                                                }
                                            }

                                            // On a change of the schedule's record state, leaving
                                            // Playing asks for alarm FPS and entering Playing asks
                                            // for normal FPS, when dynamic FPS is on.
                                            if (!(schInfo.Recorder_RecordState == schInfo.Recorder_LastRecordState))
                                                if (schInfo.Recorder_LastRecordState == RecorderRecordState.Playing)//Przestajemy sie rejestrowac
                                                {
                                                    if (DynamicFPS.On)
                                                        requestedFPS = DynamicFPS.AlarmFPS;
                                                }
                                                else if (schInfo.Recorder_RecordState == RecorderRecordState.Playing)//zaczynamy sie rejestrowac
                                                {
                                                    if (DynamicFPS.On)
                                                        requestedFPS = DynamicFPS.NormalFPS;
                                                }

                                            break;
                                            #endregion Recording ON
                                    }
                                    if (requestedFPS > 0)
                                        SetFps(requestedFPS);
                                }
                            }
                            // Carries this frame's recorded result to the next frame's addToRecord
                            // check.
                            wasRec = recordStateChange;
                            #endregion
                            #region Rsping
                            // RTP is fed only after a key frame has been seen, so tracks start at
                            // decodable data; the tracks are created on the first such frame.
                            if (IsRtspEnabled && LastVideoKeyFrame != null)
                            {
                                if (!rtspInitialized)
                                    InitializeRtpStreams();

                                if (frame.head.StreamType == StreamType.Video || frame.head.StreamType == StreamType.Audio || frame.head.StreamType == StreamType.Event)
                                {
                                    ret = AddFrameToRtpStream(frame);
                                }
                            }
                            #endregion
                        }

                    }
                    catch (Exception ex)
                    {
                        Root.LogException(string.Format("CameraChannel::Work: {0} \n {1}", Name, ex));
                    }
                    #endregion
                    #region RecordingState changed

                    // Logs recording on and off only on a change of IsRecording between passes.
                    wasRecording = IsRecording;
                    if (wasRecordState != wasRecording)
                    {
                        if (!wasRecordState)
                            Root.LogCamera(LogType.RecordMode, Priority.Info, Confirm.NoConfirm, this, Quasaren.Common.Static.StaticTexts.text_recordingOn, null);
                        else
                            Root.LogCamera(LogType.RecordMode, Priority.Info, Confirm.NoConfirm, this, Quasaren.Common.Static.StaticTexts.text_recordingOff, null);
                    }
                    wasRecordState = wasRecording;

                    #endregion
                    #region Event iteration

                    try
                    {
                        OnLoopThread(cea);
                    }
                    catch (Exception)
                    {
                    }

                    #endregion

                    #region Sleep / Delay

                    // With no data the loop sleeps 1 ms (NeedRunning is true in the base) or 10 ms
                    // and notes the idle time. With data it sleeps 10 ms only once data has flowed
                    // without a break for over 3 s, so a busy stream still gives up CPU.
                    if (justSleepMethodType) // no data
                    {
                        if (NeedRunning)
                            Thread.Sleep(1);
                        else
                            Thread.Sleep(10);
                        timestampHalfSecond = DateTime.Now;
                    }
                    else
                    {
                        if (Time.IsTimeout(3, timestampHalfSecond))
                            Thread.Sleep(10);
                    }

                    #endregion
                }
            }
            #region Catch the exception thread
            catch (Exception ex)
            {
                Root.LogException(ex);
            }
            #endregion

            #region Close buffers etc!
            try
            {
                if (preBuffer != null)
                {
                    // Pre-alarm frames still held when the loop ends are written, subject to the
                    // schedule since panic is false.
                    List<IDataItem> lf = preBuffer.Flush();
                    RecBuffer(lf, false, false);
                }
            }
            catch
            {
                //do nothing
            }

            try
            {
                CloseRtpTracks();

                // Only Live is reset to Unknown; LiveLost is kept, so the lost state stays visible
                // after the worker ends.
                if (State == ECameraState.Live)
                    State = ECameraState.Unknown;

                LastVideoKeyFrame = null;

                if (groupFrames != null)
                    groupFrames.Clear();

                if (wasRecordState)
                    Root.LogCamera(LogType.RecordMode, Priority.Info, Confirm.NoConfirm, this, Quasaren.Common.Static.StaticTexts.text_recordingOff, null);

                OnStopPlayLive(new CameraEventArgs(this));
            }
            catch
            {
            }

            #endregion
        }

        #region Recording Time

        /// <summary>
        /// Record.Rec receives the item by reference and may replace it; the recorded stamp comes
        /// from the item it returns.
        /// </summary>
        private bool RecFrame(IDataItem item)
        {
            if (Record.Rec(ref item))
            {
                Stats.TimeStampLastFrameRecorded = item.DataTimeStamp;
                lastRecordTime = DateTime.Now;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes a list of buffered frames. With onlyFull, only key frames not yet recorded are
        /// candidates; otherwise every frame from the first video frame on is, so the recording
        /// starts with video. Panic skips the schedule check; other candidates each get a reset
        /// tmpScheduleInfo checked by Schedule.Record. Returns true when at least one frame was
        /// written.
        /// </summary>
        private bool RecBuffer(List<IDataItem> buffer, bool onlyFull, bool panic)
        {
            if (tmpScheduleInfo == null)
                tmpScheduleInfo = new ScheduleRun(RecorderSettings);
            tmpScheduleInfo.RecordTo = schInfo.RecordTo;
            if (buffer == null) return false;

            bool wasRec = false;
            int count = 0;
            int frameCount = 0;
            bool currnetFrameFound = false;
            for (int i = 0; i < buffer.Count; i++)
            {
                IDataItem id = buffer[i];

                bool normalFrameRec = false;

                if (id.IsVideoFrame)
                    currnetFrameFound = true;

                if (onlyFull)
                {
                    if (id.IsFullFrame && !id.IsRec)
                        normalFrameRec = true;
                }
                else
                    normalFrameRec = currnetFrameFound;

                if (panic || normalFrameRec)
                {
                    tmpScheduleInfo.Reset();
                    tmpScheduleInfo.FrameDateTime = id.DataTimeStamp;
                    tmpScheduleInfo.FrameType = ((DataFrame)id).head.FrameType;
                    tmpScheduleInfo.LastRecordedFrameTime = CameraStats.TimeStampLastFrameRecorded;
                    if (panic || Schedule.Record(tmpScheduleInfo, DynamicFPS.On))
                        if (RecFrame(id))
                        {
                            wasRec = true;
                            count++;
                        }
                }
                frameCount += id.BuffSize;
            }

            return wasRec;
        }

        #endregion Recording Time

        /// <summary>
        /// Otwarcie medium wejsciowego - smart card itp.
        /// </summary>
        protected virtual void OnWorkBegin()
        {
            // The stored resolution is emptied so the first video frame of the run sets it;
            // exceptions from OnStartPlayLive are swallowed.
            try
            {
                this.videoResolution = Size.Empty;
                OnStartPlayLive(new CameraEventArgs(this));
            }
            catch
            {
            }
        }

        public IDataItem GetLastVideoKeyFrame()
        {
            return LastVideoKeyFrame;
        }

        private void SaveFrame(DataFrame df, string mark = "")
        {
            string path = Path.Combine(@"c:\tmp\", Device.Name + "_" + ToString() + mark);
            string filename = path + @"\" + df.FrameId.ToString() + "_" + df.DataTimeStamp.ToString("hhmmss.fff") + "_" + df.VideoHeader.TimeStamp.ToString("hhmmss.fff") + (df.IsFullFrame ? "_full" : "") + ".bin";

            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);

            using (FileStream fi = new FileStream(filename, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read))
            {
                fi.Write(df.data, 0, df.data.Length);
            }
        }

        [NonSerialized]
        private GroupOfDecodedFrames groupFrames = null;

        /// <summary>
        /// Each call marks the channel as watched, which keeps IsWatching true for 2 s. Bytes are
        /// produced only from a key frame under 5 s old; otherwise null. The attribute pair lets
        /// the catch receive corrupted-state exceptions such as access violations on .NET
        /// Framework, so a decoder crash is logged instead of ending the process.
        /// </summary>
        [HandleProcessCorruptedStateExceptions, SecurityCritical]
        public byte[] GetImageBytes(ImageSize imgSize)
        {
            try
            {
                lock (varCameraChannel)
                {
                    IsWatching = true;

                    if (groupFrames == null)
                        groupFrames = new GroupOfDecodedFrames();

                    DataFrame df = LastVideoKeyFrame as DataFrame;
                    if (df != null && (DateTime.Now - df.DataTimeStamp).TotalSeconds < 5)
                        return groupFrames.GetImageBytes(df, imgSize);
                }
            }
            catch (Exception ex)
            {
                Root.LogException("CameraChannel:GetImageBytes " + ex);
            }
            return null;
        }
        /// <summary>
        /// Same freshness rule as GetImageBytes, without marking the channel watched. itemRef
        /// returns the frame used; all exceptions end in null. With a group, that group's privacy
        /// mask is painted on the image.
        /// </summary>
        public virtual Image GetImage(ImageSize imageSize, Group currentGroup, out IDataItem itemRef)
        {
            itemRef = null;
            try
            {
                lock (varCameraChannel)
                {
                    if (groupFrames == null)
                        groupFrames = new GroupOfDecodedFrames();

                    DataFrame df = LastVideoKeyFrame as DataFrame;
                    if (df != null && (DateTime.Now - df.DataTimeStamp).TotalSeconds < 5)
                    {
                        itemRef = df;
                        if (currentGroup == null)
                            return groupFrames.GetImage(df, imageSize);
                        else
                            return DrawMask(groupFrames.GetImage(df, imageSize), currentGroup);
                    }
                }
            }
            catch { }
            return null;
        }

        public Image GetImage(ImageSize imageSize, Group currentGroup)
        {
            IDataItem ref_;
            return GetImage(imageSize, currentGroup, out ref_);
        }

        /// <summary>
        /// Mask rectangles are stored as fractions of the image. For example (0.5, 0.25, 0.1, 0.2)
        /// on 1920x1080 fills x 960, y 270, width 192, height 216 in black. The image is changed in
        /// place and returned.
        /// </summary>
        public Image DrawMask(System.Drawing.Image img, Group currentGroup)
        {
            if (img != null && currentGroup.MaskSaver.IsMaskExist(this.QuasarenId) && currentGroup.MaskSaver.GetMaskById(this.QuasarenId).IsEnabled)
            {
                using (Graphics gfx = Graphics.FromImage(img))
                {
                    foreach (RectangleF rect in currentGroup.MaskSaver.GetMaskById(QuasarenId).RectangleList)
                        gfx.FillRectangle(Brushes.Black, new RectangleF(rect.X * img.Width, rect.Y * img.Height, rect.Width * img.Width, rect.Height * img.Height));
                }

                return img;
            }
            else
                return img;
        }

        /// <summary>
        /// Milliseconds per frame, truncated: 25 fps gives 40 and 30 fps gives 33; zero or negative
        /// rates give 0.
        /// </summary>
        public static int CalculateFrameTime(double fps)
        {
            if (fps > 0)
                return (int)(1000 / fps);
            return 0; //dzielenie przez zero
        }

        /// <summary>
        /// Szukanie klucza w dół
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="startIndex"></param>
        /// <param name="maxCount"></param>
        /// <param name="backDir"></param>
        /// <returns></returns>
        public static IDataItem FindKeyFrame(INBuffer2 buffer, ref int startIndex, int maxCount, bool backDir)
        {
            var tmp = (IDataItem)null;
            int lastIndex = 0;
            while (maxCount > 0)
            {
                maxCount--;
                tmp = buffer.GetFrame(startIndex, ref lastIndex, false);
                if (tmp != null)
                {
                    if (tmp.IsFullFrame)
                        return tmp;
                    else
                    {
                        if (backDir)
                            startIndex--;
                        else
                            startIndex = lastIndex;
                    }
                }
                else
                    return null;
            }
            return tmp;
        }

        /// <summary>
        /// Creates or overwrites the file; a null frame gives false, and IO exceptions reach the
        /// caller.
        /// </summary>
        protected bool WriteFrame(string path, byte[] frame)
        {
            if (frame == null)
                return false;

            FileStream fs = File.Create(path);
            fs.Write(frame, 0, frame.Length);
            fs.Close();
            return true;
        }

        /// <summary>
        /// Check this channel is rtsp turn on
        /// </summary>
        private bool IsRtspEnabled
        {
            // RTSP is active for this channel only while the shared RTSP server exists and runs
            // and this source's Enable is true.
            get
            {
                IRtpMediaSource source = (this as IRtpMediaSource);
                if (Root.QuasarenRtspServer != null && ((IServer)Root.QuasarenRtspServer).IsServerRunning())
                    return source.Enable;
                else
                    return false;
            }
        }

        /// <summary>
        /// Maps a frame type to an RTP codec. Known types outside the list get the _null codec and
        /// Unknown stays Unknown. The track is named "track" followed by the frame type's stream
        /// type.
        /// </summary>
        protected RtpMediaTrack CreateMediaTrack(FrameType ft)
        {
            Quasaren.Net.NvRTP.Common.Codec codec = Quasaren.Net.NvRTP.Common.Codec.Unknown;
            switch (ft)
            {
                #region Frame type mpjpgeg
                case FrameType.MJpeg:
                    codec = Quasaren.Net.NvRTP.Common.Codec.MJpeg;
                    break;
                #endregion Frame type mpjpgeg
                #region Frame type mpeg
                case FrameType.MPEGVol:
                case FrameType.MPEGI:
                case FrameType.MPEGPB:
                    codec = Quasaren.Net.NvRTP.Common.Codec.Mpeg4_ES;
                    break;
                #endregion Frame type mpeg
                #region Frame type H.264
                case FrameType.H264Idr:
                case FrameType.H264I:
                case FrameType.H264P:
                case FrameType.H264SPS:
                    codec = Quasaren.Net.NvRTP.Common.Codec.H264;
                    break;
                #endregion Frame type H.264
                #region Frame type H.265
                case FrameType.H265Idr:
                case FrameType.H265I:
                case FrameType.H265P:
                case FrameType.H265VPS:
                    codec = Quasaren.Net.NvRTP.Common.Codec.H265;
                    break;
                #endregion Frame type H.265
                #region Frame type g711
                case FrameType.G711:
                    codec = Quasaren.Net.NvRTP.Common.Codec.g711a; //A-law
                    break;
                #endregion Frame type g711
                #region Frame type g726
                case FrameType.G726_16:
                    codec = Quasaren.Net.NvRTP.Common.Codec.g726_16;
                    break;
                #endregion Frame type g726
                #region Frame type Mpa
                case FrameType.MPA:
                    codec = Quasaren.Net.NvRTP.Common.Codec.MPA;
                    break;
                #endregion Frame type Mpa
                #region Frame type g722
                case FrameType.G722:
                    codec = Quasaren.Net.NvRTP.Common.Codec.g722;
                    break;
                #endregion Frame type g722
                #region Frame type ADPCM
                case FrameType.Adpcm:
                    codec = Quasaren.Net.NvRTP.Common.Codec.ADPCM;
                    break;
                #endregion Frame type ADPCM
                default:
                    if (ft != FrameType.Unknown)
                        codec = Quasaren.Net.NvRTP.Common.Codec._null;
                    else
                        codec = Quasaren.Net.NvRTP.Common.Codec.Unknown;
                    break;
            }

            RtpMediaTrack track = RtpMediaTrack.CreateMediaTrack(codec);
            track.Name = track.Name = "track" + FrameTypeConst.GetStreamType(ft).ToString();
            return track;
        }

        /// <summary>
        /// Adding a video frame to RTP / RTSP stream
        /// </summary>
        /// <param name="df">video frame</param>
        /// <param name="track">video track</param>
        /// <returns>result</returns>
        private Quasaren.Common.Enums.ReturnCode AddVideoFrameToRtpStream(Quasaren.Common.Base.DataStream.DataFrame df, IRtpMediaTrack track)
        {
            // Derives the codec from the frame type and hands configuration frames (MPEG-4 VOL,
            // H.264 SPS, H.265 VPS) to the track once. Then it compares resolution and codec with
            // the first values seen, reinitializing on any difference; refuses non-key frames
            // after a gap; stamps each frame one frame period after the track's last frame; and
            // adds it.
            if (!RTSPVideoStreamEnable)
                return Quasaren.Common.Enums.ReturnCode.GeneralError;

            bool reset = false;
            Quasaren.Net.NvRTP.Common.Codec codec;

            switch (df.head.FrameType)
            {
                #region frame mjpeg
                case FrameType.MJpeg:
                    codec = Quasaren.Net.NvRTP.Common.Codec.MJpeg;
                    RtpMediaTrackMJPEG tmjpeg = track as RtpMediaTrackMJPEG;
                    if (tmjpeg != null)
                    {
                        // MJPEG carries no size in its payload header here, so the track gets the
                        // width and height from the frame header.
                        tmjpeg.Width = ((HeadFrameVideo)df.head).Resolution.Width;
                        tmjpeg.Height = ((HeadFrameVideo)df.head).Resolution.Height;
                    }
                    break;
                #endregion
                #region frame mpeg4
                case FrameType.MPEGPB:
                case FrameType.MPEGI:
                    codec = Quasaren.Net.NvRTP.Common.Codec.Mpeg4_ES;
                    break;
                case FrameType.MPEGVol:
                    codec = Quasaren.Net.NvRTP.Common.Codec.Mpeg4_ES;

                    // VOL data can arrive in pieces, so parsing continues on the same object until
                    // it is complete, and only then is the configuration set on the track.
                    if (Mpeg4ConfigData == null || !Mpeg4ConfigData.IsCompleted)
                    {
                        Mpeg4ConfigRtsp ldata = Mpeg4ConfigData;
                        if (ldata == null)
                            ldata = new Mpeg4ConfigRtsp();

                        ldata.Parse(df.data);
                        Mpeg4ConfigData = ldata;

                        if (Mpeg4ConfigData.IsCompleted)
                            ((RtpMediaTrackMPEG4ES)track).SetConfigAttribute(Mpeg4ConfigData.ToArray());
                    }

                    break;
                #endregion
                #region frame h264
                case FrameType.H264I:
                case FrameType.H264P:
                case FrameType.H264Idr:
                    codec = Quasaren.Net.NvRTP.Common.Codec.H264;
                    break;
                case FrameType.H264SPS:
                    codec = Quasaren.Net.NvRTP.Common.Codec.H264;

                    if (!IsInitRtspForH264)
                        IsInitRtspForH264 = ((RtpMediaTrackH264)track).SetConfigAttribute(df.data);

                    break;
                #endregion
                #region frame h265
                case FrameType.H265I:
                case FrameType.H265P:
                case FrameType.H265Idr:
                    codec = Quasaren.Net.NvRTP.Common.Codec.H265;
                    break;
                case FrameType.H265VPS:
                    codec = Quasaren.Net.NvRTP.Common.Codec.H265;
                    if (!isRtspH265Initialized)
                        isRtspH265Initialized = ((RtpMediaTrackH265)track).SetConfigAttribute(df.data);
                    break;
                #endregion
                default:
                    return ReturnCode.Undefined;
            }

            if (rtpVideoResolution != Size.Empty)
            {
                if (((HeadFrameVideo)df.head).Resolution != rtpVideoResolution)
                    reset = true;
            }
            else
                rtpVideoResolution = ((HeadFrameVideo)df.head).Resolution;

            if (rtpVideoCodec != Quasaren.Net.NvRTP.Common.Codec.Unknown)
            {
                if (rtpVideoCodec != codec)
                    reset = true;
            }
            else
                rtpVideoCodec = codec;

            // On a change in format the streams are rebuilt and the key frame is dropped, so
            // nothing more is sent until Work sees the next key frame; the triggering frame is not
            // sent.
            if (reset)
            {
                InitializeRtpStreams();
                LastVideoKeyFrame = null;
                return Quasaren.Common.Enums.ReturnCode.Ok;
            }


            // The timestamp is set from the average rate rather than the camera clock: at 25 fps
            // average, each frame is 40 ms after the previous one on the track.
            DateTime frameTimeOffset = track.LastFrameTime.AddMilliseconds(CalculateFrameTime(CameraStats.VideoFPSAverage));

            // A null previous frame makes the lifted comparison true, so the first frame starts a
            // segment. Trace: last id 100 and new id 101 continues; new id 102 starts a new
            // segment.
            if (lastVideoRtpFrame?.FrameId + 1 != df.FrameId)
                rtpStreamNewSegment = true;

            if (rtpStreamNewSegment)
                if (df.IsFullFrame)
                {
                    rtpStreamNewSegment = false;
                    lastVideoRtpFrame = null;
                }
                else
                    return Quasaren.Common.Enums.ReturnCode.Rtp_newSegment;

            track.AddFrame(df.data, frameTimeOffset, df.IsFullFrame);

            lastVideoRtpFrame = df;

            return Quasaren.Common.Enums.ReturnCode.Ok;
        }
        /// <summary>
        /// Adding a audio frame to RTP / RTSP stream
        /// </summary>
        /// <param name="df">audio frame</param>
        /// <param name="track">track</param>
        /// <returns>result</returns>
        private Quasaren.Common.Enums.ReturnCode AddAudioFrameToRtpStream(Quasaren.Common.Base.DataStream.DataFrame df, IRtpMediaTrack track)
        {
            // Same pattern as video: bit depth and frequency from the frame header, the codec from
            // the frame type, a reset on any change from the first values seen, and timestamps
            // spaced by the average audio frame period. A track that is not an audio track gives
            // NotImplemented.
            if (!RTSPAudioStreamEnable)
                return Quasaren.Common.Enums.ReturnCode.GeneralError;

            RtpMediaTrackAudio ta = track as RtpMediaTrackAudio;

            if (ta != null)
            {
                HeadFrameAudio haudio = (HeadFrameAudio)df.head;
                ta.Bits = (int)haudio.BitsPerSample;
                ta.Frequency = (int)haudio.SamplingFrequency;
            }
            else
                return Quasaren.Common.Enums.ReturnCode.NotImplemented;

            Quasaren.Net.NvRTP.Common.Codec codec;
            bool reset = false;

            switch (df.head.FrameType)
            {
                #region frame g711
                case FrameType.G711:
                    codec = Quasaren.Net.NvRTP.Common.Codec.g711a;
                    break;
                #endregion
                #region frame g726
                case FrameType.G726_16:
                    codec = Quasaren.Net.NvRTP.Common.Codec.g726_16;
                    break;
                #endregion
                #region frame Mpa
                case FrameType.MPA:
                    codec = Quasaren.Net.NvRTP.Common.Codec.MPA;
                    break;
                #endregion
                #region frame g722
                case FrameType.G722:
                    codec = Quasaren.Net.NvRTP.Common.Codec.g722;
                    break;
                #endregion
                #region frame ADPCM
                case FrameType.Adpcm:
                    codec = Quasaren.Net.NvRTP.Common.Codec.ADPCM;
                    break;
                #endregion
                default:
                    return Quasaren.Common.Enums.ReturnCode.Undefined;
            }

            if (rtpAudioCodec != Quasaren.Net.NvRTP.Common.Codec.Unknown)
            {
                if (rtpAudioCodec != codec)
                    reset = true;
            }
            else
                rtpAudioCodec = codec;

            if (rtpAudioBit > 0)
            {
                if (rtpAudioBit != ta.Bits)
                    reset = true;
            }
            else
                rtpAudioBit = ta.Bits;

            if (rtpAudioFrequency > 0)
            {
                if (rtpAudioFrequency != ta.Frequency)
                    reset = true;
            }
            else
                rtpAudioFrequency = ta.Frequency;

            if (reset)
            {
                InitializeRtpStreams();
                LastVideoKeyFrame = null;
                return Quasaren.Common.Enums.ReturnCode.Ok;
            }

            DateTime frameTimeOffset = track.LastFrameTime.AddMilliseconds(CalculateFrameTime(CameraStats.AudioFPSAverage));

            track.AddFrame(df.data, frameTimeOffset, true);

            return Quasaren.Common.Enums.ReturnCode.Ok;
        }

        /// <summary>
        /// Adding of other data to RTP / RTSP stream
        /// </summary>
        /// <param name="df">data df</param>
        /// <param name="track">RTP track</param>
        /// <returns>result</returns>
        private Quasaren.Common.Enums.ReturnCode AddOtherFrameToRtpStream(Quasaren.Common.Base.DataStream.DataFrame df, IRtpMediaTrack track)
        {
            // The whole frame, header included, is sent with the header's own timestamp instead of
            // a derived spacing.
            if (!RTSPOtherStreamEnable)
                return Quasaren.Common.Enums.ReturnCode.GeneralError;

            track.AddFrame(df.ToArray(), df.head.TimeStamp, true);

            return Quasaren.Common.Enums.ReturnCode.Ok;
        }

        /// <summary>
        /// Adding frame to RtpMediaTrack route
        /// </summary>
        /// <param name="df">data frame</param>
        /// <returns>Error code</returns>
        protected virtual Quasaren.Common.Enums.ReturnCode AddFrameToRtpStream(DataFrame df)
        {
            // A track is created the first time a stream type appears, from that frame's type, so
            // the first frame fixes the codec until the next reinit. Results of the per-media
            // methods are ignored: Ok is returned whenever a track exists.
            IRtpMediaTrack track;

            if (!RtpTracks.ContainsKey(df.head.StreamType))
            {
                track = CreateMediaTrack(df.head.FrameType);
                if (track != null)
                {
                    lock (RtpTracks)
                    {
                        RtpTracks[df.head.StreamType] = track;
                    }
                }
                else
                    return ReturnCode.GeneralError;
            }

            lock (RtpTracks)
            {
                track = RtpTracks[df.head.StreamType];
            }

            switch (df.head.StreamType)
            {
                case StreamType.Video:
                    this.AddVideoFrameToRtpStream(df, track);
                    break;
                case StreamType.Audio:
                    this.AddAudioFrameToRtpStream(df, track);
                    break;
                default:
                    this.AddOtherFrameToRtpStream(df, track);
                    break;
            }
            return Quasaren.Common.Enums.ReturnCode.Ok;
        }
        #endregion Devices Thread

        #region PTZ

        /// <summary>
        /// Checks if should do next action in ptz camera
        /// </summary>
        /// <param name="user">The user to check</param>
        /// <param name="cam">Camera he wants to control</param>
        /// <param name="status">Can he?</param>
        /// <returns>True for the beginning the user has control</returns>
        public static bool IsPtzAllow(User user, ICamera cam, ref string status)
        {
            // Control is granted when the last command is older than the PTZ idle time, when the
            // user's group priority is higher than the last controller's, or when it is the same
            // user. System users pass without claiming control; others claim it on both main and
            // division streams. On refusal, status names the controlling user and the wait: idle
            // time 30 and last command 12 s ago gives (int)(30-12)+1 = 19 seconds.
            ICameraPTZ camPtz = (ICameraPTZ)cam;
            if (DateTime.Now.AddSeconds(-Quasaren.Common.Static.Version.PtzIdleTime) > camPtz.PtzLastTimeStamp || user.OwnerGroup.Priority > camPtz.PtzLastPriority || user.ID == camPtz.PtzLastId)
            {
                if (user is SystemUser)
                {
                    status = null;
                    return true;
                }

                ICameraPTZ tmp = (ICameraPTZ)cam.StreamMain;
                tmp.PtzLastPriority = user.OwnerGroup.Priority;
                tmp.PtzLastTimeStamp = DateTime.Now;
                tmp.PtzLastId = user.ID;
                tmp = (ICameraPTZ)cam.StreamDivision;
                tmp.PtzLastPriority = user.OwnerGroup.Priority;
                tmp.PtzLastTimeStamp = DateTime.Now;
                tmp.PtzLastId = user.ID;
                status = null;
                return true;
            }

            string temp = Quasaren.Common.Static.StaticTexts.text_user + " " + ((QuasarenObject)Root.BaseQuasarenRoot.UserManager.GetUser(camPtz.PtzLastId)).Name + " " + Quasaren.Common.Static.StaticTexts.text_tookControlOfPTZ;
            if ((int)(Quasaren.Common.Static.Version.PtzIdleTime - (DateTime.Now - camPtz.PtzLastTimeStamp).TotalSeconds) <= Quasaren.Common.Static.Version.PtzIdleTime)
                temp += " (" + Quasaren.Common.Static.StaticTexts.text_PleaseWait + " " + ((int)(Quasaren.Common.Static.Version.PtzIdleTime - (DateTime.Now - camPtz.PtzLastTimeStamp).TotalSeconds) + 1) + "s)";

            status = temp;

            return false;
        }

        /// <summary>
        /// Only a null user (replaced by the currently logged-in user) or a system user goes
        /// through IsPtzAllow; any other user gets true here. A refusal message is written to the
        /// camera's StatusPTZ when the camera supports PTZ.
        /// </summary>
        public static bool IsPtzControlAllowed(Quasaren.Common.Base.Accounts.User user, Quasaren.Common.Interfaces.Devices.ICamera camera)
        {
            if ((user == null) || (user is Quasaren.Common.Base.Accounts.SystemUser))
            {
                Quasaren.Common.Base.Accounts.User userTmp = user ?? Root.BaseQuasarenRoot.UserManager.CurrentLogin.User;

                string statusTmp = "";

                if (!Quasaren.Devices.CameraChannel.IsPtzAllow(userTmp, camera, ref statusTmp))
                {
                    ICameraPTZ ir = camera as ICameraPTZ;
                    if (ir != null)
                        ir.StatusPTZ = statusTmp;
                    return false;
                }
            }
            return true;
        }

        #endregion PTZ

        #region Init - Close

        /// <summary>
        /// Creates the recorder, then points the read position at the newest buffered frame so a
        /// later worker does not replay older frames.
        /// </summary>
        protected override ReturnCode InitializeObjects()
        {
            InitializeRecorder();
            if (DataBuffer != null)
                varCameraChannel.currnetRecFrame = DataBuffer.LastAddFrame;

            varCameraChannel.lastRecFrame = 0;
            return ReturnCode.Ok;
        }

        public object SyncRun
        {
            get
            {
                if (syncRun == null) syncRun = new object();
                return syncRun;
            }
        }

        protected override void InitializeText()
        {
            base.InitializeText();
        }

        /// <summary>
        /// Subclasses can override this to supply another recorder type; it runs from
        /// InitializeObjects.
        /// </summary>
        protected virtual ReturnCode InitializeRecorder()
        {
            @record = new SRecorder(this);

            return ReturnCode.Ok;
        }

        #endregion

        #region Event handling

        /// <summary>
        /// On start play live
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnStartPlayLive(CameraEventArgs e)
        {
            // Event id counters start over with each play run, so AddEventFrame numbers each frame
            // type from 1 again.
            dictEventId = new ConcurrentDictionary<FrameType, int>();
            Stats.TimeStampLastPlayStart = DateTime.Now;
            Stats.TimeStampSettingsChanged = DateTime.Now;
        }

        /// <summary>
        /// Po zatrzymaniu playLive
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnStopPlayLive(CameraEventArgs e)
        {
            // Connection counts are reset when playing stops, since the connections that were
            // counted belonged to the stopped stream.
            varCameraChannel.activeConnectionCount = 0;
            Stats.TimeStampLastStopPlaying = DateTime.Now;
        }

        /// <summary>
        /// If Watching Changed
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnWatchingChanged(CameraEventArgs e)
        {
        }
        /// <summary>
        /// If you detect a movement
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnMotionDetected(MotionEventArgs e)
        {
            // IsMotion is captured before the stamp is updated, which makes it possible to tell a
            // rising edge. Zone ids inside the array update that zone's timestamp, and others are
            // ignored. Only on a rising edge is Input_MotionDetection signalled and a log written;
            // with the 2 s window, motion reported every second logs only once.
            bool State = IsMotion;
            Stats.TimeStampLastMotion = DateTime.Now;
            detectionLast = DateTime.Now;
            if (e.Data != null && e.Data.Zones != null)
            {
                foreach (var item in e.Data.Zones)
                {
                    if (MotionZones != null)
                        if (this.MotionZones.Length > item.id)
                        {
                            this.MotionZones[item.id].timestamp = item.timestamp;
                            this.MotionZones[item.id].id = item.id;
                        }
                }
            }

            if (IsMotion)
                if (IsMotion != State)
                    if (Root.LogSystemObject != null)
                    {
                        if (input_MotionDetection != null)
                            input_MotionDetection.SetOnChangesState();
                        ICurrentLogin cl = null;
                        if (Root.BaseQuasarenRoot != null)
                            cl = Root.BaseQuasarenRoot.CurrentLogin;
                        Root.LogSystemObject.AddLogDevice(LogType.MotionDetection, Priority.Info, DevTypes.Camera, Confirm.NoConfirm, cl, this.Device, this, text_LogMotionDetected);
                    }
        }

        /// <summary>
        /// Same rising-edge pattern as motion with IsComunicate's 5 s window: the log entry is
        /// written only when communication was not already active.
        /// </summary>
        protected virtual void OnComunicateDetected(ComunicateEventArgs e)
        {
            bool State = IsComunicate;
            Stats.TimeStampLastComunicate = DateTime.Now;
            if (IsComunicate)
                if (IsComunicate != State)
                    if (Root.LogSystemObject != null)
                    {
                        ICurrentLogin cl = null;
                        if (Root.BaseQuasarenRoot != null)
                            cl = Root.BaseQuasarenRoot.CurrentLogin;
                        Root.LogSystemObject.AddLogDevice(LogType.ComunicateDetection, Priority.Info, DevTypes.Camera, Confirm.NoConfirm, cl, this.Device, this, text_LogComunicateDetected);
                    }
        }

        protected virtual void OnNewFrameInBuffer(CameraEventArgs e)
        {
            //evnet NewFrameInBuffer do nothing in default
        }

        /// <summary>
        /// Only a switch to Off is logged; AlarmRecord changes are silent here.
        /// </summary>
        protected virtual void OnRecordingStateChanged(CameraEventArgs e)
        {
            if (Root.LogSystemObject != null)
            {
                switch (this.RecordingMode)
                {
                    case RecMode.Off:
                        Root.LogCamera(LogType.RecordMode, Priority.Info, Confirm.NoConfirm, this, Quasaren.Common.Static.StaticTexts.text_recordingOff, null);
                        break;
                    case RecMode.AlarmRecord:
                        break;
                }
            }
        }

        protected virtual void OnPtzPropertyChanged(CameraEventArgs e)
        {
        }

        protected virtual void OnVideoLost(CameraEventArgs e)
        {
        }

        #endregion

        #region State

        /// <summary>
        /// Playback video if changes the state
        /// </summary>
        /// <param name="e">args</param>
        protected virtual void OnStateChanged(CameraEventArgs e)
        {
            // Sets the status text for the new state. A first Live after GoLive following a loss
            // logs the recovery. LiveLost straight after Live logs the loss and raises the lost
            // flag. Entering Unknown always stops the worker.
            switch (State)
            {
                case ECameraState.Live:
                    if ((LastState == ECameraState.GoLive) && StreamWaslost)
                    {
                        OnStreamRecover();
                        varCameraChannel.streamWaslost = false;
                    }
                    TextState = "";
                    break;
                case ECameraState.GoLive_auth:
                case ECameraState.DeviceNotFound:
                case ECameraState.Stopped:
                    TextState = "";
                    break;
                case ECameraState.GoLive:
                case ECameraState.GoingLive:
                    TextState = text_StateGoToLive;
                    break;
                case ECameraState.LiveLost: // lost connection
                    if (LastState != ECameraState.Unknown)
                        TextState = text_StateLiveLost;
                    if (LastState == ECameraState.Live)
                    {
                        OnLiveLost();
                        StreamWaslost = true;
                    }
                    Stats.TimeStampLastStopPlaying = DateTime.Now;
                    break;
                default:
                    TextState = "";
                    Stats.TimeStampLastStopPlaying = DateTime.Now;
                    break;

            }
            if (State == ECameraState.Unknown)
                StopThread();
        }

        protected virtual void OnLoopThread(CameraEventArgs e)
        {
            if (LoopThread != null)
                LoopThread(this, e);
        }

        /// <summary>
        /// Status text. In the case of general information need to override the property
        /// </summary>
        [XmlIgnore]
        public override string TextState
        {
            // The text is computed from State on every read, and is empty while an IP device is
            // disconnected.
            get
            {
                if (Device is IDeviceIP)
                    if (!(Device as IDeviceIP).IsConnected)
                    {
                        return "";
                    }
                return GetTextState(State);
            }
            set
            {
                base.TextState = value;
            }
        }

        /// <summary>
        /// Only the GoLive, GoingLive, LiveLost, StreamNotFound and ConnectionsLimitExceeded states
        /// produce text; every other state maps to an empty string.
        /// </summary>
        public string GetTextState(ECameraState s)
        {
            switch (s)
            {
                case ECameraState.Live:
                case ECameraState.GoLive_auth:
                case ECameraState.DeviceNotFound:
                case ECameraState.Stopped:
                    return "";
                case ECameraState.GoLive:
                case ECameraState.GoingLive:
                    return text_StateGoToLive;
                case ECameraState.LiveLost:
                    return text_StateLiveLost;
                case ECameraState.StreamNotFound:
                    return Quasaren.Common.Static.StaticTexts.text_StreamNotFound;
                case ECameraState.ConnectionsLimitExceeded:
                    return Quasaren.Common.Static.StaticTexts.text_ConnectionsLimitExceeded;
                case ECameraState.Unknown:
                default:
                    return "";
            }
        }

        /// <summary>
        /// Part of the when you lose the stream
        /// </summary>
        protected virtual void OnLiveLost()
        {
            Root.LogCamera(LogType.StreamLost, Priority.Warning, Confirm.NoConfirm, this, Quasaren.Common.Static.StaticTexts.text_LossOfStream, null);
        }

        /// <summary>
        /// Part of what to do when it returns
        /// </summary>
        protected virtual void OnStreamRecover()
        {
            Root.LogCamera(LogType.StreamSource, Priority.Warning, Confirm.NoConfirm, this, Quasaren.Common.Static.StaticTexts.text_streamRecovered, null);
        }

        #endregion

        #region Event Frame to the buffer for execution

        /// <summary>
        /// Event handling method needs to be included in the 'switch'
        /// </summary>
        /// <param name="df">ramka naura Event</param>
        /// <returns>true jest jeszcze jest tlo do wykonania</returns>
        protected virtual ReturnCode OnDataEventFrameDetected(DataFrame df)
        {
            // Dispatches event frames by type. StreamLost with a configured delay starts one
            // background action, which waits that many seconds while polling every 10 ms and stops
            // early when actionStreamLost is cleared (a video frame or StopLive), then runs
            // OnEventConnection. That branch returns NotImplemented. Thermal and unlisted types do
            // nothing; a null frame returns NullReference.
            ReturnCode ret = ReturnCode.NotImplemented;
            if (df != null)
                switch (df.head.FrameType)
                {
                    #region Frame 'ALW'
                    case FrameType.StreamLost:
                        if (Quasaren.Common.Root.Setup.StreamLostEventDelay > 0)
                        {
                            if (actionStreamLost == null)
                            {
                                actionStreamLost = () =>
                                {
                                    var prevStamp = DateTime.Now;
                                    try
                                    {
                                        while (!Time.IsTimeout(Root.Setup.StreamLostEventDelay, prevStamp))
                                        {
                                            System.Threading.Thread.Sleep(10);
                                            if (actionStreamLost == null) return;
                                        }

                                        OnEventConnection(df);

                                    }
                                    catch
                                    {
                                    }
                                    actionStreamLost = null;
                                };
                                // Only one delayed action exists at a time; further StreamLost
                                // frames while one is pending are absorbed by it.
                                actionStreamLost.BeginInvoke(null, null);
                            }
                        }
                        else
                            ret = OnEventConnection(df);
                        break;
                    #endregion
                    #region Frame 'Connection'
                    case FrameType.Communicate:
                        ret = OnEventComunicateDetected(df);
                        break;
                    #endregion
                    #region Frame 'Motion'
                    case FrameType.Motion1:
                        ret = OnEventMotionDetected(df);
                        break;
                    #endregion
                    #region Frame 'IODigitalInput'
                    case FrameType.IODigitalInput:
                        ret = OnEventDigitalInput(df);
                        break;
                    #endregion 
                    #region Frame 'PropertyChanged'
                    case FrameType.PropertyChanged:
                        ret = OnEventPropertyChanged(df);
                        break;
                    #endregion
                    #region Frame 'SerialDataReceived'
                    case FrameType.SerialDataReceived:
                        ret = OnEventSerialDataReceived(df);
                        break;
                    #endregion
                    #region 'UnstableConnection'
                    case FrameType.UnstableConnection:
                        ret = OnEventUnstableConnection(df);
                        break;
                    #endregion
                    #region Thermparams
                    case FrameType.Thermal:
                        break;
                    #endregion
                }
            else
                ret = ReturnCode.NullReference;

            return ret;
        }

        /// <summary>
        /// StreamNotFound and ConnectionsLimitExceeded are kept because they say more than
        /// LiveLost; any other state becomes LiveLost, which also ends the worker loop.
        /// </summary>
        protected virtual ReturnCode OnEventConnection(DataFrame df)
        {
            if (State != ECameraState.StreamNotFound && State != ECameraState.ConnectionsLimitExceeded)
                State = ECameraState.LiveLost;
            return ReturnCode.Ok;
        }

        protected virtual ReturnCode OnEventDigitalInput(DataFrame df)
        {

            return ReturnCode.Ok;
        }


        protected virtual ReturnCode OnEventPropertyChanged(DataFrame df)
        {


            return ReturnCode.Ok;
        }


        protected virtual ReturnCode OnEventSerialDataReceived(DataFrame df)
        {

            return ReturnCode.NotImplemented;
        }


        protected virtual ReturnCode OnEventUnstableConnection(DataFrame df)
        {

            return ReturnCode.NotImplemented;
        }

        /// <summary>
        /// Motion data is parsed from offset 0 of the payload; when parsing yields null, the event
        /// is still raised without zone data.
        /// </summary>
        protected virtual ReturnCode OnEventMotionDetected(DataFrame df)
        {
            MotionEventArgs evArg = new MotionEventArgs();

            if (df.data != null)
            {
                DataEventMotion d = DataEventMotion.Create(df.data, 0);
                if (d != null)
                    evArg.Data = d;
            }

            OnMotionDetected(evArg);
            return ReturnCode.Ok;
        }

        /// <summary>
        /// The renewal frame put in the buffer by OnEverySecond only restores the saved stamp when
        /// it is newer, and raises no event or log. Any other communicate frame is a real
        /// detection.
        /// </summary>
        protected virtual ReturnCode OnEventComunicateDetected(DataFrame df)
        {
            if (object.ReferenceEquals(df, comunicateRenewFrame))
            {
                if (comunicateRenewStamp > Stats.TimeStampLastComunicate)
                    Stats.TimeStampLastComunicate = comunicateRenewStamp;
                return ReturnCode.Ok;
            }

            ComunicateEventArgs evArg = new ComunicateEventArgs();

            if (df.data != null)
            {
            }

            OnComunicateDetected(evArg);
            return ReturnCode.Ok;
        }

        /// <summary>
        /// Local recordings win; otherwise a remote recorder reporting IsRecord counts.
        /// </summary>
        public virtual bool HasRecords
        {
            get
            {
                if (HasLocalRecords)
                    return true;

                var thisRemote = this as IRemoteRecorder;
                if (this is IRemoteRecorder && (thisRemote.RemoteRecordInfo?.IsRecord == true))
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// True whenever a recorder root folder is configured, whether or not anything has been
        /// written yet.
        /// </summary>
        public virtual bool HasLocalRecords => !string.IsNullOrEmpty(this.Record?.RootFolder);
        #endregion

        #region Process input feed

        public void ProcessDataInput()
        {
        }

        #endregion Process input feed

        #region Strumienie, bufor, recorder

        protected Quasaren.FileSystem.Recorder.Recorder @record = null;

        /// <summary>
        /// dostep do zasobu nagrania
        /// </summary>
        [XmlIgnore]
        public IRecorder Record
        {
            get
            {
                return this.@record;
            }
            // The value is cast to the concrete Recorder type, so a non-null recorder of another
            // type throws InvalidCastException.
            set
            {
                this.@record = (Quasaren.FileSystem.Recorder.Recorder)value;
            }
        }

        public Quasaren.FileSystem.Recorder.Recorder Recorder
        {
            get { return this.@record; }
            set { this.@record = value; }
        }

        public virtual bool IsOpen
        {
            get { return @record.IsOpen; }
        }

        /// <summary>
        /// Local recorder range first, then remote info; with neither, MinValue here and MaxValue
        /// for RecordTo, giving an unbounded range.
        /// </summary>
        public virtual DateTime RecordFrom
        {
            get
            {
                if (HasLocalRecords)
                    return @record.RecordFrom;

                var remoteInfo = (this as IRemoteRecorder)?.RemoteRecordInfo;
                if (remoteInfo != null)
                    return remoteInfo.RecordFrom;

                return DateTime.MinValue;
            }
        }

        public virtual DateTime RecordTo
        {
            get
            {
                if (HasLocalRecords)
                    return @record.RecordTo;

                var remoteInfo = (this as IRemoteRecorder)?.RemoteRecordInfo;
                if (remoteInfo != null)
                    return remoteInfo.RecordTo;

                return DateTime.MaxValue;
            }
        }

        public virtual double UsagePercent
        {
            get { return @record.UsagePercent; }
        }

        #endregion

        #region External

        public int TotalConnectionCount
        {
            get { return varCameraChannel.totalConnectionCount; }
        }

        [XmlIgnore]
        public DateTime LastConnectionStamp
        {
            get { return varCameraChannel.lastConnectionStamp; }
            set { varCameraChannel.lastConnectionStamp = value; }
        }

        public int ActiveConnectionCount
        {
            get { return varCameraChannel.activeConnectionCount; }
        }

        /// <summary>
        /// With auto-disconnect active, a new viewer reconnects a disconnected IP device. Both
        /// counters grow under syncActiveConnection, which is created on first use.
        /// </summary>
        public virtual void ActiveConnectionCountIncrease()
        {
            if (Quasaren.Common.Root.ConnectionManagementSetup.AutoDisconnectingActive)
                if (this.Device is DeviceIP && !(this.Device as DeviceIP).IsConnected)
                    DeviceIP.ConnectAndPlay(this.Device as DeviceIP, true);

            if (syncActiveConnection == null) syncActiveConnection = new object();
            lock (syncActiveConnection)
            {
                varCameraChannel.activeConnectionCount++;
                varCameraChannel.totalConnectionCount++;
            }

            frameNumber = 1;
        }

        /// <summary>
        /// The active count never drops below zero, so extra decreases are ignored.
        /// </summary>
        public virtual void ActiveConnectionCountDecrease()
        {
            lock (syncActiveConnection)
            {
                if (varCameraChannel.activeConnectionCount > 0)
                {
                    varCameraChannel.activeConnectionCount--;
                }
            }
        }

        #region Audio

        /// <summary>
        /// If we are talking to the Input audio
        /// </summary>
        [XmlIgnore]
        public virtual bool IsAudioIn
        {
            get
            {
                return varCameraChannel.bIsAudioIn;
            }
            protected set
            {
                varCameraChannel.bIsAudioIn = value;
            }
        }

        /// <summary>
        /// If we have an audio conversation exit
        /// </summary>
        [XmlIgnore]
        public virtual bool IsAudioOut
        {
            get
            {
                return varCameraChannel.bIsAudioOut;
            }
            protected set
            {
                varCameraChannel.bIsAudioOut = value;
            }
        }

        #endregion Audio

        #region Motion			

        /// <summary>
        /// Motion stays active for 2 seconds after the last motion event.
        /// </summary>
        public virtual bool IsMotion
        {
            get
            {
                return Time.IsTimeout(2, Stats.TimeStampLastMotion) ? false : true;
            }
        }

        /// <summary>
        /// Only devices implementing IThermalExtras are checked; any analytic reporting detection
        /// is enough.
        /// </summary>
        public virtual bool IsThermalDetected
        {
            get
            {
                if (Device is IThermalExtras)
                    foreach (var thermalItem in thermalAnalytics)
                        if (thermalItem.IsAnalyticDetected)
                            return true;

                return false;
            }
        }

        private bool IsRecordablethermalAnalyticDetected
        {
            get
            {
                if (Device is IThermalExtras)
                    foreach (var analytics in thermalAnalytics)
                        if (analytics.IsRecorded && analytics.IsAnalyticDetected)
                            return true;

                return false;
            }
        }

        /// <summary>
        /// AnalyticsExtras
        /// </summary>
        public virtual bool IsAnalyticDetected
        {
            // Uses the Analytics property, so a missing array reads as empty and gives false.
            get
            {
                foreach (var analytics in Analytics)
                {
                    if (analytics.IsAnalyticDetected)
                        return true;
                }
                return false;
            }
        }

        private bool IsRecordableAnalyticDetected
        {
            get
            {
                if (Device is IAnalyticsExtras)
                    foreach (var analytics in this.analytics)
                    {
                        if (analytics.IsRecorded && analytics.IsAnalyticDetected)
                            return true;
                    }

                return false;
            }
        }

        #endregion Motion

        #region Alarm

        /// <summary>
        /// check alarm state
        /// </summary>
        public virtual bool IsAlarm
        {
            // True while any digital input of the device is active, or for 5 s after
            // ActivateAlarm.
            get
            {
                foreach (DI di in (ArrayList)((IDIOControl)Device).DIO.Inputs)
                    if (di.Value)
                        return true;

                return Time.IsTimeout(5, Stats.TimeStampAlarmActivated) ? false : true;
            }
        }

        /// <summary>
        /// communication detection state
        /// </summary>
        public virtual bool IsComunicate
        {
            // Communication stays active for 5 seconds after the last stamp; OnEverySecond's
            // renewal keeps that window tied to the last real event.
            get
            {
                return Time.IsTimeout(5, Stats.TimeStampLastComunicate) ? false : true;
            }
        }

        public virtual bool IsFixed
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// aktywacja alarmu na obecnoscia na czujniku
        /// </summary>
        public virtual void ActivateAlarm()
        {
            // Opens the 5 second alarm window read by IsAlarm and logs a system event.
            Stats.TimeStampAlarmActivated = DateTime.Now;
            Root.LogDevice(LogType.SystemEvent, Priority.Info, Confirm.NoConfirm, Device, this, Quasaren.Common.Static.StaticTexts.text_alarm, null);
        }

        #endregion Alarm

        #region Misc

        /// <summary>
        /// Forwards to the owning Device, which must be a Quasaren.Devices.Device for the cast to
        /// succeed.
        /// </summary>
        protected void SetInputState(int inputNb, bool state)
        {
            ((Quasaren.Devices.Device)this.Device).UpdateInputState(inputNb, state);
        }

        protected void SetOutputState(int outputNb, bool state)
        {
            ((Quasaren.Devices.Device)this.Device).UpdateOutputState(outputNb, state);
        }

        /// <summary>
        /// Whether we are currently recording the alarm recording stream
        /// </summary>
        public virtual bool IsPanic
        {
            get
            {
                return Root.IsPanic;
            }
        }

        /// <summary>
        /// Whether this stream should be open permanently.. and causes reconnection upon connection failure
        /// </summary>
        protected virtual bool NeedRunning
        {
            // Subclasses return false to make the idle worker sleep 10 ms instead of 1 ms per
            // pass.
            get
            {
                return true;
            }
        }
        #endregion Misc

        #endregion External

        /// <summary>
        /// Matches the drive by the first two characters of the root folder, for example "D:" for a
        /// folder on drive D. No matching drive entry gives Off, and no folder gives Empty.
        /// </summary>
        public ParamStatus HddStatus
        {
            get
            {
                if (string.IsNullOrEmpty(Record?.RootFolder))
                    return ParamStatus.Empty;

                if (!string.IsNullOrEmpty(Record?.RootFolder))
                {
                    var hddStatusObject = Root.CurrentHddStatus
                                               .FirstOrDefault(x => x.Drive.Contains(Record?.RootFolder.Substring(0, 2)));
                    if (hddStatusObject == null)
                        return ParamStatus.Off;

                    hddStatus = hddStatusObject.Status;
                }
                return hddStatus;
            }
        }
        #region motion zone

        [XmlIgnore]
        public MotionZone[] MotionZones
        {
            get
            {
                if (MotionZonesCount > 0 && motionZones == null)
                    InitMotionZones();
                return motionZones;
            }
            protected set { motionZones = value; }
        }

        public virtual int MotionZonesCount
        {
            get
            {
                if (motionZones != null)
                    return motionZones.Length;
                else
                    return 0;
            }
        }

        /// <summary>
        /// Replaces the zones with fresh MotionZone objects, keeping the current count.
        /// </summary>
        protected void InitMotionZones()
        {
            MotionZone[] motionZoneTemp = new MotionZone[MotionZonesCount];
            for (int i = 0; i < motionZoneTemp.Length; i++)
                motionZoneTemp[i] = new MotionZone();

            motionZones = motionZoneTemp;
        }
        #endregion

        #region Time stuff

        /// <summary>
        /// Is forced recording was working last time
        /// </summary>
        [XmlIgnore]
        public bool ForceRecordingWas { get { return forceRecordingWas; } }

        /// <summary>
        /// Return true when the transmitter is forced to record and do not check the schedule
        /// </summary>
        [XmlIgnore]
        public bool ForceRecording
        {
            // Panic always forces recording. Otherwise recording is forced from PreAlarm seconds
            // before the last force stamp to PostAlarm seconds after it. For example, forced at t0
            // with PostAlarm 5, it stays true until t0+5 s. Every read also updates
            // forceRecordingWas.
            get
            {
                if (Root.IsPanic)
                {
                    forceRecordingWas = true;
                    return true;
                }
                else
                {
                    //if time has set of forced recording.
                    if (TimeStampLastForce > DateTime.MinValue)
                    {
                        if (TimeStampLastForce.AddSeconds(-RecorderSettings.PreAlarm) < DateTime.Now && TimeStampLastForce.AddSeconds(RecorderSettings.PostAlarm) > DateTime.Now)
                        {
                            forceRecordingWas = true;
                            return true;
                        }
                    }
                }

                forceRecordingWas = false;
                return false;
            }
            // Setting true restarts the forced window from now; false clears it at once.
            set
            {
                if (value)
                    TimeStampLastForce = DateTime.Now;
                else
                    TimeStampLastForce = DateTime.MinValue;
            }
        }
        #endregion

        #region Stream options

        /// <summary>
        /// Aspect Ratio
        /// </summary>
        public AspectRatio VideoAspectRatio
        {
            get
            {
                return videoAspectRatio;
            }
            set
            {
                videoAspectRatio = value;
            }
        }

        /// <summary>
        /// Is Preview Playback Enable
        /// </summary>
        public virtual bool PreviewPlaybackEnabled
        {
            // Preview playback needs recordings on the division stream, either seen from the main
            // stream or from the division stream itself.
            get
            {
                if (HasDivisionStream && ((CameraChannel)StreamDivision).HasRecords)
                    return true;

                if (IsDivisionStream && HasRecords)
                    return true;

                return false;
            }
        }

        #endregion Stream options

        #region Options in the recording

        /// <summary>
        /// Recording settings
        /// </summary>
        public StreamRecordingSettings RecorderSettings
        {
            // When no settings object exists, one is built from the schedule's PreAlarm and
            // Interval.
            get
            {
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

        /// <summary>
        /// Per-frame-type sequence counters; OnStartPlayLive creates a fresh dictionary for each
        /// run.
        /// </summary>
        [NonSerialized]
        [XmlIgnore]
        private ConcurrentDictionary<FrameType, int> dictEventId;

        /// <summary>
        /// Accepts only event frames. A frame with id 0 gets the next number for its type, for
        /// example the first Motion1 gets 1 and the second gets 2, with each type counted
        /// separately. Frames with a nonzero id keep it. The frame then goes into DataBuffer for
        /// the worker to handle.
        /// </summary>
        internal bool AddEventFrame(DataFrame df)
        {
            if (df == null || df.head.StreamType != StreamType.Event)
                return false;
            if (dictEventId == null)
                dictEventId = new ConcurrentDictionary<FrameType, int>();
            if (df.head.Id == 0)
            {
                int id = 0;
                dictEventId.TryGetValue(df.head.FrameType, out id);
                dictEventId[df.head.FrameType] = ++id;
                df.head.Id = (uint)id;
            }
            DataBuffer.AddFrame(df);
            return true;
        }

        #endregion Options in the recording

        /// <summary>
        /// Creates special playback channel on this camera
        /// </summary>
        /// <returns></returns>
        public IVirtualCamera CreatePlaybackChannel()
        {
            // A local recorder gives a VirtualCamera, otherwise the remote hook is used; if
            // neither yields a channel, an EmptyVirtualCamera is returned, so the result is never
            // null.
            IVirtualCamera vCam = null;

            if (HasLocalRecords)
                vCam = Quasaren.Devices.VirtualCamera.VirtualCamera.GetVirtualCamera(this);
            else
                vCam = CreatePlaybackChannelRemote();

            if (vCam == null)
                vCam = new Quasaren.Devices.VirtualCamera.EmptyVirtualCamera(this);

            return vCam;
        }
        /// <summary>
        /// Creates special export channel on this camera
        /// </summary>
        /// <returns></returns>
        public IVirtualCamera CreateExportChannel()
        {
            IVirtualCamera vCam = null;
            if (HasLocalRecords)
                vCam = Quasaren.Devices.VirtualCamera.VirtualCamera.GetVirtualCamera(this);
            else
                vCam = CreateExportChannelRemote();

            if (vCam == null)
                vCam = new Quasaren.Devices.VirtualCamera.EmptyVirtualCamera(this);

            return vCam;
        }
        /// <summary>
        /// Creates camera stream (see camera record)
        /// </summary>
        /// <returns></returns>
        public virtual IVirtualCamera CreateExportChannelRemote()
        {
            return null;
        }
        public virtual IVirtualCamera CreatePlaybackChannelRemote()
        {
            return null;
        }

        public override string ToString()
        {
            return Name;
        }

        #region Device Analytics

        /// <summary>
        /// Never returns null: a missing array is replaced by an empty one and stored.
        /// </summary>
        public Analytics[] Analytics
        {
            get
            {
                if (analytics == null)
                    analytics = new Analytics[0];
                return analytics;
            }
            set
            {
                analytics = value;
            }
        }

        public Quasaren.Common.Base.Motion.ThermalAnalytics[] Thermal
        {
            get
            {
                if (thermalAnalytics == null)
                    thermalAnalytics = new Quasaren.Common.Base.Motion.ThermalAnalytics[0];
                return thermalAnalytics;
            }
            set
            {
                thermalAnalytics = value;
            }
        }

        /// <summary>
        /// Reads the field directly, so it gives 0 when the array is null without allocating one.
        /// </summary>
        public virtual int AnalyticsCount
        {
            get
            {
                if (analytics != null)
                    return analytics.Length;
                else
                    return 0;
            }
        }

        #endregion Device Analytics

        /// <summary>
        /// Dynamic frame rate parameters
        /// </summary>
        [Serializable]
        public class DynamicFPSParams
        {
            /// <summary>
            /// AlarmFPS defaults to 25 and NormalFPS to 0, which reads back as 2. Both getter and
            /// setter clamp: normal to at least 2, alarm to at least 10. For example, setting
            /// AlarmFPS to 5 stores 10.
            /// </summary>
            private bool on = false;
            private int normalFPS;
            private int alarmFPS = 25;

            public bool On
            {
                get { return on; }
                set { on = value; }
            }

            public int NormalFPS
            {
                get
                {
                    if (normalFPS < 2)
                        normalFPS = 2;
                    return normalFPS;
                }
                set
                {
                    if (value < 2)
                        normalFPS = 2;
                    else
                        normalFPS = value;
                }
            }

            public int AlarmFPS
            {
                get
                {
                    if (alarmFPS < 10)
                        alarmFPS = 10;
                    return alarmFPS;
                }
                set
                {
                    if (value < 10)
                        alarmFPS = 10;
                    else
                        alarmFPS = value;
                }
            }
        }

        /// <summary>
        /// Persisted settings together with runtime-only fields; everything marked NonSerialized
        /// starts at its default after deserialization.
        /// </summary>
        [Serializable]
        protected class VariablesCameraChannel
        {
            #region Variable - general

            public Schedule schedule;
            private ECameraState state;

            [NonSerialized]
            private ECameraState lastState;

            public Quasaren.PTZcontrol.PTZ ptzPacketMaker;

            public ECameraState State
            {
                get { return state; }
                // Every assignment moves the old value into lastState, even when the value does
                // not change; the outer State property assigns only on a real change.
                set
                {
                    lastState = state;
                    state = value;
                }
            }
            [XmlIgnore]
            public ECameraState LastState
            {
                get { return lastState; }
                private set { lastState = value; }
            }

            #region Stream overload - dynamic fps

            internal DynamicFPSParams dynamicFPS = new DynamicFPSParams();

            #endregion Stream overload - dynamic fps
            #region Time

            public DateTime lastConnectionStamp = DateTime.MinValue;

            #endregion Time

            /// <summary>
            /// NonSerialized, so connection counts always start at zero after deserialization;
            /// OnStopPlayLive also resets the active count.
            /// </summary>
            [NonSerialized]
            public int activeConnectionCount = 0;

            [NonSerialized]
            public int totalConnectionCount = 0;

            /// <summary>
            /// Zezwolenie na włączanie działalności z poziomu menu kontekstowego
            /// </summary>
            public bool AllowEnabledDisabledFromContexMenu = false;
            public bool debugMode = false;

            public int id = -1;

            public byte ptzId = 0;

            /// <summary>
            /// One of control speeds for keyboard mounted 
            /// </summary>
            public byte ptzKeyboardSpeed = 30;

            /// <summary>
            /// dekodowanie obrazka, numer klatki
            /// </summary>
            public int nrFrame = 0;

            /// <summary>
            /// Current records buffer position.
            /// </summary>
            [NonSerialized]
            public int currnetRecFrame = 0;
            /// <summary>
            /// Last registered buffer position.
            /// </summary>
            [NonSerialized]
            public int lastRecFrame = 0;

            public bool bPtz = false;

            /// <summary>
            /// New channels record in AlarmRecord mode, which is the only mode Work writes frames
            /// in.
            /// </summary>
            public Quasaren.Common.Enums.RecMode recordMode = RecMode.AlarmRecord;

            [NonSerialized]
            public bool streamWaslost = false;

            #endregion Variable - general

            public byte[] packetBuffer = new byte[100];

            public Quasaren.Common.Enums.PTZ.PTZprotocolType ptzProtocol = PTZprotocolType.Unknown;
            public bool isDisabled = false;
            public bool isSequence = true;
            public bool isInFilter = true;
            /// <summary>
            /// Initial buffer size read by InitVar; SetBufforSize overwrites it with the size
            /// actually applied.
            /// </summary>
            public int bufforSize = 50;

            [NonSerialized]
            public DateTime timestampLastPtzCommand = DateTime.MinValue;
            [NonSerialized]
            public byte[] bitmapData = null;
            [NonSerialized]
            public DateTime lastBitmapDataStamp = DateTime.MinValue;

            #region RS

            public string rtspPath;
            public string rtspDescription;
            public bool rtspEnable;
            public bool videoStreamEnable;
            public bool audioStreamEnable;
            public bool otherStreamEnable;
            /// <summary>
            /// It is true if currently used by the audio input channel
            /// </summary>
            public bool bIsAudioIn;
            /// <summary>
            /// It is true if currently used by the audio output channel
            /// </summary>
            public bool bIsAudioOut;

            public bool bAllowRtspUnauthorized;
            [NonSerialized]
            public bool bInitRtspForH264;
            /// <summary>
            /// RTP tracks
            /// </summary>
            [NonSerialized]
            public System.Collections.Generic.SortedList<Quasaren.Common.Enums.StreamType, IRtpMediaTrack> tracks;
            /// <summary>
            /// Конфигурационная информация для потока MPEG4
            /// </summary>
            [NonSerialized]
            public Mpeg4ConfigRtsp mpeg4Config = null;

            #endregion RS

            #region External_Software

            /// <summary>
            /// Buffer
            /// </summary>
            [NonSerialized]
            public INBuffer2 dataBuffer = null;

            /// <summary>
            /// Klatka z którą pracujemy w danej chwili 
            /// </summary>
            [NonSerialized]
            public IDataItem lastRecivingFullFrameDataItem = null;

            /// <summary>
            /// Last data item used in record or work
            /// </summary>
            [NonSerialized]
            public IDataItem lastUsingFullFrameDataItem = null;

            #endregion External_Software
            #region watek

            /// <summary>
            /// watek przetwarzajacy odebrane ramki
            /// </summary>
            [NonSerialized]
            public Thread thrWork = null;

            #endregion watek
        }
    }
}
