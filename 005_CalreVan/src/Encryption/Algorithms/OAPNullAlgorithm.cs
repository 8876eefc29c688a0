/*
 * Pass-through cipher that reports type None. Encrypt and Decrypt return the very array they
 * receive, unchanged.
 */
using System;

namespace CalreVan.Encryption.Algorithms
{
    [System.Serializable]
    public class OAPNullAlgorithm : ICipherAlgorithm
    {   
        public OAPEncryptionType EncryptionType { get { return OAPEncryptionType.None; } }

        public OAPNullAlgorithm() { }
        public byte[] Decrypt(byte[] cipherMsg)
        {
            return cipherMsg;
        }

        public byte[] Encrypt(byte[] plainMsg)
        {
            return plainMsg;
        }
    }
}
