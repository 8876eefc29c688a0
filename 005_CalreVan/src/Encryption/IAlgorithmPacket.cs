using System.Security.Cryptography;

namespace CalreVan.Encryption
{
    /// <summary>
    /// Encryption settings of a connection: the algorithm and its pass phrase.
    /// </summary>
    public interface IAlgorithmPacket
    {
        OAPEncryptionType EncryptionType { get; set; }
        string PasswordKey { get; set; }
        byte[] EncryptedPassword { get; set; }
    }

    /// <summary>
    /// Settings of a symmetric block cipher.
    /// </summary>
    public interface ISymetricAlgorithmPacket : IAlgorithmPacket
    {
        int KeySize { get; set; }
        CipherMode Mode { get; set; }
        PaddingMode Padding { get; set; }
    }
}
