using System;

namespace Quasaren.Net.NvRTP.Sdp
{
    /// <summary>
    /// This class has several helper function methods for parsing.
    /// </summary>
    public class ParserHelper
    {
        /// <summary>
        /// Gets the carriage return string.
        /// </summary>
        public static string CarriageReturn
        {
            get { return "\r"; }
        }

        /// <summary>
        /// Gets the line feed string.
        /// </summary>
        public static string LineFeed
        {
            get { return "\n"; }
        }

        /// <summary>
        /// Gets the carriage return line feed string.
        /// </summary>
        public static string CarriageReturnLineFeed
        {
            // Every field's ToString ends its line with this pair.
            get { return (CarriageReturn + LineFeed); }
        }

        /// <summary>
        /// Gets the carriage return character.
        /// </summary>
        public static char CarriageReturnChar
        {
            get { return '\r'; }
        }

        /// <summary>
        /// Find the key token in the string.
        /// </summary>
        /// <param name="stringToSearch">The string to search in.</param>
        /// <param name="key">The key token to find.</param>
        /// <returns>The value string if the key is found, empty string if the key is not found, null the search string is null.</returns>
        public static string FindKeyValue(string stringToSearch, string key)
        {
            // Searches from the start of the string and discards the advanced offset.
            int offset = 0;
            return FindKeyValue(stringToSearch, ref offset, key);
        }

        /// <summary>
        /// Find the key token in the string.
        /// </summary>
        /// <param name="stringToSearch">The string to search in.</param>
        /// <param name="offset">The starting offset of the find.</param>
        /// <param name="key">The key token to find.</param>
        /// <returns>The value string if the key is found, empty string if the key is not found, null the search string is null.</returns>
        public static string FindKeyValue(string stringToSearch, ref int offset, string key)
        {
            // Looks for the key followed directly by '=' and returns the text up to the next ';'
            // or the end. For "a=1;b=2" and key "b", the key is found at 4 and '=' at 5. The
            // result is "2", and offset is left at 7. A null or empty string, a missing key, or a
            // key not followed by '=' all give an empty string. The key is a plain substring
            // match, so the first occurrence wins, even inside a longer name.
            int keyOffset;

            if (null == stringToSearch)
            {
                return "";
            }

            if (stringToSearch.Length == 0)
            {
                return "";
            }

            keyOffset = stringToSearch.IndexOf(key, offset);
            if (-1 == keyOffset)
            {
                return "";
            }

            if ((keyOffset + 1) == stringToSearch.Length)
            {
                return "";
            }

            offset = (keyOffset + key.Length);
            if (offset >= stringToSearch.Length)
            {
                return "";
            }

            // On this path the caller's offset has already moved past the key.
            if ('=' != stringToSearch[offset])
            {
                return "";
            }

            offset = offset + 1;

            return (NextStringByToken(stringToSearch, ref offset, ";"));

        }

        /// <summary>
        /// Checks if the character is a carriage return character.
        /// </summary>
        /// <param name="token">The character to be checked.</param>
        /// <returns>True if the character is a carriage return character.</returns>
        public static bool IsCarriageReturnLineFeed(char token)
        {
            return (token == LineFeed[0]);
        }

        /// <summary>
        /// Gets the string up to the token, start looking at the specified offset.
        /// Update the offset after the token.
        /// </summary>
        /// <param name="stringToSearch">The string to search in.</param>
        /// <param name="offset">The offset to start the search from.</param>
        /// <param name="token">The char token that seperate the return string.</param>
        /// <returns>The found string, empty string if the search fail, null the search string is null.</returns>
        public static string NextStringByToken(string stringToSearch, ref int offset, string token)
        {
            // The offset moves one past the token's start, so the token must be a single
            // character. For "IN IP4 x" from offset 0 with " ", the result is "IN" and offset
            // becomes 3. When the token is missing, the rest of the string is returned and offset
            // is set to its length, which callers use to stop looping. Two tokens in a row give an
            // empty string.
            string stringFound = null;

            if (null == stringToSearch)
            {
                return null;
            }

            if (stringToSearch.Length == 0)
            {
                return "";
            }

            if (offset >= stringToSearch.Length)
            {
                return "";
            }

            int tokenOffset = stringToSearch.IndexOf(token, offset);
            if (-1 == tokenOffset)
            {
                stringFound = stringToSearch.Substring(offset, stringToSearch.Length - offset);
                offset = stringToSearch.Length;
                return stringFound;
            }

            stringFound = stringToSearch.Substring(offset, tokenOffset - offset);
            offset = (tokenOffset + 1);

            return stringFound;
        }

        /// <summary>
        /// Strip string from termination characters, meaning carriage return or line feed and anything after that.
        /// </summary>
        /// <param name="stringToStrip">The string to strip.</param>
        /// <returns>The stripped string or the original string if there is no termination characters.</returns>
        public static string StripStringFromTerminationCharacters(string stringToStrip)
        {
            // Cuts at whichever of CR or LF comes first. For "abc\r\n" both are found, the smaller
            // offset 3 wins, and "abc" is returned. If only one is present, Max picks it because
            // the other is -1.
            int carriageReturnOffset = stringToStrip.IndexOf(CarriageReturn);
            int lineFeedOffset = stringToStrip.IndexOf(LineFeed);
            int offset = (-1 == carriageReturnOffset || -1 == lineFeedOffset)
                ? Math.Max(carriageReturnOffset, lineFeedOffset)
                : Math.Min(carriageReturnOffset, lineFeedOffset);
            if (-1 == offset)
            {
                return stringToStrip;
            }

            return (stringToStrip.Substring(0, offset));
        }

        /// <summary>
        /// Base64 of the text's ISO-8859-1 bytes.
        /// </summary>
        public static string EncodeTo64(string toEncode)
        {
            return Convert.ToBase64String(System.Text.Encoding.GetEncoding(28591).GetBytes(toEncode ?? ""));
        }

        /// <summary>
        /// The text of base64 data; empty when it is not valid base64.
        /// </summary>
        public static string DecodeFrom64(string encodedData)
        {
            try
            {
                return System.Text.Encoding.GetEncoding(28591).GetString(Convert.FromBase64String(encodedData));
            }
            catch (FormatException)
            {
                return "";
            }
        }
    }
}
