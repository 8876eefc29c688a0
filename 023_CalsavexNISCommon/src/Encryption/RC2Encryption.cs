using System;
using System.Security.Cryptography;

namespace Calsavex.NIS.Common.Encryption
{
    /// <summary>
    /// RC2 with a 96 or 128-bit key.
    /// </summary>
    [Serializable]
    public class RC2Encryption : FrameworkCipherEncryption
    {
        public RC2Encryption()
        {
            KeySize = 128;
        }

        protected override System.Security.Cryptography.SymmetricAlgorithm CreateCipher()
        {
            return RC2.Create();
        }
    }
}
