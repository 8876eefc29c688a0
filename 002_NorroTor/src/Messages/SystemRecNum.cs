/*
 * Reads the identification parameter "SystemRevNum[0]" as a 32-bit unsigned value into
 * IdentifySystemRecNum.
 */
using NorroTor.Enums;
using System.Collections.Generic;

namespace NorroTor.Messages
{
	public class SystemRecNum : Identify
    {
		protected override string ParametrName
		{
			get
			{
				return "SystemRevNum[0]";
			}
		}

		public uint IdentifySystemRecNum { get; private set; }

		protected override DataType ResponseDataType
		{
			get
			{
				return DataType.UINT32;
			}
		}


		public SystemRecNum() : base()
		{
			FuctionCode = FuctionCode.GetParameterRequest;
		}

		/// <summary>
		/// The caller may pick the function code, but decoding still expects the get-parameter code
		/// in the reply.
		/// </summary>
		public SystemRecNum(FuctionCode fuctionCode) : base()
		{
			FuctionCode = fuctionCode;
		}

		public override bool DecodeResponseFrame(byte[] responseData)
		{
			List<byte> frameData = DecodeResponseFrameBase(responseData);

			if (frameData != null && frameData[1] == (byte)FuctionCode.GetParameterRequest)
			{
				if (MessageData.Length >= frameData.Count) return false;

				// The echo check covers every request byte but the last and skips bytes 1 and 5.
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

				int counter = 0;
				byte[] bytes = new byte[4];
				// The value is taken from L+1 to the end of the frame; a 30-byte request and a
				// 35-byte frame give bytes 31 to 34.
				for (int i = MessageData.Length + 1; i < frameData.Count; i++)
				{
					bytes[counter] = frameData[i];
					counter++;
				}

				IdentifySystemRecNum = Tools.ConverterBytesToUInt(bytes);

				return true;
			}

			return false;
		}
	}
}
