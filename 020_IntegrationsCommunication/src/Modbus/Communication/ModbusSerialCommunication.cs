using System;
using Modbus.IO;
using System.IO;
using System.Linq;
using IntegrationsCommunication.Modbus.Message;

namespace IntegrationsCommunication.Modbus.Communication
{
    /// <summary>
    /// Modbus communication over a serial adapter.
    /// </summary>
    public abstract class ModbusSerialCommunication : ModbusCommunication
    {
        /// <summary>
        /// Gets or sets flag indicating if message frame checksum should be checked on receive.
        /// </summary>
        public bool CheckFrame
        {
            get { return this._checkFrame; }
            set { this._checkFrame = value; }
        } 
        public ModbusSerialAdapter communicationAdapter;
        /// <summary>
        /// Defaults to true, so received checksums are checked unless a caller turns this off.
        /// </summary>
        private bool _checkFrame = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="ModbusSerialCommunication"/> class.
        /// </summary>
        /// <param name="s">The serial adapter.</param>
        public ModbusSerialCommunication(ModbusSerialAdapter s)
        {
            this.communicationAdapter = s;
            // The adapter is dereferenced here, so a null adapter throws during construction.
            this.OnReportLogException = s.OnReportLogException;
        }

        /// <summary>
        /// Does nothing when there is no adapter.
        /// </summary>
        internal void DiscardInBuffer()
        {
            if (this.communicationAdapter != null)
            {
                this.communicationAdapter.DiscardInBuffer();
            }
        }

        /// <summary>
        /// Counts as connected only when an adapter exists and reports its port open.
        /// </summary>
        public override bool CheckIfConnected()
        {
            return this.communicationAdapter != null && this.communicationAdapter.IsOpen;
        }

      protected override void ClearStream()
        {
            if(this.communicationAdapter != null)
                this.communicationAdapter.ClearStream();
        }

        protected override void Write(IModbusMessage message, IModbusLogger Logger)
        {
            // The logger is set first so the discard and write below log under this call. Unread
            // input is dropped before sending, so leftovers from an earlier exchange are not taken
            // as this reply.
            this.communicationAdapter.Logger = Logger;
            // discard data in serial buffer
            DiscardInBuffer();

            // determine if any adjustment of the message is needed for the wire
            byte[] messageFrame = BuildModbusFrame(message,Logger);

            if (this.communicationAdapter != null)
                this.communicationAdapter.Write(messageFrame, 0, messageFrame.Length);
        }

        /// <summary>
        /// Stop processing Modbus messages.
        /// </summary>
        public override void Close()
        {
            // Without an adapter, closing does nothing.
            if(this.communicationAdapter != null)
                this.communicationAdapter.CloseCommunicationPort();
        }


        /// <summary>
        /// Determines whether the response checksum is equal to the received checksum.
        /// </summary>
        /// <param name="message">Message.</param>
        /// <param name="messageFrame">Message frame/data representation of message.</param>
        /// <returns>True if checksums are the same; otherwise false.</returns>
        internal abstract bool ChecksumsMatch(IModbusMessage message, byte[] messageFrame);

        /// <summary>
        /// Transforms message into appropriate frame for wire transmission.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <returns>Byte array ready for transmission.</returns>
        internal abstract byte[] BuildModbusFrame(IModbusMessage message,IModbusLogger Logger);

        /// <summary>
        /// The response is built before the checksum test because ChecksumsMatch compares against
        /// the rebuilt message frame.
        /// </summary>
        protected override IModbusMessage CreateModbusResponse(byte[] frame, IModbusLogger Logger)
        {
            this.communicationAdapter.Logger = Logger;
            IModbusMessage response=base.CreateModbusResponse(frame,Logger);

            if (response != null)
            {
                if (Logger != null)
                    Logger.Information("Message was created ok");
            }
            else
            {
                if (Logger != null)
                    Logger.Information("Message was created with error");
            }
            if (this.CheckFrame && !ChecksumsMatch(response, frame))
            {
                // The message lists the rebuilt frame first and the received frame second.
                throw new IOException("Checksums failed to match " + String.Join<byte>(", ", response.MessageFrame) + " != " + String.Join<byte>(", ", frame));
            }
            // Logged on every path that did not throw, including when CheckFrame is false.
            if(Logger != null)
                    Logger.Information("CRC OK [" + String.Join<byte>(",",frame)+"]");
            return response;

        }
    }
}
