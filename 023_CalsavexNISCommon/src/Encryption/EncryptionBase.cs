using System;
using System.Xml.Serialization;
using Utilities.Communication;

namespace Calsavex.NIS.Common.Encryption
{
    /// <summary>
    /// The session encryption of the client connection. This base passes the data through
    /// unchanged, as its "no encryption" choice NullEncryption does; the algorithms derive from it.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(AesEncryption))]
    [XmlInclude(typeof(DESEncryption))]
    [XmlInclude(typeof(SerpentEncryption))]
    [XmlInclude(typeof(AesSerpentEncryption))]
    [XmlInclude(typeof(RC2Encryption))]
    [XmlInclude(typeof(TripleDESEncryption))]
    [XmlInclude(typeof(TwofishEncryption))]
    [XmlInclude(typeof(MarsEncryption))]
    [XmlInclude(typeof(NullEncryption))]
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

        /// <summary>
        /// Whether the other is the same cipher with the same settings (its password aside).
        /// </summary>
        public virtual bool settingEquals(EncryptionBase other)
        {
            return other != null && other.GetType() == GetType();
        }
    }
}
