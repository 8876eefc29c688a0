/*
 * Flattens loggable items into one string for a single log entry, then empties the given list.
 */
using System.Collections.Generic;

namespace Seldelor.Utilities.Logger
{
    public static class LogInformations
    {
        /// <summary>
        /// Each description gets a leading space and a trailing CRLF, so items "a" and "b" give "
        /// a\r\n b\r\n" and an empty list gives "".
        /// </summary>
        public static string GetDescription(List<ILoggableItem> informations)
        {
            string desc = string.Empty;
            foreach (ILoggableItem item in informations)
            {
                desc = desc + " " + item.GetDescription + "\r\n";
            }
            informations.Clear();
            return desc;
        }
    }
}
