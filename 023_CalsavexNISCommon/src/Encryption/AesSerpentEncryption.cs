using System;

namespace Calsavex.NIS.Common.Encryption
{
    [Serializable]
    public class AesSerpentEncryption : MixedSymmetricEncryption
    {
        #region ========================== Ctor ===============================

        /// <summary>
        /// This method is an empty constructor.
        /// </summary>
        public AesSerpentEncryption()
        {
        }
        #endregion

        #region ========================== Methods ===============================

        // Sets up an AES encryption followed by a Serpent encryption,
        // both with the same mode, padding, key size and key.
        protected override void setEncryption()
        {
            // The same KeySize and PasswordKey go to both ciphers, so the key size has to be one
            // that both of them accept.
            firstEncryption = new AesEncryption();
            secondEncryption = new SerpentEncryption();

            firstEncryption.Mode = this.Mode;
            firstEncryption.Padding = this.Padding;
            firstEncryption.KeySize = this.KeySize;
            firstEncryption.SetKey(PasswordKey);

            secondEncryption.Mode = this.Mode;
            secondEncryption.Padding = this.Padding;
            secondEncryption.KeySize = this.KeySize;
            secondEncryption.SetKey(this.PasswordKey);

            // The base setup runs last, once both stages have their mode, padding, size and key.
            base.setEncryption();
        }

        #endregion
    }
}
