namespace Quasaren.Net.NvRTP.Rtsp
{
    public class CmdTeardown : RtspRequest
    {
        public CmdTeardown()
        {
            MethodType = MethodTypes.TEARDOWN;
        }

        public CmdTeardown(URL url) : this()
        {
            RequestLine = new HFRequest();
            RequestLine.RequestURL = url;
            RequestLine.Version = Constants.RTSPVersion;
            RequestLine.MethodName = "TEARDOWN";
        }
    }
}
