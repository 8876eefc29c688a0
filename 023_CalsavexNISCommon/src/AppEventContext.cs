/*
 * Context that carries a log and the user it belongs to. Id holds the user id and Source is always
 * null.
 */
using Logs;

namespace Calsavex.NIS.Common
{
    public class AppEventContext : TriggerContext<Log>
    {
        public AppEventContext(long userId, Log log) : base(null, userId, log)
        {
        }

        internal long UserId
        {
            get { return Id; }
        }

        internal Log Log
        {
            get { return Value; }
        }
    }
}
