using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using IntegrationsCommunication.Modbus.Data;


namespace IntegrationsCommunication.Modbus.Message
{
	/// <summary>
	/// <see cref="WriteMultipleRegisterResponse"/> is the response to a write multiple registers request.
	/// </summary>
	public class WriteMultipleRegisterResponse : AbstractModbusMessage, IModbusMessage
	{
		public ushort ByteCount { get; set; }
		public ushort PointsNumber { get; set; }

		/// <summary>
		/// Default Initializes a new direct version of <see cref="WriteMultipleRegisterResponse"/> message (used by slave performance).
		/// </summary>
		public WriteMultipleRegisterResponse()
		{
		}

		/// <summary>
		/// Initializes a new reverse version of <see cref="WriteMultipleRegisterResponse"/> message (used by master performance).
		/// </summary>
		public WriteMultipleRegisterResponse(byte slaveAddress, ushort startAddress, ushort numberOfPoints)
			: base(slaveAddress, (byte)ModbusFunctionCodes.WriteMultipleRegisters)
		{
			StartAddress = startAddress;
			PointsNumber = numberOfPoints;
		}

		/// <summary>
		/// The PDU is the function code, then the start address and quantity, each as two
		/// big-endian bytes. That is 5 bytes, for example {fc, 0x00, 0x10, 0x00, 0x03} for start 16
		/// and count 3.
		/// </summary>
		public override byte[] ProtocolDataUnit
		{
			get
			{
				List<byte> frame = new List<byte>();

				frame.Add(this.FunctionCode);
				frame.AddRange(ModbusTransform.ToNetBytes(StartAddress));
				frame.AddRange(ModbusTransform.ToNetBytes(PointsNumber));

				return frame.ToArray();
			}
		}

		/// <summary>
		/// Address of first register to write.
		/// </summary>
		public ushort StartAddress { get; set; }


		public override string ToString()
		{
			return string.Format("Wrote {0} holding registers starting at address {1}.", PointsNumber, StartAddress);
		}

		/// <summary>
		/// Initializes properties based on message contents.
		/// </summary>
		/// <param name="frame">The message frame.</param>
		protected override void InitializeFromCommunicationFrame(byte[] frame)
		{
			// Index 0 is the slave address and index 1 the function code, so the fields start at 2
			// and 4. Casting Int16 to ushort keeps the bit pattern, so values above 32767 survive.
			StartAddress = (ushort)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(frame, 2));
			PointsNumber = (ushort)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(frame, 4));
		}
	}
}
