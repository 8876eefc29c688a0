namespace Quasaren.Net.NvRTP.Rtsp
{
    public class CmdPause : RtspRequest
    {
        public CmdPause()
        {
            MethodType = MethodTypes.PAUSE;
        }

        public CmdPause(URL url) : this()
        {
            RequestLine = new HFRequest();
            RequestLine.RequestURL = url;
            RequestLine.Version = Constants.RTSPVersion;
            RequestLine.MethodName = "PAUSE";
        }
    }
}
