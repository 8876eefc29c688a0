/*
 * Encrypts a string with AES under a key derived from a password and returns the result as Base64.
 * Each ASCII byte of the password is shifted by its position, and the bytes are copied into a
 * zero-padded 16- or 24-byte key. The first 16 bytes of that key also serve as the IV. Encrypt
 * wraps DoEncrypt, which sizes the key with getKeyArraySize before shifting the bytes with
 * incrementBytes.
 */
using System;
using System.Text;

namespace IntegrationsCommunication.REST.KantechCommunication
{
    public class KantechRestEncrypt
    {
        private static readonly int MIN_KEY_SIZE = 16;
        private static readonly int MAX_KEY_SIZE = 24;
        public String Encrypt(String input, String key)
        {
            byte[] result = DoEncrypt(input, key);

            return Convert.ToBase64String(result, 0, result.Length);
        }

        /// <summary>
        /// For password abc, bytes 97, 98, 99 become 98, 100, 102, and the key is those three bytes
        /// followed by 13 zero bytes. Passwords longer than 24 bytes are cut to their first 24.
        /// </summary>
        private byte[] DoEncrypt(String toEncrypt, String password)
        {
            int keyArraySize = getKeyArraySize(password);

            // increment password 
            var paswBytes = incrementBytes(Encoding.ASCII.GetBytes(password));
            var toEncBytes = Encoding.ASCII.GetBytes(toEncrypt);

            byte[] encrypted;

            byte[] key = new byte[keyArraySize];

            int srcLeng = paswBytes.Length < keyArraySize ? paswBytes.Length : keyArraySize;

            Array.Copy(paswBytes, key, srcLeng);

            byte[] IV = new byte[16];

            Array.Copy(key, IV, 16);

            using (var cryptor = new System.Security.Cryptography.AesManaged())
            {
                // 128 bits is the smallest legal AES block size. Assigning Key next resets the key
                // size to match the 16 or 24 bytes, and mode and padding stay at the AesManaged
                // defaults, CBC with PKCS7.
                cryptor.BlockSize = cryptor.LegalBlockSizes[0].MinSize;
                cryptor.KeySize = cryptor.LegalKeySizes[0].MinSize;
                cryptor.Key = key;
                cryptor.IV = IV;
                using (var encryptor = cryptor.CreateEncryptor())
                using (var memory = new System.IO.MemoryStream())
                using (var crypto = new System.Security.Cryptography.CryptoStream(memory, encryptor, System.Security.Cryptography.CryptoStreamMode.Write))
                {
                    crypto.Write(toEncBytes, 0, toEncBytes.Length);
                    crypto.Flush();
                    // Closing the CryptoStream writes the final padded block, and ToArray still
                    // works on the closed MemoryStream, so the bytes are read only after Close.
                    crypto.Close();

                    encrypted = memory.ToArray();
                }
            }

            return encrypted;
        }

        private int getKeyArraySize(String password)
        {
            // A password of up to 16 characters gets a 16-byte key and anything longer a 24-byte
            // key; a null password throws here.
            if (password.Length <= MIN_KEY_SIZE)
            {
                return MIN_KEY_SIZE;
            }
            else
            {
                return MAX_KEY_SIZE;
            }
        }

        private byte[] incrementBytes(byte[] source)
        {
            byte[] result = new byte[source.Length];

            for (int i = 0; i < source.Length; i++)
            {
                byte b = source[i];
                // Adds the 1-based position and wraps modulo 256 through the byte cast, e.g. 255
                // at index 0 becomes 0.
                b = (byte)(b + i + 1);
                result[i] = b;
            }
            return result;
        }
    }
}
