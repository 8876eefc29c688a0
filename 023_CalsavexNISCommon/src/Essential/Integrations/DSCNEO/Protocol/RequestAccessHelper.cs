/*
 * Parses a request-access message and derives a session key from it. The constructor takes 16
 * plain bytes at offsets 1 to 16 and 32 encrypted bytes at 17 to 48, and decrypts the latter with
 * the given key. The even positions of the result must repeat the plain bytes, and the odd
 * positions then form the 16-byte session key. If that check fails, sessionKey stays null. The
 * second constructor sets every field directly, without decryption.
 */
using System.Collections.Generic;
using Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Tool;

namespace Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Protocol
{
    public class RequestAccessHelper
    {
        public byte[] data { get; private set; }


        public RequestAccessHelper(byte[] data, byte[] _key)
        {
            this.data = data;
            this.key = _key;
            randomBytes = new byte[16];
            // Byte 0 is skipped; data needs at least 49 bytes or Array.Copy throws.
            System.Array.Copy(data, 1, randomBytes, 0, randomBytes.Length);

            encryptedData = new byte[32];
            System.Array.Copy(data, 17, encryptedData, 0, encryptedData.Length);

            DSCAesEncryption myDscEncryption = new DSCAesEncryption();
            decryptedData = myDscEncryption.Decrypt(encryptedData, key);
            if (checkIfDecryptedBytesIsOk())
            {
                sessionKey = getSessionKey();
            }
        }

        private byte[] getSessionKey()
        {
            List<byte> sessionKey = new List<byte>();
            for (int i = 0; i < 16; i++)
            {
                // Odd positions 1, 3, ..., 31 of the decrypted block give the key bytes, so
                // decryptedData needs 32 bytes.
                sessionKey.Add(decryptedData[i * 2 + 1]);
            }
            return sessionKey.ToArray();
        }

        public bool checkIfDecryptedBytesIsOk()
        {
            if (randomBytes != null)
            {
                for (int i = 0; i < randomBytes.Length; i++)
                {
                    int s = i * 2;
                    // Only the positions present in decryptedData are compared; the result is
                    // false on a mismatch or when randomBytes is null.
                    if (s < decryptedData.Length)
                    {
                        if (randomBytes[i] != decryptedData[s])
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
            return false;
        }
        public RequestAccessHelper(byte[] _randomBytes, byte[] _sessionKey, byte[] _key, byte[] _encryptedData, byte[] _decryptedData)
        {
            randomBytes = _randomBytes;
            sessionKey = _sessionKey;
            key = _key;
            encryptedData = _encryptedData;
            decryptedData = _decryptedData;
        }

        public byte[] randomBytes { get; private set; }
        public byte[] sessionKey { get; private set; }
        public byte[] key { get; private set; }
        public byte[] encryptedData { get; private set; }
        public byte[] decryptedData { get; private set; }
    }
}
