using System.Security.Cryptography;

namespace Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Protocol
{
    /// <summary>
    /// AES-128 in ECB mode without padding, as the panel encrypts its frames: the callers pad the
    /// data to whole 16-byte blocks, and the key is the 16-byte access or session key.
    /// </summary>
    public class DSCAesEncryption
    {
        public byte[] Encrypt(byte[] data, byte[] key)
        {
            using (var aes = Create(key))
            using (var encryptor = aes.CreateEncryptor())
            {
                return encryptor.TransformFinalBlock(data, 0, data.Length);
            }
        }

        public byte[] Decrypt(byte[] data, byte[] key)
        {
            using (var aes = Create(key))
            using (var decryptor = aes.CreateDecryptor())
            {
                return decryptor.TransformFinalBlock(data, 0, data.Length);
            }
        }

        private static Aes Create(byte[] key)
        {
            var aes = Aes.Create();
            aes.Mode = CipherMode.ECB;
            aes.Padding = PaddingMode.None;
            aes.Key = key;
            return aes;
        }
    }
}
