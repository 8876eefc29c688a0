using System;

namespace Calsavex.NIS.Common.Encryption
{
    /// <summary>
    /// The "no encryption" choice of ConfigEncryption: the data passes unchanged.
    /// </summary>
    [Serializable]
    public class NullEncryption : EncryptionBase
    {
    }
}
