using System;

namespace Quasaren.Net.NvRTP.Rtsp
{
    /// <summary>
    /// Summary description for CmdHttpGetImpl.
    /// </summary>
    public class CmdHttpGet : CmdHttp
    {
        public CmdHttpGet()
        {
            // CmdHttp's constructor has already set GET. This repeats it for this type.
            MethodType = MethodTypes.GET;
        }

        /// <summary>
        /// Construct CmdHttpGetImpl with url.
        /// </summary>
        /// <param name="url"></param>
        public CmdHttpGet(URL url) : this()
        {
            try
            {
                // Replaces the request line with a new one. Tunnelled requests use the HTTP
                // version, not the RTSP one.
                RequestLine = new HFRequest();
                RequestLine.RequestURL = url;
                RequestLine.Version = Constants.HTTPVerion;
                RequestLine.MethodName = "GET";
            }
            finally
            {
            }
        }

        /// <summary>
        /// Construct CmdHttpGetImpl with a RtspRequest. The call should follow
        /// another RTSP call since it uses the result of RTSP RequestLine to construct
        /// the count.
        /// </summary>
        /// <param name="req">The RTSP jReRequest</param>
        public CmdHttpGet(RtspRequest req) : this((URL)null)
        {
            // Create an data stream and store the RtspRequest's data
            // in it.
            if (req != null)
            {
                decodedRequest.Add(req);
                RequestLine.RequestURL = req.RequestLine.RequestURL;
            }
        }

    }
}
