/*
 * Base for procedure calls that return a list of unsigned ids. The request is the procedure name
 * plus, when StartOffcet is nonzero, a UINT32-tagged offset. The reply's echo is checked against
 * the base body only, and its tagged entries are then read into Parameters.
 */
using NorroTor.Enums;
using NorroTor.Interfaces;
using System.Collections.Generic;

namespace NorroTor.Messages
{
    public abstract class RemoteProcedureCallIdsBase : BuilidRequest, IAmbientListParametersElem <uint>
    {
		protected abstract string ProcedureName { get; }

		protected override string RequestData
		{
			get
			{
				return ProcedureName;
			}
		}

		public uint StartOffcet { get; set; }

		public List<uint> Parameters { get; set; }

		
		protected override byte[] MessageData
		{
			get
			{
				List<byte> bytes = new List<byte>();
				bytes.AddRange(base.MessageData);
				
				// Zero means no offset is sent, so the body stays identical to the base request.
				if (StartOffcet != 0)
				{
					bytes.Add((byte)DataType.UINT32);
					bytes.AddRange(Tools.ConverterUIntToBytes(StartOffcet));
				}

				return bytes.ToArray();
			}
		}



		protected RemoteProcedureCallIdsBase() : base()
		{
			FuctionCode = FuctionCode.ProcedureCallRequest;
			StartOffcet = 0;
		}

		protected RemoteProcedureCallIdsBase(uint startOffsetOfReturnedList) : base()
		{
			FuctionCode = FuctionCode.ProcedureCallRequest;
			StartOffcet = startOffsetOfReturnedList;
		}


		public override bool DecodeResponseFrame(byte[] responseData)
		{
			List<byte> frameData = DecodeResponseFrameBase(responseData);
			if (frameData != null && frameData[1] == (byte)FuctionCode.ProcedureCallResponse)
			{
				// Only the base body is compared, so the offset suffix does not need to be echoed.
				for (int i = 0; i < base.MessageData.Length - 1; i++)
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

				if (MessageData.Length + 5 > frameData.Count) return false;

				int counter = 0;
				byte[] bytes = new byte[4];
				for (int i = MessageData.Length + 1; i < MessageData.Length + 5; i++)
				{
					bytes[counter] = frameData[i];
					counter++;
				}

				// The frame must reach L+5, and the four bytes after L+1, read as a signed int,
				// must not be negative.
				if (Tools.ConverterBytesToInt(bytes) < 0) return false;

				Parameters = new List<uint>();

				// Entries start 13 bytes after the base body, so a 20-byte base body puts the
				// first entry at 33. An empty tail yields an empty list and success.
				int index = base.MessageData.Length + 13;
				while (index < frameData.Count)
				{
					counter = 0;
					// Tag 0x04 carries a two-byte value and advances three bytes.
					if (frameData[index] == 0x04)
                    {
						if (index + 3 > frameData.Count) return false;
						bytes = new byte[2];
						for (int j = index + 1; j < index + 1 + 2; j++)
						{
							bytes[counter] = frameData[j];
							counter++;
						}
						Parameters.Add((uint)Tools.ConverterBytesToUShort(bytes));
						index += 3;
					}
                    else if(frameData[index] == 0x06)
                    {
						// Tag 0x06 carries a four-byte value and advances five bytes.
						if (index + 5 > frameData.Count) return false;
						bytes = new byte[4];
						for (int j = index + 1; j < index + 1 + 4; j++)
						{
							bytes[counter] = frameData[j];
							counter++;
						}
						Parameters.Add(Tools.ConverterBytesToUInt(bytes));
						index += 5;
					}
					else
					{
						// Any other tag rejects the whole reply.
						return false;
					}
				}

				return true;
			}

			return false;
		}
	}
}
