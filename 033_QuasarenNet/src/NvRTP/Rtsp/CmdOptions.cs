namespace Quasaren.Net.NvRTP.Rtsp
{
    public class CmdOptions : RtspRequest
    {
        public CmdOptions()
        {
            MethodType = MethodTypes.OPTIONS;
        }

        public CmdOptions(URL url) : this()
        {
            RequestLine = new HFRequest();
            RequestLine.RequestURL = url;
            RequestLine.Version = Constants.RTSPVersion;
            RequestLine.MethodName = "OPTIONS";
        }
    }
}
