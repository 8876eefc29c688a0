/*
 * Reads the type of the audio input entry at IndexElem and stores the returned 32-bit value in
 * Type.
 */
using NorroTor.Enums;
using System.Collections.Generic;

namespace NorroTor.Messages
{
	public class AudioType : Audio
	{
		protected override string ParametrName
		{
			get
			{
				return $"Inputs/Entry/Type[{IndexElem}]";
			}
		}

		public uint Type { get; private set; }

		protected override DataType ResponseDataType
		{
			get
			{
				return DataType.UINT32;
			}
		}


		public AudioType() : base() { }

		public AudioType(int indexElem) : base(indexElem) { }


		public override bool DecodeResponseFrame(byte[] responseData)
		{
			List<byte> frameData = DecodeResponseFrameBase(responseData);

            // The reply must carry the get-parameter code in its second byte.
            if (frameData != null && frameData[1] == (byte)FuctionCode.GetParameterRequest)
            {
				if (MessageData.Length >= frameData.Count) return false;

				// All request bytes but the last must be echoed, and bytes 1 and 5 are not
				// compared.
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
				// The value starts one byte after the echo; with a 30-byte request and a 35-byte
				// frame, bytes 31 to 34 are read.
				for (int i = MessageData.Length + 1; i < frameData.Count; i++)
				{
					bytes[counter] = frameData[i];
					counter++;
				}

				Type = Tools.ConverterBytesToUInt(bytes);

				return true;
			}

			return false;
		}
	}
}
