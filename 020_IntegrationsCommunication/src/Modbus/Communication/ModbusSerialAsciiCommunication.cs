/*
 * Adds Modbus ASCII framing to the serial base class. Outgoing messages become a colon, the hex
 * text of the frame, the hex text of its LRC and then CR LF. Incoming lines lose the colon and are
 * decoded from hex into bytes, which ReadResponce hands to CreateModbusMessage. ChecksumsMatch
 * then checks the trailing LRC byte.
 */
using System;
using System.IO;
using System.Text;
using IntegrationsCommunication.Modbus.Message;
using Modbus.IO;
using Modbus.Utility;

namespace IntegrationsCommunication.Modbus.Communication
{
    public class ModbusSerialAsciiCommunication : ModbusSerialCommunication
    {
        public ModbusSerialAsciiCommunication(ModbusSerialAdapter s)
            : base(s)
        {
        }

        /// <summary>
        /// Only the first character of the line is dropped, so the LRC byte stays at the end of the
        /// returned bytes for ChecksumsMatch. Frames shorter than 3 bytes are rejected with an
        /// IOException.
        /// </summary>
        internal byte[] ReadRequestResponse(IModbusLogger Logger)
        {
            // read a line from the serial port and drop the leading colon
            string hex = SerialAdapterUtility.ReadLine(this.communicationAdapter).Substring(1);

            if (Logger != null)
                Logger.Information("ReadRequestResponse " + hex);

            // convert the hex string into a byte array
            byte[] frame = ModbusUtility.HexToBytes(hex);

            if(Logger != null)
                Logger.Information("ReadRequestResponse frame" + string.Join<byte>(",", frame));

            // too short a frame to possibly be considered a valid response
            if (frame.Length < 3)
                throw new IOException("Premature end of stream, message truncated.");

            return frame;
        }
        protected override IModbusMessage ReadResponce(IModbusLogger Logger)
        {
            this.communicationAdapter.Logger = Logger;
           
            return this.CreateModbusMessage(ReadRequestResponse(Logger),Logger);
        }

        internal override byte[] BuildModbusFrame(IModbusMessage message, IModbusLogger Logger)
        {
            byte[] messageFrame = message.MessageFrame;

            byte[] asciiFrame = ModbusUtility.GetAsciiBytes(messageFrame);
            byte[] checkSum = ModbusUtility.GetAsciiBytes(new[] { ModbusUtility.CalculateLrc(messageFrame) });
            byte[] endOfLine = Encoding.UTF8.GetBytes("\r\n".ToCharArray());

            // The capacity is exact: a 6-byte frame gives 12 hex characters, plus 2 for the LRC, 1
            // for the colon and 2 for CR LF, so 17 bytes.
            MemoryStream stream = new MemoryStream(1 + asciiFrame.Length + checkSum.Length + endOfLine.Length);

            stream.WriteByte((byte)':');
            stream.Write(asciiFrame, 0, asciiFrame.Length);
            stream.Write(checkSum, 0, checkSum.Length);
            stream.Write(endOfLine, 0, endOfLine.Length);

            if (Logger != null)
                Logger.Information("Write frame" + String.Join<byte>(",", stream.ToArray()));

            return stream.ToArray();
        }

        internal override bool ChecksumsMatch(IModbusMessage message, byte[] messageFrame)
        {
          // The LRC is recomputed from the parsed message's frame and compared only with the last
          // received byte.
          return ModbusUtility.CalculateLrc(message.MessageFrame) == messageFrame[messageFrame.Length - 1];
        }
    }
}
