using System;
using System.IO;
using System.Linq;
using IntegrationsCommunication.Modbus.Message;

namespace IntegrationsCommunication.Modbus.Communication
{
    /// <summary>
    /// RTU framing: slave address, PDU, CRC-16 (polynomial 0xA001, low byte first).
    /// </summary>
    public class ModbusSerialRTUCommunication : ModbusSerialCommunication
    {
        public ModbusSerialRTUCommunication(ModbusSerialAdapter s)
            : base(s)
        {
        }

        internal static byte[] CalculateCrc(byte[] data)
        {
            ushort crc = 0xFFFF;
            foreach (byte b in data)
            {
                crc ^= b;
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
                }
            }
            return new[] { (byte)(crc & 0xFF), (byte)(crc >> 8) };
        }

        internal override byte[] BuildModbusFrame(IModbusMessage message, IModbusLogger Logger)
        {
            byte[] messageFrame = message.MessageFrame;
            byte[] frame = messageFrame.Concat(CalculateCrc(messageFrame)).ToArray();
            if (Logger != null)
                Logger.Information("Write frame" + String.Join<byte>(",", frame));
            return frame;
        }

        internal override bool ChecksumsMatch(IModbusMessage message, byte[] messageFrame)
        {
            byte[] crc = CalculateCrc(message.MessageFrame);
            return messageFrame.Length >= 2 && crc[0] == messageFrame[messageFrame.Length - 2] && crc[1] == messageFrame[messageFrame.Length - 1];
        }

        /// <summary>
        /// Reads address, function code and two more bytes, which tell how long the rest is.
        /// </summary>
        protected override IModbusMessage ReadResponce(IModbusLogger Logger)
        {
            this.communicationAdapter.Logger = Logger;
            byte[] head = Read(4);
            byte[] frame = head.Concat(Read(BytesLeftToRead(head))).ToArray();
            if (Logger != null)
                Logger.Information("ReadResponce frame " + string.Join<byte>(",", frame));
            return CreateModbusMessage(frame, Logger);
        }

        private static int BytesLeftToRead(byte[] head)
        {
            byte functionCode = head[1];
            if (functionCode > ModbusConst.ExceptionOffset)
                return 1;

            switch (functionCode)
            {
                case ModbusConst.FunctionCode.ReadCoils:
                case ModbusConst.FunctionCode.ReadDiscreteInputs:
                case ModbusConst.FunctionCode.ReadHoldingRegisters:
                case ModbusConst.FunctionCode.ReadInputRegisters:
                    return head[2] + 1;
                case ModbusConst.FunctionCode.WriteSingleCoil:
                case ModbusConst.FunctionCode.WriteSingleRegister:
                case ModbusConst.FunctionCode.WriteMultipleCoils:
                case ModbusConst.FunctionCode.WriteMultipleRegisters:
                    return 4;
                default:
                    throw new IOException(string.Format("Function code {0} is not supported.", functionCode));
            }
        }

        private byte[] Read(int count)
        {
            byte[] buffer = new byte[count];
            int read = 0;
            while (read < count)
                read += this.communicationAdapter.Read(buffer, read, count - read);
            return buffer;
        }
    }
}
