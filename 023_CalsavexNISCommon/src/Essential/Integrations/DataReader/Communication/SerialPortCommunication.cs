namespace Calsavex.NIS.Common.Essential.Integrations.DataReader.Communication
{
    using System;
    using System.IO.Ports;
    using System.Linq;
    using Utilities;

    /// <summary>
    /// Represents a class containing Serial port data.
    /// </summary>
    [Serializable]
    public class SerialPortCommunication : DataReaderCommunicationBase
    {
        /// <summary>
        /// The communication.
        /// </summary>
        [NonSerialized]
        private SerialPortConnectionWrapperWithEvents communication = null;

        /// <summary>
        /// The stop bits the current wrapper was built with.
        /// </summary>
        [NonSerialized]
        private StopBits communicationStopBit;

        /// <summary>
        /// The parity the current wrapper was built with.
        /// </summary>
        [NonSerialized]
        private Parity communicationParity;

        /// <summary>
        /// The baudrate.
        /// </summary>
        private int baudrate = 9600;

        /// <summary>
        /// The port name.
        /// </summary>
        private string portName = "COM3";

        /// <summary>
        /// The stop bits.
        /// </summary>
        private StopBits stopBit = StopBits.One;

        /// <summary>
        /// The parity.
        /// </summary>
        private Parity parity;

        /// <summary>
        /// Gets or sets the baud rate.
        /// </summary>
        public int Baudrate
        {
            get
            {
                return this.baudrate;
            }

            set
            {
                this.baudrate = value;
            }
        }

        /// <summary>
        /// Gets or sets the port name.
        /// </summary>
        public string PortName
        {
            get
            {
                return this.portName;
            }

            set
            {
                this.portName = value;
            }
        }

        /// <summary>
        /// Gets or sets the stop bit.
        /// </summary>
        public StopBits StopBit
        {
            get
            {
                return this.stopBit;
            }

            set
            {
                this.stopBit = value;
            }
        }

        /// <summary>
        /// Gets or sets the parity.
        /// </summary>
        public Parity Parity
        {
            get => this.parity;
            set => this.parity = value;
        }

        /// <summary>
        /// Connect to the Serial port.
        /// </summary>
        /// <param name="dataReceived">Handler for the data received event.</param>
        /// <param name="errorReceived">Hangler for the error received event.</param>
        /// <returns>Returns true if connection was successful, otherwise false.</returns>
        public override bool Connect(System.Action<byte[]> dataReceived, System.Action<Exception> errorReceived)
        {
            // The wrapper is rebuilt when StopBit or Parity differ from the ones it was built with.
            if (this.communication == null || this.communicationStopBit != this.StopBit || this.communicationParity != this.Parity)
            {
                this.communication = new SerialPortConnectionWrapperWithEvents("SerialPort.log", this.StopBit, this.Parity);
                this.communicationStopBit = this.StopBit;
                this.communicationParity = this.Parity;
            }

            // PortName and Baudrate are read on every Connect, so their changes apply on
            // reconnect.
            bool connectionOk = this.communication.SetConnection(this.PortName, this.Baudrate);
            if (connectionOk)
            {
                // Handlers are attached only after the port opens; a failed connect leaves no
                // handlers attached.
                this.communication.AttachEvents(dataReceived, errorReceived);
            }

            return connectionOk;
        }

        /// <summary>
        /// Disconnect from the Serial port.
        /// </summary>
        /// <returns>Returns true.</returns>
        public override bool Disconnect()
        {
            // Requires an earlier Connect; before it the wrapper is null.
            this.communication.CloseConnection();
            this.communication.DetachEvents();
            return true;
        }

        /// <summary>
        /// Overrided ToString - for better comboBox displayment.
        /// </summary>
        /// <returns>String parameter - name of the whole element.</returns>
        public override string ToString()
        {
            return "Serial port";
        }
    }
}
