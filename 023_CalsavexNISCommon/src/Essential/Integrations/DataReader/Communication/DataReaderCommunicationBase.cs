/*
 * Wraps a serial port so that incoming data and port errors are passed to callbacks supplied by a
 * reader. AttachEvents stores the callbacks and subscribes the port handlers, and DetachEvents
 * unsubscribes them. DataReaderCommunicationBase is the abstract connect/disconnect contract that
 * readers call with those callbacks.
 */
using System;
using System.IO.Ports;
using System.Text;



using Calsavex.NIS.Common.Essential.Integrations.DataReader;
using IntegrationsCommunication.SerialPortBase;
using Calsavex.NIS.Common.Essential.Integrations.DataReader.Communication;

namespace Calsavex.NIS.Common.Essential.Integrations.DataReader.Communication
{
    class SerialPortConnectionWrapperWithEvents : SerialPortConnectionBase
    {
        private event Action<byte[]> _dataReceived;
        private event Action<Exception> _errorReceived;

        internal SerialPortConnectionWrapperWithEvents(string errorLogFileName, StopBits stopBits, Parity parity) :
            base(errorLogFileName, stopBits, 5, 10, parity)
        { }

        /// <summary>
        /// Each call adds another subscription to the port events, so call DetachEvents before
        /// attaching again.
        /// </summary>
        internal void AttachEvents(Action<byte[]> dataReceived, Action<Exception> errorReceived)
        {
            _dataReceived = dataReceived;
            _errorReceived = errorReceived;
            // Привязывает обработчик события поступления данных
            this.serialport.DataReceived += new SerialDataReceivedEventHandler(_serialPort_DataReceived);
            // Привязывает обработчик события возникновении ошибки
            this.serialport.ErrorReceived += new SerialErrorReceivedEventHandler(_serialPort_ErrorReceived);
        }

        /// <summary>
        /// Removal works because delegates built from the same instance method and target compare
        /// equal, so the handlers added in AttachEvents are found and removed.
        /// </summary>
        internal void DetachEvents()
        {
            // Отвязывает обработчик события поступления данных
            this.serialport.DataReceived -= new SerialDataReceivedEventHandler(_serialPort_DataReceived);
            // Отвязывает обработчик события возникновении ошибки
            this.serialport.ErrorReceived -= new SerialErrorReceivedEventHandler(_serialPort_ErrorReceived);
        }

        /// <summary>
        /// A port error is wrapped in a plain Exception whose message is the ToString text of the
        /// event args.
        /// </summary>
        private void _serialPort_ErrorReceived(object sender, SerialErrorReceivedEventArgs e)
        {
            if (_errorReceived != null)
                _errorReceived(new Exception(e.ToString()));
        }
        private void _serialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // Reads all text the port has buffered and turns it into ASCII bytes, so any non-ASCII
            // character arrives as '?'. With no callback attached, the text goes to the console,
            // so it is still consumed.
            if (_dataReceived != null)
                _dataReceived(Encoding.ASCII.GetBytes(((SerialPort)sender).ReadExisting()));
            else
                Console.WriteLine(((SerialPort)sender).ReadExisting());
        }
    }

    [Serializable]
    public abstract class DataReaderCommunicationBase
    {
        public abstract bool Connect(Action<byte[]> dataReceived, Action<Exception> errorReceived);
        public abstract bool Disconnect();
    }
}
