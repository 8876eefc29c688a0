/*
 * Disk free space thresholds, with a warning level and an error level for the system disk and the
 * recording disk, fixed in fields with no setters.
 */
namespace Quasaren.Common
{    
    public class QUASAREN_Requirements_Settings
    {
        public double SystemDiskFreeSpace_Warrning { get { return systemDiskFreeSpace_Warrning; } }
        public double SystemDiskFreeSpace_Error { get { return systemDiskFreeSpace_Error; } }

        public double RecordingDiskFreeSpace_Warrning { get { return recordingDiskFreeSpace_Warrning; } }
        public double RecordingDiskFreeSpace_Error { get { return recordingDiskFreeSpace_Error; } }

        /// <summary>
        /// Each warning level is above its error level, so shrinking free space crosses the warning
        /// first.
        /// </summary>
        private double systemDiskFreeSpace_Warrning = 2;
        private double systemDiskFreeSpace_Error = 0.5;

        private double recordingDiskFreeSpace_Warrning = 0.5;
        private double recordingDiskFreeSpace_Error = 0.2;
    }
}
