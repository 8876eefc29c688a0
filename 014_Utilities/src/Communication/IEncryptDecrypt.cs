/*
 * Byte-level encryption layer that TcpStream applies to encrypted frame payloads.
 */
namespace Utilities.Communication
{
    public interface IEncryptDecrypt
    {
        byte[] Encrypt(byte[] plainMsg);
        byte[] Decrypt(byte[] cipherMsg);
    }
}
