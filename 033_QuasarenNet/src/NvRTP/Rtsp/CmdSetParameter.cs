/*
 * Builds a SET_PARAMETER request, with the same two constructors as the other RTSP commands.
 */
using System;

namespace Quasaren.Net.NvRTP.Rtsp
{
    /// <summary>
    /// Summary description for CmdSetParameter.
    /// </summary>
    public class CmdSetParameter : RtspRequest
    {
        public CmdSetParameter()
        {
            MethodType = MethodTypes.SET_PARAMETER;
        }

        public CmdSetParameter(URL url) : this()
        {
            try
            {
                // Replaces any existing request line with a new one, so the URL, version and
                // method name shown here are the only values it holds.
                RequestLine = new HFRequest();

                RequestLine.RequestURL = url;
                RequestLine.Version = Constants.RTSPVersion;
                RequestLine.MethodName = "SET_PARAMETER";
            }
            finally
            {
                // Do nothing
            }
        }
    }
}
