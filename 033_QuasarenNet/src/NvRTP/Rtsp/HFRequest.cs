namespace Quasaren.Net.NvRTP.Rtsp
{
    /// <summary>
    /// The request line: "METHOD url version".
    /// </summary>
    public class HFRequest
    {
        public HFRequest()
        {
            Version = Constants.RTSPVersion;
        }

        public URL RequestURL { get; set; }
        public string Version { get; set; }
        public string MethodName { get; set; }

        public bool Parse(string line)
        {
            string[] parts = line.Trim().Split(' ');
            if (parts.Length < 3)
                return false;
            MethodName = parts[0];
            RequestURL = new URL(parts[1]);
            Version = parts[2];
            return true;
        }

        public override string ToString()
        {
            return string.Format("{0} {1} {2}\r\n", MethodName, RequestURL != null ? RequestURL.ToString() : "*", Version);
        }
    }

    /// <summary>
    /// The status line: "version code reason".
    /// </summary>
    public class HFResponse
    {
        public HFResponse()
        {
            Version = Constants.RTSPVersion;
            ResponseCode = StatusCode.OK;
        }

        public string Version { get; set; }
        public StatusCode ResponseCode { get; set; }
        public string ReasonPhrase { get; set; }

        public bool Parse(string line)
        {
            string[] parts = line.Trim().Split(new[] { ' ' }, 3);
            int code;
            if (parts.Length < 2 || !int.TryParse(parts[1], out code))
                return false;
            Version = parts[0];
            ResponseCode = code;
            ReasonPhrase = parts.Length > 2 ? parts[2] : "";
            return true;
        }

        public override string ToString()
        {
            return string.Format("{0} {1} {2}\r\n", Version, (int)ResponseCode, ReasonPhrase ?? ResponseCode.ReasonPhrase);
        }
    }
}
