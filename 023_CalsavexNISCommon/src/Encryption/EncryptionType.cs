/*
 * Encryption algorithms numbered from None 0 to AESSerpent 8, followed by XmlIgnore aliases such
 * as Null for None.
 */
using System.ComponentModel;

namespace Calsavex.NIS.Common.Encryption
{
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
        /// <summary>
        /// Only AESSerpent carries a Description, which gives its display name with a space.
        /// </summary>
        [Description("Aes Serpent")]
        AESSerpent,
        [System.Xml.Serialization.XmlIgnore] Aes = AES,
        [System.Xml.Serialization.XmlIgnore] AesSerpent = AESSerpent,
        [System.Xml.Serialization.XmlIgnore] Mars = MARS,
        [System.Xml.Serialization.XmlIgnore] Null = None
    }
}
