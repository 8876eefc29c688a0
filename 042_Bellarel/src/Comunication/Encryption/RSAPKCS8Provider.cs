using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Bellarel.Comunication.Encryption
{
    /// <summary>
    /// Reads an unencrypted PKCS#8 RSA private key (PEM "BEGIN PRIVATE KEY", or the same bytes as
    /// DER) into a provider that can be set as a certificate's private key.
    /// </summary>
    public static class RSAPKCS8Provider
    {
        private static readonly byte[] RsaEncryptionOid = { 0x2a, 0x86, 0x48, 0x86, 0xf7, 0x0d, 0x01, 0x01, 0x01 };

        public static RSACryptoServiceProvider GetProviderFromPrivateKey(string keyFile)
        {
            byte[] der = ReadKeyFile(keyFile);

            // PrivateKeyInfo ::= SEQUENCE { version, AlgorithmIdentifier, OCTET STRING RSAPrivateKey }
            var info = new DerReader(der);
            info.Enter(0x30);
            info.Read(0x02);
            var algorithm = new DerReader(info.Read(0x30));
            if (!algorithm.Read(0x06).SequenceEqual(RsaEncryptionOid))
                throw new CryptographicException("The key is not an RSA key");

            // RSAPrivateKey ::= SEQUENCE { version, n, e, d, p, q, dp, dq, qinv }
            var key = new DerReader(info.Read(0x04));
            key.Enter(0x30);
            key.Read(0x02);
            byte[] modulus = Unsigned(key.Read(0x02));
            byte[] exponent = Unsigned(key.Read(0x02));
            int half = (modulus.Length + 1) / 2;
            var parameters = new RSAParameters
            {
                Modulus = modulus,
                Exponent = exponent,
                D = Unsigned(key.Read(0x02), modulus.Length),
                P = Unsigned(key.Read(0x02), half),
                Q = Unsigned(key.Read(0x02), half),
                DP = Unsigned(key.Read(0x02), half),
                DQ = Unsigned(key.Read(0x02), half),
                InverseQ = Unsigned(key.Read(0x02), half)
            };

            var provider = new RSACryptoServiceProvider();
            provider.ImportParameters(parameters);
            return provider;
        }

        private static byte[] ReadKeyFile(string keyFile)
        {
            byte[] bytes = File.ReadAllBytes(keyFile);
            string text = Encoding.ASCII.GetString(bytes);
            const string begin = "-----BEGIN PRIVATE KEY-----", end = "-----END PRIVATE KEY-----";
            int start = text.IndexOf(begin, StringComparison.Ordinal);
            if (start < 0)
            {
                if (text.Contains("-----BEGIN"))
                    throw new CryptographicException("Only an unencrypted PKCS#8 private key can be read");
                return bytes;
            }
            start += begin.Length;
            int stop = text.IndexOf(end, start, StringComparison.Ordinal);
            return Convert.FromBase64String(text.Substring(start, (stop < 0 ? text.Length : stop) - start));
        }

        /// <summary>
        /// Drops the sign byte of a DER integer and left-pads it with zeros to length.
        /// </summary>
        private static byte[] Unsigned(byte[] value, int length = 0)
        {
            int skip = 0;
            while (skip < value.Length - 1 && value[skip] == 0)
                skip++;
            byte[] result = new byte[Math.Max(length, value.Length - skip)];
            Array.Copy(value, skip, result, result.Length - (value.Length - skip), value.Length - skip);
            return result;
        }

        private class DerReader
        {
            private readonly byte[] data;
            private int position;

            internal DerReader(byte[] data)
            {
                this.data = data;
            }

            /// <summary>
            /// Steps into a constructed value, so the next reads are its contents.
            /// </summary>
            internal void Enter(byte tag)
            {
                Header(tag);
            }

            internal byte[] Read(byte tag)
            {
                int length = Header(tag);
                byte[] value = new byte[length];
                Array.Copy(data, position, value, 0, length);
                position += length;
                return value;
            }

            private int Header(byte tag)
            {
                if (position >= data.Length || data[position] != tag)
                    throw new CryptographicException("The key file is not a PKCS#8 private key");
                position++;
                int length = data[position++];
                if (length > 0x80)
                {
                    int count = length & 0x7f;
                    length = 0;
                    for (int i = 0; i < count; i++)
                        length = (length << 8) | data[position++];
                }
                if (length < 0 || position + length > data.Length)
                    throw new CryptographicException("The key file is not a PKCS#8 private key");
                return length;
            }
        }
    }
}
