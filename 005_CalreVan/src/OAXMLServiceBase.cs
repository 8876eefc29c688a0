/*
 * The service element of an OAP body. It holds a lower-cased id, a version attribute and exactly
 * one payload. XmlChoiceIdentifier names the MessageEnumType member as the choice identifier for
 * the payload element's name. That value is derived from the payload itself.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using CalreVan.OAXMLMessages;
using CalreVan.Interfaces;

namespace CalreVan
{
    [Serializable]
    [XmlRoot("service", Namespace = "")]
    public class OAXMLServiceBase : IOAPContentXML
    {
        private OAPMessageAction action;
        /// <summary>
        /// Starts as the empty string, matching DefaultValue(""), so XmlSerializer omits the Id
        /// element until an id is set.
        /// </summary>
        private string serviceId = "";
        public OAXMLServiceBase()
        {
            // Every new service reports version "1.0" unless it is overwritten.
            this.ServiceVersion = "1.0";
        }
        /// <summary>
        /// Identyfikator usługi
        /// </summary>
        [XmlElement("Id"), DefaultValue("")]
        public string ServiceId
        {
            get => serviceId;
            set
            {
                // The id is always stored in lower case, so "ABC" and "abc" both become "abc" and
                // compare equal afterwards.
                serviceId = (value).ToLower();//Wszystkie mają być małymi literami w celu upewnienia się o tym
            }
        }
        /// <summary>
        /// Ciało usługi
        /// </summary>
        [XmlChoiceIdentifier("MessageEnumType")]
        [XmlElement("Message", typeof(Message))]
        [XmlElement("Interactive_Message", typeof(InteractiveMessage))]
        [XmlElement("Message_with_Confirmation_Request", typeof(MessageWithConfirmationRequest))]
        [XmlElement("Message_Confirmation_Response", typeof(MessageConfirmationResponse))]
        [XmlElement("Interactive_Message_Response", typeof(InteractiveMessageResponse))]
        [XmlElement("Status_Log", typeof(StatusLog))]
        [XmlElement("Availability_Status", typeof(AvailabilityStatus))]
        [XmlElement("Availability_Response", typeof(AvailabilityResponse))]
        [XmlElement("Availability_Query", typeof(AvailabilityQuery))]
        [XmlElement("Location_Response", typeof(LocationResponse))]
        [XmlElement("Delivery_Status", typeof(DeliveryStatus))]
        public OAPServiceBody MessageBody { get; set; }

        /// <summary>
        /// Wersja usługi
        /// </summary>
        [XmlAttribute("version")]
        public string ServiceVersion { get; set; }
        /// <summary>
        /// Typ wiadomości wewnętrzny w aplikacji. Nie służy do serializacji jest ukryty!!
        /// </summary>
        [XmlIgnore]
        public OAPMessageAction MessageEnumType
        {
            get
            {
                // Without a payload, the type is Unknown.
                if (MessageBody == null)
                    return OAPMessageAction.Unknown;
                // The type is taken from the payload itself, so it always matches the body
                // currently held.
                return MessageBody.MessageEnumType;
            }
            set { action = value; }
        }
        public string ContentXml { get; set; }
    }
}
