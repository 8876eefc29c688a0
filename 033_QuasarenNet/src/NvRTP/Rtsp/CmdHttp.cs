using System.Collections.Generic;
using Quasaren.Net.NvRTP.Sdp;

namespace Quasaren.Net.NvRTP.Rtsp
{
    /// <summary>
    /// Summary description for CmdHttp.
    /// </summary>
    public class CmdHttp : RtspRequest
    {
        /// <summary>
        /// Wraps RTSP requests for tunnelling over HTTP. ToString appends the wrapped requests as
        /// base64 content, and Parse decodes such content back into requests.
        /// </summary>
        private string sessionCookie;

        /// <summary>
        /// Gets session cookie.
        /// </summary>
        /// <returns></returns>
        public string SessionCookie
        {
            get { return sessionCookie; }
            set { sessionCookie = value; }
        }

        protected List<RtspRequest> decodedRequest = new List<RtspRequest>();

        public CmdHttp():base()
        {
            // Derived constructors run after this one, so CmdHttpPost can replace GET.
            MethodType = MethodTypes.GET;
        }

        /// <summary>
        /// Construct CmdHttpGetImpl with url.
        /// </summary>
        /// <param name="url"></param>
        protected CmdHttp(URL url) : this()
        {
            try
            {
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
        public CmdHttp(RtspRequest req) : this((URL)null)
        {
            // Create an data stream and store the RtspRequest's data
            // in it.
            if (req != null)
            {
                // The wrapped request supplies the URL. With a null request, the request line
                // keeps the null URL from the chained constructor.
                decodedRequest.Add(req);
                RequestLine.RequestURL = req.RequestLine.RequestURL;
            }
        }


        /// <summary>
        /// Assignes RTSP jReRequest. Un Interleaved the content of the jReRequest.
        /// </summary>
        public List<RtspRequest> DecodedRequest
        {
            get { return decodedRequest; }
            set { decodedRequest = value; }
        }


        /// <summary>
        /// Parses string into jReRequest.
        /// </summary>
        /// <param name="stringToparse"></param>
        /// <returns></returns>
        override public int Parse(ref string stringToparse)
        {
            RtspRequest jReRequest;
            string decodedString;

            // Decode incoming HTTP request
            int jGetRet = base.Parse(ref stringToparse);

            // A base parse that consumed nothing is reported as 0, and the content is not
            // examined.
            if (jGetRet < 1) return 0;

            foreach (string header in headerStringList)
            {
                // Only the first matching header is used. Its value is the text after the first
                // colon, with any leading space kept.
                if (header.Contains("x-sessioncookie"))
                {
                    int idx = header.IndexOf(":");
                    if (idx > 0) sessionCookie = header.Substring(idx + 1);
                    break;
                }
            }

            // Check if the content of the HTTP request holds an interleaved data.
            if (Content != null)
            {
                // Try to split key=value formated content
                // that some servers works with this way
                // the content looks like : list=<base64>,<base64>
                var tmpValues = new List<string>();
                try
                {
                    // Content is split at every '=' and ','. This gives the name before the '=',
                    // each block, and empty parts left by base64 padding. Content with neither
                    // character is treated as one value.
                    string[] values = Content.Split(new char[] { '=', ',' });

                    if (values != null && values.Length > 1)
                    {
                        foreach (string val in values)
                        {
                            tmpValues.Add(val);
                        }
                    }
                }
                catch
                {
                }

                // If the content isn'=' formated
                if (tmpValues.Count == 0)
                    tmpValues.Add(Content);

                // Loop over all the content values if its count > 1
                foreach (string v in tmpValues)
                {
                    string currentValue = v;
                    // Build padding for base64
                    while ((currentValue.Length % 4) != 0) currentValue += "=";

                    // Parts of four characters or fewer, such as an empty part or the name "list",
                    // are not decoded.
                    if (currentValue.Length > 4)
                    {
                        decodedString = ParserHelper.DecodeFrom64(currentValue);

                        // An empty decode stops the loop. Requests decoded so far are kept.
                        if (string.IsNullOrEmpty(decodedString)) return jGetRet;

                        // Parse the jReRequest, we assume one per base64 block
                        jReRequest = new RtspRequest();
                        // Each decoded block is parsed as one request. Only blocks that parse are
                        // added, and they are appended to the existing list.
                        if (jReRequest.Parse(ref decodedString) > 0) decodedRequest.Add(jReRequest);
                    }
                }
            }

            return jGetRet;
        }
        override public string ToString()
        {
            var jFGetExpectedReq = "";

            // The wrapped requests are joined and encoded as a single base64 block after the
            // headers.
            var request = new System.Text.StringBuilder(base.ToString());

            if (decodedRequest != null)
            {
                foreach (RtspRequest rtspr in decodedRequest)
                {
                    jFGetExpectedReq += rtspr.ToString();
                }

                request.Append(ParserHelper.EncodeTo64(jFGetExpectedReq));
            }

            return request.ToString();

        }
    }
}
