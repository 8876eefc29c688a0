/*
 * Loggable item that renders a DateTime in one of five fixed layouts chosen by TimeType, prefixed
 * with "Header: " when a header is set. The layout is applied each time GetDescription is read,
 * from the Time and Type fixed at construction.
 */
using System;

namespace Seldelor.Utilities.Logger
{
    [Serializable]
    public class LoggerDateTime : ILoggableItem
    {
        public string Header { get; } = String.Empty;
        public DateTime Time { get; }
        public TimeType Type { get; }
        public LoggerDateTime(DateTime time, TimeType type)
        {
            Time = time;
            Type = type;
        }
        public LoggerDateTime(string header, DateTime time, TimeType type)
        {
            Time = time;
            Type = type;
            Header = header;
        }

        public string GetDescription
        {
            get
            {
                if (string.IsNullOrEmpty(Header))
                {
                    return GetDate;
                }

                return Header + ": " + GetDate;
            }
        }

        /// <summary>
        /// Any TimeType outside the five cases yields an empty string, leaving only "Header: " or
        /// nothing. In these custom formats ':' is the culture's time separator while '.' is
        /// literal. With the usual separator, a time of 14:07:09.123 gives "14:07:09" under
        /// OnlyShortTime.
        /// </summary>
        private string GetDate
        {
            get
            {
                switch (Type)
                {
                    case TimeType.Full:
                        return Time.ToString(format: "dd.MM.yyyy HH:mm:ss.fff");
                    case TimeType.FullDateShortTime:
                        return Time.ToString(format: "dd.MM.yyyy HH:mm:ss");
                    case TimeType.OnlyDate:
                        return Time.ToString(format: "dd.MM.yyyy");
                    case TimeType.OnlyTime:
                        return Time.ToString("HH:mm:ss.fff");
                    case TimeType.OnlyShortTime:
                        return Time.ToString("HH:mm:ss");
                    default:
                        return String.Empty;
                }
            }
        }
    }
}
