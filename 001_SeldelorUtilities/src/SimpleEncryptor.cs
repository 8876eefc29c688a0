/*
 * Serializes objects with BinaryFormatter through a Rijndael CryptoStream and Base64-encodes the
 * bytes for string transport, and the reverse path deserializes through a binder that refuses
 * every type lookup. All cipher transforms come from one shared Rijndael instance configured in
 * the static constructor, which the runtime runs before any member is used. A separate pair of
 * methods maps integers through an affine formula instead of the cipher.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;

namespace Seldelor.Utilities
{
    public static class SimpleEncryptor
    {
        public static byte[] Encrypt(object obj)
        {
            // Null is rejected before any stream or transform is created.
            if (obj == null)
            {
                throw new InvalidOperationException("Cannot encrypt null");
            }
            using (MemoryStream ms = new MemoryStream())
            {
                ICryptoTransform transform = Rijndael.CreateEncryptor(Key, IV);
                using (CryptoStream cryptoStream = new CryptoStream(ms, transform, CryptoStreamMode.Write))
                {
                    BinaryFormatter.Serialize(cryptoStream, obj);
                    cryptoStream.Flush();
                }
                // ToArray runs after the CryptoStream is disposed, which writes the final padded
                // block, so the returned bytes include it.
                return ms.ToArray();
            }
        }

        public static object Decrypt(byte[] obj)
        {
            object deserialized = null;
            using (MemoryStream ms = new MemoryStream(obj))
            {
                ICryptoTransform transform = Rijndael.CreateDecryptor(Key, IV);
                using (CryptoStream cryptoStream = new CryptoStream(ms, transform, CryptoStreamMode.Read))
                {
                    deserialized = BinaryFormatter.Deserialize(cryptoStream);
                }
            }
            return deserialized;
        }

        /// <summary>
        /// Unlike Decrypt, this reads the decrypted bytes as text with a StreamReader instead of
        /// deserializing them, so the result is always a string typed as object.
        /// </summary>
        public static object DecryptFromWWW(string encoded)
        {
            ICryptoTransform transform = Rijndael.CreateDecryptor(Key, IV);
            using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(encoded)))
            {
                using (CryptoStream cryptoStream = new CryptoStream(ms, transform, CryptoStreamMode.Read))
                {
                    using (StreamReader reader = new StreamReader(cryptoStream))
                    {
                        return reader.ReadToEnd();
                    }
                }
            }
        }

        public static string EncryptToString(object obj)
        {
            return Convert.ToBase64String(Encrypt(obj));
        }

        public static string DecryptFromString(string encrypted)
        {
            // The cast in the generic overload throws InvalidCastException if the payload is not a
            // string.
            return DecryptFromString<string>(encrypted);
        }

        public static T DecryptFromString<T>(string encrypted)
        {
            return (T)Decrypt(Convert.FromBase64String(encrypted));
        }

        public static int EncryptNumeric(int value)
        {
            // The long result is truncated to 32 bits, so large inputs wrap, and
            // DecryptNumeric(int) undoes that modulo 2^32.
            return (int)EncryptNumeric((long)value);
        }

        public static int DecryptNumeric(int encrypted)
        {
            // 3303820997 is the multiplicative inverse of 13 modulo 2^32, so wrapped values decode too.
            return unchecked((int)(((uint)encrypted + 7u) * 3303820997u) - 3);
        }

        public static long EncryptNumeric(long value)
        {
            // Example: 5 becomes (5+3)*13-7 = 97.
            return (value + 3) * 13 - 7;
        }

        public static long DecryptNumeric(long encrypted)
        {
            // Adding 7 restores an exact multiple of 13, so the division has no remainder: 97
            // gives 104/13-3 = 5.
            return (encrypted + 7) / 13 - 3;
        }

        private static Rijndael Rijndael { get; }

        // Placeholder: supply the real 256-bit key.
        private static byte[] Key => new byte[32];

        /// <summary>
        /// A new array is built on each access.
        /// </summary>
        private static byte[] IV => new byte[] { 1, 2, 3, 4, 5, 6, 1, 2, 3, 4, 1, 2, 3, 4, 5, 6 };

        private static BinaryFormatter BinaryFormatter { get; }

        static SimpleEncryptor()
        {
            // Mode, block size and padding are set once here and apply to every transform created
            // from this instance later.
            Rijndael = Rijndael.Create();
            Rijndael.Mode = CipherMode.ECB;
            Rijndael.BlockSize = 256;
            Rijndael.Padding = PaddingMode.Zeros;
            BinaryFormatter = new BinaryFormatter { Binder = new StringOnlyBinder() };
        }

        /// <summary>
        /// only strings are encrypted here, and a string is read without a type lookup, so every named type is refused
        /// </summary>
        private sealed class StringOnlyBinder : SerializationBinder
        {
            /// <summary>
            /// Throws for any name, so only payloads that need no type binding deserialize.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                throw new SerializationException("Type not allowed: " + typeName);
            }
        }
    }
}
