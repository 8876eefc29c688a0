/*
 * Root Interactive_Message_Response element sent back for an interactive message. It carries the
 * data or user response text, an update status and a priority, while MessageEnumType gives its
 * kind and stays out of the XML.
 */
using System;
using System.Xml.Serialization;

namespace CalreVan.OAXMLMessages
{
    [Serializable()]
    [XmlRoot(ElementName = "Interactive_Message_Response")]
    public class InteractiveMessageResponse : OAPServiceBody
    {
        public InteractiveMessageResponse()
        {
        }

        [XmlElement("Data_response")]
        public string DataResponse { get; set; }
        [XmlElement("User_response")]
        public string UserResponse { get; set; }
        [XmlElement("Update_status")]
        public IMResponseUpdateStatus UpdateStatus { get; set; }
        [XmlElement("Priority")]
        public int Priority { get; set; }

        [XmlIgnore]
        public override OAPMessageAction MessageEnumType => OAPMessageAction.InteractiveMessageResponse;
    }
}
