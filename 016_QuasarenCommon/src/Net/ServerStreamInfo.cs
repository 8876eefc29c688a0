/*
 * Holds the configuration and live status of one camera stream as a serializable object. Almost
 * every property simply reads and writes its own field with no checks, so callers get back exactly
 * what they stored. Only the fisheye pair adds logic: FisheyeParams keeps a value only when its
 * Diameter is positive, and IsFisheye is derived from whether a value is kept.
 */
using Quasaren.Common.Enums.Devices;
using System;
using Quasaren.Common.Base.Motion;
using Quasaren.Common.Base.Fisheye;

namespace Quasaren.Common.Net
{
    /// <summary>
    /// With this attribute, runtime serialization writes every instance field, including
    /// auto-property backing fields, so any field type added here must itself be serializable.
    /// </summary>
    [Serializable]
    public class ServerStreamInfo
    {
        /// <summary>
        /// Strings start empty rather than null, so a new instance reads an empty path until one is
        /// assigned.
        /// </summary>
        string path = "";
        bool cameraSpeaker = false;

        int serverPort = 0;
        bool allowUnauthorized = false;
        string pathMain = "";
        string pathDivision = "";
        /// <summary>
        /// A new instance reports the stream as unused until a mode is assigned.
        /// </summary>
        CameraStreamMode streamMode = CameraStreamMode.NotUsedStream;
        bool videoEnable = false;
        bool audioEnable = false;
        bool otherEnable = false;

        string description = "";
        RecordInfo recordInf = null;

        bool isDisabled = false;
        bool isPtzOn = false;
        bool isRecording = false;
        bool isMotion = false;
        bool isComunicate = false;

        ECameraState state;
        /// <summary>
        /// Stored as object and cast back in FisheyeParams; null here is the only sign that the
        /// camera is not fisheye.
        /// </summary>
        object fisheyeParams = null;

        // ServerStreamInfo
        public string Path { get { return path; } set { path = value; } }
        public bool CameraSpeakerSupport { get { return cameraSpeaker; } set { cameraSpeaker = value; } }
        /// <summary>
        /// VMS host server port
        /// </summary>
        public int ServerPort { get { return serverPort; } set { serverPort = value; } }
        /// <summary>
        /// Allow real-time streams unauthorized
        /// </summary>
        public bool AllowUnauthorized { get { return allowUnauthorized; } set { allowUnauthorized = value; } }
        public string PathMain { get { return pathMain; } set { pathMain = value; } }
        public string PathDivision { get { return pathDivision; } set { pathDivision = value; } }
        public CameraStreamMode StreamMode { get { return streamMode; } set { streamMode = value; } }
        public bool VideoEnable { get { return videoEnable; } set { videoEnable = value; } }
        public bool AudioEnable { get { return audioEnable; } set { audioEnable = value; } }
        public bool OtherEnable { get { return otherEnable; } set { otherEnable = value; } }

        public string Description { get { return description; } set { description = value; } }
        public RecordInfo RecordInf { get { return recordInf; } set { recordInf = value; } }

        public int QUASARENId { get; set; }
        public int OwnerQUASARENId { get; set; }
        public bool IsDisabled { get { return isDisabled; } set { isDisabled = value; } }
        public bool IsPtzOn { get { return isPtzOn; } set { isPtzOn = value; } }
        public bool IsRecording { get { return isRecording; } set { isRecording = value; } }
        public ECameraState State { get { return state; } set { state = value; } }
        public bool IsMotion { get { return isMotion; } set { isMotion = value; } }
        public bool IsComunicate { get { return isComunicate; } set { isComunicate = value; } }
        /// <summary>
        /// A Diameter of zero or less clears the stored value, so IsFisheye becomes false. While
        /// not fisheye, each read returns a new default instance, so changes to it are not kept.
        /// </summary>
        public FisheyeParameters FisheyeParams { get { if (IsFisheye) return (FisheyeParameters)fisheyeParams; else return new FisheyeParameters();} set { if (value.Diameter > 0) fisheyeParams = value; else fisheyeParams = null; } }
        public bool IsFisheye { get { if (fisheyeParams != null) return true; else return false; } }
        
        public bool IsSnlPTZ { get; set; }
        public string PtzStatus { get; set; }
        public Analytics[] Analytics { get; set; }
        public ThermalAnalytics[] Thermal { get; set; }
        public string DeviceName { get; set; }
    }
}
