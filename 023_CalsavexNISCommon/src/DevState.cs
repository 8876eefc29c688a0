using System;
using Utilities;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Device state
    /// </summary>
    [Serializable]
    public class DevState
    {
        #region Public properties

        /// <summary>
        /// Type of the device.
        /// </summary>
        public DevType Type { get; set; }

        /// <summary>
        /// Path to the device.
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// State of the device.
        /// </summary>
        public State MyState { get; set; } 

        #endregion

        /// <summary>
        /// State value passed to Kernel.SetState together with MyState; for on/off states it is
        /// read as an int boolean.
        /// </summary>
        public int Value { get; set; }
    }
}
