/*
 * Builds a GET_PARAMETER request on top of RtspRequest. The parameterless constructor sets only
 * the method type, and the URL constructor also fills a request line.
 */
using System;

namespace Quasaren.Net.NvRTP.Rtsp
{
    /// <summary>
    /// Summary description for GenericGetParameter.
    /// </summary>
    public class CmdGetParameter : RtspRequest
    {
        public CmdGetParameter()
        {
            MethodType = MethodTypes.GET_PARAMETER;
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so MethodType is set before the new
        /// request line gets the URL, RTSP version and method name.
        /// </summary>
        public CmdGetParameter(URL url) : this()
        {
            try
            {
                RequestLine = new HFRequest();
                RequestLine.RequestURL = url;
                RequestLine.Version = Constants.RTSPVersion;
                RequestLine.MethodName = "GET_PARAMETER";
            }
            finally
            {
                // Do nothing
            }
        }
    }
}
