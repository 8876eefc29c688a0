using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using IntegrationsCommunication.Modbus.Commonn;
using IntegrationsCommunication.Modbus.Data;

namespace IntegrationsCommunication.Modbus.Message
{
	/// <summary>
	/// Func06 WriteSingleRegister request; the slave echoes it as the reply.
	/// </summary>
	public class WriteSingleRegister : AbstractModbusMessageWithData<RegisterCollection>, IModbusRequest
	{
		private RegisterCollection date = new RegisterCollection();

		public WriteSingleRegister()
		{
		}

		public WriteSingleRegister(byte slaveAddress, ushort startAddress, ushort value)
			: base(slaveAddress, (byte)ModbusFunctionCodes.WriteSingleRegister)
		{
			StartAddress = startAddress;
			this.date = new RegisterCollection(value);
		}

		public ushort StartAddress { get; set; }
		public ushort ByteCount { get; set; }

		public override RegisterCollection Data { get { return this.date; } }

		/// <summary>
		/// Always one register; assigned values are ignored.
		/// </summary>
		public ushort PointsNumber { get { return (ushort)1; } set { } }

		public void ValidateResponse(IModbusMessage response)
		{
			var modbusResponse = (WriteSingleRegister)response;
			if (this.StartAddress != modbusResponse.StartAddress)
			{
				throw new System.IO.IOException(string.Format("Unexpected start address in response. Expected {0}, received {1}.", this.StartAddress, modbusResponse.StartAddress));
			}
			if (this.Data.First() != modbusResponse.Data.First())
			{
				throw new System.IO.IOException(string.Format("Unexpected data in response. Expected {0}, received {1}.", this.Data.First(), modbusResponse.Data.First()));
			}
		}

		public override byte[] ProtocolDataUnit
		{
			get
			{
				List<byte> frame = new List<byte> { this.FunctionCode };
				frame.AddRange(ModbusTransform.ToNetBytes(StartAddress));
				frame.AddRange(this.Data.DataAsNetworkBytes);
				return frame.ToArray();
			}
		}

		protected override void InitializeFromCommunicationFrame(byte[] frame)
		{
			StartAddress = (ushort)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(frame, 2));
			this.date = new RegisterCollection(frame.Slice(4, 2).ToArray());
		}

		public override string ToString()
		{
			return string.Format("Write single register {0} at address {1}.", Data.FirstOrDefault(), StartAddress);
		}
	}
}
