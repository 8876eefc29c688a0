using System;
using System.Drawing;
using Quasaren.Common.Enums;

namespace Quasaren.Common.Interfaces.Devices
{
    /// <summary>
    /// How a camera stream is encoded (see ICameraAdvancedSetup).
    /// </summary>
    [Serializable]
    public class StreamConfiguration
    {
        public VideoCodecType Codec { get; set; }
        public Size Resolution { get; set; }
        public int Framerate { get; set; }
    }
}
