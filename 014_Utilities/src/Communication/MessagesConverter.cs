/*
 * Turns a Message into bytes and back. BinaryFormatter output passes through a Rijndael stream
 * with the shared static Key and IV and PKCS7 padding, and reading reverses both steps.
 */
using System.IO;
using System.Security.Cryptography;
using System.Runtime.Serialization.Formatters.Binary;

namespace Utilities.Communication
{
    class MessagesConverter
    {
        internal static byte[] ToByte(Message msg)
        {
            MemoryStream stream = new MemoryStream();
            rijAlg.Key = Key;
            rijAlg.IV = IV;
            rijAlg.Padding = PaddingMode.PKCS7;

            ICryptoTransform encryptor = rijAlg.CreateEncryptor(rijAlg.Key, rijAlg.IV);

            // Disposing the CryptoStream writes the final padded block, so the MemoryStream is
            // read only after the using block ends.
            using (CryptoStream cs = new CryptoStream(stream, encryptor, CryptoStreamMode.Write)) {
                bf.Serialize(cs, msg);
                cs.Flush();
            }

            return stream.ToArray();
        }

        internal static Message ToMessage(byte[] buf)
        {
            Message msg = null;
            MemoryStream stream = new MemoryStream(buf);
            rijAlg.Key = Key;
            rijAlg.IV = IV;
            rijAlg.Padding = PaddingMode.PKCS7;
            ICryptoTransform decryptor = rijAlg.CreateDecryptor(rijAlg.Key, rijAlg.IV);
            using (CryptoStream cs = new CryptoStream(stream, decryptor, CryptoStreamMode.Read))
                msg = bf.Deserialize(cs) as Message;
            return msg;
        }

        // placeholder key, 32 bytes
        static byte[] Key = new byte[32];

        // placeholder IV, 16 bytes
        static byte[] IV = new byte[16];

        /// <summary>
        /// One algorithm and one formatter instance are shared by all calls, and each call resets
        /// Key, IV and padding on the algorithm before creating its transform.
        /// </summary>
        static Rijndael rijAlg = Rijndael.Create();
        static BinaryFormatter bf = new BinaryFormatter();
    }
}
