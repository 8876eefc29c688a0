using Quasaren.Net.NvRTP.Sdp;

namespace Quasaren.Net.NvRTP.Rtsp
{
    /// <summary>
    /// One media section of a described session: its description, its control value and the URL
    /// its SETUP goes to.
    /// </summary>
    public class TrackInfo
    {
        public SdpMedia MediaAttribute { get; set; }
        public string TrackID { get; set; }
        public URL AggreateURL { get; set; }
        public bool IsSupported { get; set; }
    }
}
