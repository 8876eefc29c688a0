namespace Quasaren.Net.NvRTP.Rtsp
{
    public class CmdPlay : RtspRequest
    {
        public CmdPlay()
        {
            MethodType = MethodTypes.PLAY;
        }

        public CmdPlay(URL url) : this()
        {
            RequestLine = new HFRequest();
            RequestLine.RequestURL = url;
            RequestLine.Version = Constants.RTSPVersion;
            RequestLine.MethodName = "PLAY";
        }
    }
}
