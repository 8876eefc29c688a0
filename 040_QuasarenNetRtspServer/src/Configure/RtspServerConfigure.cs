/*
 * Settings for the RTSP server, built on the shared server configuration. The constructor replaces
 * the base port with 554, and the video RTP buffer length defaults to 50.
 */
using Quasaren.Common.Base.Net;

namespace Quasaren.Net.RtspServer.Configure
{
    [System.Serializable]
    public class RtspServerConfigure : ServerConfigure
    {
        protected int rtpBufferSize;

        /// <summary>
        /// Размер буфера rtp-пакетов video
        /// </summary>
        public int RtpBufferLength { get; set; } = 50;

        public RtspServerConfigure() : base()
        {
            port = 554;  
        }
    }
}
