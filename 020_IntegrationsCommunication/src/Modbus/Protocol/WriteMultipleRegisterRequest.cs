using IntegrationsCommunication.Modbus.Data;
using IntegrationsCommunication.Modbus.Message;
using System;
using System.Collections.Generic;

namespace IntegrationsCommunication.Modbus.Protocol
{
	/// <summary>
	/// Func16 request: start address, register count, byte count, then the registers big-endian.
	/// </summary>
	public class WriteMultipleRegisterRequest : AbstractModbusMessageWithData<RegisterCollection>, IModbusRequest
	{
		private readonly RegisterCollection date;

		public WriteMultipleRegisterRequest(byte slaveAddress, ushort startAddress, RegisterCollection data)
			: base(slaveAddress, (byte)ModbusFunctionCodes.WriteMultipleRegisters)
		{
			StartAddress = startAddress;
			date = data;
		}

		public ushort StartAddress { get; set; }

		public ushort ByteCount { get { return Data.ByteCount; } set { } }

		public ushort PointsNumber { get { return (ushort)Data.Count; } set { } }

		public override RegisterCollection Data { get { return date; } }

		public override byte[] ProtocolDataUnit
		{
			get
			{
				var pdu = new List<byte> { FunctionCode };
				pdu.AddRange(ModbusTransform.ToNetBytes(StartAddress));
				pdu.AddRange(ModbusTransform.ToNetBytes(PointsNumber));
				pdu.Add(Data.ByteCount);
				pdu.AddRange(Data.NetworkBytes);
				return pdu.ToArray();
			}
		}

		protected override void InitializeFromCommunicationFrame(byte[] frame)
		{
			throw new NotSupportedException("A write multiple registers request is only sent.");
		}

		public void ValidateResponse(IModbusMessage response)
		{
			var typedResponse = (WriteMultipleRegisterResponse)response;
			if (typedResponse.StartAddress != StartAddress || typedResponse.PointsNumber != PointsNumber)
				throw new System.IO.IOException(string.Format("Unexpected response. Expected {0} registers from {1}, received {2} from {3}.", PointsNumber, StartAddress, typedResponse.PointsNumber, typedResponse.StartAddress));
		}

		public override string ToString()
		{
			return string.Format("Write {0} holding registers starting at address {1}.", PointsNumber, StartAddress);
		}
	}
}
