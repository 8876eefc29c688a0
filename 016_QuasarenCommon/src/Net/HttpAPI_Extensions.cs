/*
 * Upper-cases each string of an array in place and returns that same array; a null element throws.
 */
using System;
using System.Linq;

namespace Quasaren.Common.Net
{
    static class HttpAPI_Extensions
    {
        public static string[] ToUpper(this string[] values)
        {
            for (int i = 0; i < values.Count(); i++)
                values[i] = values[i].ToUpper();
            return values;
        }
    }
}
