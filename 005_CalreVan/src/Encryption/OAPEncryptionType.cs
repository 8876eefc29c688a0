namespace CalreVan.Encryption
{
    /// <summary>
    /// Value of the encryption attribute of a message; 0 means plain XML.
    /// </summary>
    public enum OAPEncryptionType
    {
        None = 0,
        AES = 1,
    }
}
