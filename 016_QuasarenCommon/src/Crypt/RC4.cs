using System;
using System.Text;

namespace Quasaren.Common.Crypt
{
    /// <summary>
    /// RC4 stream cipher for the secrets kept in the configuration files (device passwords). The
    /// text is UTF-8; the cipher text is written as Base64. The same call encrypts and decrypts.
    /// </summary>
    public static class RC4
    {
        private static readonly byte[] key = Encoding.ASCII.GetBytes("Quasaren.Common.Crypt.RC4");

        public static string EncryptToBase64(string text)
        {
            if (text == null)
                return null;
            return Convert.ToBase64String(Apply(Encoding.UTF8.GetBytes(text)));
        }

        /// <summary>
        /// A text that is not Base64 is no cipher text and comes back as it is.
        /// </summary>
        public static string DecryptFromBase64(string base64)
        {
            if (base64 == null)
                return null;
            byte[] data;
            try
            {
                data = Convert.FromBase64String(base64);
            }
            catch (FormatException)
            {
                return base64;
            }
            return Encoding.UTF8.GetString(Apply(data));
        }

        public static byte[] Apply(byte[] data)
        {
            byte[] s = new byte[256];
            for (int i = 0; i < 256; i++)
                s[i] = (byte)i;
            for (int i = 0, j = 0; i < 256; i++)
            {
                j = (j + s[i] + key[i % key.Length]) & 0xFF;
                Swap(s, i, j);
            }

            byte[] result = new byte[data.Length];
            for (int n = 0, i = 0, j = 0; n < data.Length; n++)
            {
                i = (i + 1) & 0xFF;
                j = (j + s[i]) & 0xFF;
                Swap(s, i, j);
                result[n] = (byte)(data[n] ^ s[(s[i] + s[j]) & 0xFF]);
            }
            return result;
        }

        private static void Swap(byte[] s, int i, int j)
        {
            byte t = s[i];
            s[i] = s[j];
            s[j] = t;
        }
    }
}
