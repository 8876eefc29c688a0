/*
 * Captures a JPEG header from a byte buffer and reads the picture size from it. Parse copies every
 * byte from the offset up to, but not including, the start-of-scan marker FF DA. It then finds the
 * baseline frame marker FF C0 in that copy and reads height and width as big-endian 16-bit values.
 * If either marker is missing, CreateHeader returns null.
 */
using System;

namespace Quasaren.Net.NvRTP.Common
{
	/// <summary>
	/// This class represents an arbitrary JFIF header found inside a packet of 
	/// JPEG data
	/// </summary>
	public class JfifHeader
	{
		public enum JpegMarker:byte
		{
			Unknown = 0, 
			MARKER_SOF0 = 0xc0,
			MARKER_SOI = 0xd8,
			MARKER_EOI = 0xd9,
			MARKER_SOS = 0xda,
			MARKER_DRI = 0xdd,
			MARKER_DQT = 0xdb,
			MARKER_DHT = 0xc4,
			MARKER_APP_FIRST = 0xe0,
			MARKER_APP_LAST = 0xef,
			MARKER_COMMENT = 0xfe
		};

		public const int JfifHeaderSize = 20;

		private const int IdWidth = 13;
		private const int IdHeight = 15;

		private byte[] data;  // tmp jpeg header (Binary)
		private int width;    // Width of the Jpeg header
		private int height;   // Height of the Jpeg header

		public JfifHeader() { }

		public JfifHeader(byte[] buff, int offset)
		{
			Parse(buff, offset);
		}

		public int Width { get { return width; } }
		public int Height { get { return height; } }

		public byte[] ToBinary()
		{
			return data;
		}

		public bool Parse(byte[] buff, int offset)
		{
			int index = 0;
			
			// Without an FF DA marker nothing is copied and data keeps its earlier value.
			if (BitStream.FindBytes(buff, offset, buff.Length - offset, new byte[] { 0xff, 0xda }, out index))
			{
				data = new byte[index - offset];
				Array.Copy(buff, offset, data, 0, data.Length);
				if (BitStream.FindBytes(data, 0, data.Length, new byte[] { 0xff, 0xc0 }, out index) && index >= 0 && index + 8 < data.Length)
				{
					// In an SOF0 segment the marker is followed by a 2-byte length and a precision
					// byte, so height sits at offsets 5 and 6 and width at 7 and 8. The guard
					// index + 8 < data.Length keeps these reads inside the copy.
					height = (data[index + 5] << 8);
					height |= data[index + 6];

					width = (data[index + 7] << 8);
					width |= data[index + 8];

					return true;
				}
			}
			return false;
		}

		public static JfifHeader CreateHeader(byte[] data, int offset)
		{
			JfifHeader jHeader = new JfifHeader();

			if (jHeader.Parse(data, offset))
				return jHeader;
			else
			{
				return null;
			}
		}
	}
}
