using System;
using System.Collections.Generic;
using System.Text;

namespace Quasaren.Net.NvRTP.Rtsp
{
    /// <summary>
    /// A text message: start line, headers, blank line and an optional body whose length is
    /// written as Content-Length.
    /// </summary>
    public abstract class RtspMessage : BaseMessage
    {
        /// <summary>
        /// The header lines as received, without their CRLF.
        /// </summary>
        protected List<string> headerStringList = new List<string>();

        public string Content { get; set; }

        public bool HasContent { get { return !string.IsNullOrEmpty(Content); } }

        public RtspRequest Request { get { return this as RtspRequest; } }
        public RtspResponse Response { get { return this as RtspResponse; } }

        public HFCSeq GetCSeq()
        {
            return FindHeader(HeaderFieldTypes.CSeq) as HFCSeq;
        }

        protected abstract string StartLine { get; }

        protected abstract bool ParseStartLine(string line);

        /// <summary>
        /// Reads one message from the start of text and cuts it off. Returns the number of
        /// characters taken, or 0 when text does not hold a whole message yet (text unchanged).
        /// </summary>
        public virtual int Parse(ref string stringToParse)
        {
            if (string.IsNullOrEmpty(stringToParse))
                return 0;
            int end = stringToParse.IndexOf("\r\n\r\n", StringComparison.Ordinal);
            int sepLength = 4;
            if (end < 0)
            {
                end = stringToParse.IndexOf("\n\n", StringComparison.Ordinal);
                sepLength = 2;
            }
            if (end < 0)
                return 0;
            string[] lines = stringToParse.Substring(0, end).Replace("\r\n", "\n").Split('\n');
            if (!ParseStartLine(lines[0]))
                return 0;
            int contentLength = 0;
            for (int i = 1; i < lines.Length; i++)
            {
                string line = lines[i];
                headerStringList.Add(line);
                int colon = line.IndexOf(':');
                if (colon <= 0)
                    continue;
                string name = line.Substring(0, colon).Trim();
                string value = line.Substring(colon + 1).Trim();
                if (string.Equals(name, "Content-Length", StringComparison.OrdinalIgnoreCase))
                {
                    int.TryParse(value, out contentLength);
                    continue;
                }
                BaseHeader header = BaseHeader.Create(name);
                if (header.Parse(value))
                    headers.Add(header);
            }
            int bodyStart = end + sepLength;
            if (stringToParse.Length - bodyStart < contentLength)
                return 0;
            Content = contentLength > 0 ? stringToParse.Substring(bodyStart, contentLength) : null;
            int consumed = bodyStart + contentLength;
            stringToParse = stringToParse.Substring(consumed);
            return consumed;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder(StartLine);
            foreach (BaseHeader header in headers)
                sb.Append(header.ToString());
            if (HasContent)
                sb.AppendFormat("Content-Length: {0}\r\n", Content.Length);
            sb.Append("\r\n");
            if (HasContent)
                sb.Append(Content);
            return sb.ToString();
        }
    }
}
