/*
 * Joins error messages into one string, separated by ". ".
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Seldelor.Utilities.Validators
{
    public class ErrorsConcatenator
    {
        public static string Concatenate(IEnumerable enumerable)
        {
            var builder = new StringBuilder();
            // Any sequence that is not IEnumerable<string> yields an empty string.
            if (enumerable is IEnumerable<string>)
            {
                foreach (var error in (IEnumerable<string>)enumerable)
                {
                    builder.Append(error);
                    builder.Append(". ");
                }

                // Removes the trailing separator: ["A", "B"] becomes "A. B. " and then "A. B". A
                // single empty message leaves ". ", since its length is not above 2.
                if (builder.Length > 2)
                {
                    builder.Remove(builder.Length - 2, 2);
                }
            }

            return builder.ToString();
        }
    }
}
