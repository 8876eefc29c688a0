namespace Quasaren.Net.PlaybackServer.PlaybackServer_Common
{
    /// <summary>
    /// Data for playback requests
    /// </summary>
    public class PlaybackData
    {
        /// <summary>
        /// Control byte after the length of each frame: what the payload is.
        /// </summary>
        public static class PlaybackHeaderControlBytes
        {
            public const byte Null = 0x00;
            public const byte Data = 0x01;
            public const byte Xml = 0x02;
            public const byte Json = 0x03;
        }

        /// <summary>
        /// GUI --> PlaybackServer control code
        /// </summary>
        public byte ControlByte { get { return controlByte; } set { controlByte = value; } }

        /// <summary>
        /// Playback action data
        /// </summary>
        public byte[] Data { get { return data; } set { data = value; } }

        /// <summary>
        /// Defaults to 0x00 until a caller sets a control code.
        /// </summary>
        private byte   controlByte = 0x00;
        /// <summary>
        /// Stays null until set; Data returns this same array, not a copy.
        /// </summary>
        private byte[] data        = null;
    }
}
