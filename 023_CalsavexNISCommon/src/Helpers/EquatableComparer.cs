using System;
using System.Collections.Generic;

namespace Calsavex.NIS.Common.Helpers
{
    /// <summary>
    /// Equality through IEquatable&lt;T&gt;; two nulls are equal.
    /// </summary>
    public class EquatableComparer<T> : IEqualityComparer<T> where T : IEquatable<T>
    {
        public bool Equals(T x, T y)
        {
            if (x == null || y == null)
                return x == null && y == null;
            return x.Equals(y);
        }

        public int GetHashCode(T obj)
        {
            return obj == null ? 0 : obj.GetHashCode();
        }
    }

    /// <summary>
    /// Equality through object.Equals, so by reference unless T overrides it.
    /// </summary>
    public class EqualsComparer<T> : IEqualityComparer<T>
    {
        public bool Equals(T x, T y)
        {
            return object.Equals(x, y);
        }

        public int GetHashCode(T obj)
        {
            return obj == null ? 0 : obj.GetHashCode();
        }
    }
}
