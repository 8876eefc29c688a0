/*
 * Turns objects into encrypted bytes or Base64 text and back, and offers a reversible arithmetic
 * transform for integers. Encrypt serializes with BinaryFormatter through a Rijndael encrypting
 * CryptoStream, and Decrypt reverses that; the string methods wrap both in Base64. DecryptFromWWW
 * decrypts Base64 text into a string, trying the Aes settings first and the Rijndael settings if
 * that fails. The cipher objects are configured once in the static constructor and shared, with
 * Key and IV supplied each time a transform is created.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;

namespace Seldelor.Utilities.Security
{
    public static class SimpleEncryptor
    {
        private static Rijndael Rijndael { get; }
        private static Aes Aes { get; }

        /// <summary>
        /// Builds a new 32-byte array on every read, matching the 256-bit key size, so no caller
        /// can change the key used by later calls.
        /// </summary>
        private static byte[] Key
        {
            get
            {
                return new byte[] { 1, 2, 3, 4, 5, 6, 1, 2, 3, 4, 1, 2, 3, 4, 5, 6,
                                    1, 2, 3, 4, 1, 2, 3, 4, 5, 6, 1, 2, 3, 4, 1, 2 };
            }
        }

        /// <summary>
        /// 16 bytes, one 128-bit block; the ECB mode set below does not chain blocks with an IV.
        /// </summary>
        private static byte[] IV
        {
            get { 
                return new byte[] { 1, 2, 3, 4, 5, 6, 1, 2, 3, 4, 1, 2, 3, 4, 5, 6 ,}; 
                }
        }

        private static BinaryFormatter BinaryFormatter { get; }

        /// <summary>
        /// Rijndael gets a 256-bit block with zero padding and Aes the 128-bit block with PKCS7
        /// padding, both in ECB mode. Ciphertext made with one set of settings therefore cannot be
        /// read with the other.
        /// </summary>
        static SimpleEncryptor()
        {
            Rijndael = Rijndael.Create();
            Rijndael.Mode = CipherMode.ECB;
            Rijndael.BlockSize = 256;
            Rijndael.Padding = PaddingMode.Zeros;

            BinaryFormatter = new BinaryFormatter();

            Aes = Aes.Create();
            Aes.KeySize = 256;
            Aes.BlockSize = 128;
            Aes.Padding = PaddingMode.PKCS7;
            Aes.Mode = CipherMode.ECB;
        }

        /// <summary>
        /// Null throws InvalidOperationException. Only disposing the CryptoStream writes the final
        /// padded block, which Flush alone does not. The bytes are therefore taken with ToArray
        /// after the using block, which still works on the closed MemoryStream.
        /// </summary>
        public static byte[] Encrypt(object obj)
        {
            if (obj == null)
            {
                throw new InvalidOperationException("Cannot encrypt null");
            }

            var memoryStream = new MemoryStream();
            var transform = Rijndael.CreateEncryptor(Key, IV);

            using (var cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Write))
            {
                BinaryFormatter.Serialize(cryptoStream, obj);
                cryptoStream.Flush();
            }

            return memoryStream.ToArray();
        }

        /// <summary>
        /// Expects bytes made by Encrypt; the result is whatever object graph BinaryFormatter reads
        /// back, so callers cast it.
        /// </summary>
        public static object Decrypt(byte[] obj)
        {
            object ret = null;

            var memoryStream = new MemoryStream(obj);
            var transform = Rijndael.CreateDecryptor(Key, IV);

            using (var stream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Read))
            {
                ret = BinaryFormatter.Deserialize(stream);
            }

            return ret;
        }

        /// <summary>
        /// Tries the Aes decryptor first. If that throws, for example on invalid PKCS7 padding, it
        /// starts over from the Base64 text with the Rijndael decryptor, held in transformAes
        /// despite the name. In both paths StreamReader reads the plaintext as text and returns it
        /// as a string inside object. Invalid Base64 throws again from the catch block.
        /// </summary>
        public static object DecryptFromWWW(string encoded)
        {
            object ret = null;

            var transformAes = Rijndael.CreateDecryptor(Key, IV);
            var encryptobj = Aes.CreateDecryptor(Key, IV);

            try
            {
                using (var memoryStream = new MemoryStream(Convert.FromBase64String(encoded)))
                {
                    using (var stream = new CryptoStream(memoryStream, encryptobj, CryptoStreamMode.Read))
                    {
                        using (var reader = new StreamReader(stream))
                        {
                            ret = reader.ReadToEnd();
                        }
                    }
                }
            }
            catch
            {
                using (var memoryStream = new MemoryStream(Convert.FromBase64String(encoded)))
                {
                    using (var stream = new CryptoStream(memoryStream, transformAes, CryptoStreamMode.Read))
                    {
                        using (var reader = new StreamReader(stream))
                        {
                            ret = reader.ReadToEnd();
                        }
                    }
                }
            }

            return ret;
        }

        public static string EncryptToString(object obj)
        {
            return Convert.ToBase64String(Encrypt(obj));
        }

        /// <summary>
        /// Same as DecryptFromString&lt;string&gt;, so blank input gives string.Empty.
        /// </summary>
        public static string DecryptFromString(string encrypted)
        {
            return DecryptFromString<string>(encrypted);
        }

        /// <summary>
        /// Null, empty or whitespace input skips decryption and returns string.Empty for string,
        /// zero for long, int, short and byte, and default(T) otherwise. Other input is decrypted
        /// and cast to T, which throws InvalidCastException when the stored type differs, such as a
        /// boxed int read back as long.
        /// </summary>
        public static T DecryptFromString<T>(string encrypted)
        {
            if (string.IsNullOrEmpty(encrypted) || string.IsNullOrWhiteSpace(encrypted))
            {
                if (typeof(T) == typeof(string))
                {
                    return (T)(object)string.Empty;
                }
                else if (typeof(T) == typeof(long) || typeof(T) == typeof(int) || typeof(T) == typeof(short) || typeof(T) == typeof(byte))
                {
                    return (T)Convert.ChangeType(0, typeof(T));
                }

                return default(T);
            }

            var ret = (T)Decrypt(Convert.FromBase64String(encrypted));
            return ret;
        }

        /// <summary>
        /// Runs the long formula and keeps the low 32 bits: 2 becomes (2 + 3) * 13 - 7 = 58.
        /// </summary>
        public static int EncryptNumeric(int value)
        {
            return (int)EncryptNumeric((long)value);
        }

        /// <summary>
        /// Undoes the int transform in unsigned arithmetic: 58 + 7 = 65, then 65 * 3303820997 mod
        /// 2^32 = 5, and 5 - 3 = 2.
        /// </summary>
        public static int DecryptNumeric(int encrypted)
        {
            // 3303820997 is the multiplicative inverse of 13 modulo 2^32, so wrapped values decode too.
            return unchecked((int)(((uint)encrypted + 7u) * 3303820997u) - 3);
        }

        /// <summary>
        /// (value + 3) * 13 - 7 in long arithmetic, so 2 gives 58 and -3 gives -7.
        /// </summary>
        public static long EncryptNumeric(long value)
        {
            return ((value + 3) * 13) - 7;
        }

        /// <summary>
        /// Integer division by 13 reverses the multiply: 58 gives (58 + 7) / 13 - 3 = 2.
        /// </summary>
        public static long DecryptNumeric(long encrypted)
        {
            return ((encrypted + 7) / 13) - 3;
        }
    }
}
