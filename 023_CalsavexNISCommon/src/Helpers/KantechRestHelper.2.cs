/*
 * Converts card numbers between colon-separated hex and decimal text, and splits or pads hex
 * strings.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Calsavex.NIS.Common.Entities;
using System.Numerics;
namespace Calsavex.NIS.Common.Helpers
{
	public static class KantechRestHelper
	{
		public static string ConvertHex64ToDec17(string convertedCardNumber)
		{
			string result = "";
			if (string.IsNullOrEmpty(convertedCardNumber))
			{
				return "";
			}
			string text = convertedCardNumber.Replace(":", "");
			BigInteger result2 = 0;
			// The leading "0" keeps the hex parse positive: "FF" becomes "0FF", giving 255 instead
			// of -1. Invalid hex yields an empty string.
			if (!BigInteger.TryParse(new StringBuilder("0" + text).ToString(), System.Globalization.NumberStyles.HexNumber, null, out result2))
			{
				return result;
			}
			result = result2.ToString();
			return result;
		}

		public static string DivideHex(this string txt, int BlockLength)
		{
			string text = "";
			// Splits into BlockLength pieces joined by colons; a shorter tail is added as is, so
			// "ABCDE" with 2 gives "AB:CD:E".
			for (int i = 0; i < txt.Length; i += BlockLength)
			{
				if (txt.Length - i >= BlockLength)
				{
					string value = txt.Substring(i, BlockLength);
					if (i + BlockLength < txt.Length)
					{
						text = text + value + ":";
					}
					else
					{
						text += value;
					}
				}
				else
				{
					string value2 = txt.Substring(i);
					text += value2;
				}
			}
			return text;
		}

		public static string PadLeftZeros(this string txt, int num)
		{
			return txt.PadLeft(num, '0');
		}

		public static string ConvertDec17toHex64(this string msg)
		{
			string result = "";
			BigInteger result2;
			if (BigInteger.TryParse(msg, out result2))
			{
				string text = result2.ToString("X");
				// The "X" format may prefix 0 to keep the sign bit clear, as 255 gives "0FF",
				// trimmed to "FF"; zero keeps "0".
				if (result2.Sign == 1 && text[0] == '0')
				{
					text = text.Remove(0, 1);
				}
				result = text;
			}
			return result;
		}
	}
}
