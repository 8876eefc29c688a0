namespace CalreVan.Encryption
{
    /// <summary>
    /// Encrypts the Data element of outgoing messages and decrypts it in incoming ones.
    /// </summary>
    public interface ICipherAlgorithm
    {
        OAPEncryptionType EncryptionType { get; }
        byte[] Encrypt(byte[] plainMsg);
        byte[] Decrypt(byte[] cipherMsg);
    }

    /// <summary>
    /// Marks the ciphers that use one shared key for both directions.
    /// </summary>
    public interface ISymetric
    {
    }
}
