using System;
using Quasaren.Common.Interfaces;
using Quasaren.Common.Interfaces.Devices;

namespace Quasaren.Common
{
    public static partial class Root
    {
        private static ConnectionManagementSetup connectionManagementSetup;

        /// <summary>
        /// The built-in RTSP server that re-streams the cameras; null while it is not made.
        /// </summary>
        public static IRtspServer QuasarenRtspServer { get; set; }

        /// <summary>
        /// Whether cameras may record at all (a camera with no recording folder never does).
        /// </summary>
        public static bool AllowREC { get; set; } = true;

        /// <summary>
        /// Read from its file on first use; the defaults when there is none.
        /// </summary>
        public static ConnectionManagementSetup ConnectionManagementSetup
        {
            get
            {
                if (connectionManagementSetup == null)
                    connectionManagementSetup = ConnectionManagementSetup.LoadFromFile() ?? new ConnectionManagementSetup();
                return connectionManagementSetup;
            }
            set { connectionManagementSetup = value; }
        }

        public static void LogException(Exception ex)
        {
            LogException(ex?.ToString());
        }

        /// <summary>
        /// The name, or the name with " (2)", " (3)"... when another camera of the system already
        /// has it.
        /// </summary>
        public static string GetUniqueCameraName(string name, ICamera camera)
        {
            IDevicesContainer devices = BaseQuasarenRoot?.Devices;
            if (devices == null || string.IsNullOrEmpty(name))
                return name;

            string unique = name;
            for (int i = 2; IsCameraNameTaken(devices, unique, camera); i++)
                unique = name + " (" + i + ")";
            return unique;
        }

        /// <summary>
        /// A name for a new camera that no camera of the system has yet.
        /// </summary>
        public static string GetUniqueCameraName()
        {
            return GetUniqueCameraName("Camera", null);
        }

        private static bool IsCameraNameTaken(IDevicesContainer devices, string name, ICamera camera)
        {
            foreach (ICamera other in devices.GetCameraList())
                if (other != null && !ReferenceEquals(other, camera) && other.Name == name)
                    return true;
            return false;
        }
    }
}
