/*
 * Builds a PING request. The parameterless constructor sets only the method type, and the URL
 * constructor adds a new request line carrying the URL, the RTSP version and the name PING.
 */
using System;

namespace Quasaren.Net.NvRTP.Rtsp
{
    /// <summary>
    /// Summary description for CmdPing.
    /// </summary>
    public class CmdPing : RtspRequest
    {
        public CmdPing()
        {
            MethodType = MethodTypes.PING;
        }

        public CmdPing(URL url) : this()
        {
            try
            {
                RequestLine = new HFRequest();

                RequestLine.RequestURL = url;
                RequestLine.Version = Constants.RTSPVersion;
                RequestLine.MethodName = "PING";
            }
            finally
            {
                // Do nothing
            }
        }
    }
}
