using System;
using System.Security.Cryptography;

namespace Calsavex.NIS.Common.Encryption
{
    /// <summary>
    /// A cipher of the framework (RC2, TripleDES) with the key size, block mode and padding set; the
    /// key and initialisation vector come from the passwords.
    /// </summary>
    [Serializable]
    public abstract class FrameworkCipherEncryption : SymmetricAlgorithm
    {
        protected abstract System.Security.Cryptography.SymmetricAlgorithm CreateCipher();

        public override byte[] Encrypt(byte[] plainMsg)
        {
            using (var cipher = Prepare())
            using (var transform = cipher.CreateEncryptor())
            {
                return transform.TransformFinalBlock(plainMsg, 0, plainMsg.Length);
            }
        }

        public override byte[] Decrypt(byte[] cipherMsg)
        {
            using (var cipher = Prepare())
            using (var transform = cipher.CreateDecryptor())
            {
                return transform.TransformFinalBlock(cipherMsg, 0, cipherMsg.Length);
            }
        }

        private System.Security.Cryptography.SymmetricAlgorithm Prepare()
        {
            var cipher = CreateCipher();
            cipher.Mode = Mode;
            cipher.Padding = Padding;
            cipher.Key = HMACSHA1Generator.HashPassword(PasswordKey, KeySize / 8);
            cipher.IV = HMACSHA1Generator.HashPassword(PasswordIV, cipher.BlockSize / 8);
            return cipher;
        }
    }
}
