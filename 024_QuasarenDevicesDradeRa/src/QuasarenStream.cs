/*
 * Presents one stream of a remote recording server as an RTSP camera whose URL is built from the
 * owning DradeRa device's address, RTSP port and this stream's Path. HDD state, recording state
 * and speaker support are looked up in lists the device caches, by matching this stream. PTZ moves
 * go to the device by Path, except on fisheye streams, where joystick input is scaled and handed
 * to the video control. Preset, track, scan, tour, timer and idle-keeper actions are sent as query
 * strings through Device.SendSnlPtzRequest. The list getters fill the parallel id/name lists that
 * the run, remove and timer methods later index. Timer rows are kept both as formatted strings in
 * timerList and as four raw parallel lists, which GetTimer and UpdateTimerRawLists convert
 * between.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using Quasaren.Common;
using Quasaren.Common.Base;
using Quasaren.Common.Base.Accounts;
using Quasaren.Common.Base.DataStream;
using Quasaren.Common.Base.Fisheye;
using Quasaren.Common.Enums;
using Quasaren.Common.Enums.Devices;
using Quasaren.Common.Enums.PTZ;
using Quasaren.Common.Interfaces;
using Quasaren.Common.Interfaces.Devices;
using Quasaren.Common.Interfaces.Devices.IP;
using Quasaren.Common.Interfaces.PTZ;
using Quasaren.Common.Net;
using Quasaren.Common.Static;
using Quasaren.Net.NvRTP.Common;
using Quasaren.Net.PlaybackServer.PlaybackCamera;
using DorteZa.Command;
using Newtonsoft.Json;

namespace Quasaren.Devices.DradeRa
{
    /// <summary>
    /// One stream of a remote recording server; PTZ, preset, tour and timer calls go through the
    /// owning DradeRa device by this stream's Path.
    /// </summary>
    [Serializable]
    public class QuasarenStream : RtspCamera, IRemoteRecorder, IMotion, ICameraPTZ, IRemoteQuasarenObject, IFisheye, ICameraSpeaker, ISnl, IChannelStatusReport, IStatusReport
    {
        /// <summary>
        /// Chains to the main constructor with no owner and id 0, so the object can exist before it
        /// is attached to a device.
        /// </summary>
        public QuasarenStream() : this(null, 0)
        {
        }

        public QuasarenStream(DradeRa owner, int id) : base(owner, id)
        {
        }

        #region public propperties
        /// <summary>
        /// Casts the base device. Every PTZ, audio and stream call below goes through this
        /// instance, so the owner must be a DradeRa.
        /// </summary>
        public DradeRa Device { get { return (DradeRa)base.Device; } }
        public override bool IsFixed { get { return false; } }
        public int RemoteNMSid { get; set; }
        public int RemoteOwnerNMSid { get; set; }
        /// <summary>
        /// Finds the entry whose Path equals this stream's Path in the device's cached HDD status.
        /// NotSet is returned when there is no cache, no recordings list or no matching entry.
        /// </summary>
        public ParamStatus HddStatus
        {
            get
            {
                if (Device.CurrentQuasarenHddStatus != null &&
                    Device.CurrentQuasarenHddStatus.RecordingsStatus!= null)
                {
                    var hdd = Device.CurrentQuasarenHddStatus?.RecordingsStatus.FirstOrDefault(x => x.Path == Path);
                    if (hdd != null) return hdd.Status;
                }
                return Common.Enums.ParamStatus.NotSet;
            }
        }

        /// <summary>
        /// Состояние записи камеры.
        /// </summary>
        [XmlIgnore]
		public bool RecordingState
        {
            // Derived on each read from the server's stream info, and true only when its State is
            // Recording. Null info gives false, because a null-propagated comparison with
            // Recording is false.
            get
            {
                ServerStreamInfo info = StreamInfo;
                return info?.State == ECameraState.Recording;
             }
            // The setter ignores its value, so the state can only change through the server's
            // stream list.
            set { }
        }
        /// <summary>
        /// Time of the last PTZ status update. StatusPTZ compares it with the current time to
        /// decide whether the status text has gone stale.
        /// </summary>
        private DateTime ptzLastTimeStamp = DateTime.MinValue;
        [XmlIgnore]
        public DateTime PtzLastTimeStamp
        {
            get { return ptzLastTimeStamp; }
            set { ptzLastTimeStamp = value; }
        }
        string statusPTZ = "";
        [XmlIgnore]
        public string StatusPTZ
        {
            get
            {
                // Once the last timestamp is older than PtzIdleTime seconds, the stored text is
                // cleared, not just hidden. For example, with an idle time of 10 and a timestamp
                // from 15 seconds ago, the getter empties statusPTZ and returns "".
                if (PtzLastTimeStamp < DateTime.Now.AddSeconds(-Common.Static.Version.PtzIdleTime)) statusPTZ = "";
                return statusPTZ;
            }
            set { statusPTZ = value; }
        }
        /// <summary>
        /// Backing flag for IsFisheyeConfigurationEnabled. Nothing in this class reads it for any
        /// other purpose.
        /// </summary>
        bool fisheyeConfigEnabled = false;
        public void SetDefaultFisheyeParams()
        {
        }
        #endregion

        #region private ptz
        /// <summary>
        /// Priority and id of the last PTZ requester, kept only as plain properties here.
        /// </summary>
        int ptzLastPriority = 5;
        [XmlIgnore]
        public int PtzLastPriority
        {
            get { return ptzLastPriority; }
            set { ptzLastPriority = value; }
        }
        int ptzLastId = 0;
        [XmlIgnore]
        public int PtzLastId
        {
            get { return ptzLastId; }
            set { ptzLastId = value; }
        }
        #endregion

        #region RTP
        protected override string MakeUrl()
        {
            if (Device == null) return null;
            if (Device.Address == null) return null;
            AddressIP address = Device.Address;
            StringBuilder url = new StringBuilder();
            if (string.IsNullOrEmpty(address.TypeUrl)) url.Append("rtsp://");
            else url.Append(string.Format("{0}://", address.TypeUrl.Replace("://", "")));
            url.Append(string.Format("{0}:{1}", address.GetAddress(), Device.RtspPort));
            // An empty Path leaves the URL at host:port, with no trailing slash.
            if (!string.IsNullOrEmpty(Path))
                url.Append("/" + Path);
            return url.ToString();
        }
        #endregion

        /// <summary>
        /// The public index is the server-side Path, the same key used to address PTZ and audio
        /// requests.
        /// </summary>
        public override string PublicIndex { get { return Path; } }

        [XmlIgnore]
        public override bool IsAudioOut
        {
            get
            {
                // Speaker support comes from the server's stream info for this stream. A missing
                // list or missing entry yields false.
                var list = Device.StreamListFromServer;
                if (list != null)
                {
                    var info = list.GetCameraInfo(this);
                    if (info != null)
                        return list.GetCameraInfo(this).CameraSpeakerSupport;
                }
                return false;
            }
            // The setter only writes the base value, which this getter never reads, so assigned
            // values do not change what IsAudioOut reports.
            protected set
            {
                base.IsAudioOut = value;
            }
        }

        /// <summary>
        /// Forwards every PTZ command to the device, keyed by Path, and reports Success whatever
        /// the device does with it.
        /// </summary>
        public override ReturnCode PTZsendCommand(int X, int Y, int Z, PTZfunctionMain functionMain, PTZcameraFunction function, params int[] param)
        {
            Device.SendPTZCommand(Path, X, Y, Z, functionMain, function, param);
            return ReturnCode.Success;
        }

        /// <summary>
        /// For fisheye streams, each frame built by the base is flagged as fisheye and carries the
        /// current Params, serialized to binary, as its metadata.
        /// </summary>
        protected override DataFrame CreateVideoFrame(MediaFrame frame, byte[] data)
        {
            DataFrame dataFrame = base.CreateVideoFrame(frame, data);
            if (IsFisheye)
            {
                FisheyeParameters fisheyeParams_tmp = default(FisheyeParameters);
                // The base may return no frame, in which case nothing is marked and null is passed
                // through.
                if (dataFrame != null)
                {
                    dataFrame.VideoHeader.IsFisheye = true;
                    dataFrame.metadata = Params.ToBinary();
                    fisheyeParams_tmp.FromBinary(dataFrame.metadata);
                }
            }
            return dataFrame;
        }

        /// <summary>
        /// Remote record info is set only from inside the assembly and is excluded from both XML
        /// and binary serialization.
        /// </summary>
        [XmlIgnore]
        public RecordInfo RemoteRecordInfo
        {
            get { return remoteRecords; }
            internal set { remoteRecords = value; }
        }
        [NonSerialized]
        RecordInfo remoteRecords;

        /// <summary>
        /// Looks the stream up in the device's server stream list on each access. Null is returned
        /// when either the device or the list is missing.
        /// </summary>
        public ServerStreamInfo StreamInfo => Device?.StreamListFromServer?.GetCameraInfo(this);

        /// <summary>
        /// Metadata is allowed only for servers older than this version.
        /// </summary>
        private static readonly System.Version VER_DISABLE_METADATA = new System.Version("1.22.28");
        protected override bool AllowMetadata
        {
            get
            {
                // An unknown server version counts as too new, so metadata is then disabled.
                if (Device.ServerVersion != null && Device.ServerVersion < VER_DISABLE_METADATA)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Shows the authorization-failure text as the stream's state instead of the base
        /// behaviour.
        /// </summary>
        protected override void OnAuthorizationFailed()
        {
            TextState = StaticTexts.text_authorizationFailed;
        }

        protected override ReturnCode DoPlayLive()
        {
            return base.DoPlayLive();
        }

        /// <summary>
        /// Fisheye streams always report PTZ as enabled, because their movement is virtual. A
        /// division stream uses its main stream's setting, so the stored flag matters only for
        /// plain streams.
        /// </summary>
        public virtual bool EnabledPtz
        {
            get {
                if (IsFisheye)
                    return true;
                else if (IsDivisionStream)
                    return ((ICameraPTZ)StreamMain).EnabledPtz;
                else
                    return enabledPtz;
            }
            // Writes only the local flag, which is ignored while the stream is fisheye or a
            // division stream.
            set { enabledPtz = value; }
        }
        bool enabledPtz;

        /// <summary>
        /// Always returns true. For fisheye, each axis is divided by 0b_100_0000 (64), so x = 32
        /// becomes 0.5 and x = -64 becomes -1.0 for the virtual joystick. Other streams send a
        /// Supplementary joystick command to the device, with turbo choosing the S_Joy_Internet
        /// variant.
        /// </summary>
        public bool PTZSpeed(int x, int y, int z, int a, bool turbo, User user = null)
        {
            if (IsFisheye)
            {
                var vparams = VideoControl;
                // With no video control attached, fisheye input is dropped without error.
                if (vparams != null)
                {
                    double norm_x = (double)x / (double)0b_100_0000;
                    double norm_y = (double)y / (double)0b_100_0000;
                    double norm_z = (double)z / (double)0b_100_0000;
                    vparams.FisheyeMoveJoy(norm_x, norm_y, norm_z);
                }
            }
            else
            Device.SendPTZCommand(Path, x, y, z, PTZfunctionMain.Supplementary, turbo ? PTZcameraFunction.S_Joy_Internet : PTZcameraFunction.S_Joy);
            return true;
        }

        /// <summary>
        /// Stops movement the same way it was started: zero joystick input for fisheye, a Stop
        /// command for everything else.
        /// </summary>
        public bool PTZStop(User user = null)
        {
            if (IsFisheye)
            {
                var vparams = VideoControl;
                if (vparams != null)
                {
                    vparams.FisheyeMoveJoy(0, 0, 0);
                }
            }
            else
            Device.SendPTZCommand(Path, 0, 0, 0, PTZfunctionMain.Supplementary, PTZcameraFunction.Stop);
            return true;
        }

        /// <summary>
        /// Sends the function with num as its only parameter and no motion values, and always
        /// reports true.
        /// </summary>
        public bool PTZFunction(PTZcameraFunction function, int num, User user = null)
        {
            Device.SendPTZCommand(Path, 0, 0, 0, PTZfunctionMain.Supplementary, function, num);
            return true;
        }

        public bool IsFisheyeConfigurationEnabled
        {
            get { return fisheyeConfigEnabled; }
            set { fisheyeConfigEnabled = value; }
        }
        /// <summary>
        /// Fisheye mode is inferred from the stored parameters: true only when some are stored and
        /// their Diameter is positive.
        /// </summary>
        [XmlIgnore]
        public virtual bool IsFisheye
        {
            get {
                if (fisheyeParams != null && ((FisheyeParameters)fisheyeParams).Diameter > 0) return true; else return false;
            }
            // Assigning false clears the parameters. Assigning true has no effect, so fisheye is
            // turned on only by setting Params.
            set { if (!value)
                    fisheyeParams = null;
            }
        }
        [XmlIgnore]
        public FisheyeParameters Params
        {
            get {
                // Returns a fresh default parameter set when not in fisheye mode, so callers never
                // get null.
                if (IsFisheye) return (FisheyeParameters)fisheyeParams; else return new FisheyeParameters();
                }
            set {
                fisheyeParams = value;
            }
        }
        /// <summary>
        /// Stored as object and cast to FisheyeParameters on every read. It is null until Params is
        /// assigned.
        /// </summary>
        object fisheyeParams;
        /// <summary>
        /// The player-side video control that fisheye joystick moves are sent to. It is not
        /// serialized, so it has to be attached again at runtime.
        /// </summary>
        [XmlIgnore]
        public IVideoParams VideoControl
        {
            get { return videoControl; }
            set { videoControl = value; }
        }
        [NonSerialized]
        IVideoParams videoControl;
        /// <summary>
        /// Wraps the audio samples with this stream's Path and sends them to the device. False is
        /// returned only if sending throws.
        /// </summary>
        public bool PlayAudioSampleOnCamera(short[] data)
        {
            try
            {
                var request = new Capture.AudioBackQuestionPackage();
                request.data = data;
                request.Path = Path;

                Device.SendCommand(CommandType.GetDeviceInfo, CommandParameters.SendAudoBackSample, request);
            }
            catch
            {
                return false;
            }   

            return true;
        }
        /// <summary>
        /// Sends the same request type with no data and the disconnect parameter. As with sending
        /// samples, false means the call threw.
        /// </summary>
        public bool DisconnectBackAudio()
        {
            try
            {
                var request = new Capture.AudioBackQuestionPackage();
                request.data = null;
                request.Path = Path;
                Device.SendCommand(CommandType.GetDeviceInfo, CommandParameters.DisconnectBackAudio, request);
            }
            catch
            {
                return false;
            }
    return true;
        }
        [XmlIgnore]
        public bool IsSnl { get { return isSnl; } set { isSnl = value; } }
        [NonSerialized]
        bool isSnl=false;
        /// <summary>
        /// The setter runs OnStreamParamsChanged after storing, so subclasses can react to new
        /// stream parameters.
        /// </summary>
        [XmlIgnore]
        public StreamDescribe StreamParams
        {
            get
            {
                return streamParams;
            }
            internal set
            {
                streamParams = value;
                OnStreamParamsChanged();
            }
        }
        [NonSerialized]
        StreamDescribe streamParams;

        /// <summary>
        /// Empty hook, called each time StreamParams is assigned.
        /// </summary>
        protected virtual void OnStreamParamsChanged()
        {
        }

        #region SnlPtzNewModel
        /// <summary>
        /// Parallel lists filled by PTZListParser: index i of an id list is paired with index i of
        /// its name list by the run, remove, timer and idle methods. They stay empty until the
        /// matching Get...List call has run.
        /// </summary>
        [NonSerialized]
        List<string> presetIdList = new List<string>();
        [NonSerialized]
        List<string> presetNameList = new List<string>();
        [NonSerialized]
        List<string> trackIdList = new List<string>();
        [NonSerialized]
        List<string> trackNameList = new List<string>();
        [NonSerialized]
        List<string> scanIdList = new List<string>();
        [NonSerialized]
        List<string> scanNameList = new List<string>();
        /// <summary>
        /// Tour ids and names are reset by GetTourList, but tour parsing fills Tours, not these
        /// lists.
        /// </summary>
        [XmlIgnore]
        [NonSerialized]
        public List<string> tourIdList = new List<string>();
        [XmlIgnore]
        [NonSerialized]
        public List<string> tourNameList = new List<string>();

        /// <summary>
        /// Replaced by each GetTourList call. Tour.Id holds the device id plus one.
        /// </summary>
        [XmlIgnore]
        [NonSerialized]
        public List<Tour> Tours = new List<Tour>();

        /// <summary>
        /// Backing fields for the timer lists. Each segment keeps its begin, end, type and value at
        /// the same index in the four raw lists.
        /// </summary>
        [XmlIgnore]
        List<string> _timerList;
        [XmlIgnore]
        List<string> _beginTime;
        [XmlIgnore]
        List<string> _endTime;
        [XmlIgnore]
        List<string> _typeTime;
        [XmlIgnore]
        List<string> _valueTime;

        /// <summary>
        /// Protocol flavour used by TourAddPreset. It switches to "v3" once ParseTour_v3 runs, and
        /// nothing here sets it back.
        /// </summary>
        [XmlIgnore]
        [NonSerialized]
        string SNL_version = "v1";

        /// <summary>
        /// The argument is a position in presetIdList, not a preset id, so GetPresetList must have
        /// filled the list first.
        /// </summary>
        public void RemovePreset(int id)
        {
            string request = "&cameraID=1&action=presetDelete" +
                "&presetID=" + presetIdList[id].ToString();
            Device.SendSnlPtzRequest(true, request, Path);
        }

        /// <summary>
        /// Preset numbers are used as-is, without the minus-one shift applied to tracks and scans.
        /// Any of 1 to 255 not already present is free.
        /// </summary>
        public List<string> GetAvailablePresetList()
        {
            List<string> availablePresetList = new List<string>();
            for (int i = 1; i <= 255; i++)
            {
                if (!presetIdList.Contains(i.ToString())) availablePresetList.Add(i.ToString());
            }
            return availablePresetList;
        }

        public void AddPreset(string presetName, string presetId)
        {
            // The preset name is appended unencoded, exactly as given.
            string request = "&cameraID=1&action=presetAdd" +
                "&presetID=" + presetId +
                "&presetName=" + presetName;
            Device.SendSnlPtzRequest(true, request, Path);
        }

        /// <summary>
        /// Refreshes the id and name lists from the device and returns the names. A null reply
        /// returns a new empty list and leaves the cached lists as they were.
        /// </summary>
        public List<string> GetPresetList()
        {
            string request = "&cameraID=1&action=listPreset";
            string range = Device.SendSnlPtzRequest(true, request, Path);
            if (range == null)
                return new List<string>();
            PTZListParser(range, ref presetIdList, "presetID", ref presetNameList, "presetName");
            return presetNameList;
        }

        /// <summary>
        /// Maps the name to its index, and then to the device id stored at that index.
        /// </summary>
        public void RunPreset(string presetName)
        {
            int id = presetNameList.IndexOf(presetName);
            if (presetIdList.Count > id)
                id = int.Parse(presetIdList[id]);
            if (id != -1)
            {
                string request = "&cameraID=1&action=presetInvoke&presetID=" + id.ToString();
                string range = Device.SendSnlPtzRequest(true, request, Path);
            }
        }

        /// <summary>
        /// The argument is a position in trackIdList, filled by GetTrackList.
        /// </summary>
        public void RemoveTrack(int id)
        {
            string request = "&cameraID=1&action=trackDelete" +
                "&trackID=" + trackIdList[id];
            Device.SendSnlPtzRequest(true, request, Path);
        }

        /// <summary>
        /// Track numbers shown to the user are one higher than device ids, so number i is free when
        /// id i-1 is unused. For example, with trackIdList ["0","2"], the result is 2, 4, 5 and 6.
        /// </summary>
        public List<string> GetAvailableTrackList()
        {
            List<string> availableList = new List<string>();
            for (int i = 1; i <= 6; i++)
            {
                if (!trackIdList.Contains((i - 1).ToString())) availableList.Add(i.ToString());
            }
            return availableList;
        }

        /// <summary>
        /// Converts the user's one-based number to the device id, so "3" is sent as trackID=2.
        /// </summary>
        public void AddBeginTrack(string trackId)
        {
            trackId = (int.Parse(trackId) - 1).ToString();
            string request = "&cameraID=1&action=trackAddBegin" +
                "&trackID=" + trackId;
            Device.SendSnlPtzRequest(true, request, Path);
        }

        /// <summary>
        /// Applies the same one-based to zero-based shift as AddBeginTrack, and adds the name.
        /// </summary>
        public void AddEndTrack(string trackName, string trackId)
        {
            trackId = (Int32.Parse(trackId) - 1).ToString();
            string request = "&cameraID=1&action=trackAddEnd" +
                "&trackID=" + trackId +
                "&trackName=" + trackName;
            Device.SendSnlPtzRequest(true, request, Path);
        }

        public List<string> GetTrackList()
        {
            string request = "&cameraID=1&action=listTrack";
            string range = Device.SendSnlPtzRequest(true, request, Path);
            if (range == null)
                return new List<string>();
            PTZListParser(range, ref trackIdList, "trackID", ref trackNameList, "trackName");

            return trackNameList;
        }

        /// <summary>
        /// Looks the name up and sends the stored device id, which has no offset, to invoke the
        /// track.
        /// </summary>
        public void RunTrack(string trackName)
        {
            int id = trackNameList.IndexOf(trackName);
            id = int.Parse(trackIdList[id]);
            if (id != -1)
            {
                string request = "&cameraID=1&action=trackInvoke&trackID=" + id.ToString();
                string range = Device.SendSnlPtzRequest(true, request, Path);
            }
        }

        /// <summary>
        /// The argument is a position in scanIdList, filled by GetScanList.
        /// </summary>
        public void RemoveScan(int id)
        {
            string request = "&cameraID=1&action=scanDelete" +
                "&scanID=" + scanIdList[id];
            Device.SendSnlPtzRequest(true, request, Path);
        }

        /// <summary>
        /// Uses the same shifted numbering as tracks but allows 12 slots: user number i is free
        /// when device id i-1 is absent.
        /// </summary>
        public List<string> GetAvailableScanList()
        {
            List<string> availableList = new List<string>();
            for (int i = 1; i <= 12; i++)
            {
                if (!scanIdList.Contains((i - 1).ToString())) availableList.Add(i.ToString());
            }
            return availableList;
        }

        /// <summary>
        /// Converts the user's one-based scan number to a device id, so "1" is sent as scanID=0.
        /// </summary>
        public void AddBeginScan(string scanId)
        {
            scanId = (int.Parse(scanId) - 1).ToString();
            string request = "&cameraID=1&action=scanAddBegin" +
                "&scanID=" + scanId;
            Device.SendSnlPtzRequest(true, request, Path);
        }

        public void AddEndScan(string scanName, string scanId)
        {
            scanId = (Int32.Parse(scanId) - 1).ToString();
            string request = "&cameraID=1&action=scanAddEnd" +
                "&scanID=" + scanId +
                "&scanName=" + scanName;
            Device.SendSnlPtzRequest(true, request, Path);
        }

        /// <summary>
        /// Refreshes the scan id and name lists. A null reply returns a new empty list and keeps
        /// the old cache.
        /// </summary>
        public List<string> GetScanList()
        {
            string request = "&cameraID=1&action=listScan";
            string range = Device.SendSnlPtzRequest(true, request, Path);
            if (range == null)
                return new List<string>();
            PTZListParser(range, ref scanIdList, "scanID", ref scanNameList, "scanName");
            return scanNameList;
        }

        /// <summary>
        /// Sends the device id stored next to the given scan name.
        /// </summary>
        public void RunScan(string scanName)
        {
            int id = scanNameList.IndexOf(scanName);
            id = int.Parse(scanIdList[id]);
            if (id != -1)
            {
                string request = "&cameraID=1&action=scanInvoke&scanID=" + id.ToString();
                string range = Device.SendSnlPtzRequest(true, request, Path);
            }
        }

        /// <summary>
        /// Queries the device again first, then frees numbers 1 to 12 not used by a tour. Tour.Id
        /// is already shifted by one, so both sides use user numbering.
        /// </summary>
        public List<string> GetAvailableTourList()
        {
            List<string> availableList = new List<string>();
            List<string> busyList = new List<string>();

            GetTourList();
            foreach (Tour tour in Tours)
                busyList.Add(tour.Id);

            for (int i = 1; i <= 12; i++)
            {
                if (!busyList.Contains(i.ToString())) availableList.Add(i.ToString());
            }
            return availableList;
        }


        /// <summary>
        /// Clears the tour lists before the request, so an empty or null reply leaves no tours.
        /// </summary>
        public virtual void GetTourList()
        {
            tourIdList = new List<string>();
            tourNameList = new List<string>();
            Tours = new List<Tour>();
            string request = "&cameraID=1&action=listTour";
            string range = Device.SendSnlPtzRequest(true, request, Path);
            {
                if (String.IsNullOrEmpty(range))
                    return;
                // Preset names in tours are resolved through presetIdList and presetNameList, so
                // presets should be listed before tours.
                ParseTour(range);
            }
        }

        /// <summary>
        /// Handles the reply with "tourCount" and "tourID =" markers. Text before the first tourID
        /// and from "tourEnd" on is cut off, and each remaining line is added to the block of the
        /// most recent tourID. Replies without tourCount are handed to the v3 parser.
        /// </summary>
        private void ParseTour(string range)
        {
            int tour_count = 0;
            if (range.Contains("tourCount"))
            {
                if (range.Contains("tourID"))
                {
                    // The count sets how many tour blocks are allocated, and every tourID line
                    // starts the next block.
                    tour_count = int.Parse(HttpAPI.ParseValue("tourCount", range));
                    range = range.Remove(0, range.IndexOf("tourID ="));
                    range = range.Remove(range.IndexOf("tourEnd"), range.Length - range.IndexOf("tourEnd"));
                    if (tour_count > 0)
                    {
                        range = range.Replace("\r", "");
                        string[] lines = range.Split('\n');
                        string[] strings = new string[tour_count];
                        int k = -1;
                        foreach (string line in lines)
                        {
                            if (line.Contains("tourID ="))
                                k++;
                            strings[k] += line + '\n';
                        }
                        foreach (string tord in strings)
                        {
                            string[] lines1 = tord.Split('\n');
                            Tour tour = new Tour();
                            foreach (string line in lines1)
                            {
                                if (line.Contains("tourID ="))
                                {
                                    tour.Id = line.Replace("tourID =", "");
                                    // Device tour ids are zero-based, so "tourID =0" becomes Id
                                    // "1".
                                    tour.Id = (int.Parse(tour.Id) + 1).ToString();
                                }
                                if (line.Contains("tourName="))
                                    tour.Name = line.Replace("tourName=", "");
                                // A preset id with no entry in presetIdList is skipped, so that
                                // tour's name list is shorter than its list of times.
                                if (line.Contains("presetID="))
                                    if (presetIdList.IndexOf(line.Replace("presetID=", "")) >= 0)
                                        tour.presetNames.Add(presetNameList[presetIdList.IndexOf(line.Replace("presetID=", ""))]);
                                if (line.Contains("time="))
                                    tour.presetSpeeds.Add(line.Replace("time=", ""));
                            }
                            Tours.Add(tour);
                        }
                    }
                }
            }
            else ParseTour_v3(range);
        }

        /// <summary>
        /// Parses the v3 format, where tours are cut out one at a time between "tourID" and
        /// "next_tour" markers. The loop ends when no more "tourID" is found. Seeing this format
        /// also switches SNL_version to v3.
        /// </summary>
        private void ParseTour_v3(string range) 
        {
            SNL_version = "v3";
            if (string.IsNullOrEmpty(range)) return;
            string tourPart;
            do
            {
                tourPart = SelectTour_v3(ref range, "tourID", "next_tour");
                string[] strings = tourPart.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                if (strings.Length > 0) 
                {
                    Tour tour = new Tour();
                    foreach (string str in strings)
                    {
                        if (str.Contains("tourID="))
                        {
                            tour.Id = str.Replace("tourID=", "");
                            // Same zero-based to one-based shift as the v1 parser.
                            tour.Id = (int.Parse(tour.Id) + 1).ToString();
                        }
                        if (str.Contains("tourName="))
                            tour.Name = str.Replace("tourName=", "");
                        if (str.Contains("presetID="))
                            if (presetIdList.IndexOf(str.Replace("presetID=", "")) >= 0)
                                tour.presetNames.Add(presetNameList[presetIdList.IndexOf(str.Replace("presetID=", ""))]);
                        if (str.Contains("time="))
                            tour.presetSpeeds.Add(str.Replace("time=", ""));
                    }
                    Tours.Add(tour);  
                }
            }
            while (tourPart != string.Empty);
        }

        /// <summary>
        /// Returns the text from startStamp up to, but not including, the next stopStamp, and moves
        /// range to start at that stopStamp. For example, "tourID=0..next_tour tourID=1.." returns
        /// "tourID=0.." and leaves "next_tour tourID=1..". With no stopStamp, the rest is returned
        /// and range becomes "". With no startStamp, the result is empty.
        /// </summary>
        public static string SelectTour_v3(ref string range, string startStamp, string stopStamp)
        {
            int pos = range.IndexOf(startStamp);
            if (pos >= 0)
            {
                string str;

                int stopPos = range.IndexOf(stopStamp, pos + 1);
                if (stopPos < 0)
                {
                    str = range.Substring(pos);
                    range = "";
                }
                else
                {
                    str = range.Substring(pos, stopPos - pos);
                    range = range.Substring(stopPos);
                }
                return str;
            }
            else
                return string.Empty;
        }

        /// <summary>
        /// Uses IdToSend, presumably the device-side form of Tour.Id.
        /// </summary>
        public void RunTour(Tour tour)
        {
            string request = "&cameraID=1&action=tourRun&tourID=" + tour.IdToSend;
            string range = Device.SendSnlPtzRequest(true, request, Path);
        }

        public void RemoveTour(Tour tour)
        {
            string request = "&cameraID=1&action=tourDelete&tourID=" + tour.IdToSend;
            string range = Device.SendSnlPtzRequest(true, request, Path);
        }

        /// <summary>
        /// Converts the one-based tour number to the device id, so "1" is sent as tourID=0.
        /// </summary>
        public void TourAddStart(string tourId)
        {
            int i = int.Parse(tourId);
            i--;
            tourId = i.ToString();
            string request = "&cameraID=1&action=tourAddBegin&tourID=" + tourId;
            string range = Device.SendSnlPtzRequest(true, request, Path);
        }

        /// <summary>
        /// The second argument is looked up in presetNameList, and the id at that index is sent.
        /// The v1 request carries the tour id and a fixed speed of 1. The v3 request sends only
        /// preset and time. Any other version value sends nothing.
        /// </summary>
        public void TourAddPreset(string tourId, string presetId, string time)
        {
            int i = int.Parse(tourId);
            i--;
            tourId = i.ToString();
            int j = presetNameList.IndexOf(presetId);
            string presetid = presetIdList[j];
            string request = "";
            if (SNL_version == "v1")
                request = "&cameraID=1&action=tourAddPreset" +
                    "&tourID=" + tourId +
                    "&presetID=" + presetid +
                    "&speed=1" +
                    "&time=" + time;
            else if (SNL_version == "v3")
                request = "&cameraID=1&action=tourAddPreset" +
                    "&presetID=" + presetid +
                    "&time=" + time;
            if (request != "") Device.SendSnlPtzRequest(true, request, Path);
        }

        /// <summary>
        /// Closes the tour with the same shifted id and the given name.
        /// </summary>
        public void TourAddEnd(string tourId, string tourName)
        {
            int i = int.Parse(tourId);
            i--;
            tourId = i.ToString();
            string request = "&cameraID=1&action=tourAddEnd" +
                "&tourID=" + tourId +
                "&tourName=" + tourName;
            string range = Device.SendSnlPtzRequest(true, request, Path);
        }

        public void SetNorthPosition()
        {
            string request = "&cameraID=1&action=setNorthPosition";
            string range = Device.SendSnlPtzRequest(true, request, Path);
        }

        /// <summary>
        /// Fetches the PTZ timer settings through param.cgi. The first SendSnlPtzRequest argument
        /// is false here, unlike the action requests. False is returned when there is no reply, the
        /// timer is not enabled, or parsing throws. On success, each segment is turned into a row
        /// of timerList.
        /// </summary>
        public bool GetTimer()
        {
            try
            {
                beginTime = new List<string>();
                endTime = new List<string>();
                typeTime = new List<string>();
                valueTime = new List<string>();

                string request = "/cgi-bin/param.cgi?userName=" + Device.Login + "&password=" + Device.Password +
                        "&action=get&type=PTZTimer&cameraID=1";
                string range = Device.SendSnlPtzRequest(false, request, Path);
                if (range == null)
                    return false;
                range = range.Replace("\r", "");
                if (range.Contains("PTZTimerEnableFlag=1"))
                {
                    range = range ?? "";
                    string isOnce = HttpAPI.ParseValue("timerMode", range);
                    if (isOnce == "1")
                        TimerIsOnce = true;
                    else
                        TimerIsOnce = false;
                    string year = HttpAPI.ParseValue("year", range);
                    string month = HttpAPI.ParseValue("month", range);
                    string day = HttpAPI.ParseValue("day", range);

                    // A missing or invalid date falls back to a value before the check's
                    // threshold, which the next step replaces with the current time.
                    try
                    { TimerDateTime = new DateTime(int.Parse(year), int.Parse(month), int.Parse(day), 0, 0, 0); }
                    catch { TimerDateTime = new DateTime(1799, 1, 1, 1, 1, 1); };
                    if (TimerDateTime < new DateTime(1800, 1, 1, 1, 1, 1))
                        TimerDateTime = DateTime.Now;

                    // Parsing starts at the first segment, so header keys cannot be mistaken for
                    // segment fields.
                    int index = range.IndexOf("beginTime=");
                    if (index != -1)
                        range = range.Remove(0, index);
                    string[] lines = range.Split('\n');
                    foreach (string line in lines)
                    {
                        if (line.Contains("beginTime="))
                            beginTime.Add(line.Replace("beginTime=", ""));
                        if (line.Contains("endTime="))
                            endTime.Add(line.Replace("endTime=", ""));
                        if (line.Contains("PTZOperationType="))
                            typeTime.Add(line.Replace("PTZOperationType=", ""));
                        if (line.Contains("PTZOperationValue="))
                            valueTime.Add(line.Replace("PTZOperationValue=", ""));
                    }
                    timerList = new List<string>();
                    // Each row is "H:MM\tH:MM\tType\tName". For example, beginTime 3600, endTime
                    // 5400 and a preset segment become "1:00\t1:30\tPreset\t<name>". The raw lists
                    // must have equal counts.
                    for (int i = 0; i < beginTime.Count; i++)
                        timerList.Add((SecToHourMin(beginTime[i]) + '\t' + SecToHourMin(endTime[i]) + '\t' + TimerTypeAndName(typeTime[i], valueTime[i])));
                    return true;
                }
                else
                    return false;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Rebuilds the raw lists from timerList and sends them all with PTZTimerAction=cover. Each
        /// segment after the first is preceded by a next_PTZTimerTimeSegmentURL marker numbered
        /// from 2. isOnce and isEnable go out exactly as given.
        /// </summary>
        public void SetTime(string isOnce, string isEnable, DateTime time)
        {
            if (timerList == null)
                timerList = new List<string>();
            UpdateTimerRawLists();
            String request = "&PTZTimerEnableFlag=" + isEnable +
                "&timerMode=" + isOnce +
                "&year=" + time.Year.ToString() +
                "&month=" + time.Month.ToString() +
                "&day=" + time.Day.ToString() +
                "&hour=0&minute=0&second=0" +
                "&PTZTimerTimeSegmentCount=" + timerList.Count.ToString();
            request += "&PTZTimerAction=cover";
            request += "&PTZTimerTimeSegmentBegin&";
            for (int i = 0; i < timerList.Count; i++)
            {
                if (i > 0)
                    request = request + "&next_PTZTimerTimeSegmentURL=" + (i + 1).ToString() + '&';
                string beg = beginTime[i];
                string end = endTime[i];
                string type = typeTime[i];
                string val = valueTime[i];
                request = request + "beginTime=" + beg + "&endTime=" + end +
                    "&PTZOperationType=" + type + "&PTZOperationValue=" + val;
            }
            request += "&PTZTimerTimeSegmentEnd";
            string range1 = "/cgi-bin/param.cgi?userName=" + Device.Login + "&password=" + Device.Password +
                "&action=set&type=PTZTimer&cameraID=1" + request;
            string range = Device.SendSnlPtzRequest(false, range1, Path);
        }

        /// <summary>
        /// Refills the four raw lists from the formatted rows, turning "H:MM" back into seconds and
        /// type and name back into device codes. A null timerList leaves them empty.
        /// </summary>
        public void UpdateTimerRawLists()
        {
            if (beginTime == null)
                beginTime = new List<string>();
            if (endTime == null)
                endTime = new List<string>();
            if (typeTime == null)
                typeTime = new List<string>();
            if (valueTime == null)
                valueTime = new List<string>();
            beginTime.Clear();
            endTime.Clear();
            typeTime.Clear();
            valueTime.Clear();
            if (timerList != null)
            {
                for (int i = 0; i < timerList.Count; i++)
                {
                    string[] strings = timerList[i].Split('\t');
                    beginTime.Add(HourMinToSec(strings[0]));
                    endTime.Add(HourMinToSec(strings[1]));
                    typeTime.Add(TypeToInt(strings[2]));
                    valueTime.Add(NameToInt(TypeToInt(strings[2]), strings[3]));
                }
            }
        }

        /// <summary>
        /// Reverse of TimerTypeAndName. It returns the raw device id for preset, scan and track
        /// names, the shifted Tour.Id or "empty" for tours, and "0" for any other type.
        /// </summary>
        public string NameToInt(string type, string p)
        {
            string r = "empty";
            if (type == "16")
                return presetIdList[presetNameList.IndexOf(p)];
            else if (type == "21")
                return scanIdList[scanNameList.IndexOf(p)];
            else if (type == "28")
                return trackIdList[trackNameList.IndexOf(p)];
            else if (type == "34")
            {
                foreach (Tour tour in Tours)
                 if (tour.Name == p) r = tour.Id;
                return r;
            }
            else return "0";
        }
        /// <summary>
        /// Type codes used in timer segments: 16 preset, 21 scan, 28 track, 34 tour. Any other
        /// label gives "error".
        /// </summary>
        public string TypeToInt(string p)
        {
            if (p == "Preset") return "16";
            else if (p == "Scan") return "21";
            else if (p == "Track") return "28";
            else if (p == "Tour") return "34";
            else return "error";
        }
        /// <summary>
        /// Formats seconds as hours and two-digit minutes, dropping seconds: "5430" gives "1:30".
        /// Non-numeric input gives "".
        /// </summary>
        public string SecToHourMin(string sec)
        {
            int secInt;
            TimeSpan time;
            string conTime;
            try
            {
                secInt = int.Parse(sec);
                time = new TimeSpan(0, 0, secInt);
                conTime = time.Hours.ToString() + ':' + time.Minutes.ToString().PadLeft(2, '0');
                return conTime;
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// Turns "H:MM" into total seconds, so "1:30" gives "5400". Both parts must be present and
        /// numeric.
        /// </summary>
        public string HourMinToSec(string time)
        {
            string[] strings = time.Split(':');
            return (int.Parse(strings[0]) * 3600 + int.Parse(strings[1]) * 60).ToString();
        }
        /// <summary>
        /// Maps a segment's type code and raw id to "Type\tName" by finding the id in the cached
        /// lists. Preset, scan and track lists must already be loaded. Unknown types give a single
        /// space.
        /// </summary>
        public string TimerTypeAndName(string type, string value)
        {
            int val = int.Parse(value);
            string res = "empty";
            val++;
            switch (type)
            {
                case "16":
                    return "Preset" + '\t' + presetNameList[presetIdList.IndexOf(value)];
                case "21":
                    return "Scan" + '\t' + scanNameList[scanIdList.IndexOf(value)];
                case "28":
                    return "Track" + '\t' + trackNameList[trackIdList.IndexOf(value)];
                case "34":
                    // Tours are matched on Tour.Id, and "empty" is kept when none matches.
                    foreach (Tour tour in Tours)
                        if (tour.Id == value) res = tour.Name;
                    return "Tour" + '\t' + res;
                default:
                    return " ";
            }

        }

        /// <summary>
        /// Sets the idle keeper for a preset (0), track (1), scan (2) or tour (3), and sends
        /// nothing for other values. Each keeperType number is fixed per item kind, as written.
        /// Tours are found by name and sent by IdToSend.
        /// </summary>
        public void IdleRun(int functionNumber, string itemName, int timeDelay)
        {
            int id = -1;
            string request = "";
            string range = "";
            string idStr = "";
            switch (functionNumber)
            {
                case 0:
                    id = presetNameList.IndexOf(itemName);
                    request = "&cameraID=1&action=keeperSet&keeperType=1" +
                        "&keeperID=" + presetIdList[id] +
                        "&time=" + timeDelay.ToString();
                    range = Device.SendSnlPtzRequest(true, request, Path);
                    break;
                case 1:
                    id = trackNameList.IndexOf(itemName);
                    request = "&cameraID=1&action=keeperSet&keeperType=3" +
                    "&keeperID=" + trackIdList[id] +
                    "&time=" + timeDelay.ToString();
                    range = Device.SendSnlPtzRequest(true, request, Path);
                    break;
                case 2:
                    id = scanNameList.IndexOf(itemName);
                    request = "&cameraID=1&action=keeperSet&keeperType=2" +
                    "&keeperID=" + scanIdList[id] +
                    "&time=" + timeDelay.ToString();
                    range = Device.SendSnlPtzRequest(true, request, Path);
                    break;
                case 3:
                    foreach (Tour tour in Tours)
                        if (tour.Name == itemName) idStr = tour.IdToSend;
                    request = "&cameraID=1&action=keeperSet&keeperType=4" +
                    "&keeperID=" + idStr +
                    "&time=" + timeDelay.ToString();
                    range = Device.SendSnlPtzRequest(true, request, Path);
                    break;
            }
        }

        /// <summary>
        /// Both switches send keeperRun. Only the keeperID differs between IdleOn and IdleOff.
        /// </summary>
        public void IdleOn()
        {
            string request = "&cameraID=1&action=keeperRun&keeperID=2";
            string range = Device.SendSnlPtzRequest(true, request, Path);
        }

        public void IdleOff()
        {
            string request = "&cameraID=1&action=keeperRun&keeperID=0";
            string range = Device.SendSnlPtzRequest(true, request, Path);
        }
        #endregion

        #region UnChanged values
        [XmlIgnore]
        public List<string> timerList
        {
            get { return _timerList; }
            set { _timerList = value; }
        }
        [XmlIgnore]
        public List<string> beginTime
        {
            get { return _beginTime; }
            set { _beginTime = value; }
        }
        [XmlIgnore]
        public List<string> endTime
        {
            get { return _endTime; }
            set { _endTime = value; }
        }
        [XmlIgnore]
        public List<string> typeTime
        {
            get { return _typeTime; }
            set { _typeTime = value; }
        }
        [XmlIgnore]
        public List<string> valueTime
        {
            get { return _valueTime; }
            set { _valueTime = value; }
        }
        [XmlIgnore]
        public bool TimerIsOnce
        {
            get { return _TimerIsOnce; }
            set { _TimerIsOnce = value; }
        }
        bool _TimerIsOnce;
        [XmlIgnore]
        public DateTime TimerDateTime
        {
            get { return _TimerDateTime; }
            set { _TimerDateTime = value; }
        }
        DateTime _TimerDateTime;
        [XmlIgnore]
        List<Tour> ISnl.Tours { get => Tours; set => Tours = value; }
        #endregion
        /// <summary>
        /// Speech support is the same flag as audio-out support.
        /// </summary>
        public bool CanSpeak { get => IsAudioOut; set => IsAudioOut = value; }
        /// <summary>
        /// Unless stream pause is enabled in setup, pausing always stops the stream.
        /// </summary>
        protected override bool StopOnPause => Root.Setup.EnableStreamPause ? base.StopOnPause : true;
        /// <summary>
        /// Splits the reply into CRLF lines and drops a leading "Count" line and then a "Begin"
        /// line. Each line holding idIndicator adds the text after its first '=' to the ids, and
        /// each other line holding nameIndicator adds to the names. For example, "presetID=3" and
        /// "presetName=Door" add "3" and "Door". Both ref lists are replaced with new ones.
        /// </summary>
        public static void PTZListParser(string range, ref List<string> idList, string idIndicator, ref List<string> nameList, string nameIndicator)
        {
            List<string> info = range.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries).ToList();

            idList = new List<string>();
            nameList = new List<string>();
            if (info.Count > 0) if (info[0].Contains("Count")) info.RemoveAt(0);
            if (info.Count > 0) if (info[0].Contains("Begin")) info.RemoveAt(0);
            foreach (string s in info)
            {
                if (s.Contains(idIndicator)) idList.Add(s.Substring(s.IndexOf('=') + 1));
                else if (s.Contains(nameIndicator)) nameList.Add(s.Substring(s.IndexOf('=') + 1));
            }
        }

        #region PlaybackRemote IRemoteRecorder

        /// <summary>
        /// Remote playback gets a new PlaybackChannel built on this stream.
        /// </summary>
        public override IVirtualCamera CreatePlaybackChannelRemote()
        {
            return new PlaybackChannel(this, 1, false);
        }
        #endregion


        #region StopStartDemo

        /// <summary>
        /// Asks the server to close the stream. Only when the server confirms does it log the
        /// disconnect for the current user and stop local playback asynchronously.
        /// </summary>
        public void CloseStreamOnServer()
        {
            if (Device.SendQuestion(CommandParameters.CloseStream, Path))
            {
                Root.LogDevice(Common.Enums.LogSystem.LogType.MsgDis, Common.Enums.LogSystem.Priority.Normal,
                    Common.Enums.LogSystem.Confirm.Confirmed, Device, this, Common.Static.StaticTexts.text_Disconnect, Root.CurrentLogin?.User);
                DeviceIP.AsyncCameraPlay(this, false);
            }
        }

        /// <summary>
        /// Asks the server to open the stream and logs the connect on success. It does not start
        /// local playback.
        /// </summary>
        public void OpenStreamOnServer()
        {
            if (Device.SendQuestion(CommandParameters.OpenStream, Path)) Root.LogDevice(Common.Enums.LogSystem.LogType.MsgDis, Common.Enums.LogSystem.Priority.Normal,
                Common.Enums.LogSystem.Confirm.Confirmed, Device, this, Common.Static.StaticTexts.text_Connect, Root.CurrentLogin?.User);
        }

		/// <summary>
		/// Explicit ICameraPTZ members pass straight through to the base camera's protocol and id.
		/// </summary>
		PTZprotocolType ICameraPTZ.PtzProtocol { get => base.PtzProtocol; set => base.PtzProtocol = value; }
		byte ICameraPTZ.PtzId { get => base.PtzId; set => base.PtzId = value; }

		#endregion
    }
}
