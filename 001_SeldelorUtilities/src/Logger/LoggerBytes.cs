/*
 * Loggable item that renders a byte array as hex pairs, prefixed with "Header: " when a non-empty
 * header is given.
 */
using System;
using System.Security.Cryptography;

namespace Seldelor.Utilities.Logger
{
    [Serializable]
    public class LoggerBytes : ILoggableItem
    {
        public string Header { get; } = String.Empty;
        public byte[] Frame { get; }

        public LoggerBytes(byte[] frame)
        {
            Frame = frame;
        }
        public LoggerBytes(string header, byte[] frame)
        {
            Frame = frame;
            Header = header;
        }

        public string GetDescription
        {
            get
            {
                if (string.IsNullOrEmpty(Header))
                {
                    return GetFrame;
                }

                return Header + ": " + GetFrame;
            }
        }

        /// <summary>
        /// BitConverter.ToString joins upper-case two-digit hex with dashes, so {0x01, 0xAB}
        /// becomes "01-AB"; a null Frame makes it throw ArgumentNullException.
        /// </summary>
        private string GetFrame => BitConverter.ToString(Frame);
    }
}
