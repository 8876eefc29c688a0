using System;
using System.Security.Cryptography;

namespace Calsavex.NIS.Common.Encryption
{
    /// <summary>
    /// A symmetric cipher whose key and initialisation vector are derived from passwords
    /// (HMACSHA1Generator), with its key size, block mode and padding.
    /// </summary>
    [Serializable]
    public abstract class SymmetricAlgorithm : EncryptionBase
    {
        public int KeySize { get; set; } = 256;

        public CipherMode Mode { get; set; } = CipherMode.CBC;

        public PaddingMode Padding { get; set; } = PaddingMode.PKCS7;

        public string PasswordKey { get; set; }

        public string PasswordIV { get; set; }

        /// <summary>
        /// Both the key and the initialisation vector come from this password.
        /// </summary>
        public void SetKey(string password)
        {
            PasswordKey = password;
            PasswordIV = password;
        }

        public string GetKey()
        {
            return PasswordKey;
        }

        public override bool settingEquals(EncryptionBase other)
        {
            return base.settingEquals(other) && other is SymmetricAlgorithm algorithm
                && algorithm.KeySize == KeySize && algorithm.Mode == Mode && algorithm.Padding == Padding;
        }
    }
}
