using System;
using System.Xml.Serialization;
using Utilities.Communication;

namespace Calsavex.NIS.Common.Encryption
{
    /// <summary>
    /// The session encryption of the client connection. This base is the "no encryption" choice:
    /// it passes the data through unchanged; the algorithms derive from it.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(AesEncryption))]
    [XmlInclude(typeof(DESEncryption))]
    [XmlInclude(typeof(SerpentEncryption))]
    [XmlInclude(typeof(AesSerpentEncryption))]
    public class EncryptionBase : IEncryptDecrypt
    {
        public virtual byte[] Encrypt(byte[] plainMsg)
        {
            return plainMsg;
        }

        public virtual byte[] Decrypt(byte[] cipherMsg)
        {
            return cipherMsg;
        }
    }
}
