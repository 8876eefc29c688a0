/*
 * Packs four characters into a 32-bit code, with the first character in the lowest byte.
 */
namespace Quasaren.Video
{
	public static class FOURCC
	{
		// Summary:
		//     Macro to construct fourcc values using ASCII.
		public static uint MAKEFOURCC(byte ch0, byte ch1, byte ch2, byte ch3) { return ((uint)(ch0) | ((uint)(ch1) << 8) | ((uint)(ch2) << 16) | ((uint)(ch3) << 24)); }
		/// <summary>
		/// Each char is cast to byte first, so only its low 8 bits are kept.
		/// </summary>
		public static uint MAKEFOURCC(char ch0, char ch1, char ch2, char ch3) { return ((uint)(byte)(ch0) | ((uint)(byte)(ch1) << 8) | ((uint)(byte)(ch2) << 16) | ((uint)(byte)(ch3) << 24)); }
	}
}
