using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Xml.Serialization;


namespace Calsavex.NIS.Common.Encryption
{
    /// <summary>
    /// Same layout as AesEncryption, but KeySize is never used: DES always gets an 8-byte key and
    /// an 8-byte IV.
    /// </summary>
    [Serializable]
    public class DESEncryption : SymmetricAlgorithm
    {
        #region ========================== Ctor ===============================

        /// <summary>
        /// This method is empty constructor.
        /// </summary>
        public DESEncryption()
        {
        }
        #endregion

        #region ====================== Public Methods ============================

        /// <summary>
        /// This method receives a message data in the form of byte list
        /// and returns a decrypted message.
        /// </summary>
        /// <param name="cipherMsg"> Message data in the form of byte list </param>
        /// <returns>decrypted message</returns>
        public override byte[] Decrypt(byte[] cipherMsg)
        {
            byte[] decryptedMsgData = null;

            using (DES des = DES.Create())
            {
                // DES takes only an 8-byte key, so the derived length is fixed rather than taken
                // from KeySize.
                byte[] key = HMACSHA1Generator.HashPassword(PasswordKey, 8);
                des.Key = key;

                // The IV has to match the 64-bit DES block, which is 8 bytes.
                byte[] iv = HMACSHA1Generator.HashPassword(PasswordIV, 8);
                des.IV = iv;

                des.Mode = Mode;
                des.Padding = Padding;
                ICryptoTransform enc = des.CreateDecryptor(des.Key, des.IV);

                // A null cipherMsg throws here, when the MemoryStream is constructed.
                using (MemoryStream memStr = new MemoryStream(cipherMsg))
                {
                    using (CryptoStream crypStr = new CryptoStream(memStr, enc, CryptoStreamMode.Read))
                    {
                        List<byte> msg = new List<byte>();
                        int readByte = 0;

                        // Read the data from crypto stream until it returns -1.
                        while (readByte != -1)
                        {
                            // -1 comes only after the last block has been decrypted and its
                            // padding removed.
                            readByte = crypStr.ReadByte();
                            if (readByte != -1)
                                msg.Add((byte)readByte);
                        }

                        decryptedMsgData = msg.ToArray();
                    }
                }
            }

            return decryptedMsgData;
        }

        /// <summary>
        /// This method receives a message data in the form of byte list
        /// and returns a encrypted message.
        /// </summary>
        /// <param name="plainMsg">message data in the form of byte list</param>
        /// <returns>encrypted message</returns>
        public override byte[] Encrypt(byte[] plainMsg)
        {
            byte[] encryptedMsgData;

            using (DES des = DES.Create())
            {
                byte[] key = HMACSHA1Generator.HashPassword(PasswordKey, 8);
                des.Key = key;

                byte[] iv = HMACSHA1Generator.HashPassword(PasswordIV, 8);
                des.IV = iv;

                des.Mode = Mode;
                des.Padding = Padding;

                ICryptoTransform enc = des.CreateEncryptor(des.Key, des.IV);

                using (MemoryStream memStr = new MemoryStream())
                {
                    using (CryptoStream crypStr = new CryptoStream(memStr, enc, CryptoStreamMode.Write))
                    {
                        // A null plainMsg throws here, on plainMsg.Length.
                        crypStr.Write(plainMsg, 0, plainMsg.Length);
                    }
                    // Read after the CryptoStream is disposed, so the final padded block is
                    // already in the buffer.
                    encryptedMsgData = memStr.ToArray();
                }
            }

            return encryptedMsgData;
        }
        #endregion
    }
}
