using System;
using System.Security.Cryptography;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common.Encryption
{
    /// <summary>
    /// Two ciphers in a row: data is encrypted by the first, then by the second, and decrypted in
    /// the reverse order. A subclass chooses and sets up the two in setEncryption. With Padding
    /// None (what ConfigEncryption sets for them) the message is first padded with PKCS#7 to the
    /// 16-byte block, so that the first cipher gets whole blocks.
    /// </summary>
    [Serializable]
    public abstract class MixedSymmetricEncryption : SymmetricAlgorithm
    {
        private const int BlockBytes = 16;

        [NonSerialized]
        protected SymmetricAlgorithm firstEncryption;

        [NonSerialized]
        protected SymmetricAlgorithm secondEncryption;

        [NonSerialized]
        private bool isSet;

        /// <summary>
        /// Called by the subclass after it has built both ciphers.
        /// </summary>
        protected virtual void setEncryption()
        {
            isSet = firstEncryption != null && secondEncryption != null;
        }

        public override byte[] Encrypt(byte[] plainMsg)
        {
            EnsureSet();
            if (Padding == PaddingMode.None)
            {
                int pad = BlockBytes - plainMsg.Length % BlockBytes;
                var padded = new byte[plainMsg.Length + pad];
                Array.Copy(plainMsg, padded, plainMsg.Length);
                for (int i = plainMsg.Length; i < padded.Length; i++)
                    padded[i] = (byte)pad;
                plainMsg = padded;
            }
            return secondEncryption.Encrypt(firstEncryption.Encrypt(plainMsg));
        }

        public override byte[] Decrypt(byte[] cipherMsg)
        {
            EnsureSet();
            var plain = firstEncryption.Decrypt(secondEncryption.Decrypt(cipherMsg));
            if (Padding != PaddingMode.None)
                return plain;
            int pad = plain.Length == 0 ? 0 : plain[plain.Length - 1];
            if (pad < 1 || pad > BlockBytes || pad > plain.Length)
                throw new CryptographicException("Padding is invalid");
            var result = new byte[plain.Length - pad];
            Array.Copy(plain, result, result.Length);
            return result;
        }

        private void EnsureSet()
        {
            if (!isSet)
            {
                setEncryption();
            }
        }
    }
}
