/*
 * Holds a Require header as one raw string. The string constructor and Parse store it as given,
 * and ToString writes it back as "Require: " followed by the value and CRLF.
 */
using Quasaren.Net.NvRTP.Sdp;

namespace Quasaren.Net.NvRTP.Rtsp
{
    /// <summary>
    /// Summary description for HFRequire.
    /// </summary>
    public class HFRequire : BaseHeader
    {
        string mess;

        public HFRequire(string seq)
        {
            HeaderType = HeaderFieldTypes.Require;
            Message = seq;
        }

        public HFRequire()
        {
            HeaderType = HeaderFieldTypes.Require;
        }

        public string Message
        {
            get { return mess; }
            set { mess = value; }

        }

        /// <summary>
        /// Always returns true, so any line, even an empty one, is accepted unchanged as the
        /// message.
        /// </summary>
        public override bool Parse(string line)
        {
            Message = line;

            return true;
        }

        override public string ToString()
        {
            return string.Format("Require: {0}{1}", Message, ParserHelper.CarriageReturnLineFeed);
        }
    }
}
