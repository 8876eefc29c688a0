using System;
using System.Collections.Generic;
using Calsavex.NIS.Common;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Represents an input/output or camera.
    /// </summary>
    [Serializable]
    public class DevicesInfo
    {
        #region Public constructors

        public DevicesInfo()
        {
        }

        #endregion

        /// <summary>
        /// True when the input/output or camera is connected to the system.
        /// </summary>
        public bool Connected
        {
            get;
            set;
        }

        /// <summary>
        /// Type of the device.
        /// </summary>
        public DevType Type
        {
            get;
            set;
        }

        /// <summary>
        /// Path to the input/output or camera.
        /// </summary>
        public string Path
        {
            get;
            set;
        }

        /// <summary>
        /// True when the camera has enabled video recording.
        /// </summary>
        public bool VideoEnable
        {
            get;
            set;
        }

        /// <summary>
        /// True when the camera has enabled audio recording.
        /// </summary>
        public bool AudioEnable
        {
            get;
            set;
        }

        /// <summary>
        /// True when the camera has enabled text recording.
        /// </summary>
        public bool OtherEnable
        {
            get;
            set;
        }

        /// <summary>
        /// QUASAREN identifier of the camera.
        /// </summary>
        public int QUASARENId
        {
            get;
            set;
        }

        /// <summary>
        /// QUASAREN identifier of the parent of the camera.
        /// </summary>
        public int OwnerQUASARENId
        {
            get;
            set;
        }

        /// <summary>
        /// Description of the device.
        /// </summary>
        public string Description
        {
            get;
            set;
        }

        /// <summary>
        /// True when a motion is detected by the camera.
        /// </summary>
        public bool IsMotion
        {
            get;
            set;
        }

        /// <summary>
        /// True when recording is enabled on the camera.
        /// </summary>
        public bool IsRecording
        {
            get;
            set;
        }

        /// <summary>
        /// True when PTZ is enabled for the camera.
        /// </summary>
        public bool IsPTZ
        {
            get;
            set;
        }

        /// <summary>
        /// Additional configuration number of the device.
        /// </summary>
        public int AdditionalNb
        {
            get;
            set;
        }

        /// <summary>
        /// Path to the camera stream without division.
        /// </summary>
        public string PathMain
        {
            get;
            set;
        }

        /// <summary>
        /// Initial on/off state of an output, applied only when the output object is first created.
        /// </summary>
        public bool OnState
        {
            get;
            set;
        }

        /// <summary>
        /// Marks a fish-eye camera; its StreamShot views follow its path and ids.
        /// </summary>
        public bool IsFishEye
        {
            get;
            set;
        }

        /// <summary>
        /// Path of a stream division. Streams are created only where Path equals PathMain.
        /// </summary>
        public string PathDivision
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Item list for one update from the server. Consumers expect list to be non-null but allow
    /// null entries.
    /// </summary>
    [Serializable]
    public class DevicesInfoList
    {
        /// <summary>
        /// Entries are matched to local objects by Path.
        /// </summary>
        public List<DevicesInfo> list;

        public DevicesInfoList() { }
    }
}
