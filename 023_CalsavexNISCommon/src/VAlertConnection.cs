/*
 * Serial-port connection for VAlert, built on SerialPortConnectionBase with one stop bit, no
 * parity and read and write timeouts of 50. OpenConnection checks for an empty port name and then
 * maps the result of SetConnection to a VAlertOpenConnectionStatus. TryReadMultipleBytes gathers
 * text until a whole package length is available.
 */
using IntegrationsCommunication.SerialPortBase;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;
using Utilities;

namespace Calsavex.NIS.Common
{
    class VAlertConnection : SerialPortConnectionBase
    {
        internal static readonly string ErrorLogFileName = "V-alert.log";
        internal VAlertConnection() : base(VAlertConnection.ErrorLogFileName, StopBits.One, readTimeout: 50, writeTimeout: 50, parity: Parity.None)
        { }
        public VAlertOpenConnectionStatus OpenConnection(string portName, int baudRate)
        {
            if (String.IsNullOrEmpty(portName))
                return VAlertOpenConnectionStatus.EmptyPortName;
            if (this.SetConnection(portName, baudRate))
                return VAlertOpenConnectionStatus.Succeed;
            return VAlertOpenConnectionStatus.ConnectionFailed;
        }
        internal bool TryReadMultipleBytes(out String replyString, int packageRecive)
        {
            replyString = String.Empty;
            bool connectionSucceed = true;
            // Integer division keeps the loop going until at least packageRecive characters are
            // held. With 66, 40 characters give 0 and another read follows; 70 give 1, and all 70
            // are returned.
            while (replyString.Length / packageRecive == 0)
            {
                try
                {
                    List<byte> buffer = new List<byte>();
                    this.ReadBytes(ref buffer);
                    replyString += this.ConvertToString(buffer);
                }
                catch (ThreadAbortException)
                { }
                catch (Exception e)
                {
                    // Any other error stops the gathering and returns false, which Read treats as
                    // a lost connection.
                    LogsTools.AddLogToFile(e.ToString(), ErrorLogFileName);
                    connectionSucceed = false;
                    break;
                }
            }
            return connectionSucceed;
        }

    }

}
