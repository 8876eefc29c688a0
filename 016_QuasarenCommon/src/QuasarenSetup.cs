using System;

namespace Quasaren.Common
{
    /// <summary>
    /// Application options of the video side (see Root.Setup).
    /// </summary>
    [Serializable]
    public class QuasarenSetup
    {
        /// <summary>
        /// Playback windows open floating instead of docked.
        /// </summary>
        public bool FloatPlbWin { get; set; }
        public bool PosLogger { get; set; }
        public bool DebugLogger { get; set; }
        public bool UseBinaryCommunication { get; set; } = true;
        public bool EnableStreamPause { get; set; }
        public bool RtpFrameCorrupted { get; set; }

        /// <summary>
        /// Seconds a stream may stay lost before the loss is reported.
        /// </summary>
        public int StreamLostEventDelay { get; set; }

        /// <summary>
        /// Frames kept in a camera's live buffer.
        /// </summary>
        public int DataBufferSize { get; set; } = 50;
    }
}
