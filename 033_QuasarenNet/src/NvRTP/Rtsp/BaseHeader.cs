using System;

namespace Quasaren.Net.NvRTP.Rtsp
{
    /// <summary>
    /// One header line of an RTSP message. Parse gets the value after "Name:", trimmed; ToString
    /// writes the whole line with its CRLF.
    /// </summary>
    public abstract class BaseHeader
    {
        public HeaderFieldTypes HeaderType { get; set; }

        public abstract bool Parse(string line);

        /// <summary>
        /// The header class for a received header name; unknown names are kept as they came.
        /// </summary>
        public static BaseHeader Create(string name)
        {
            switch (name.Trim().ToLowerInvariant())
            {
                case "cseq": return new HFCSeq();
                case "session": return new HFSession();
                case "transport": return new HFTransport();
                case "www-authenticate": return new HFWwwAuth();
                case "authorization": return new HFAuthorization();
                case "range": return new HFRange();
                case "accept": return new HFAccept();
                case "content-base": return new HFContentBase();
                case "user-agent": return new HFUserAgent();
                case "require": return new HFRequire();
                default: return new HFGeneric(name.Trim(), "");
            }
        }
    }

    /// <summary>
    /// Any other header, kept as name and value.
    /// </summary>
    public class HFGeneric : BaseHeader
    {
        public HFGeneric(string name, string value)
        {
            Name = name;
            Value = value;
            if (string.Equals(name, "Content-Type", StringComparison.OrdinalIgnoreCase))
                HeaderType = HeaderFieldTypes.ContentType;
            else if (string.Equals(name, "Public", StringComparison.OrdinalIgnoreCase))
                HeaderType = HeaderFieldTypes.Public;
        }

        public string Name { get; set; }
        public string Value { get; set; }

        public override bool Parse(string line)
        {
            Value = line;
            return true;
        }

        public override string ToString()
        {
            return string.Format("{0}: {1}\r\n", Name, Value);
        }
    }

    public class HFCSeq : BaseHeader
    {
        public HFCSeq()
        {
            HeaderType = HeaderFieldTypes.CSeq;
        }

        public int SequenceNumber { get; set; }

        public override bool Parse(string line)
        {
            int n;
            bool ok = int.TryParse(line.Trim(), out n);
            SequenceNumber = n;
            return ok;
        }

        public override string ToString()
        {
            return string.Format("CSeq: {0}\r\n", SequenceNumber);
        }
    }

    /// <summary>
    /// "Session: id[;timeout=seconds]".
    /// </summary>
    public class HFSession : BaseHeader
    {
        public HFSession()
        {
            HeaderType = HeaderFieldTypes.Session;
        }

        public string SessionID { get; set; }
        public int TimeoutSeconds { get; set; }

        public override bool Parse(string line)
        {
            string[] parts = line.Split(';');
            SessionID = parts[0].Trim();
            for (int i = 1; i < parts.Length; i++)
            {
                string[] kv = parts[i].Split('=');
                int t;
                if (kv.Length == 2 && kv[0].Trim().ToLowerInvariant() == "timeout" && int.TryParse(kv[1].Trim(), out t))
                    TimeoutSeconds = t;
            }
            return SessionID.Length > 0;
        }

        public override string ToString()
        {
            return TimeoutSeconds > 0
                ? string.Format("Session: {0};timeout={1}\r\n", SessionID, TimeoutSeconds)
                : string.Format("Session: {0}\r\n", SessionID);
        }
    }

    /// <summary>
    /// "Range: npt=from-[to]".
    /// </summary>
    public class HFRange : BaseHeader
    {
        public HFRange()
        {
            HeaderType = HeaderFieldTypes.Range;
        }

        public string Npt { get; set; }

        public override bool Parse(string line)
        {
            string v = line.Trim();
            Npt = v.StartsWith("npt=", StringComparison.OrdinalIgnoreCase) ? v.Substring(4) : v;
            return true;
        }

        public override string ToString()
        {
            return string.Format("Range: npt={0}\r\n", Npt);
        }
    }

    public class HFAccept : BaseHeader
    {
        public HFAccept()
        {
            HeaderType = HeaderFieldTypes.Accept;
            Value = "application/sdp";
        }

        public string Value { get; set; }

        public override bool Parse(string line)
        {
            Value = line.Trim();
            return true;
        }

        public override string ToString()
        {
            return string.Format("Accept: {0}\r\n", Value);
        }
    }

    public class HFUserAgent : BaseHeader
    {
        public HFUserAgent()
        {
            HeaderType = HeaderFieldTypes.UserAgent;
        }

        public string Name { get; set; }

        public override bool Parse(string line)
        {
            Name = line.Trim();
            return true;
        }

        public override string ToString()
        {
            return string.Format("User-Agent: {0}\r\n", Name);
        }
    }

    /// <summary>
    /// The base URL for the relative control URLs of a description.
    /// </summary>
    public class HFContentBase : BaseHeader
    {
        public HFContentBase()
        {
            HeaderType = HeaderFieldTypes.ContentBase;
        }

        public URL Url { get; set; }

        public override bool Parse(string line)
        {
            Url = new URL(line.Trim());
            return true;
        }

        public override string ToString()
        {
            return string.Format("Content-Base: {0}\r\n", Url);
        }
    }
}
