/*
 * Asks the device for the description of one audio input and fills Type, Name, AlarmType, Priority
 * and ParentId from the reply. The request body is the base procedure-call bytes plus a
 * UINT32-tagged Id. DecodeResponseFrame measures every field offset from the length of that body,
 * so Id must hold the value the request was built with when the reply is decoded.
 */
using NorroTor.Enums;
using NorroTor.Interfaces;
using System.Collections.Generic;

namespace NorroTor.Messages
{
	public class AudioInInfo : RemoteProcedureCallBase, IAmbientInfoElem
	{
		protected override string ProcedureName
		{
			get
			{
				return "GetAudioInInfo";
			}
		}

		public uint Id { get; set; }

		public uint Type { get; set; }

		public string Name { get; set; }

		public uint AlarmType { get; set; }

		public uint Priority { get; set; }

		public uint ParentId { get; set; }

		protected override byte[] MessageData
		{
			get
			{
				List<byte> byteList = new List<byte>();
				byteList.AddRange(base.MessageData);
				byteList.Add((byte)DataType.UINT32);
				byteList.AddRange(Tools.ConverterUIntToBytes(Id));

				return byteList.ToArray();
			}
		}


		public AudioInInfo() : base() { }
		public AudioInInfo(uint idInputOutput) : base() {
			Id = idInputOutput;
		}


		public override bool DecodeResponseFrame(byte[] responseData)
		{
			List<byte> frameData = DecodeResponseFrameBase(responseData);
			

			if (frameData != null && frameData[1] == (byte)FuctionCode.ProcedureCallResponse)
			{
			
				// The shortest acceptable reply holds the echoed request plus 12 bytes, enough to
				// reach the name length byte at L+11, where L is the request length.
				if (MessageData.Length + 12 > frameData.Count) return false;
				
				// Bytes 0 to 19 must match the request except bytes 1 and 5. Byte 20 is not
				// compared, and from 21 on the reply is shifted five bytes later than the request.
				for (int i = 0; i < MessageData.Length; i++)
				{
					if (i < 20)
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
					
					if (i >= 21)
					{
						if (MessageData[i] != frameData[i + 5]) return false;			
					}
				}

				for (int i = MessageData.Length - 4; i < MessageData.Length; i++)
				{
					if (frameData[i] != 0) return false;
				}

				// The name is a length byte n followed by n-1 text bytes; this check makes sure
				// the whole record, up to ParentId's end at L+27+n, lies inside the frame.
				int nameLength = frameData[MessageData.Length + 11];
				if (nameLength < 1 || MessageData.Length + 27 + nameLength > frameData.Count) return false;

				int count = 0;
				int bytesCounterStart = MessageData.Length + 6;
				byte[] bytes = new byte[4];
				for (int i = bytesCounterStart; i < bytes.Length + bytesCounterStart; i++)
                {
					bytes[count] = frameData[i];
					count++;
                }
				// Each number is four bytes. With n = 5 the name fills L+12 to L+15, and
				// AlarmType, Priority and ParentId start at L+18, L+23 and L+28.
				Type = Tools.ConverterBytesToUInt(bytes);

				count = 0;
				bytesCounterStart = MessageData.Length + 12;
				bytes = new byte[frameData[MessageData.Length + 11] - 1];
				for (int i = bytesCounterStart; i < bytes.Length + bytesCounterStart; i++)
				{
					bytes[count] = frameData[i];
					count++;
				}
				Name = Tools.ConverterBytesToASCII(bytes);


				count = 0;
				bytesCounterStart = MessageData.Length + 13 + frameData[MessageData.Length + 11];
				bytes = new byte[4];
				for (int i = bytesCounterStart; i < bytes.Length + bytesCounterStart; i++)
				{
					bytes[count] = frameData[i];
					count++;
				}
				AlarmType = Tools.ConverterBytesToUInt(bytes);


				count = 0;
				bytesCounterStart = MessageData.Length + 18 + frameData[MessageData.Length + 11];
				bytes = new byte[4];
				for (int i = bytesCounterStart; i < bytes.Length + bytesCounterStart; i++)
				{
					bytes[count] = frameData[i];
					count++;
				}
				Priority = Tools.ConverterBytesToUInt(bytes);


				count = 0;
				bytesCounterStart = MessageData.Length + 23 + frameData[MessageData.Length + 11];
				bytes = new byte[4];
				for (int i = bytesCounterStart; i < bytes.Length + bytesCounterStart; i++)
				{
					bytes[count] = frameData[i];
					count++;
				}
				ParentId = Tools.ConverterBytesToUInt(bytes);


				return true;
			}

			return false;
		}
	}
}
