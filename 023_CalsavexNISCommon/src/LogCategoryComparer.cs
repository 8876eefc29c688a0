/*
 * Equality comparer for LogCategory that matches categories by Id. Two system categories must also
 * have the same CategoryType. The hash uses only Id, so any two categories that Equals treats as
 * equal share a hash.
 */
using System.Collections.Generic;

namespace Calsavex.NIS.Common
{
    #region LogCategoryComparer
    public class LogCategoryComparer : IEqualityComparer<LogCategory>
    {
        public int GetHashCode(LogCategory co)
        {
            if (co == null)
            {
                return 0;
            }

            return co.Id.GetHashCode();
        }
        public bool Equals(LogCategory x1, LogCategory x2)
        {
            if (ReferenceEquals(x1, x2))
            {
                return true;
            }

            if (x1 == null || x2 == null)
            {
                return false;
            }


            // The casts assume isSystemCategory is true only for SystemLogCategory instances. A
            // system and a non-system category with the same Id compare equal.
            if (x1.isSystemCategory() && x2.isSystemCategory())
                return (x1.Id == x2.Id) && (((SystemLogCategory)x1).CategoryType == ((SystemLogCategory)x2).CategoryType);
            else
                return (x1.Id == x2.Id);
        }
    }
    #endregion
}
