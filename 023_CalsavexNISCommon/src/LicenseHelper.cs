/*
 * Static helpers that read and write fields of a license byte buffer at fixed offsets. The fields
 * are an ASCII order number from index 0, client and device counts from two byte pairs, a number
 * guarded by marker bytes, and feature flags packed as bits of bytes 620 to 622. Readers and
 * writers share these offsets, so SetNumberLicense and readNrKeyTorlaren must agree on the layout.
 */
using Utilities.ExtensionMethods;
using Utilities.StaticClasses;
namespace Calsavex.NIS.Common
{
	public class LicenseHelper
	{
		/// <summary>
		/// The licence mode byte of a dongle; any other value means every device type.
		/// </summary>
		public enum LicenseKeyMode : byte
		{
			PA = 1,
			PA_TORLAREN = 2
		}

		/// <summary>
		/// Copies exactly maxLen bytes from the start of buffer and decodes them as ASCII, so zero
		/// padding comes back as '\0' characters. A buffer shorter than maxLen throws
		/// IndexOutOfRangeException.
		/// </summary>
		public static string GetOrderNb(byte[] buffer, int maxLen)
		{
			byte[] array = new byte[maxLen];
			for (int i = 0; i < array.Length; i++)
			{
				array[i] = buffer[i];
			}
			return System.Text.Encoding.ASCII.GetString(array);
		}

		/// <summary>
		/// Writes the ASCII bytes of text from index 0 with no terminator or padding, so bytes past
		/// the text keep their old values. Null or empty text leaves the buffer untouched.
		/// </summary>
		public static void SetOrderNb(byte[] buffer, string text)
		{
			if (!string.IsNullOrEmpty(text))
			{
				byte[] bytes = System.Text.Encoding.ASCII.GetBytes(text);
				if (bytes != null)
				{
					for (int i = 0; i < bytes.Length; i++)
					{
						buffer[i] = bytes[i];
					}
				}
			}
		}

		/// <summary>
		/// Writes the fixed marker bytes at 610, 611, 612 and 614 with the number at 613.
		/// readNrKeyTorlaren checks exactly this layout, so the two methods must change together.
		/// </summary>
		public static void SetNumberLicense(byte[] buffer, byte number)
		{
			buffer[610] = 33;
			buffer[611] = 64;
			buffer[612] = 0;
			buffer[613] = number;
			buffer[614] = 35;
		}

		/// <summary>
		/// Returns the byte at 613 only when the array is non-null, holds at least 620 bytes and
		/// all four marker bytes match what SetNumberLicense writes. Any other case yields 0, so a
		/// result of 0 cannot tell a missing block from a stored zero.
		/// </summary>
		public static byte readNrKeyTorlaren(byte[] array)
		{
			byte result = 0;
			bool flag = array != null;
			bool flag2 = flag;
			if (flag2)
			{
				bool flag3 = array.Length >= 620;
				bool flag4 = flag3;
				if (flag4)
				{
					bool flag5 = array[610] == 33;
					bool flag6 = flag5;
					if (flag6)
					{
						bool flag7 = array[611] == 64;
						bool flag8 = flag7;
						if (flag8)
						{
							bool flag9 = array[612] == 0;
							bool flag10 = flag9;
							if (flag10)
							{
								bool flag11 = array[614] == 35;
								bool flag12 = flag11;
								if (flag12)
								{
									result = array[613];
								}
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Combines bytes 594 and 595 into one count through Converters.GetNumber; GetDeviceNumber
		/// uses the next pair, 596 and 597.
		/// </summary>
		public static ushort GetClientsNumber(byte[] buffer)
		{
			return Converters.GetNumber(buffer[594], buffer[595]);
		}

		public static ushort GetDeviceNumber(byte[] buffer)
		{
			return Converters.GetNumber(buffer[596], buffer[597]);
		}

		/// <summary>
		/// Each has* method tests one bit as defined by IsBitSet. Byte 620 holds the first eight
		/// flags in declaration order at bits 0 to 7, byte 621 the next eight, and byte 622 the
		/// last two at bits 0 and 1. The byte is read only when GenericStatic.arrayHasIndex reports
		/// that index; otherwise the flag is false.
		/// </summary>
		public static bool hasSatel(byte[] buffer)
		{
			bool flag = GenericStatic.arrayHasIndex<byte>(buffer, 620);
			return flag && buffer[620].IsBitSet(0);
		}

		public static bool hasSiemens(byte[] buffer)
		{
			bool flag = GenericStatic.arrayHasIndex<byte>(buffer, 620);
			return flag && buffer[620].IsBitSet(1);
		}

		public static bool hasGalaxy(byte[] buffer)
		{
			bool flag = GenericStatic.arrayHasIndex<byte>(buffer, 620);
			return flag && buffer[620].IsBitSet(2);
		}

		public static bool hasTexacom(byte[] buffer)
		{
			bool flag = GenericStatic.arrayHasIndex<byte>(buffer, 620);
			return flag && buffer[620].IsBitSet(3);
		}

		public static bool hasAssaAbloy(byte[] buffer)
		{
			bool flag = GenericStatic.arrayHasIndex<byte>(buffer, 620);
			return flag && buffer[620].IsBitSet(4);
		}

		public static bool hasHartman(byte[] buffer)
		{
			bool flag = GenericStatic.arrayHasIndex<byte>(buffer, 620);
			return flag && buffer[620].IsBitSet(5);
		}

		public static bool hasCalteto(byte[] buffer)
		{
			bool flag = GenericStatic.arrayHasIndex<byte>(buffer, 620);
			return flag && buffer[620].IsBitSet(6);
		}

		public static bool hasStentofon(byte[] buffer)
		{
			bool flag = GenericStatic.arrayHasIndex<byte>(buffer, 620);
			return flag && buffer[620].IsBitSet(7);
		}

		public static bool hasValert(byte[] buffer)
		{
			bool flag = GenericStatic.arrayHasIndex<byte>(buffer, 621);
			return flag && buffer[621].IsBitSet(0);
		}

		public static bool hasPolonControling(byte[] buffer)
		{
			bool flag = GenericStatic.arrayHasIndex<byte>(buffer, 621);
			return flag && buffer[621].IsBitSet(1);
		}

		public static bool hasVarya(byte[] buffer)
		{
			bool flag = GenericStatic.arrayHasIndex<byte>(buffer, 621);
			return flag && buffer[621].IsBitSet(2);
		}

		public static bool hasAscom(byte[] buffer)
		{
			bool flag = GenericStatic.arrayHasIndex<byte>(buffer, 621);
			return flag && buffer[621].IsBitSet(3);
		}

		public static bool hasAmbient(byte[] buffer)
		{
			bool flag = GenericStatic.arrayHasIndex<byte>(buffer, 621);
			return flag && buffer[621].IsBitSet(4);
		}

		public static bool hasBellarel(byte[] buffer)
		{
			bool flag = GenericStatic.arrayHasIndex<byte>(buffer, 621);
			return flag && buffer[621].IsBitSet(5);
		}

		public static bool hasListec(byte[] buffer)
		{
			bool flag = GenericStatic.arrayHasIndex<byte>(buffer, 621);
			return flag && buffer[621].IsBitSet(6);
		}

		public static bool hasRoger(byte[] buffer)
		{
			bool flag = GenericStatic.arrayHasIndex<byte>(buffer, 621);
			return flag && buffer[621].IsBitSet(7);
		}

		public static bool hasSaik(byte[] buffer)
		{
			bool flag = GenericStatic.arrayHasIndex<byte>(buffer, 622);
			return flag && buffer[622].IsBitSet(0);
		}

		public static bool hasObvaria(byte[] buffer)
		{
			bool flag = GenericStatic.arrayHasIndex<byte>(buffer, 622);
			return flag && buffer[622].IsBitSet(1);
		}

		/// <summary>
		/// Public, static and writable, so any change affects every caller that reads it.
		/// </summary>
		public static int maxOrderLen = 100;
	}
}
