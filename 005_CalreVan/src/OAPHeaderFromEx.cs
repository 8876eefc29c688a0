using System;
using System.Xml.Serialization;

namespace CalreVan
{
    /// <summary>
    /// Obiekt nadawcy wiadomości
    /// </summary>
    [Serializable]
    public class OAPHeaderFromEx
    {
        /// <summary>
        /// Numer ID Klienta
        /// </summary>
        [XmlElement("Number")]
        public string Number { get; set; }
        /// <summary>
        /// Adres MAC klienta
        /// </summary>
        [XmlElement("MAC")]
        public string MAC { get; set; }
    }
}
