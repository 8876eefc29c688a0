using IntegrationsCommunication.Modbus.Message;
using System;
using System.Collections.Generic;

namespace IntegrationsCommunication.Modbus.Protocol
{
	/// <summary>
	/// Request for function 1 (coils) or 2 (discrete inputs): start address and count, big-endian.
	/// </summary>
	public class ReadCoilsInputsRequest : AbstractModbusMessage, IModbusRequest
	{
		public ReadCoilsInputsRequest(byte functionCode, byte slaveAddress, ushort startAddress, ushort numberOfPoints)
			: base(slaveAddress, functionCode)
		{
			StartAddress = startAddress;
			PointsNumber = numberOfPoints;
		}

		public ushort StartAddress { get; set; }
		public ushort ByteCount { get; set; }
		public ushort PointsNumber { get; set; }

		public override byte[] ProtocolDataUnit
		{
			get
			{
				var pdu = new List<byte> { FunctionCode };
				pdu.AddRange(ModbusTransform.ToNetBytes(StartAddress));
				pdu.AddRange(ModbusTransform.ToNetBytes(PointsNumber));
				return pdu.ToArray();
			}
		}

		protected override void InitializeFromCommunicationFrame(byte[] frame)
		{
			StartAddress = (ushort)System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt16(frame, 2));
			PointsNumber = (ushort)System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt16(frame, 4));
		}

		/// <summary>
		/// The reply packs eight coils per byte, so 10 coils expect 2 bytes.
		/// </summary>
		public void ValidateResponse(IModbusMessage response)
		{
			var typedResponse = (ReadCoilsInputsResponse)response;
			int expectedBytes = (PointsNumber + 7) / 8;
			if (typedResponse.InputsCoils == null || typedResponse.InputsCoils.Length != expectedBytes)
				throw new System.IO.IOException(string.Format("Unexpected byte count. Expected {0}, received {1}.", expectedBytes, typedResponse.PointsNumber));
		}

		public override string ToString()
		{
			return string.Format("Request SlaveAddress {0} Read {1} {2} from address {3}.", SlaveAddress, PointsNumber, FunctionCode == ModbusConst.FunctionCode.ReadCoils ? "coils" : "inputs", StartAddress);
		}
	}
}
