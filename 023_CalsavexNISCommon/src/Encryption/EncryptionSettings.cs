using System;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common.Encryption
{
    /// <summary>
    /// The session encryption chosen on this computer (Config\ file of the client). encryption is
    /// what is stored; actualEncryption is what the connection uses now, never null
    /// (NullEncryption when nothing is chosen).
    /// </summary>
    [Serializable]
    public class EncryptionSettings : ConfigurationBase<EncryptionSettings, ConfigurationFactory<EncryptionSettings>>
    {
        [NonSerialized]
        private EncryptionBase _actualEncryption;

        public EncryptionBase encryption { get; set; }

        [XmlIgnore]
        public EncryptionBase actualEncryption
        {
            get { return _actualEncryption ?? (_actualEncryption = encryption ?? new NullEncryption()); }
        }

        public void changeEncryption(EncryptionBase newEncryption)
        {
            _actualEncryption = newEncryption ?? new NullEncryption();
        }
    }
}
