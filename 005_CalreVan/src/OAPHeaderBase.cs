using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using CalreVan.Request.Client;
using CalreVan.Request;
using CalreVan.Interfaces;
using CalreVan.OAXMLMessages;

namespace CalreVan
{
    /// <summary>
    /// Header shared by client and server requests; optional elements are written only when set,
    /// through the ShouldSerialize methods below.
    /// </summary>
    [Serializable]
    [XmlRoot("Header")]
    [XmlInclude(typeof(OAPClientRequestHeader))]
    [XmlInclude(typeof(OAPServerHeader))]
    public class OAPHeaderBase : IOAPContentXML
    {


        public OAPHeaderBase()
        {
        }
        /// <summary>
        /// Numer ID klienta, który start usługę
        /// !! Aby nie powodować błędów jak się go serializuje to używane jest ID aktualnego klienta
        /// </summary>
        [XmlIgnore]
        [DefaultValue("0")]
        public string SenderNumber { set; get; }
        /// <summary>
        /// Okreslenie użytkownika którego dotyczy wiadomość (opcjonalnie)
        /// </summary>
        [XmlElement("User")]
        public OAPUser User { set; get; }
        /// <summary>
        /// Port na którym mają być wysyłane odpowiedzi dotyczące wiadomości
        /// </summary>
        [XmlElement("Port")]
        public int Port { set; get; }
        /// <summary>
        /// List of destination address.
        /// If this field is not filled the message will be sent to all users.
        /// In case one user is specified it is a simple message
        /// </summary>
        [XmlElement("ToEx")]
        public List<OAPHeaderToEx> ToExGroup { set; get; }
        /// <summary>
        /// Lista adresatów odsyłającej audit track log. Jeśli niepodany, log nie będzie wygenerowany
        /// </summary>
        [XmlElement("FromEx")]
        public List<OAPHeaderFromEx> FromExGroup { get; set; }
        [XmlElement("AvailabilityStatus")]
        public AvailabilityStatus Availability { get; set; }
        [XmlElement("DeliveryStatus")]
        public DeliveryStatus Delivery { get; set; }
        /// <summary>
        /// Adres użytkownika na przeznaczony na wysyłanie zwrotnych wiadomości. Nie jest wymagany aby nagłówek został przyjęty przez serwer OAP.
        /// </summary>
        [XmlElement("Addr")]
        public string Address { get; set; }

        [XmlElement("LogId")]
        public string LogID { get; set; }
        /// <summary>
        /// Message raw content
        /// </summary>
        public string ContentXml { get; set; }

        /// <summary>
        /// An empty recipient list is omitted just like null; per the summary, no ToEx means the
        /// message goes to all users.
        /// </summary>
        public bool ShouldSerializeToExGroup()
        {
            if (ToExGroup == null)
                return false;
            return ToExGroup.Count > 0;
        }
        public bool ShouldSerializeFromExGroup()
        {
            if (FromExGroup == null)
                return false;
            return FromExGroup.Count > 0;
        }
        /// <summary>
        /// Empty strings are omitted too, so the header never carries an empty Addr or LogId
        /// element.
        /// </summary>
        public bool ShouldSerializeAddress()
        {
            return !string.IsNullOrEmpty(Address);
        }
        public bool ShouldSerializeUser()
        {
            return User != null;
        }
        public bool ShouldSerializeLogID()
        {
            return !string.IsNullOrEmpty(LogID);
        }
        public bool ShouldSerializeAvailability()
        {
            return Availability != null;
        }
        public bool ShouldSerializeDelivery()
        {
            return Delivery != null;
        }
    }
}
