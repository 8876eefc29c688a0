/*
 * Models disk health for the application folder and for each camera's recording drive, and defines
 * the analytic event frames used as start, stop or cleaner markers. CheckDiskStatus maps a path to
 * its physical disk through WMI, going from logical disk to partition to disk drive, and turns
 * that drive's Status text into a ParamStatus. UpdateHddInfo runs no WMI query of its own. It
 * reads the statuses already held in Root.CurrentHddStatus and in each camera's status report, and
 * packs them into a new QuasarenHddStatus. The frame factories only fill fields: an Atype, a
 * message, and detection data on start frames.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using Quasaren.Common.Enums;
using Quasaren.Common.Interfaces.Devices;
using Quasaren.Common.Interfaces;
using Quasaren.Common.VssCommon.VideoEvents;
using Quasaren.Common.Base.Motion;

namespace Quasaren.Common.Net
{
    [Serializable]
    public class HddStatus
    {
        public ParamStatus Status { get; set; } = ParamStatus.Unknown;
        public string Drive { get; set; } = "";

        public HddStatus()
        {
            Drive = "";
        }
    }

    [Serializable]
    public class RecordingHddStatus : HddStatus
    {
        /// <summary>
        /// Folder of the recorded stream; on this type Drive holds the camera's record root folder
        /// instead of a drive letter.
        /// </summary>
        public string Path { get; set; } = "";

        public RecordingHddStatus()
        {
            Path = "";
        }
    }

    [Serializable]
    public class QuasarenHddStatus
    {
        public HddStatus AppStatus { get; set; }
        public List<RecordingHddStatus> RecordingsStatus { get; set; }

        /// <summary>
        /// Both members start non-null, so RecordingsStatus can be enumerated without a null check.
        /// </summary>
        public QuasarenHddStatus()
        {
            AppStatus = new HddStatus();
            RecordingsStatus = new List<RecordingHddStatus>();
        }

        /// <summary>
        /// Returns the WMI DeviceID of the physical disk holding the drive at the start of path.
        /// Returns null when no disk is linked or a WMI call throws; exceptions are logged, not
        /// rethrown.
        /// </summary>
        private static string GetDiskId(string path)
        {
            try
            {
                // The first two characters, for example C: from C:\Rec, become the WQL DeviceID
                // literal. Backslashes and single quotes are escaped so they cannot end the quoted
                // string.
                string deviceId = path.Substring(0, 2).Replace("\\", "\\\\").Replace("'", "\\'");
                using (ManagementObjectSearcher logicalSearcher = new ManagementObjectSearcher("SELECT * FROM Win32_LogicalDisk WHERE DeviceID='" + deviceId + "'"))
                {
                    foreach (ManagementObject oLogicalDisk in logicalSearcher.Get())
                    {
                        foreach (ManagementObject oPartition in oLogicalDisk.GetRelated("Win32_DiskPartition"))
                        {
                            // Returns on the first disk drive reached, so later partitions or
                            // drives are never looked at.
                            foreach (ManagementObject oDiskDrive in oPartition.GetRelated("Win32_DiskDrive"))
                                return oDiskDrive["DeviceID"].ToString();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Root.LogSystemObject.AddLogException(ex.ToString());
            }

            return null;
        }
        /// <summary>
        /// A null or empty path gives None and an unmapped path gives Damage. A drive whose Status
        /// is "OK" gives Ok, "Pred Fail" gives InBadCondition, and any other status gives Damage.
        /// No matching drive, or a WMI error, gives Unknown.
        /// </summary>
        public static ParamStatus CheckDiskStatus(string path)
        {
            if (string.IsNullOrEmpty(path))
                return ParamStatus.None;

            var volump = GetDiskId(path);

            if (volump == null)
                return ParamStatus.Damage;

            try
            {
                var mySearcher = new ManagementObjectSearcher("Select * from Win32_DiskDrive");
                ManagementObjectCollection moCollection = mySearcher.Get();
                foreach (ManagementObject mo in moCollection)
                {
                    // Compares the disk found by GetDiskId with each listed disk drive by exact
                    // DeviceID string.
                    if (volump == mo.Properties["DeviceID"].Value.ToString())
                    {
                        if (mo.Properties["Status"].Value.ToString() == "OK")
                            return ParamStatus.Ok;

                        if (mo.Properties["Status"].Value.ToString() == "Pred Fail")
                            return ParamStatus.InBadCondition;

                        return ParamStatus.Damage;
                    }
                }
            }
            catch (Exception ex)
            {
                Root.LogSystemObject.AddLogException(ex.ToString());
            }

            return ParamStatus.Unknown;
        }

        /// <summary>
        /// With cams null or empty, the result holds only the application drive status. A camera id
        /// that GetCameraById does not resolve is skipped without an entry.
        /// </summary>
        public static QuasarenHddStatus UpdateHddInfo(List<ServerStreamInfo> cams = null)
        {
            QuasarenHddStatus hdds = new QuasarenHddStatus
            {
                AppStatus = new HddStatus() { Drive = Environment.CurrentDirectory },
                RecordingsStatus = new List<RecordingHddStatus>()
            };

            // Looks for a cached status whose Drive contains the first two characters of the
            // working directory, such as "C:". With no match, the application disk is reported as
            // Damage.
            HddStatus drive = Root.CurrentHddStatus.FirstOrDefault(x => x.Drive.Contains(Environment.CurrentDirectory.Substring(0, 2)));

            if (drive == null)
                hdds.AppStatus.Status = ParamStatus.Damage;
            else
                hdds.AppStatus.Status = drive.Status;

            ICamera camera;
            foreach (ServerStreamInfo cam in cams ?? new List<ServerStreamInfo>())
            {
                camera = Root.BaseQuasarenRoot.Devices.GetCameraById(cam.QUASARENId);
                // Status comes from casting the camera to IStatusReport. Drive is the camera's
                // record root folder and Path is the stream's path.
                if (camera != null)
                    hdds.RecordingsStatus.Add(
                        new RecordingHddStatus()
                        {
                            Status = (camera as IStatusReport).HddStatus,
                            Drive = camera.Record.RootFolder,
                            Path = cam.Path
                        }
                    );
            }

            return hdds;
        }
    }

    [Serializable]
    public class AnalyticEventFrame
    {
        #region field
        public Atype type;
        public string Message; //required
        public IDetectionData Data; //optional
        private bool isStartedFrame;
        #endregion // field
        #region properties
        /// <summary>
        /// Can be true/false
        /// </summary>
        public bool IsStartedFrame
        {
            get { return isStartedFrame; }
            set { isStartedFrame = value; }
        }


        #endregion // properties

        #region static methods
        /// <summary>
        /// Start frames set IsStartedFrame and carry detection data; stop frames leave Data null.
        /// </summary>
        public static AnalyticEventFrame CreateStartFrame(Atype type, string description, IDetectionData data)
        {
            var res = new AnalyticEventFrame()
            {
                IsStartedFrame = true,
                type = type,
                Message = description,
                Data = data
            };
            return res;
        }

        public static AnalyticEventFrame CreateStopFrame(Atype type, string description)
        {
            var res = new AnalyticEventFrame()
            {
                IsStartedFrame = false,
                type = type,
                Message = description
            };
            return res;
        }
        #endregion // static methods

    }

    [Serializable]
    public class AnalyticEventCleanerFrame : AnalyticEventFrame
    {
        #region static methods
        /// <summary>
        /// Built like a stop frame, with no data and IsStartedFrame false; only the runtime type
        /// differs.
        /// </summary>
        public static AnalyticEventCleanerFrame CreateFrame(Atype type, string description)
        {
            var res = new AnalyticEventCleanerFrame()
            {
                IsStartedFrame = false,
                type = type,
                Message = description
            };
            return res;
        }
        #endregion // static methods
    }
}
