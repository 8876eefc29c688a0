using System;
using Org.BouncyCastle.Crypto;

namespace Calsavex.NIS.Common.Encryption
{
    /// <summary>
    /// The MARS cipher (MarsEngine) with the key size, block mode and padding set.
    /// </summary>
    [Serializable]
    public class MarsEncryption : BlockCipherEncryption
    {
        protected override IBlockCipher CreateEngine()
        {
            return new MarsEngine();
        }
    }
}
