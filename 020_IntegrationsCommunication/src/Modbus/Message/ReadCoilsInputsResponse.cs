using IntegrationsCommunication.Modbus.Data;
using System.Collections.Generic;

namespace IntegrationsCommunication.Modbus.Message
{
	/// <summary>
	/// Reply to function 1 (coils) or 2 (discrete inputs): ReadCoilsDiscreteInputsRequest parses
	/// the packed bytes, Data unpacks them to one value (0 or 1) per coil, eight per byte.
	/// </summary>
	public class ReadCoilsInputsResponse : ReadCoilsDiscreteInputsRequest
	{
		public CoilCollection Data
		{
			get { return InputsCoils == null ? new CoilCollection() : new CoilCollection(InputsCoils); }
		}

		public override byte[] ProtocolDataUnit
		{
			get
			{
				var pdu = new List<byte> { FunctionCode, (byte)InputsCoils.Length };
				pdu.AddRange(InputsCoils);
				return pdu.ToArray();
			}
		}
	}
}
