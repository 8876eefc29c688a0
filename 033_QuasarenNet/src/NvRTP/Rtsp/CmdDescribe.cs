namespace Quasaren.Net.NvRTP.Rtsp
{
    public class CmdDescribe : RtspRequest
    {
        public CmdDescribe()
        {
            MethodType = MethodTypes.DESCRIBE;
        }

        public CmdDescribe(URL url) : this()
        {
            RequestLine = new HFRequest();
            RequestLine.RequestURL = url;
            RequestLine.Version = Constants.RTSPVersion;
            RequestLine.MethodName = "DESCRIBE";
        }
    }
}
