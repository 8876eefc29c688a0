/*
 * Loggable item that renders an exception either in full or as its message alone, with an optional
 * "Header: " prefix.
 */
using System;

namespace Seldelor.Utilities.Logger
{
    [Serializable]
    public class LoggerException : ILoggableItem
    {
        public string Header { get; } = String.Empty;
        public Exception Exception { get; }
        public ExType Type { get; }
        public LoggerException(Exception ex, ExType type)
        {
            Exception = ex;
            Type = type;
        }
        public LoggerException(string header, Exception ex, ExType type)
        {
            Exception = ex;
            Type = type;
            Header = header;
        }

        public string GetDescription
        {
            get
            {
                if (string.IsNullOrEmpty(Header))
                {
                    return GetException;
                }

                return Header + ": " + GetException;
            }
        }

        /// <summary>
        /// A null Exception gives "Exception is null" whatever Type is. ExType.All uses
        /// Exception.ToString, which carries the type name, message, inner exceptions and stack
        /// trace. ExType.Message gives only Message, and any other value gives an empty string.
        /// </summary>
        private string GetException
        {
            get
            {
                if (Exception == null)
                {
                    return "Exception is null";
                }

                switch (Type)
                {
                    case ExType.All:
                        return Exception.ToString();
                    case ExType.Message:
                        return Exception.Message;
                    default:
                        return string.Empty;
                }
            }
        }
    }
}
