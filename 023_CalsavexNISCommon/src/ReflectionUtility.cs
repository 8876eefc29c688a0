/*
 * Returns the member name from a lambda such as () => Title; any other body shape throws
 * InvalidCastException.
 */
using System.Linq.Expressions;

namespace Calsavex.NIS.Common
{
    public static class ReflectionUtility
    {
        public static string GetPropertyName<T>(Expression<System.Func<T>> expression)
        {
            return ((MemberExpression) expression.Body).Member.Name;
        }
    }
}
