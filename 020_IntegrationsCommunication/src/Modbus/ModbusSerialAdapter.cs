using System;
using System.IO.Ports;

namespace IntegrationsCommunication.Modbus
{
    /// <summary>
    /// Wraps a SerialPort for Modbus RTU/ASCII framing; the serial counterpart of ModbusTcpAdapter.
    /// The port keeps the settings and timeouts the caller gave it, and is opened here.
    /// </summary>
    [Serializable()]
    public class ModbusSerialAdapter
    {
        [NonSerialized]
        private SerialPort _serialPort;

        public IModbusLogger Logger { get; set; }

        public Action<Exception> OnReportLogException;

        public ModbusSerialAdapter(SerialPort serialPort, Action<Exception> rep)
        {
            OnReportLogException = rep;
            _serialPort = serialPort;
            OpenCommunicationPort();
        }

        /// <summary>
        /// Opens the port if it is closed; a failure is logged and reported, not thrown.
        /// </summary>
        public bool OpenCommunicationPort()
        {
            try
            {
                if (_serialPort != null && !_serialPort.IsOpen)
                {
                    _serialPort.Open();
                    Logger?.Information("serial port " + _serialPort.PortName + " is open");
                }
                return IsOpen;
            }
            catch (Exception ex)
            {
                Logger?.Error("Error in opening serial port ", ex);
                OnReportLogException?.Invoke(new Exception(string.Format("ModbusSerialAdapter.OpenCommunicationPort: {0}", ex)));
                return false;
            }
        }

        public bool CloseCommunicationPort()
        {
            try
            {
                if (_serialPort != null && _serialPort.IsOpen)
                {
                    _serialPort.Close();
                    Logger?.Information("serial port is closed");
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger?.Error("Error in closing serial port ", ex);
                OnReportLogException?.Invoke(new Exception(string.Format("ModbusSerialAdapter.CloseCommunicationPort: {0}", ex)));
                return false;
            }
        }

        public bool IsOpen
        {
            get { return _serialPort != null && _serialPort.IsOpen; }
        }

        public void DiscardInBuffer()
        {
            if (IsOpen)
                _serialPort.DiscardInBuffer();
        }

        /// <summary>
        /// Drops unread input, so leftovers of an earlier exchange are not taken as the next reply.
        /// </summary>
        public void ClearStream()
        {
            DiscardInBuffer();
        }

        /// <summary>
        /// Blocks up to the port's ReadTimeout; a timeout throws TimeoutException.
        /// </summary>
        public int Read(byte[] buffer, int offset, int count)
        {
            return _serialPort.Read(buffer, offset, count);
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            _serialPort.Write(buffer, offset, count);
            Logger?.Information("Write frame [" + string.Join(",", buffer) + "]");
        }
    }
}
