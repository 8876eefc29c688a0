/*
 * Pairs a log type with a short priority; both properties are private.
 */
using Logs.Enum;

namespace Calsavex.NIS.Common.Essential.Logs
{
    class LogsPriorities
    {
        LogType LogT { get; set; }
        short priority { get; set; }
    }
}
