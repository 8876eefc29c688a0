// Part of the network-manager stand-in (not the maker's product): the certificates it uses for TLS.
// It makes, at start, a self-signed manager certificate and a client certificate issued by it, with
// RSA keys from the framework; the DER, PKCS#8 and PKCS#12 (3DES, SHA-1 MAC) encodings are written
// here because Mono's CertificateRequest and X509Certificate2.PrivateKey setter are not supported.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace BellarelManager
{
    internal class ManagerCertificates
    {
        private const string Password = "";

        internal X509Certificate2 ManagerCertificate { get; }
        internal byte[] ClientCertificate { get; }
        internal byte[] ClientPfx { get; }
        internal string ClientKeyPem { get; }

        internal ManagerCertificates(string managerName)
        {
            var managerKey = new RSACryptoServiceProvider(2048);
            var clientKey = new RSACryptoServiceProvider(2048);
            byte[] managerCert = Certificate(managerName, managerName, managerKey, managerKey);
            ManagerCertificate = new X509Certificate2(Pfx(managerCert, managerKey), Password);
            ClientCertificate = Certificate("Bellarel client", managerName, clientKey, managerKey);
            ClientPfx = Pfx(ClientCertificate, clientKey);
            ClientKeyPem = "-----BEGIN PRIVATE KEY-----\n" +
                Convert.ToBase64String(PrivateKeyInfo(clientKey), Base64FormattingOptions.InsertLineBreaks) +
                "\n-----END PRIVATE KEY-----\n";
        }

        private static byte[] Der(byte tag, params byte[][] parts)
        {
            byte[] body = parts.SelectMany(p => p).ToArray();
            var length = new List<byte>();
            for (int n = body.Length; n > 0; n >>= 8)
                length.Insert(0, (byte)n);
            if (body.Length >= 0x80)
                length.Insert(0, (byte)(0x80 | length.Count));
            else
                length = new List<byte> { (byte)body.Length };
            return new[] { tag }.Concat(length).Concat(body).ToArray();
        }

        private static byte[] Int(byte[] value)
        {
            value = value.SkipWhile((b, i) => b == 0 && i < value.Length - 1).ToArray();
            return Der(0x02, value[0] >= 0x80 ? new byte[] { 0 }.Concat(value).ToArray() : value);
        }

        private static byte[] Int(int value) => Int(new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value });

        private static byte[] Oid(params byte[] value) => Der(0x06, value);

        /// <summary>An OID under 1.2.840.113549 (RSA Data Security).</summary>
        private static byte[] Pkcs(params byte[] tail) => Oid(new byte[] { 0x2a, 0x86, 0x48, 0x86, 0xf7, 0x0d }.Concat(tail).ToArray());

        private static byte[] Octets(byte[] value) => Der(0x04, value);

        private static byte[] Explicit(byte[] value) => Der(0xa0, value);

        private static readonly byte[] Null = { 0x05, 0x00 };

        private static byte[] RsaAlgorithm => Der(0x30, Pkcs(1, 1, 1), Null);

        private static byte[] Name(string cn) => Der(0x30, Der(0x31, Der(0x30, Oid(0x55, 0x04, 0x03), Der(0x0c, Encoding.UTF8.GetBytes(cn)))));

        private static byte[] Time(DateTime t) => Der(0x17, Encoding.ASCII.GetBytes(t.ToUniversalTime().ToString("yyMMddHHmmss") + "Z"));

        /// <summary>
        /// An X.509 v3 certificate for the subject's key, signed with the issuer's key (SHA-256).
        /// </summary>
        private static byte[] Certificate(string subject, string issuer, RSA subjectKey, RSA issuerKey)
        {
            RSAParameters k = subjectKey.ExportParameters(false);
            byte[] signatureAlgorithm = Der(0x30, Pkcs(1, 1, 11), Null);
            byte[] tbs = Der(0x30,
                Explicit(Int(2)),
                Int(Environment.TickCount & 0x7fffffff),
                signatureAlgorithm,
                Name(issuer),
                Der(0x30, Time(DateTime.Now.AddDays(-1)), Time(DateTime.Now.AddDays(30))),
                Name(subject),
                Der(0x30, RsaAlgorithm, Der(0x03, new byte[] { 0 }, Der(0x30, Int(k.Modulus), Int(k.Exponent)))));
            byte[] signature = issuerKey.SignData(tbs, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            return Der(0x30, tbs, signatureAlgorithm, Der(0x03, new byte[] { 0 }, signature));
        }

        /// <summary>
        /// PKCS#8 PrivateKeyInfo holding the RSA private key.
        /// </summary>
        private static byte[] PrivateKeyInfo(RSA key)
        {
            RSAParameters p = key.ExportParameters(true);
            return Der(0x30, Int(0), RsaAlgorithm, Octets(Der(0x30, Int(0), Int(p.Modulus), Int(p.Exponent), Int(p.D),
                Int(p.P), Int(p.Q), Int(p.DP), Int(p.DQ), Int(p.InverseQ))));
        }

        /// <summary>
        /// PKCS#12 with the certificate and the key (shrouded with pbeWithSHAAnd3-KeyTripleDES-CBC)
        /// and an HMAC-SHA1 integrity MAC, all under Password.
        /// </summary>
        private static byte[] Pfx(byte[] certificate, RSA key)
        {
            const int iterations = 2048;
            byte[] salt = Random(8), macSalt = Random(8);
            byte[] encryptedKey;
            using (var des = TripleDES.Create())
            using (var encryptor = des.CreateEncryptor(Kdf(1, salt, iterations, 24), Kdf(2, salt, iterations, 8)))
            {
                byte[] plain = PrivateKeyInfo(key);
                encryptedKey = encryptor.TransformFinalBlock(plain, 0, plain.Length);
            }
            byte[] keyBag = Der(0x30, Pkcs(1, 12, 10, 1, 2), Explicit(Der(0x30,
                Der(0x30, Pkcs(1, 12, 1, 3), Der(0x30, Octets(salt), Int(iterations))), Octets(encryptedKey))));
            byte[] certBag = Der(0x30, Pkcs(1, 12, 10, 1, 3), Explicit(Der(0x30, Pkcs(1, 9, 22, 1), Explicit(Octets(certificate)))));
            byte[] authSafe = Der(0x30, Der(0x30, Pkcs(1, 7, 1), Explicit(Octets(Der(0x30, certBag, keyBag)))));
            byte[] mac;
            using (var hmac = new HMACSHA1(Kdf(3, macSalt, iterations, 20)))
                mac = hmac.ComputeHash(authSafe);
            return Der(0x30, Int(3), Der(0x30, Pkcs(1, 7, 1), Explicit(Octets(authSafe))),
                Der(0x30, Der(0x30, Der(0x30, Oid(0x2b, 0x0e, 0x03, 0x02, 0x1a), Null), Octets(mac)), Octets(macSalt), Int(iterations)));
        }

        /// <summary>
        /// The PKCS#12 key derivation (RFC 7292, appendix B) with SHA-1; id 1 key, 2 IV, 3 MAC key.
        /// </summary>
        private static byte[] Kdf(byte id, byte[] salt, int iterations, int length)
        {
            const int v = 64;
            byte[] password = Encoding.BigEndianUnicode.GetBytes(Password + "\0");
            Func<byte[], byte[]> fill = s => Enumerable.Range(0, v * ((s.Length + v - 1) / v)).Select(i => s[i % s.Length]).ToArray();
            byte[] d = Enumerable.Repeat(id, v).ToArray();
            byte[] input = fill(salt).Concat(fill(password)).ToArray();
            var result = new List<byte>();
            using (var sha = SHA1.Create())
            {
                while (result.Count < length)
                {
                    byte[] a = sha.ComputeHash(d.Concat(input).ToArray());
                    for (int i = 1; i < iterations; i++)
                        a = sha.ComputeHash(a);
                    result.AddRange(a);
                    byte[] b = fill(a);
                    for (int j = 0; j < input.Length; j += v)
                    {
                        int carry = 1;
                        for (int k = v - 1; k >= 0; k--)
                        {
                            carry += input[j + k] + b[k];
                            input[j + k] = (byte)carry;
                            carry >>= 8;
                        }
                    }
                }
            }
            return result.Take(length).ToArray();
        }

        private static byte[] Random(int count)
        {
            var bytes = new byte[count];
            using (var rng = RandomNumberGenerator.Create())
                rng.GetBytes(bytes);
            return bytes;
        }
    }
}
