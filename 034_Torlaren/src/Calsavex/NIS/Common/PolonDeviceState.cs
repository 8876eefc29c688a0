using System;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Polon device state
    /// </summary>
    [Serializable]
    public class PolonDeviceState
    {
        /// <summary>
        /// Device ID
        /// </summary>
        public long DevId { get; set; }
        /// <summary>
        /// Device name
        /// </summary>
        public string DevName { get; set; }
        /// <summary>
        /// Device description
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// .ctor
        /// </summary>
        public PolonDeviceState()
        { }

        /// <summary>
        /// .ctor
        /// </summary>
        /// <param name="devId">DeviceID</param>
        /// <param name="devName">Device name</param>
        /// <param name="description">Device description</param>
        public PolonDeviceState(long devId, string devName, string description)
        {
            // The constructor only copies its arguments; the parameterless one leaves DevId at 0
            // and both strings null.
            this.DevId = devId;
            this.DevName = devName;
            this.Description = description;
        }
    }
}
