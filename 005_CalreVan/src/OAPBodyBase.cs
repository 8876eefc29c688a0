/*
 * The Body element of an OAP message, read and written by XmlSerializer. It carries a service
 * attribute and an optional nested service element. Its message type comes from that service
 * element when one is present.
 */
using CalreVan.Request.Client;
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using CalreVan.Interfaces;

namespace CalreVan
{
    [Serializable]
    [XmlInclude(typeof(OAPClientRequestBody))]
    [XmlRootAttribute(Namespace = "", ElementName = "Body")]
    public class OAPBodyBase : IOAPContentXML
    {
        /// <summary>
        /// Identyfikator usługi używany jak id subskrypcji
        /// </summary>
        [XmlAttribute("service")]
        public string Service { get; set; }
        /// <summary>
        /// Usługa.
        /// </summary>
        [XmlElement("service")]
        public OAXMLServiceBase OAService { set; get; }
        /// <summary>
        /// Identyfikator usługi aby możan wygodniej sprawdzić jaką usługę otrzymaliśmy
        /// </summary>
        [XmlIgnore]
        [DefaultValue("")]
        public string ServiceId
        {
            get
            {
                // With no nested service, the id is the empty string, never null, so callers can
                // compare it without a null check.
                if (OAService != null)
                    return OAService.ServiceId;
                return "";
            }
        }
        [XmlIgnore]
        public string ContentXml { get; set; }
        [XmlIgnore]
        public OAPMessageAction MessageType
        {
            get
            {
                if (OAService != null)
                    return OAService.MessageEnumType;
                // While OAService is null, the type last assigned through the setter is returned
                // instead.
                return message;
            }
            set
            {
                // The value is kept locally and also pushed into OAService when one exists. The
                // getter reads OAService first, so the local copy matters only while OAService is
                // null.
                this.message = value;
                if (OAService != null)
                    OAService.MessageEnumType = message;
            }
        }
        OAPMessageAction message;
        /// <summary>
        /// XmlSerializer calls this ShouldSerialize pattern method to decide whether to write the
        /// service element.
        /// </summary>
        public bool ShouldSerializeOAService()
        {
            // Supervision bodies never emit the service element, even when OAService is set.
            if (MessageType == OAPMessageAction.supervision)
                return false;
            return OAService != null;
        }
    }
}
