using System;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common.Encryption
{
    /// <summary>
    /// Two ciphers in a row: data is encrypted by the first, then by the second, and decrypted in
    /// the reverse order. A subclass chooses and sets up the two in setEncryption.
    /// </summary>
    [Serializable]
    public abstract class MixedSymmetricEncryption : SymmetricAlgorithm
    {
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
            return secondEncryption.Encrypt(firstEncryption.Encrypt(plainMsg));
        }

        public override byte[] Decrypt(byte[] cipherMsg)
        {
            EnsureSet();
            return firstEncryption.Decrypt(secondEncryption.Decrypt(cipherMsg));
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
