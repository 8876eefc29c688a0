/*
 * Encrypts and decrypts byte arrays with AES, using the key text, key size, mode and padding
 * inherited from the symmetric base. Each call builds a fresh Aes instance with the same setup: a
 * 16-byte all-zero IV and the UTF-8 bytes of PasswordKey as the key. Output from Encrypt therefore
 * decrypts only with matching PasswordKey, Mode and Padding values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

using CalreVan.Common;

namespace CalreVan.Encryption.Algorithms
{
    [System.Serializable]
    public class OAPAESAlgorithm : OAPSymetricEncription
    {   
        public override OAPEncryptionType EncryptionType 
        { 
            get { return OAPEncryptionType.AES; } 
        }

        public OAPAESAlgorithm() : base() { }

        public OAPAESAlgorithm(ISymetricAlgorithmPacket p): base(p)
        {
            
        }

        public override byte[] Decrypt(byte[] cipherMsg)
        {
            byte[] decrypted = null;

            using (Aes aesAlg = Aes.Create())
            {
                // Assigning Key afterwards overrides this KeySize. The UTF-8 byte length of
                // PasswordKey must be 16, 24 or 32, or the Key assignment throws. Non-ASCII
                // characters take several bytes each, so a 32-character key can exceed 32 bytes.
                aesAlg.KeySize = KeySize;
                List<byte> tmp = new List<byte>();

                // Sixteen zero bytes match AES's 128-bit block size. The same array contents are
                // passed again to CreateDecryptor, so both places must stay in step.
                for (int i = 0; i < 16; ++i) { tmp.Add(0x00); }
                aesAlg.IV = tmp.ToArray();

                 byte[] keyBuff = System.Text.Encoding.UTF8.GetBytes(PasswordKey);
                 aesAlg.Key = keyBuff;
                aesAlg.Mode = Mode;
                aesAlg.Padding = Padding;

                ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, tmp.ToArray());


                using (MemoryStream ms = new MemoryStream(cipherMsg))
                {
                    using (CryptoStream cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Read))
                    {
                        List<byte> tmpList = new List<byte>();
                        int tmpInt = 0;
                        // Reads one decrypted byte at a time until ReadByte returns -1 at end of
                        // stream. The transform strips padding from the final block, so tmpList
                        // holds only the plaintext.
                        while(tmpInt != -1)
                        {
                            tmpInt = cs.ReadByte();
                            if (tmpInt != -1)
                            {
                                tmpList.Add((byte)tmpInt);
                            }
                        }
                        
                        decrypted = tmpList.ToArray();
                    }
                }

                
            
            }
            
            return decrypted;
        }

        public override byte[] Encrypt(byte[] plainMsg)
        {
            byte[] encrypted;

            using (Aes aesAlg = Aes.Create())
            {
                aesAlg.KeySize = KeySize;
                List<byte> tmp = new List<byte>();

                for (int i = 0; i < 16; ++i) { tmp.Add(0x00); }
                aesAlg.IV = tmp.ToArray();

                 byte[] keyBuff = System.Text.Encoding.UTF8.GetBytes(PasswordKey);
                 aesAlg.Key = keyBuff;
                aesAlg.Mode = Mode;
                aesAlg.Padding = Padding;

                ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, tmp.ToArray());


                using (MemoryStream ms = new MemoryStream())
                {
                    // Disposing the CryptoStream writes the final padded block into ms, which is
                    // why ToArray runs only after this inner using closes. For example, 20
                    // plaintext bytes with PKCS7 padding become 32 bytes of ciphertext.
                    using (CryptoStream cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
                    {
                        cs.Write(plainMsg, 0, plainMsg.Length);
                    }

                    encrypted = ms.ToArray();

                    

                }
            
            }
            
            return encrypted;
        }
    }
}
