/*
 * Reads the identification parameter "SystemRevStr[0]" as text into IdentifySystemRevStr.
 */
using NorroTor.Enums;
using System.Collections.Generic;

namespace NorroTor.Messages
{
    public class SystemRevStr : Identify
    {
		protected override string ParametrName
		{
			get
			{
				return "SystemRevStr[0]";
			}
		}

		public string IdentifySystemRevStr { get; private set; }


		public SystemRevStr() : base()
		{
			FuctionCode = FuctionCode.GetParameterRequest;
		}

		/// <summary>
		/// Sets a caller-chosen function code; the reply must still carry the get-parameter code.
		/// </summary>
		public SystemRevStr(FuctionCode fuctionCode) : base()
		{
			FuctionCode = fuctionCode;
		}


		public override bool DecodeResponseFrame(byte[] responseData)
		{
			List<byte> frameData = DecodeResponseFrameBase(responseData);
			
			if (frameData != null && frameData[1] == (byte)FuctionCode.GetParameterRequest)
			{
				if (MessageData.Length >= frameData.Count) return false;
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
				
				// The length byte n at L+1 must exist and be at least 1.
				if (MessageData.Length + 2 > frameData.Count || frameData[MessageData.Length + 1] < 1) return false;

				int counter = 0;
				// The buffer holds n-1 characters.
				byte[] bytes = new byte[frameData[MessageData.Length + 1] - 1];
				// Copying stops at the frame's last byte or when the buffer is full. With L = 30,
				// n = 6 and 40 frame bytes, bytes 32 to 36 are read; a shorter frame leaves zeros
				// at the end of the buffer.
				for (int i = MessageData.Length + 2; i < frameData.Count - 1 && counter < bytes.Length; i++)
				{
					bytes[counter] = frameData[i];
					counter++;
				}
				
				IdentifySystemRevStr =  Tools.ConverterBytesToASCII(bytes);

				return true;
			}
			
			return false;
		}
	}
}
