/*
 * String checks and conversions: digit tests, hex and binary parsing to int, name-to-enum
 * conversion, substring search with optional case, and reading a date from an image property. Only
 * the image reader catches errors; it logs them and returns the default DateTime.
 */
using System.Text;

namespace Utilities.ExtensionMethods
{
    using System;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Text;


    using LogMessage = Utilities.LogsTools;

    public static class StringExtensions
    {
        public static bool IsDigitsOnly(this string str)
        {
            // An empty string returns true, and char.IsDigit also accepts non-ASCII decimal
            // digits.
            return str.All(x => char.IsDigit(x));
        }
        public static int HexToDec(this string x)
        {
            // An optional 0x prefix is accepted. "FF" gives 255, and eight-digit values are read
            // as two's complement, so "FFFFFFFF" gives -1.
            return Convert.ToInt32(x, 16);
        }
        public static int BinToDec(this string x)
        {
            return Convert.ToInt32(x, 2);
        }

        public static T ToEnum<T>(this string value) where T : struct, IConvertible
        {
            return (T)Enum.Parse(typeof(T), value);    
        }
        public static bool  EnumExist<T>(this string value) where T : struct, IConvertible
        {
            T result;
            // Enum.TryParse also accepts numeric text, so "7" returns true even when no member has
            // that value.
            return Enum.TryParse<T>(value, out result);
        }

        public static bool StringContains(this string source, string value, bool matchCase)
        {
            // An empty value is found at index 0, so it always matches.
            return source.IndexOf(value, (matchCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase)) >= 0;
        }

        public static DateTime GetDateFromFile(this string filename)
        {
            try
            {
                // The file is read fully into memory first, so it is closed before decoding, while
                // the stream stays open for as long as the Image needs it.
                using (var myStream = new MemoryStream(File.ReadAllBytes(filename)))
                using (Image b = Image.FromStream(myStream))
                {
                    if (b.PropertyIdList.Contains(0x0132))
                    {
                        var prop = b.GetPropertyItem(0x0132);
                        var value = System.Text.Encoding.UTF8.GetString(prop.Value).Trim();
                        // The last character of the trimmed text is dropped before the
                        // exact-format parse.
                        return DateTime.ParseExact(value.Substring(0, value.Length - 1), "yyyy:MM:dd HH:mm:ss", null);
                    }

                    // A missing property, like any caught failure, gives new DateTime(), which is
                    // DateTime.MinValue.
                    return new DateTime();
                }
            }
            catch (Exception ex)
            {
                LogMessage.AddLogToFile("GetDateFromFile : " + filename + " " + ex.Message);
                return new DateTime();
            }
        }
    }
}
