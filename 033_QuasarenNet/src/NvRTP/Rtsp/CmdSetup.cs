namespace Quasaren.Net.NvRTP.Rtsp
{
    public class CmdSetup : RtspRequest
    {
        public CmdSetup()
        {
            MethodType = MethodTypes.SETUP;
        }

        public CmdSetup(URL url) : this()
        {
            RequestLine = new HFRequest();
            RequestLine.RequestURL = url;
            RequestLine.Version = Constants.RTSPVersion;
            RequestLine.MethodName = "SETUP";
        }
    }
}
