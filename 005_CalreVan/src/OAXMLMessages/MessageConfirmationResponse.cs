/*
 * Message_Confirmation_Response root element that returns a status and a priority for a message
 * that asked for confirmation. The Priority element is bound to the Priotity property, and
 * MessageEnumType stays out of the XML.
 */
using System;
using System.Xml.Serialization;

namespace CalreVan.OAXMLMessages
{
    [Serializable()]
    [XmlRoot(ElementName = "Message_Confirmation_Response")]
    public class MessageConfirmationResponse : OAPServiceBody
    {
        public MessageConfirmationResponse()
        {
        }

        [XmlElement("Status")]
        public MCResponseStatus Status { get; set; }
        [XmlElement("Priority")]
        public int Priotity { get; set; }

        [XmlIgnore]
        public override OAPMessageAction MessageEnumType => OAPMessageAction.MessageConfirmationResponse;
    }
}
