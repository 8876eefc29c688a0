using System;
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;

namespace Calsavex.NIS.Common.Encryption
{
    /// <summary>
    /// A 128-bit block cipher of BouncyCastle (Serpent, Twofish, MARS) with the key size, block
    /// mode and padding set. ConfigEncryption offers these ciphers no padding choice and sets None,
    /// while the link carries messages of any length: None pads with PKCS#7 here.
    /// </summary>
    [Serializable]
    public abstract class BlockCipherEncryption : SymmetricAlgorithm
    {
        private const int BlockBytes = 16;

        public override byte[] Encrypt(byte[] plainMsg)
        {
            return Process(true, plainMsg);
        }

        public override byte[] Decrypt(byte[] cipherMsg)
        {
            return Process(false, cipherMsg);
        }

        protected abstract IBlockCipher CreateEngine();

        private byte[] Process(bool forEncryption, byte[] data)
        {
            IBlockCipher engine = CreateEngine();
            ICipherParameters parameters = new KeyParameter(HMACSHA1Generator.HashPassword(PasswordKey, KeySize / 8));
            switch (Mode)
            {
                case CipherMode.ECB:
                    break;
                case CipherMode.CFB:
                    engine = new CfbBlockCipher(engine, BlockBytes * 8);
                    break;
                case CipherMode.OFB:
                    engine = new OfbBlockCipher(engine, BlockBytes * 8);
                    break;
                default:
                    engine = new CbcBlockCipher(engine);
                    break;
            }
            if (Mode != CipherMode.ECB)
            {
                parameters = new ParametersWithIV(parameters, HMACSHA1Generator.HashPassword(PasswordIV, BlockBytes));
            }
            var padding = BlockPadding();
            var cipher = new PaddedBufferedBlockCipher(engine, padding);
            cipher.Init(forEncryption, parameters);
            return cipher.DoFinal(data);
        }

        private IBlockCipherPadding BlockPadding()
        {
            switch (Padding)
            {
                case PaddingMode.Zeros:
                    return new ZeroBytePadding();
                case PaddingMode.ANSIX923:
                    return new X923Padding();
                case PaddingMode.ISO10126:
                    return new ISO10126d2Padding();
                default:
                    return new Pkcs7Padding();
            }
        }
    }
}
