using System.Text;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Builds the PDU of a text message for a GSM modem in PDU mode (3GPP TS 23.040 SMS-SUBMIT,
    /// default 7-bit alphabet of TS 23.038, relative validity of 4 days).
    /// </summary>
    public static class SMS_PDU
    {
        /// <summary>
        /// The default alphabet; a character found at index i is sent as septet i, and a character
        /// not found is sent as '?'.
        /// </summary>
        private const string Alphabet =
            "@£$¥èéùìòÇ\nØø\rÅåΔ_ΦΓΛΩΠΨΣΘΞ\u001bÆæßÉ !\"#¤%&'()*+,-./0123456789:;<=>?" +
            "¡ABCDEFGHIJKLMNOPQRSTUVWXYZÄÖÑÜ§¿abcdefghijklmnopqrstuvwxyzäöñüà";

        /// <summary>
        /// Returns the PDU in hexadecimal; length is the number of octets after the service
        /// centre part, as AT+CMGS wants it. An empty service centre number lets the modem use
        /// its own. Messages longer than 160 characters are cut to 160.
        /// </summary>
        public static string GetPdu(string phone, string message, string serviceCentre, out int length)
        {
            var pdu = new StringBuilder();
            pdu.Append(string.IsNullOrEmpty(serviceCentre) ? "00" : ServiceCentre(serviceCentre));
            int tpduStart = pdu.Length;

            string digits = phone.TrimStart('+');
            pdu.Append("11");   // SMS-SUBMIT, relative validity period present
            pdu.Append("00");   // message reference chosen by the modem
            pdu.Append(digits.Length.ToString("X2"));
            pdu.Append(phone.StartsWith("+") ? "91" : "81");
            pdu.Append(SemiOctets(digits));
            pdu.Append("00");   // protocol identifier
            pdu.Append("00");   // default alphabet
            pdu.Append("AA");   // valid for 4 days

            string text = message.Length > 160 ? message.Substring(0, 160) : message;
            pdu.Append(text.Length.ToString("X2"));
            pdu.Append(PackSeptets(text));

            length = (pdu.Length - tpduStart) / 2;
            return pdu.ToString();
        }

        private static string ServiceCentre(string number)
        {
            string digits = number.TrimStart('+');
            string octets = (number.StartsWith("+") ? "91" : "81") + SemiOctets(digits);
            return (octets.Length / 2).ToString("X2") + octets;
        }

        /// <summary>
        /// Digits in swapped pairs, an odd count padded with F: "48123" gives "8421F3".
        /// </summary>
        private static string SemiOctets(string digits)
        {
            string padded = digits.Length % 2 == 1 ? digits + "F" : digits;
            var result = new StringBuilder();
            for (int i = 0; i < padded.Length; i += 2)
            {
                result.Append(padded[i + 1]).Append(padded[i]);
            }
            return result.ToString();
        }

        /// <summary>
        /// Packs 7-bit characters into octets, lowest bits first.
        /// </summary>
        private static string PackSeptets(string text)
        {
            var result = new StringBuilder();
            int buffer = 0;
            int bits = 0;
            foreach (char c in text)
            {
                int septet = Alphabet.IndexOf(c);
                buffer |= (septet < 0 ? Alphabet.IndexOf('?') : septet) << bits;
                bits += 7;
                while (bits >= 8)
                {
                    result.Append((buffer & 0xFF).ToString("X2"));
                    buffer >>= 8;
                    bits -= 8;
                }
            }
            if (bits > 0)
            {
                result.Append((buffer & 0xFF).ToString("X2"));
            }
            return result.ToString();
        }
    }
}
