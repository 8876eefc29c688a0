/*
 * Holds one raw reply with its status and the parser that later turns it into a typed result.
 * GetResult parses only OK replies, stripping the last three bytes first; other statuses yield
 * default(T).
 */
using Utilities.ExtensionMethods;

namespace IntegrationsCommunication.Texecom
{
    public class TexecomRequestReplyResultAndStatus
    {
        internal byte[] EntireReply { get; private set; }
        public TexecomReplyStatus ReplyStatus { get; private set; }
        internal string RequestDetails { get; private set; }
        private System.Func<byte[], object> GetResultFunc { get; set; }

        internal TexecomRequestReplyResultAndStatus(
            byte[] entireReply,
            TexecomReplyStatus status,
            string requestDetails,
            System.Func<byte[], object> getResultFunc)
        {
            EntireReply = entireReply;
            ReplyStatus = status;
            RequestDetails = requestDetails;
            GetResultFunc = getResultFunc;
        }

        public T GetResult<T>()
        {
            if (ReplyStatus == TexecomReplyStatus.OK)
            {
                byte[] significantBytes = EntireReply.GetPart(0, EntireReply.Length - 3);
                // The cast unboxes value-type results, so T must match the parser's actual return
                // type or an InvalidCastException is thrown.
                return (T)GetResultFunc(significantBytes);
            }
            // default gives false, 0, null or DateTime.MinValue for the return types the command
            // methods use.
            return default(T);
        }

        /// <summary>
        /// NOTREADY, OK and ERROR count as valid; every other status does not.
        /// </summary>
        public static bool IsValid(TexecomReplyStatus replyStatus)
        {
            switch (replyStatus)
            {
                case TexecomReplyStatus.NOTREADY:
                case TexecomReplyStatus.OK:
                case TexecomReplyStatus.ERROR:
                    return true;
            }
            return false;
        }

        public override string ToString()
        {
            return $"ReplyStatus:{ReplyStatus} EntireReply.Length:{EntireReply.Length}";
        }
    }
}
