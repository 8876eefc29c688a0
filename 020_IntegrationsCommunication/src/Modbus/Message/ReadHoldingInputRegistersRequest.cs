/*
 * Builds and parses a request to read holding or input registers; the function code passed in (3
 * or 4) picks which, and ToString names it. The PDU is the function code, then the start address,
 * then the point count, each as two big-endian bytes: code 3, start 16, count 2 gives 03 00 10 00
 * 02. Parsing reads the same two fields back from a frame that begins with the address byte.
 * ValidateResponse checks a reply's byte count against the requested point count.
 */
using IntegrationsCommunication.Modbus.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IntegrationsCommunication.Modbus.Message
{
    public class ReadHoldingInputRegistersRequest : AbstractModbusMessage, IModbusRequest, IModbusMessage
    {
        #region  Constructors

        public ReadHoldingInputRegistersRequest() { }

        /// <summary>
        /// The base takes the unit id first and the function code second, the reverse of this
        /// constructor's parameter order.
        /// </summary>
        public ReadHoldingInputRegistersRequest(byte functionCode, byte unitId, ushort startAddress, ushort pointsNumber) : base(unitId, functionCode)
        {
            StartAddress = startAddress;
            PointsNumber = pointsNumber;
        }

        #endregion

        #region overrides

        public ushort StartAddress { get; set; }
        public ushort ByteCount { get; set; }
        public ushort PointsNumber { get; set; }

        public override byte[] ProtocolDataUnit
        {
            get
            {
                List<byte> message = new List<byte> { FunctionCode };
                
                message.AddRange(ModbusTransform.ToNetBytes(StartAddress));
               
                message.AddRange(ModbusTransform.ToNetBytes(PointsNumber));
                return message.ToArray();
            }
        }

        protected override void InitializeFromCommunicationFrame(byte[] frame)
        {
            // Offsets are one past the PDU positions because frame[0] is the slave address;
            // NetworkToHostOrder turns the big-endian pair into a host value, so bytes 00 10 give
            // 16.
            StartAddress = (ushort)System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt16(frame, 2));
            PointsNumber = (ushort)System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt16(frame, 4));
        }

        #endregion

        #region methods

        /// <summary>
        ///     Verifies that the specified response is the correct length for a <see cref="ReadHoldingInputRegistersResponse" />
        ///     as a response to the current request.
        /// </summary>
        /// <param name="response">The response.</param>
        /// <exception cref="T:System.IO.IOException">
        ///     Thrown when the response is an unexpected length for the current
        ///     request.
        /// </exception>
        public void ValidateResponse(IModbusMessage response)
        {
            ReadHoldingInputRegistersResponse typedResponse = response as ReadHoldingInputRegistersResponse;
            // Each register takes two bytes, so a request for 10 points expects ByteCount 20.
            int expectedByte = PointsNumber * 2;
            if (expectedByte != typedResponse.ByteCount)
                throw new System.IO.IOException(String.Format("Unexpected byte count. Expected {0}, received {1}.",expectedByte, typedResponse.ByteCount));
        }

        public override string ToString()
        {
            return string.Format("Request SlaveAddress {0} Read {1} {2} registers from address {3}.", SlaveAddress, PointsNumber, FunctionCode == 3 ? "Holding" : "Input", StartAddress);
        }
        #endregion

    }
}
