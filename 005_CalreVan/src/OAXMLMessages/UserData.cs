/*
 * XML message whose root element is User_data, carrying a single string Data element and
 * identified by the OAXMLUserData action.
 */
using System.Xml.Serialization;

namespace CalreVan.OAXMLMessages
{
    [System.Serializable]
    [XmlRoot("User_data")]
    public class UserData : Message
    {
        public UserData() { }

        [XmlIgnore]
        public override OAPMessageAction MessageEnumType { get { return OAPMessageAction.OAXMLUserData; } }

        [XmlElement("Data")]
        public string Data { get; set; }
    }
}
