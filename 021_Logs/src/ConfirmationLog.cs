/*
 * A Log record extended with the LogId that IConfirmation requires.
 */
using Logs.Enum;

namespace Logs
{
    public class ConfirmationLog : Log, IConfirmation
    {
        public long LogId { get; set; }

        public ConfirmationLog() { }
    }
}
