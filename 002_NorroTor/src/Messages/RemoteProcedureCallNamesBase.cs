/*
 * Base for procedure calls that return a list of names. The request has the id-list form, the
 * procedure name plus an optional UINT32-tagged start offset. The reply's length-prefixed text
 * entries are collected in Parameters.
 */
using NorroTor.Enums;
using NorroTor.Interfaces;
using System.Collections.Generic;

namespace NorroTor.Messages
{
    public abstract class RemoteProcedureCallNamesBase : BuilidRequest, IAmbientListParametersElem<string>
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

		public List<string> Parameters { get; set; }

		


		protected override byte[] MessageData
        {
            get
            {
				List<byte> bytes = new List<byte>();
				bytes.AddRange(base.MessageData);
				
				if( StartOffcet != 0)
				{
					bytes.Add((byte)DataType.UINT32);
					bytes.AddRange(Tools.ConverterUIntToBytes(StartOffcet));
				}

				return bytes.ToArray();
			}
        }



		protected RemoteProcedureCallNamesBase() : base()
		{
			FuctionCode = FuctionCode.ProcedureCallRequest;
			StartOffcet = 0;
		}

		protected RemoteProcedureCallNamesBase(uint startOffsetOfReturnedList) : base()
		{
			FuctionCode = FuctionCode.ProcedureCallRequest;
			StartOffcet = startOffsetOfReturnedList;
		}

		public override bool DecodeResponseFrame(byte[] responseData)
		{
			List<byte> frameData = DecodeResponseFrameBase(responseData);
			if (frameData != null && frameData[1] == (byte)FuctionCode.ProcedureCallResponse)
            {
				if (MessageData.Length >= frameData.Count) return false;

				// Only the base body minus its last byte is compared, except bytes 1 and 5, so an
				// offset suffix does not need to be echoed.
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

				// The four bytes after L+1 must not form a negative signed int.
				if (Tools.ConverterBytesToInt(bytes) < 0) return false;


				Parameters = new List<string>();

				// Each entry is a length byte n and n-1 text bytes, and the loop then steps n+2.
				// An entry with n = 5 at 40 reads bytes 41 to 44, and the next entry starts at 47.
				for (int i = base.MessageData.Length + 14; i < frameData.Count; i += (frameData[i]+2))
				{
					counter = 0;

					// A zero length, or an entry running past the frame, rejects the reply; an
					// empty tail gives an empty list.
					if (frameData[i] < 1 || i + frameData[i] > frameData.Count) return false;
					
					bytes = new byte[frameData[i] - 1];
					for(int j = i+1; j < i + frameData[i]; j++)
                    {
						bytes[counter] = frameData[j];
						counter++;
                    }
					
					Parameters.Add(Tools.ConverterBytesToASCII(bytes));
				}

				return true;
			}

			return false;
		}

	}
}
