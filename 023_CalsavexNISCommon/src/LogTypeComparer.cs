/*
 * Equality comparer for the LogType enum, used by LogTypeHelper.GetLogsWithoutExcepted in Except.
 * Two types are equal when their enum values match, and the hash comes from the value itself.
 */
using Logs.Enum;
using System.Collections.Generic;

namespace Calsavex.NIS.Common
{
    #region LogTypeComparer
    public class LogTypeComparer : IEqualityComparer<LogType>
    {
        public int GetHashCode(LogType co)
        {
            return co.GetHashCode();

        }
        public bool Equals(LogType x1, LogType x2)
        {
            if (ReferenceEquals(x1, x2))
            {
                return true;
            }

            if (x1 == null || x2 == null)
            {
                return false;
            }

            return (x1 == x2);
        }
    }
    #endregion
}
