/*
 * Stands in for a camera that has no recordings, so callers can treat it like any other virtual
 * camera. Most camera, playback and PTZ members return a fixed default such as -1, false, null, an
 * empty string or DateTime.MinValue, and most setters discard the value. Record, Schedule, Number,
 * Device, CameraStats, MotionRegions and the division-stream flags read through to the wrapped
 * base camera, so they need a non-null base camera. The setters for the base camera, user, state,
 * name, description, player, overwrite mode, recorder settings and QuasarenId keep their value,
 * and the reader is an EmptyReader created on first use.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Quasaren.Common;
using Quasaren.Common.Enums;
using Quasaren.Common.Interfaces;
using Quasaren.Common.Interfaces.Devices;
using Quasaren.Common.Interfaces.NBuffer;
using Quasaren.Common.Interfaces.Net;
using Quasaren.Common.Base;
using Quasaren.Common.Base.Time;
using Quasaren.FileSystem.Recorder;
using Quasaren.Common.Static;
using Quasaren.Common.Enums.Devices;
using Quasaren.Controller.Interfaces;

namespace Quasaren.Devices.VirtualCamera
{
    public class EmptyVirtualCamera : IVirtualCamera
    {
        public bool Initialized { get; } = true;

        private ICamera baseCamera;
        private EmptyReader read;
        /// <summary>
        /// Starts as (3, 5), so the lazy branch in RecorderSettings only runs after the setter has
        /// assigned null.
        /// </summary>
        StreamRecordingSettings recorderSettings = new StreamRecordingSettings(3, 5);
        private VirtualCameraState virtualCameraStat = VirtualCameraState.None;
        private string description;
        private string name;
        private IControllerPlayerNavigator player;

        /// <summary>
        /// Only the QuasarenId setter changes this; GetQuasarenObject compares lookups against it.
        /// </summary>
        int quasarenId = -1;
        bool overwriteMode;

        /// <summary>
        /// A null base camera is accepted and leaves name as just the no-records text; with a base
        /// camera named "Gate" the name becomes "Gate- " followed by that text.
        /// </summary>
        public EmptyVirtualCamera(ICamera bCamera)
        {
            baseCamera = bCamera;
            if (baseCamera != null)
                name = baseCamera.Name + "- ";
            name += StaticTexts.text_NoRecords;
        }

        public StreamRecordingSettings RecorderSettings {
            get
            {
                // Rebuilds settings from the schedule's PreAlarm and Interval; reading Schedule
                // goes through baseCamera, and a null schedule leaves the result null.
                if(recorderSettings==null && Schedule != null)
                recorderSettings = new StreamRecordingSettings(Schedule.PreAlarm, Schedule.Interval);
                return recorderSettings;
            }
               set => recorderSettings = value; }

        public string CameraName => "Empty Virtual Camera";
        public Common.Base.Accounts.User CurrentUser { get; set; }
        /// <summary>
        /// Ignores o, sender and client and returns the cast -1 code, as InitCamera, PlayLive,
        /// StopLive and PTZsendCommand also do.
        /// </summary>
        public ReturnCode SendO(object o, ref object sender, ref IClient client)
        {
            return (ReturnCode)(-1);
        }

        public ReturnCode ReceiveO(object o, ref IClient client)
        {
            return (ReturnCode)(-1);
        }

        public DateTime LastSharedItemStamp => DateTime.MinValue;
        public ICamera BaseCamera { get => baseCamera; set => baseCamera = value; }

        public VirtualCameraState VirtualCameraStat
        {
            get { return virtualCameraStat; }
            set { virtualCameraStat = value; }
        }

        public void Release() { }

        public void Initialize() { }

        /// <summary>
        /// Getter is always -1 and the setter discards the value; Id and QuasarenDBId follow the
        /// same pattern.
        /// </summary>
        public int Index { get => -1; set { } }

        /// <summary>
        /// The setter ignores assignments, so after the first read this always returns the same
        /// EmptyReader instance.
        /// </summary>
        public IReader Reader
        {
            get
            {
                if (read == null)
                    read = new EmptyReader();
                return read;
            }
            set { }
        }

        public void DestroyVirtualCamera(IRecorder irec) { }


        public void InitializeReader(DateTime selectDay, int hour, int min, int sec, bool setPosition) { }
        /// <summary>
        /// Returns null rather than an empty list, so callers must check for null before iterating.
        /// </summary>
        public List<DateTimeAndCount> GetRecordedDate()
        {
            return null;
        }

        public void AddNoVideoFrame() { }

        /// <summary>
        /// Reader creates an EmptyReader when none exists, so the result is whatever that reader
        /// reports.
        /// </summary>
        public bool IsRemotePlayer
        {
            get
            {
                if (Reader != null)
                    return Reader.IsRemoteReader;
                return false;
            }
        }

        /// <summary>
        /// quasarenId starts at -1. Until QuasarenId is set, a lookup with -1 returns this
        /// instance.
        /// </summary>
        public IQuasarenObject GetQuasarenObject(int _quasarenId)
        {
            if (quasarenId == _quasarenId)
                return this;
            else return null;
        }

        public ECameraState State => ECameraState.Unknown;
        public ReturnCode InitCamera()
        {
            return (ReturnCode)(-1);
        }

        public ReturnCode PlayLive()
        {
            return (ReturnCode)(-1);
        }
        public ReturnCode StopLive()
        {
            return (ReturnCode)(-1);
        }

        /// <summary>
        /// Reads straight from baseCamera, as Number, Record, IsWatching, Schedule, Device and
        /// CameraStats do; each needs a non-null base camera.
        /// </summary>
        public List<Common.Base.Motion.MotionRegion> MotionRegions { get { return baseCamera.MotionRegions; } }

        public int Number => baseCamera.Number;
        public bool IsPtzControl { get => false; set { } }

        public Quasaren.Common.Enums.PTZ.PTZprotocolType PtzProtocol { get => 0; set { } }

        public byte PtzId { get => 0; set { } }

        public ReturnCode PTZsendCommand(int X, int Y, int Z, Common.Enums.PTZ.PTZfunctionMain functionMain = Quasaren.Common.Enums.PTZ.PTZfunctionMain.CONTROL_CAM, Common.Enums.PTZ.PTZcameraFunction function = Quasaren.Common.Enums.PTZ.PTZcameraFunction.NONE, params int[] param)
        {
            return (ReturnCode)(-1);
        }

        public Common.Interfaces.Devices.ISetupVideo SetupVideo => null;

        public Common.Interfaces.Devices.ISetupAudio SetupAudio => null;

        public void Delete() { }

        public INBuffer2 DataBuffer { get => null; set { } }
        /// <summary>
        /// The base camera's recorder is exposed, yet IsRecording and RecordingMode still report no
        /// recording.
        /// </summary>
        public IRecorder Record
        {
            get => baseCamera.Record;
            set { }
        }
        public bool IsWatching
        {
            get => baseCamera.IsWatching;
            set { }
        }

        public Quasaren.Common.Base.Schedule.Schedule Schedule
        {
            get => baseCamera.Schedule;
            set { }
        }
        public int Id { get => -1; set { } }
        public IDevice Device => baseCamera.Device;

        public string Description { get { return description; } set { description = value; } }
        public string Name { get { return name; } set { name = value; } }
        /// <summary>
        /// Fixed at false whatever the base camera's recorder is doing.
        /// </summary>
        public bool IsRecording {  get {  return false; } }



        #region ISharedMemoryInput
        public virtual bool IsRecordSpace => false;
        #endregion ISharedMemoryInput


        public RecMode RecordingMode
        {
            get
            {
                return RecMode.OFF;
            }
            set
            {
            }
        }

        /// <summary>
        /// Always true, so the camera is treated as a playback source rather than a live one.
        /// </summary>
        public bool IsPlayback => true;

        public void ProcessDataInput() { }

        public Common.Interfaces.Devices.ICameraStats CameraStats { get => baseCamera.CameraStats; set { } }

        public Common.Interfaces.IQuasarenObject CloneNewParent(IQuasarenObject NewParent) { return null; }

        /// <summary>
        /// The only identifier with a working setter; Index, Id and QuasarenDBId stay at -1.
        /// </summary>
        public int QuasarenId { get => quasarenId; set => quasarenId = value; }
        public int QuasarenDBId { get => -1; set { } }

        public bool Enabled { get => true; set { } }

        public virtual bool IsDisposedQuasarenObject {get => false; set { } }

        public bool AllowControl { get => false; set { } }

        public string OpenInit(ICmd cmd)
        {
            return "";
        }

        public string CloseInit(ICmd cmd)
        {
            return "";
        }

        public void PlayablePlay() { }

        /// <summary>
        /// Returns -1 without reading date or filling any day.
        /// </summary>
        public int PlayableFillDay(DateTime date, bool onlyCache)
        {
            return -1;
        }

        public void PlayableStop() { }
        public void PlayableNextFrame(bool useTime) { }
        public void PlayableNextFullFrame() { }

        public void PlayableBack() { }
        public void PlayableBackFrame() { }
        public void PlayablePause() { }
        public void PlayablePauseForward() { }
        public void PlayablePauseBack() { }

        /// <summary>
        /// DateTime.MinValue here and in the other time getters stands for no shared item or
        /// recording.
        /// </summary>
        public DateTime GetSharedItemStamp()
        {
            return DateTime.MinValue;
        }
        public DateTime GetSharedItemStampPrev()
        {
            return DateTime.MinValue;
        }

        public double Speed { get => -1; set { } }

        public DateTime GetLastTime()
        {
            return DateTime.MinValue;
        }

        public string ErrorMessage => "";

        public DateTime MinMaxDateTime { get => DateTime.MinValue; set { } }

        public byte PtzKeyboardSpeed { get => 0; set { } }

        public bool IsSequence { get => true; set { } }
        public IDataItem GetLastVideoKeyFrame()
        {
            return null;
        }

        public bool IsDisabled { get => false; set { } }

        public bool IsInFilter { get => true; set { } }

        public string TextState { get => ""; set { } }

        public bool IsAudioIn => false;

        public bool IsAudioOut { get => false; }

        public string PublicIndex => "";

        public string Info => "";

        public bool Visible { get => true; set { } }

        public bool SetBufforSize(int size) { return false; }

        public bool IsMotion => false;

        public bool IsThermalDetected => false;

        public bool IsAnalyticDetected => false;

        public bool IsComunicate => false;

        public bool IsFixed => true;

        public DateTime GetTimeBeginRecord()
        {
            return DateTime.MinValue;
        }

        public DateTime GetTimeEndRecord()
        {
            return DateTime.MinValue;
        }

        public IControllerPlayerNavigator Player { get => player; set => player = value; }

        /// <summary>
        /// A new Day is built on every read, so changes made to the returned object are not kept.
        /// </summary>
        public Day CurrentDay
        {
            get
            {
                return new Day();
            }
        }
        /// <summary>
        /// Navigation by time finds nothing: both directions return DateTime.MinValue and IsRecord
        /// returns false.
        /// </summary>
        public DateTime GetNextRecord(DateTime time)
        {
            return DateTime.MinValue;
        }
        public DateTime GetPrevRecord(DateTime time)
        {
            return DateTime.MinValue;
        }
        public bool IsRecord(DateTime time)
        {
            return false;
        }



        public bool IsPanic => false;

        /// <summary>
        /// Both stream accessors return this instance and ignore assignments, so switching streams
        /// stays on this object.
        /// </summary>
        public ICamera StreamMain { get => this; set { } }
        public ICamera StreamDivision { get => this; set { } }
        public CameraStreamMode CameraStreamMode { get => 0; set { } }
        /// <summary>
        /// Uses the BaseCamera property, which reads baseCamera, so a null base camera fails here
        /// too.
        /// </summary>
        public bool IsDivisionStream => BaseCamera.IsDivisionStream;
        public bool HasDivisionStream => BaseCamera.HasDivisionStream;

        public bool OverwriteMode
        {
            get { return overwriteMode; }
            set { overwriteMode = value; }
        }

        /// <summary>
        /// Fixed at true, unlike the other detection flags, which are false.
        /// </summary>
        public bool IsAlarm => true;

        public List<RectangleF> MaskRectangles { get => null; set { } }

        public Common.Base.Motion.MotionZone[] MotionZones => null;

        public Common.Base.Motion.Analytics[] Analytics  => null;

        public Common.Base.Motion.ThermalAnalytics[] Termal => null;

        /// <summary>
        /// Explicit interface implementations forward to the public properties, which return null,
        /// and drop any assigned arrays.
        /// </summary>
        Common.Base.Motion.Analytics[] ICamera.Analytics { get => Analytics; set { } }
        Common.Base.Motion.ThermalAnalytics[] ICamera.Thermal { get => Termal; set { } }

        public AspectRatio VideoAspectRatio { get => 0; set { } }



        public bool DoesPreviewRecordingExists()
        {
            return false;
        }

        public virtual PlaybackSetup PlaybackConfig => PlaybackSetup.CONFIG;

        public void ActivateAlarm() { }

        /// <summary>
        /// Playback reuses this instance, while CreateExportChannel returns null, so callers get no
        /// export channel.
        /// </summary>
        public IVirtualCamera CreatePlaybackChannel()
        {
            return this;
        }


        public virtual IVirtualCamera CreateExportChannel() => null;



        /// <summary>
        /// Size.Empty has zero width and height, since there is no video to measure.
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
