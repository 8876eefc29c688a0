/*
 * Base for reading one input or output state by id. The request body is the base bytes plus a
 * UINT32-tagged Id, and the reply's value is stored in State. Offsets depend on the body length,
 * so Id must be unchanged when decoding.
 */
using NorroTor.Enums;
using NorroTor.Interfaces;
using System.Collections.Generic;

namespace NorroTor.Messages
{
    public abstract class InOutStateBase : RemoteProcedureCallBase, IAmbientStateElem
	{
		public uint State { get; set; }
		public uint Id { get; set; }


		public InOutStateBase(uint idInputOutput) : base() 
		{ 
			Id = idInputOutput;
		}

		
		protected override byte[] MessageData 
		{
			get
			{
				List<byte> byteList = new List<byte>();
				byteList.AddRange(base.MessageData);
				byteList.Add((byte)DataType.UINT32);
				byteList.AddRange(Tools.ConverterUIntToBytes(Id));

				return  byteList.ToArray();
			}
		}


		public override bool DecodeResponseFrame(byte[] responseData)
		{
			List<byte> frameData = DecodeResponseFrameBase(responseData);
			

			if (frameData != null && frameData[1] == (byte)FuctionCode.ProcedureCallResponse)
			{
				// A reply that is no longer than the request cannot hold a value.
				if (MessageData.Length >= frameData.Count) return false;

				// Bytes 0 to 26 must match except bytes 1 and 5. Byte 27 is skipped, and later
				// request bytes appear five positions further on in the reply.
				for (int i = 0; i < MessageData.Length; i++)
				{
					if (i < 27)
					{
						switch (i)
						{
							case 1:
								continue;
							case 5:
								continue;
							default:
								if (MessageData[i] != frameData[i]) return false;
								continue;
							}
					}
					
					if ( i >= 28 )
					{
						if (MessageData[i] != frameData[i + 5]) return false;	
					}
				}

				for (int i = MessageData.Length - 4; i < MessageData.Length; i++)
				{
					if (frameData[i] != 0) return false;
				}

				// The state is read from L+6 to the end of the frame, where L is the request
				// length; with L = 32 and a 42-byte frame, that is bytes 38 to 41.
				int counter = 0;
				byte[] bytes = new byte[4];
				for (int i = MessageData.Length + 6; i < frameData.Count; i++)
				{
					bytes[counter] = frameData[i];
					counter++;
				}

				State = Tools.ConverterBytesToUInt(bytes);

				return true;
			}
			
			return false;
		}
	
    }
}
