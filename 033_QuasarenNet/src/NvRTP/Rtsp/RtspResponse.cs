using Quasaren.Net.NvRTP.Sdp;

namespace Quasaren.Net.NvRTP.Rtsp
{
    public class RtspResponse : RtspMessage
    {
        public RtspResponse()
        {
            ResponseLine = new HFResponse();
        }

        public RtspResponse(StatusCode code) : this()
        {
            ResponseLine.ResponseCode = code;
        }

        public HFResponse ResponseLine { get; set; }

        /// <summary>
        /// The request this response answers, set by the session that sent it.
        /// </summary>
        public RtspRequest RelatedRequest { get; set; }

        /// <summary>
        /// The body parsed as a session description (empty without a body).
        /// </summary>
        public SdpMessage Sdp
        {
            get
            {
                SdpMessage sdp = new SdpMessage();
                if (HasContent)
                    sdp.Parse(Content);
                return sdp;
            }
        }

        public override MessageTypes MessageType { get { return MessageTypes.Response; } }

        protected override string StartLine { get { return ResponseLine.ToString(); } }

        protected override bool ParseStartLine(string line)
        {
            HFResponse responseLine = new HFResponse();
            if (!responseLine.Parse(line))
                return false;
            ResponseLine = responseLine;
            return true;
        }
    }
}
