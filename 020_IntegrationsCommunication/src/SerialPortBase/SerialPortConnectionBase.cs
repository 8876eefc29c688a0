/*
 * Base for serial-port devices. It owns one SerialPort, configured at construction with stop bits,
 * parity and read and write timeouts, and opened or reconfigured by SetConnection. Derived classes
 * drain received bytes with ReadBytes and turn them into text with ConvertToString. Open, close
 * and read failures are written to the log file named at construction rather than thrown, so
 * callers learn the state from IsOpen or from SetConnection's return value.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO.Ports;
using Utilities;
using System.Threading;
namespace IntegrationsCommunication.SerialPortBase
{
    public abstract class SerialPortConnectionBase
    {
        protected SerialPort serialport;
        protected string ErrorLogFileName;
        /// <summary>
        /// SerialPort timeouts are in milliseconds, so by default a read gives up after 5 ms and a
        /// write after 10 ms.
        /// </summary>
        public SerialPortConnectionBase(string errorLogFileName, StopBits stopBits, int readTimeout = 5, int writeTimeout = 10, Parity parity = Parity.None)
        {
            this.ErrorLogFileName = errorLogFileName;
            InitializeSerialPort(stopBits, readTimeout, writeTimeout, parity);

        }

        public bool SetConnection(string portName, int baudRate)
        {
            // SerialPort rejects a new PortName while open, so the port is closed before either
            // setting changes. A fresh port starts at COM1 and 9600, so SetConnection("COM3",
            // 115200) closes (a no-op here), reconfigures and opens it. A repeat call with the
            // same values on an open port just returns true.
            if (serialport.PortName != portName || serialport.BaudRate != baudRate)
            {
                CloseConnection();
                serialport.PortName = portName;
                serialport.BaudRate = baudRate;
            }
            if (!IsOpen)
            {
                try
                {
                    serialport.Open();
                    Thread.Sleep(50);
                }
                catch (Exception ex)
                {
                    LogsTools.AddLogToFile(ex.ToString(), ErrorLogFileName);
                }
            }
            // False when Open threw, for example because the port is missing or already in use.
            return IsOpen;
        }

        public void CloseConnection()
        {
            if (IsOpen)
            {
                try
                {
                    serialport.Close();
                }
                catch (Exception ex)
                {
                    LogsTools.AddLogToFile(ex.ToString(), ErrorLogFileName);
                }
            }
        }
        private void InitializeSerialPort(StopBits stopBits, int readTimeout, int writeTimeout, Parity parity)
        {
            this.serialport = new SerialPort
            {
                StopBits = stopBits,
                ReadTimeout = readTimeout,
                WriteTimeout = writeTimeout,
                Parity = parity
            };
        }

        protected void ReadBytes(ref List<byte> result)
        {
            // Reads only what is already buffered and never waits for more data. Bytes are
            // appended to the caller's list, and a failed read is logged, after which the loop
            // keeps trying while data remains.
            while (IsOpen && serialport.BytesToRead > 0)
            {
                int i;
                try
                {
                    i = serialport.ReadByte();
                }
                catch (Exception ex)
                {
                    LogsTools.AddLogToFile(ex.ToString(), ErrorLogFileName);
                    continue;
                }

                byte b = Convert.ToByte(i);
                result.Add(b);
            }

        }

        protected string ConvertToString(List<byte> result)
        {
            byte[] arr = result.ToArray();
            // ASCII decoding turns any byte above 127 into '?'; for example, the bytes 0x4F 0x4B
            // give "OK".
            return Encoding.ASCII.GetString(arr);
        }


        public bool IsOpen
        {
            get
            {
                return serialport.IsOpen;
            }
        }


        public string PortName
        {
            get
            {
                return serialport.PortName;
            }
        }


    }

}
