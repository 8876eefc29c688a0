using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using IntegrationsCommunication.Modbus.Commonn;
using IntegrationsCommunication.Modbus.Data;

namespace IntegrationsCommunication.Modbus.Message
{
	/// <summary>
	/// Func05 WriteSingleCoil request.
	/// </summary>
	public class WriteSingleCoil : AbstractModbusMessageWithData<RegisterCollection>, IModbusRequest
	{
		/// <summary>
		/// Default Initializes a new direct version of <see cref="WriteSingleCoil"/> message (used by slave performance).
		/// </summary>
		public WriteSingleCoil()
		{
		}


        public ushort StartAddress { get; set; }
        public ushort ByteCount{get;set;}

		/// <summary>
		/// Initializes a new reverse version of <see cref="WriteSingleCoil"/> message (used by master performance).
		/// </summary>
		public WriteSingleCoil(byte slaveAddress, ushort startAddress, bool BinaryState)
			: base(slaveAddress, (byte)ModbusFunctionCodes.WriteSingleCoil)
		{
			StartAddress = startAddress;
			// 0xFF00 encodes ON and 0 encodes OFF; these are the only two values this constructor
			// writes.
			this.date = new RegisterCollection(new ushort[] { BinaryState ? ModbusConst.CoilOn : ModbusConst.CoilOff });
		}

		/// <summary>
		/// Starts empty, so a message built with the parameterless constructor has no data until a
		/// frame is parsed. Data.First() would then throw.
		/// </summary>
		private RegisterCollection date = new RegisterCollection();
        public override RegisterCollection Data { get { return this.date; } }

        /// <summary>
        /// Always one coil; assigned values are ignored.
        /// </summary>
        public ushort PointsNumber { get { return (ushort)1; } set { } }

        public void ValidateResponse(IModbusMessage response)
		{
            // The cast throws InvalidCastException if the response is another message type.
            var modbusResponse = (WriteSingleCoil)response;
			if (this.StartAddress != modbusResponse.StartAddress)
			{
				throw new System.IO.IOException(string.Format("Unexpected start address in response. Expected {0}, received {1}.", this.StartAddress, modbusResponse.StartAddress));
			}
			// The reply must echo the written value, which is compared as the single register.
			if (this.Data.First() != modbusResponse.Data.First())
			{
				throw new System.IO.IOException(string.Format("Unexpected data in response. Expected {0}, received {1}.", this.Data.First(), modbusResponse.Data.First()));
			}
		}

		public override byte[] ProtocolDataUnit
		{
			get
			{
				List<byte> frame = new List<byte>();

				frame.Add(this.FunctionCode);
				// Address goes on the wire high byte first; for example, 0x0102 becomes 0x01,
				// 0x02.
				frame.AddRange(BitConverter.GetBytes(IPAddress.HostToNetworkOrder((short)StartAddress)));
                frame.AddRange(this.Data.DataAsNetworkBytes);
                return frame.ToArray();
			}
		}

		/// <summary>
		/// Interprets data portion of message frame and initializes message accordingly.
		/// </summary>
		protected override void InitializeFromCommunicationFrame(byte[] frame)
		{
			StartAddress = (ushort)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(frame, 2));
			// Bytes 4 and 5 hold the coil value. Slice throws ArgumentOutOfRangeException if the
			// frame is shorter than 6 bytes.
			this.date = new RegisterCollection(frame.Slice(4, 2).Take(2).ToArray());
		}
	}
}
