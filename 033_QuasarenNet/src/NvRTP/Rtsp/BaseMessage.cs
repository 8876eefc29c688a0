using System.Collections.Generic;
using System.Text;

namespace Quasaren.Net.NvRTP.Rtsp
{
    /// <summary>
    /// Anything sent on an RTSP connection: a request, a response, or an interleaved data frame.
    /// </summary>
    public abstract class BaseMessage
    {
        /// <summary>
        /// RTSP text travels as ISO-8859-1, one byte per character, so Content-Length counts
        /// characters.
        /// </summary>
        public static readonly Encoding WireEncoding = Encoding.GetEncoding(28591);

        protected List<BaseHeader> headers = new List<BaseHeader>();

        public abstract MessageTypes MessageType { get; }

        public List<BaseHeader> Headers { get { return headers; } }

        public void AddBaseHeader(BaseHeader header)
        {
            if (header != null)
                headers.Add(header);
        }

        /// <summary>
        /// The first header of the type, or null.
        /// </summary>
        public BaseHeader FindHeader(HeaderFieldTypes type)
        {
            return headers.Find(h => h.HeaderType == type);
        }

        public void DeleteHeader(HeaderFieldTypes type)
        {
            headers.RemoveAll(h => h.HeaderType == type);
        }

        public virtual byte[] ToBinary()
        {
            return WireEncoding.GetBytes(ToString());
        }
    }
}
