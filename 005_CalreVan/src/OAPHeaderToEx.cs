using System;
using System.Xml.Serialization;

namespace CalreVan
{
    /// <summary>
    /// Obiekt adresata wiadomości
    /// </summary>
    [Serializable]
    public class OAPHeaderToEx
    {
        /// <summary>
        /// Adres URL do klienta
        /// </summary>
        [XmlElement("Addr")]
        public string Address { get; set; }
        /// <summary>
        /// Numer ID klienta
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
