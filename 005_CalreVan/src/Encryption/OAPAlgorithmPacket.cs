/*
 * Parameter packets that say which cipher to build and with what settings. Each layer adds to the
 * one below: the type and key text, then key size, mode and padding, then AES defaults of a
 * 256-bit key, ECB mode and PKCS7 padding.
 */
using System.Security.Cryptography;

namespace CalreVan.Encryption
{
    public class OAPAlgorithmPacket : IAlgorithmPacket
    {   
        public OAPEncryptionType EncryptionType { get; set; }
        public string PasswordKey { get; set; } = "";
        public byte[] EncryptedPassword { get; set; } = null;

        public OAPAlgorithmPacket(OAPEncryptionType type, string pass="")
        {   
            EncryptionType = type;
            PasswordKey = pass;
        }
    }

    public class OAPSymetricAlgorithmPacket : OAPAlgorithmPacket, ISymetricAlgorithmPacket
    {
        /// <summary>
        /// Stays 0 unless a subclass or caller sets it. A 0 key size would be handed on to the
        /// cipher's KeySize unchanged.
        /// </summary>
        public int KeySize { get; set; } = 0;
        public CipherMode Mode { get; set; }
        public PaddingMode Padding { get; set; }

        /// <summary>
        /// The arguments come as key text then type, the reverse of the base constructor it
        /// forwards to.
        /// </summary>
        public OAPSymetricAlgorithmPacket(string pass, OAPEncryptionType t) : base(t, pass) { }
    }

    public class OAPAesAlgorithmPacket : OAPSymetricAlgorithmPacket
    {
        public OAPAesAlgorithmPacket(string pass, int key=256, CipherMode m=CipherMode.ECB, 
                                     PaddingMode p = PaddingMode.PKCS7): base(pass, OAPEncryptionType.AES)
        {
            KeySize = key;
            Padding = p;
            Mode = m;
        }
    }
}
