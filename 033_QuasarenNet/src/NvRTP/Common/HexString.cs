using System;

namespace Quasaren.Net.NvRTP.Common
{
	/// <summary>
	/// Conversions between hex text and byte arrays.
	/// </summary>
	public static class HexString
	{
		#region HexString Methods
		/// <summary>
		/// Takes hexalpha numeric string and converts each two-digit number
		/// it to a byte integer.
		/// </summary>
		/// <param name="strInput">String value to parse into bytes</param>
		/// <returns>byte array</returns>
		public static byte[] HexStringToBytes(string strInput)
		{
			// Null input returns null. Each byte takes two characters, so an odd trailing
			// character is ignored. A non-hex pair throws from Convert.ToInt32.
			if (strInput == null)
				return null;
			else
			{
				// stores the index of the first character of the set
				// to convert to ascii character.
				int firstIndex = 0;

				// stores the index of the array (each item is 1 byte)
				int newIndex = 0;

				// stores the value of the hex number as a decimal number
				Int64 hexnum;

				// the array to be returned
				byte[] retVal = new byte[strInput.Length / 2];

				// convert it to a stream of bytes
				while (strInput.Length > firstIndex + 1)
				{
					// Convert number from base-16 (HEX) to base-10
					hexnum = Convert.ToInt32(strInput.Substring(firstIndex, 2), 16);

					// convert the bse-10 number to a byte
					retVal[newIndex] = Convert.ToByte(hexnum);

					// advance to the next index
					firstIndex += 2;
					newIndex++;
				}

				// Example: "0A1F" gives { 0x0A, 0x1F }.
				return retVal;
			}
		}

		/// <summary>
		/// Takes a byte's value and puts it alpha-numerically
		/// "cast" into the correct place in a hexidecimal string.
		/// </summary>
		/// <param name="bytes_Input">byte array to convert to hexstring</param>
		/// <returns>string object</returns>
		public static string BytesToHexString(byte[] bytes_Input)
		{
			// Null input returns null, and an empty array gives an empty string.
			if (bytes_Input == null)
				return null;
			else
			{
				string strRetVal = "";

				// cycle through each of the bytes that have been passed
				// to this function
				for (int i = 0; i <= bytes_Input.GetUpperBound(0); i++)
				{
					int hexnum = int.Parse(bytes_Input[i].ToString());
					// Writes uppercase digits, padded to two per byte. Example: { 0x0A, 0xFF }
					// gives "0AFF".
					strRetVal += hexnum.ToString("X").PadLeft(2, '0');
				}
				return strRetVal;
			}
		}
		#endregion  //HexString Methods
	}
}
