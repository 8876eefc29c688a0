using System;

namespace Quasaren.Net.NvRTP.Rtsp
{
    public class RtspRequest : RtspMessage
    {
        public RtspRequest()
        {
            RequestLine = new HFRequest();
            TimestampCreated = DateTime.Now;
        }

        public MethodTypes MethodType { get; set; }

        public HFRequest RequestLine { get; set; }

        public DateTime TimestampCreated { get; private set; }

        public override MessageTypes MessageType { get { return MessageTypes.Request; } }

        protected override string StartLine { get { return RequestLine.ToString(); } }

        protected override bool ParseStartLine(string line)
        {
            HFRequest requestLine = new HFRequest();
            if (!requestLine.Parse(line))
                return false;
            RequestLine = requestLine;
            MethodTypes method;
            MethodType = Enum.TryParse(requestLine.MethodName, false, out method) ? method : MethodTypes.UNKNOWN;
            return true;
        }
    }
}
