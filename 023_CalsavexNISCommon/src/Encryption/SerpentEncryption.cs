using System;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;

namespace Calsavex.NIS.Common.Encryption
{
    /// <summary>
    /// The Serpent cipher (BouncyCastle engine) with the key size, block mode and padding set.
    /// </summary>
    [Serializable]
    public class SerpentEncryption : BlockCipherEncryption
    {
        protected override IBlockCipher CreateEngine()
        {
            return new SerpentEngine();
        }
    }
}
