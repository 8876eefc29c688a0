using System;

namespace Quasaren.Net.NvRTP.Rtsp
{
    /// <summary>
    /// Summary description for CmdHttpPostImpl.
    /// </summary>
    public class CmdHttpPost : CmdHttp
    {
        public CmdHttpPost()
        {
            // Runs after CmdHttp's constructor has set GET, so this is what makes the type a POST.
            MethodType = MethodTypes.POST;
        }

        /// <summary>
        /// Construct CmdHttpGetImpl with url.
        /// </summary>
        /// <param name="url"></param>
        public CmdHttpPost(URL url) : this()
        {
            try
            {
                RequestLine = new HFRequest();
                RequestLine.RequestURL = url;
                RequestLine.Version = Constants.HTTPVerion;
                // The written method name must agree with the MethodType set above.
                RequestLine.MethodName = "POST";
            }
            finally
            {
                // Do nothing
            }
        }

        /// <summary>
        /// Construct CmdHttpGetImpl with a RtspRequest. The call should follow
        /// another RTSP call since it uses the result of RTSP RequestLine to construct
        /// the count.
        /// </summary>
        /// <param name="req">The RTSP jReRequest</param>
        public CmdHttpPost(RtspRequest req) : this((URL)null)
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
