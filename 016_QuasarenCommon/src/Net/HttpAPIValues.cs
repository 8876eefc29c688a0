using System;

namespace Quasaren.Common.Net
{
    public static partial class HttpAPI
    {
        /// <summary>
        /// The value of "name=value" in a device's text reply (one pair a line, spaces around the
        /// name and value ignored); empty when the reply has no such line.
        /// </summary>
        public static string ParseValue(string name, string text)
        {
            foreach (string line in text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = line.IndexOf('=');
                if (eq > 0 && line.Substring(0, eq).Trim() == name)
                    return line.Substring(eq + 1).Trim();
            }
            return string.Empty;
        }
    }
}
