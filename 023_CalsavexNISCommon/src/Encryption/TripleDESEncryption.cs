using System;
using System.Security.Cryptography;

namespace Calsavex.NIS.Common.Encryption
{
    /// <summary>
    /// TripleDES with a 128 or 192-bit key.
    /// </summary>
    [Serializable]
    public class TripleDESEncryption : FrameworkCipherEncryption
    {
        public TripleDESEncryption()
        {
            KeySize = 192;
        }

        protected override System.Security.Cryptography.SymmetricAlgorithm CreateCipher()
        {
            return TripleDES.Create();
        }
    }
}
