/*
 * String extensions that turn a decimal card number into grouped lowercase hex. KantechRestServer
 * chains them as ConvertDec17toHex64, then PadLeftZeros(16), then DivideHex(4) to fill a card's
 * converted number.
 */
using Calsavex.NIS.Common.Essential.Integrations.KantechRest.RESTItems.Cards;
using System;
using System.Linq;
using System.Text;
using Image = System.Drawing.Image;

namespace Calsavex.NIS.Common.Helpers
{
    public static class KantechRestHelper
    {
        /// <summary>
        /// Input must not be null, because its length is read first. More than 17 characters gives
        /// an empty string; empty or non-numeric text comes back unchanged. A parsed value x is
        /// divided into ulong.MaxValue, so it must not be 0. A quotient below 10 returns the input
        /// unchanged; otherwise x is written as uppercase hex, so "255" gives "FF".
        /// </summary>
        public static string ConvertDec17toHex64(this string dec17)
        {
            //dec 17 - max value 99999999999999999
            if (dec17.Length > 17)
                return "";
            else
            {
                if (string.IsNullOrEmpty(dec17))
                    return dec17;
                ulong x = 0;
                if (!ulong.TryParse(dec17, out x))
                    return dec17;
                else
                {
                    ulong me = ulong.MaxValue;
                    ulong division= me / x;
                    if(division < 10)
                    {
                        return dec17;
                    }
                    else
                    {
                        return x.ToString("X");
                    }
                }
            }
        }

        /// <summary>
        /// Left-pads with '0' up to numZeros characters and leaves longer strings as they are, so
        /// "FF" with 16 gives fourteen zeros followed by FF.
        /// </summary>
        public static string PadLeftZeros(this string str, int numZeros)
        {
            if (str.Length >= numZeros)
            {
                return str;
            }
            return str.PadLeft(numZeros, '0');
        }

        /// <summary>
        /// Repeats each character amt times in place, so "ab" with 2 gives "aabb" and amt 0 gives
        /// an empty string.
        /// </summary>
        static string rptX(string x, int amt)
        { 
            var r = new StringBuilder();
            foreach(char c in x)
            {
                for(int i= 0; i<amt; i++)
                {
                    r.Append(c);
                }
            }
            return r.ToString();
        }

        /// <summary>
        /// Lowercases, pads to at least six characters, repeats every character num times with
        /// rptX, then appends ':' after each occurrence of the padded string inside that result.
        /// With num 1 the repeated string is the padded string itself, so "ABCDEF" gives "abcdef:"
        /// and "ff" gives "0000ff:".
        /// </summary>
        public static string DivideHex(this string hex, int num)
        {
            //normalize case
            hex = hex.ToLower();
            if(hex.Length < 6)
            {
                hex= hex.PadLeftZeros(6);
            }
            //add separators
            return rptX(hex, num).Replace(hex, hex + ":");
        }
    }
}
