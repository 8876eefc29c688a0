/*
 * Loggable item wrapping plain text, prefixed with "Header: " when a non-empty header is given.
 */
using System;

namespace Seldelor.Utilities.Logger
{
    [Serializable]
    public class LoggerText : ILoggableItem
    {
        public string Header { get; } = String.Empty;
        public string Text { get; }

        public LoggerText(string text)
        {
            Text = text;
        }
        public LoggerText(string header, string text)
        {
            Text = text;
            Header = header;
        }

        /// <summary>
        /// Without a header, a null Text comes back as null. With one, concatenation treats null as
        /// empty, so header "Id" with null text gives "Id: ".
        /// </summary>
        public string GetDescription
        {
            get
            {
                if (string.IsNullOrEmpty(Header))
                {
                    return Text;
                }

                return Header + ": " + Text;
            }
        }
    }
}
