using System.ComponentModel;

namespace Calsavex.NIS.Common.Encryption
{
    /// <summary>
    /// None is 0 and the default. Only AESSerpent carries a Description.
    /// </summary>
    public enum EncryptionType
    {
        None,
        AES,
        DES,
        RC2,
        TripleDES,
        Serpent,
        Twofish,
        MARS,
        [Description("Aes Serpent")]
        AESSerpent
    }
}
