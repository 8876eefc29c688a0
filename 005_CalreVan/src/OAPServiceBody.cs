/*
 * Abstract base for every payload carried inside a service element. The XmlInclude list lets
 * XmlSerializer handle each listed derived type when a property is typed as this base.
 * MessageEnumType gives the payload's message type; a derived type that does not override it
 * reports Message.
 */
using CalreVan.OAXMLMessages;
using System;
using System.Xml.Serialization;
using CalreVan.Interfaces;

namespace CalreVan
{
    [Serializable]
    [XmlInclude(typeof(Message))]
    [XmlInclude(typeof(LocationResponse))]
    [XmlInclude(typeof(AvailabilityStatus))]
    [XmlInclude(typeof(DeliveryStatus))]
    [XmlInclude(typeof(AvailabilityActivation))]
    [XmlInclude(typeof(AvailabilityQuery))]
    [XmlInclude(typeof(AvailabilityResponse))]
    [XmlInclude(typeof(MessageWithConfirmationRequest))]
    [XmlInclude(typeof(InteractiveMessage))]
    [XmlInclude(typeof(InteractiveMessageResponse))]
    [XmlInclude(typeof(MessageConfirmationResponse))]
    [XmlInclude(typeof(LocationData))]
    [XmlInclude(typeof(LocationRequest))]
    [XmlInclude(typeof(StatusLog))]
    public abstract class OAPServiceBody : IOAPServiceBody, IOAPContentXML
    {

        public OAPServiceBody()
        {

        }
        /// <summary>
        /// OAXMLServiceBase.MessageEnumType returns this value for its body, or Unknown when there
        /// is no body.
        /// </summary>
        [XmlIgnore]
        public virtual OAPMessageAction MessageEnumType
        {
            get { return OAPMessageAction.Message; }
        }
        public string ContentXml { get; set; }
    }
}
