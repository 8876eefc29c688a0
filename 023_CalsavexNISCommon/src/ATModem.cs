/*
 * Sends one text message through a GSM modem on a numbered COM port using AT commands in PDU mode.
 * SendSMS holds a process-wide lock, opens and sets up the port through Open, strips Polish
 * diacritics from the text, builds the PDU, then writes the AT+CMGS command and the PDU. It waits,
 * reads the modem's reply through Read, and returns that reply only when it is an error. Once the
 * port has opened, a finally block closes it, so each call owns its port from open to close.
 */
using System;
using System.Text;
using System.IO.Ports;
using System.Text.RegularExpressions;
using Utilities;

namespace Calsavex.NIS.Common
{
    public class ATModem
    {
        /// <summary>
        /// Every SendSMS call shares this lock, so sends are serialized across all ports in the
        /// process, not just per port.
        /// </summary>
        private static object dual = new object();
        #region Methods

        public static string SendSMS(string phone, string message, int comNb, Baudrate rate, string pin)
        {
            lock (dual)
            {
                SerialPort serialport = new SerialPort();
                // This error text is returned unchanged when the port fails to open. Once the
                // writes finish, the result is the modem's reply if it reports an error, else empty.
                string result = Translation.dictionary.Instance["GSM modem com error"];
                // Removes every whitespace character, so "12 34 56" becomes "123456".
                phone = Regex.Replace(phone, @"\s", "");

                if (Open(serialport, comNb, rate))
                {
                    try
                    {
                        int length = 0;
                        message = NoPolishLeters(message);

                        string pdu = SMS_PDU.GetPdu(phone, message, "", out length);

                        // Drains anything already buffered before the command is sent. When
                        // nothing is waiting, Read blocks for the one-second read timeout, logs it
                        // and returns empty.
                        Read(serialport);
                        // The number sent is the length GetPdu reports through its out parameter.
                        // WriteLine also appends the NewLine value set in Open.
                        serialport.WriteLine("AT+CMGS=" + length.ToString() + "\r");
                        // Character 26 is Ctrl+Z, which ends the PDU and tells the modem to send
                        // it.
                        serialport.WriteLine(pdu + "" + (char)26);

                        // Gives the modem three seconds to answer. An error answer is returned as
                        // the result.
                        System.Threading.Thread.Sleep(3000);

                        string reply = Read(serialport);
                        result = reply.Contains("ERROR") ? reply.Trim() : string.Empty;
                    }
                    finally
                    {
                        serialport.Close();
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Replaces nine lower-case Polish letters with plain Latin ones, so "łódź" becomes "lodz".
        /// Upper-case forms are left as they are.
        /// </summary>
        private static string NoPolishLeters(string message)
        {
            message = message.Replace("ę", "e");
            message = message.Replace("ó", "o");
            message = message.Replace("ą", "a");
            message = message.Replace("ś", "s");
            message = message.Replace("ł", "l");
            message = message.Replace("ż", "z");
            message = message.Replace("ź", "z");
            message = message.Replace("ć", "c");
            message = message.Replace("ń", "n");

            return message;
        }

        /// <summary>
        /// Blocks up to ReadTimeout for the first byte, then takes only the bytes already buffered,
        /// so bytes that arrive later are not part of the result. Each byte becomes one char. Any
        /// exception, such as a timeout, is logged and yields an empty string.
        /// </summary>
        static private string Read(SerialPort serialport)
        {
            StringBuilder sb = new StringBuilder();

            try
            {
                int n = serialport.ReadByte();
                sb.Append((char)n);

                while (serialport.BytesToRead > 0)
                {
                    n = serialport.ReadByte();
                    sb.Append((char)n);
                }
                return sb.ToString();
            }
            catch (Exception ex)
            {
                LogsTools.AddLogToFile("Read (ATMModem):" + ex.Message);
            }

            return string.Empty;
        }

        /// <summary>
        /// Sets the link to 8 data bits, no parity and one stop bit, with one-second read and write
        /// timeouts. Any exception while setting or opening the port, for example because it is
        /// already in use, returns false instead of throwing.
        /// </summary>
        static private bool Open(SerialPort serialport, int comNb, Baudrate rate)
        {
            try
            {
                serialport.PortName = "COM" + comNb.ToString();
                serialport.BaudRate = (int)rate;
                serialport.Parity = Parity.None;
                serialport.DataBits = 8;
                serialport.StopBits = StopBits.One;
                serialport.NewLine = Environment.NewLine;
                serialport.ReadTimeout = 1000;
                serialport.WriteTimeout = 1000;
                serialport.Open();

                return true;
            }
            catch
            {
                return false;
            }
        }

        #endregion
    }
}
