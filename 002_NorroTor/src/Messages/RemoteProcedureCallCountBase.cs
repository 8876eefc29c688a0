/*
 * Base for procedure calls that return a single count, which is stored in Count once the reply has
 * echoed the request.
 */
using NorroTor.Enums;
using NorroTor.Interfaces;
using System.Collections.Generic;

namespace NorroTor.Messages
{
    public abstract class RemoteProcedureCallCountBase: BuilidRequest, IAmbientElementsCount
	{
		protected abstract string ProcedureName { get; }

		protected override string RequestData
		{
			get
			{
				return ProcedureName;
			}
		}


		public uint Count { get; set; }


		protected RemoteProcedureCallCountBase() : base()
		{
			FuctionCode = FuctionCode.ProcedureCallRequest;
		}


		public override bool DecodeResponseFrame(byte[] responseData)
		{
			List<byte> frameData = DecodeResponseFrameBase(responseData);
			if (frameData != null && frameData[1] == (byte)FuctionCode.ProcedureCallResponse)
			{
				if (MessageData.Length >= frameData.Count) return false;

				// All request bytes but the last must be echoed, except bytes 1 and 5.
				for (int i = 0; i < MessageData.Length - 1; i++)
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

				// The four bytes L+1 to L+4, where L is the request length, must all be zero.
				for (int i = MessageData.Length + 1; i < MessageData.Length + 5; i++)
				{
					if (frameData[i] != 0) return false;
				}

				int counter = 0;
				byte[] bytes = new byte[4];
				// The count is read from L+6 to the end of the frame; with L = 20 and a 30-byte
				// frame, that is bytes 26 to 29.
				for (int i = MessageData.Length + 6; i < frameData.Count; i++)
				{
					bytes[counter] = frameData[i];
					counter++;
				}

				Count = Tools.ConverterBytesToUInt(bytes);

				return true;
			}
			
			return false;
		}
	}
}
