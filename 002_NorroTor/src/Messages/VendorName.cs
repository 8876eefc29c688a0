/*
 * Reads the identification parameter "VendorName[0]" as text into IdentifyVendorName.
 */
using NorroTor.Enums;
using System.Collections.Generic;

namespace NorroTor.Messages
{
    public class VendorName : Identify
    {
		protected override string ParametrName
		{
			get
			{
				return "VendorName[0]";
			}
		}

		public string IdentifyVendorName { get; private set; }


		public VendorName() : base()
		{
			FuctionCode = FuctionCode.GetParameterRequest;
		}

		/// <summary>
		/// The caller chooses the function code, but decoding still requires the get-parameter code
		/// in the reply.
		/// </summary>
		public VendorName(FuctionCode fuctionCode) : base()
		{
			FuctionCode = fuctionCode;
		}

		public override bool DecodeResponseFrame(byte[] responseData)
		{
			List<byte> frameData = DecodeResponseFrameBase(responseData);

			if (frameData != null && frameData[1] == (byte)FuctionCode.GetParameterRequest)
			{
				if (MessageData.Length >= frameData.Count) return false;

				// Every request byte but the last must be echoed, except bytes 1 and 5.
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

				// At least the length byte at L+1 must be present.
				if (MessageData.Length + 2 > frameData.Count) return false;
				int length = frameData[MessageData.Length + 1];
				// A length n below 1, or an end at L+1+n beyond the frame, rejects the reply.
				if (length < 1 || MessageData.Length + 1 + length > frameData.Count) return false;

				int counter = 0;
                // With L = 30 and n = 4, three characters are read from bytes 32 to 34.
                byte[] bytes = new byte[frameData[MessageData.Length + 1] - 1];
                for (int i = MessageData.Length + 2; i < bytes.Length + MessageData.Length + 2; i++)
                {
					bytes[counter] = frameData[i];
					counter++;
				}

				IdentifyVendorName = Tools.ConverterBytesToASCII(bytes);

				return true;
			}

			return false;
		}

	}
}
