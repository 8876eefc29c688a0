/*
 * Message_with_Confirmation_Request wraps an ordinary Message. It can also add an empty
 * Remove_reject_option element, which is present or absent.
 */
using System;
using System.Xml.Serialization;

namespace CalreVan.OAXMLMessages
{
    [Serializable()]
    [XmlRoot(ElementName = "Message_with_Confirmation_Request")]
    public class MessageWithConfirmationRequest : OAPServiceBody
    {
        public MessageWithConfirmationRequest()
        {
        }

        [XmlElement("Remove_reject_option")]
        public MessageWithConfirmationReQuestRemoveReject RemoveRejectOption { get; set; }
        [XmlElement("Message")]
        public Message Message { get; set; }

        [XmlIgnore]
        public override OAPMessageAction MessageEnumType => OAPMessageAction.Message_With_Confirmation_Request;

        /// <summary>
        /// Remove_reject_option is written only when it is set, and since its class has no members,
        /// the element is always empty.
        /// </summary>
        public bool ShouldSerializeRemoveRejectOption() => this.RemoveRejectOption != null;
    }

    [Serializable()]
    public class MessageWithConfirmationReQuestRemoveReject
    {
        public MessageWithConfirmationReQuestRemoveReject()
        {
        }
    }
}
