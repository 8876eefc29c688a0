namespace CalreVan.Encryption
{
    /// <summary>
    /// Value of the encryption attribute of a message; 0 means plain XML.
    /// </summary>
    public enum OAPEncryptionType
    {
        None = 0,
        AES = 1,

        // Names used by the NIS server and client for the same values.
        NONE = None,
        Aes_256_ECB = AES,
    }
}
