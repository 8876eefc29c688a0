/*
 * Base for symmetric ciphers, holding the key text, key size, mode, padding and an encrypted
 * password taken from a packet. Its own Encrypt and Decrypt return the input unchanged, so
 * subclasses such as the AES cipher override them. All settings are marked XmlIgnore, so XML
 * serialization leaves them out.
 */
using Seldelor.Utilities.Logger.Implementation;
using System;
using System.Security.Cryptography;
using System.Xml.Serialization;

using CalreVan.Common;

namespace CalreVan.Encryption.Algorithms
{
    [System.Serializable]
    public class OAPSymetricEncription : ISymetric, ICipherAlgorithm
    {
        [XmlIgnore]
        public virtual OAPEncryptionType EncryptionType { get { return OAPEncryptionType.None; } }

        [XmlIgnore]
        public string PasswordKey { get; set; }

        public OAPSymetricEncription(){}

        /// <summary>
        /// Copies every setting from the packet, and a null p throws here. The parameterless
        /// constructor instead leaves all settings at their defaults, to be assigned later.
        /// </summary>
        public OAPSymetricEncription(ISymetricAlgorithmPacket p)
        {
            KeySize = p.KeySize;
            PasswordKey = p.PasswordKey;
            Padding = p.Padding;
            Mode = p.Mode;
            EncryptedPassword = p.EncryptedPassword;
        }

        public virtual byte[] Decrypt(byte[] cipherMsg)
        {
            return cipherMsg;
        }

        public virtual byte[] Encrypt(byte[] plainMsg)
        {
            return plainMsg;
        }
        [XmlIgnore]
        public byte[] EncryptedPassword { get; set; }
        [XmlIgnore]
        public CipherMode Mode { get; set; } 
        [XmlIgnore]
        public PaddingMode Padding { get; set; }
        [XmlIgnore]
        public int KeySize { get; set; }
    }
}
