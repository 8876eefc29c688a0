/*
 * Converts numeric codes passed as text into display strings from StaticTexts for discount kind,
 * discount reason and payment method. It also maps single character codes to Polish letters and
 * remaps discount kind codes. Each lookup parses its input with Int32.Parse and switches on the
 * number, so the caller must pass a decimal integer string. The methods share no state and can be
 * called independently.
 */
using Quasaren.Common.Static;
using System;

namespace Quasaren.Pos
{
    public static class ThermalTextAndDataConverters
    {
        public static string getDiscountType(string number)
        {
            string Describe = "";
            // Int32.Parse throws on null, non-numeric or out-of-range text, so an empty or
            // malformed code fails here rather than mapping to the empty result.
            int numberValue = Int32.Parse(number);
            switch (numberValue)
            {
                // Code 0 and any code outside 1 to 4 both give an empty string, so the result
                // cannot tell "no discount" from an unknown code.
                case 0:
                    Describe = "";
                    break;
                case 1:
                    Describe = StaticTexts.text_PercentDiscount;
                    break;
                case 2:
                    Describe = StaticTexts.text_PercentOverhead;
                    break;
                case 3:
                    Describe = StaticTexts.text_AmountDiscount;
                    break;
                case 4:
                    Describe = StaticTexts.text_AmountOverhead;
                    break;
                default:
                    Describe = "";
                    break;
            }
            return Describe;
        }

        /// <summary>
        /// Unlike the other lookups, an unrecognised code falls back to the caller's optional text.
        /// For example, "16" with optional "Gift" returns "Gift", while "0" still returns an empty
        /// string.
        /// </summary>
        internal static string getDiscountDescribe(string number, string optional)
        {
            string Describe = "";
            int numberValue = Int32.Parse(number);
            switch (numberValue)
            {
                case 0:
                    Describe = "";
                    break;
                case 1:
                    Describe = StaticTexts.text_Special;
                    break;
                case 2:
                    Describe = StaticTexts.text_Occasional;
                    break;
                case 3:
                    Describe = StaticTexts.text_Opportunity;
                    break;
                case 4:
                    Describe = StaticTexts.text_Christmas;
                    break;
                case 5:
                    Describe = StaticTexts.text_RegularCostumer;
                    break;
                case 6:
                    Describe = StaticTexts.text_Jubilee;
                    break;
                case 7:
                    Describe = StaticTexts.text_Birthday;
                    break;
                case 8:
                    Describe = StaticTexts.text_ForTheEmployee;
                    break;
                case 9:
                    Describe = StaticTexts.text_Promotion;
                    break;
                case 10:
                    Describe = StaticTexts.text_Award;
                    break;
                case 11:
                    Describe = StaticTexts.text_Sale;
                    break;
                case 12:
                    Describe = StaticTexts.text_PriceNow;
                    break;
                case 13:
                    Describe = StaticTexts.text_Seasonal;
                    break;
                case 14:
                    Describe = StaticTexts.text_Nights;
                    break;
                case 15:
                    Describe = StaticTexts.text_Service;
                    break;
                default:
                    Describe = optional;
                    break;
            }

            return Describe;
        }

        /// <summary>
        /// Codes 0 to 8 map to payment names. Anything else, such as "9", returns the literal
        /// "error" instead of an empty string.
        /// </summary>
        public static string getPaymentType(string number)
        {
            string Describe = "";
            int numberValue = Int32.Parse(number);
            switch (numberValue)
            {
                case 0:
                    Describe = StaticTexts.text_Cash;
                    break;
                case 1:
                    Describe = StaticTexts.text_Card;
                    break;
                case 2:
                    Describe = StaticTexts.text_Check;
                    break;
                case 3:
                    Describe = StaticTexts.text_Bon;
                    break;
                case 4:
                    Describe = StaticTexts.text_Other;
                    break;
                case 5:
                    Describe = StaticTexts.text_Credit;
                    break;
                case 6:
                    Describe = StaticTexts.text_CustomerAccount;
                    break;
                case 7:
                    Describe = StaticTexts.text_Voucher;
                    break;
                case 8:
                    Describe = StaticTexts.text_Currency;
                    break;
                default:
                    Describe = "error";
                    break;
            }

            return Describe;
        }

        /// <summary>
        /// Turns a character code into a char. When the code's character equals one of the listed
        /// values, the matching Polish letter is returned; otherwise the character itself comes
        /// back. The checks run top to bottom and stop at the first match. Convert.ToChar throws
        /// OverflowException for codes below 0 or above 65535.
        /// </summary>
        internal static char MazoviaEncoder(int c)
        {
            if (Convert.ToChar(c) == 0377) return 'Ą';
            else if (Convert.ToChar(c) == 8226) return 'Ć';
            else if (Convert.ToChar(c) == 144) return 'Ę';
            else if (Convert.ToChar(c) == 347) return 'Ł';
            else if (Convert.ToChar(c) == 260) return 'Ń';
            else if (Convert.ToChar(c) == 321) return 'Ó';
            else if (Convert.ToChar(c) == 152) return 'Ś';
            else if (Convert.ToChar(c) == 160) return 'Ź';
            else if (Convert.ToChar(c) == 711) return 'Ż';
            else if (Convert.ToChar(c) == 8224) return 'ą';
            else if (Convert.ToChar(c) == 356) return 'ć';
            else if (Convert.ToChar(c) == 8216) return 'ę';
            else if (Convert.ToChar(c) == 8217) return 'ł';
            else if (Convert.ToChar(c) == 164) return 'ń';
            else if (Convert.ToChar(c) == 728) return 'ó';
            else if (Convert.ToChar(c) == 382) return 'ś';
            else if (Convert.ToChar(c) == 166) return 'ź';
            else if (Convert.ToChar(c) == 167) return 'ż';
            else return Convert.ToChar(c);
        }

        /// <summary>
        /// Remaps discount kind codes 1 to 3, 2 to 1, 3 to 4 and 4 to 2. This is a one-to-one swap,
        /// so no two inputs give the same output. Matching is exact string equality, so "01", " 1"
        /// or any other value, including null, is returned unchanged.
        /// </summary>
        public static string DiscountSaleCorrection(string disc)
        {
            if (disc == "1") return "3";
            else if (disc == "2") return "1";
            else if (disc == "3") return "4";
            else if (disc == "4") return "2";
            else return disc;
        }
    }
}
