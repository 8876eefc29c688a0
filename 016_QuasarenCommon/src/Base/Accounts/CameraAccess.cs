using System;

namespace Quasaren.Common.Base.Accounts
{
    /// <summary>
    /// What an operator may do with a camera.
    /// </summary>
    public enum AccessPermissionType
    {
        /// <summary>
        /// Watch its live video and play its recordings.
        /// </summary>
        Monitoring = 0
    }

    /// <summary>
    /// One permission of a group on one camera (by QuasarenId).
    /// </summary>
    [Serializable]
    public class CameraAccess
    {
        public int CameraId { get; set; }
        public AccessPermissionType Permission { get; set; }
    }
}
