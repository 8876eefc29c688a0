using System;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;

namespace Calsavex.NIS.Common.Encryption
{
    /// <summary>
    /// The Twofish cipher (BouncyCastle engine) with the key size, block mode and padding set.
    /// </summary>
    [Serializable]
    public class TwofishEncryption : BlockCipherEncryption
    {
        protected override IBlockCipher CreateEngine()
        {
            return new TwofishEngine();
        }
    }
}
