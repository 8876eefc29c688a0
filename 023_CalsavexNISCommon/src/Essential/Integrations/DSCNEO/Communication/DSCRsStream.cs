/*
 * Exchanges panel frames over a serial port. setSetting must run before any read or write, since
 * it creates and opens the port. readUntilEndFrame then blocks on ReadByte, up to the 500 ms read
 * timeout per byte, until both a prefix byte and a suffix byte have arrived, and returns every
 * byte read as one frame. Unlike the TCP stream, a read that times out throws away the bytes
 * gathered so far.
 */
using Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Protocol;
using Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Tool;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;

namespace Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Communication
{
    public class DSCRsStream:DSCStreamBase
    {
        System.IO.Ports.SerialPort serialport;
        public override bool readUntilEndFrame(out byte[] result)
        {
            lock (syncRoot)
            {
                List<byte> list = new List<byte>();
                int readedByte = 0;
                result = null;
                bool isReadedPrefix = false;
                bool isReadedSufix = false;
                // Both markers must be seen, in either order. Every byte read, including any
                // before the prefix, is added to the frame.
                while (readedByte >= 0 && (isReadedPrefix == false || isReadedSufix == false))
                {
                    try
                    {
                        readedByte = serialport.ReadByte();
                    }
                    catch (Exception)
                    {
                        // A timeout or a closed port ends the read. The partial list is local, so
                        // its bytes are lost and the next call starts a new frame.
                        readedByte = -1;
                    }
                    if (readedByte >= 0)
                    {
                        list.Add((byte)readedByte);

                        if (readedByte == DSCTools.prefixFrame)
                        {
                            isReadedPrefix = true;
                            continue;
                        }

                        if (readedByte == DSCTools.suffixFrame)
                        {
                            isReadedSufix = true;
                            continue;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                result = list.ToArray();
                DisplayEngine.WriteLog($"^^^^^Readed msg {result.getStingValueFromArray()}");
                return true;
            }
        }

        /// <summary>
        /// Finds the panel whose IntegrationIdentificationNumber equals the text form of the given
        /// integration number by scanning the application's object collection. It returns the first
        /// match, or null when none matches.
        /// </summary>
        private Calsavex.NIS.Common.DSCNEO FindPanelByIIN(byte[] integrationNumber)
        {
            string iin = DSCTools.getStringIIN(integrationNumber);

            foreach (var dscNeo in AppObjects.Instance.Collection.OfType<Calsavex.NIS.Common.DSCNEO>())
            {
                if (iin == dscNeo.IntegrationIdentificationNumber)
                {
                    return dscNeo;
                }
            }
            return null;
        }

        public override bool Write(byte[] msg)
        {
            try
            {
                serialport.Write(msg, 0, msg.Length);
                return true;
            }
            catch (Exception e)
            {

                DisplayEngine.WriteLog($"Write(byte[] msg) " + e.ToString());
            }
            return false;
        }

        /// <summary>
        /// The port object and its name are created only on the first call, so later calls change
        /// the baud rate but keep the original COM number. An open port is closed before the
        /// settings change and then reopened. Any failure, such as a missing or busy port, is
        /// logged and returns false.
        /// </summary>
        internal bool setSetting(int comNumber, int baudRate)
        {
            try
            {
                if (serialport == null)
                {
                    serialport = new System.IO.Ports.SerialPort();
                    serialport.PortName = PortName(comNumber);
                }
                serialport.BaudRate = baudRate;
                if (serialport.IsOpen)
                {
                    serialport.Close();
                }
                serialport.StopBits = System.IO.Ports.StopBits.One;
                serialport.Parity = System.IO.Ports.Parity.None;
                serialport.ReadTimeout = 500;
                serialport.WriteTimeout = 500;
                serialport.Open();
                return true;
            }
            catch (Exception e)
            {
                DisplayEngine.WriteLog("DSCRsStream setSetting " + e.ToString());
            }
            return false;
        }

        public override void CloseInterface()
        {
            try
            {
                serialport.Close();
            }
            catch (Exception exc)
            {
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("RSModule, setCommunication", exc);
            }
        }

        /// <summary>
        /// Example: 3 gives COM3.
        /// </summary>
        public string PortName(int i)
        {
            return "COM" + i.ToString();
        }
    }
}
