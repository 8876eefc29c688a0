using Bellarel.Common;
using System;
using System.IO;
using System.Security.Cryptography;

namespace Bellarel.Comunication.Encryption
{
    public class PrivateKeyCryptoProvider
    {
        /// <summary>
        /// These are the standard object identifiers for RSA, DSA and EC public keys.
        /// </summary>
        const string RSA = "1.2.840.113549.1.1.1";
        const string DSA = "1.2.840.10040.4.1";
        const string ECC = "1.2.840.10045.2.1";

        private IBellarelLogger Logger = null;
        public PrivateKeyCryptoProvider(IBellarelLogger l)
        {
            Logger = l;
        }

        /// <summary>
        /// Gets Signature provider depends of parameter
        /// </summary>
        /// <param name="algKey">Algorithm provider depends on public key OID</param>
        /// <param name="keyFile">File containing Private key.</param>
        /// <returns>Instance of <see cref="AsymmetricAlgorithm" /></returns>
        internal AsymmetricAlgorithm GetAlgorithmProvider(string algKey, string keyFile)
        {
            // This method returns null when loading throws. The error is logged rather than
            // rethrown, so callers must check the result.
            AsymmetricAlgorithm keyObj = null;
            try {
                // Only the RSA identifier loads the key file. Any other key cannot be read here, so
                // it fails like a key file that cannot be loaded.
                if (algKey == RSA)
                {
                    keyObj = RSAPKCS8Provider.GetProviderFromPrivateKey(keyFile);
                }
                else
                {
                    throw new CryptographicException("Only an RSA private key can be loaded, not " + algKey);
                }
            }catch(Exception ex){
                Logger?.Error("AlgorithmProvider error", new BellarelExceptionEventArgs(ex, ""));
            }
            return keyObj;

        }
    }
}
