/*
 * Erase_Message body that adds nothing to Message beyond its own root name and action tag.
 */
using System;
using System.Xml.Serialization;

namespace CalreVan.OAXMLMessages
{
    [Serializable]
    [XmlRoot("Erase_Message")]
    public class EraseMessage : Message
    {
        [XmlIgnore]
        public override OAPMessageAction MessageEnumType => OAPMessageAction.OAXMLEraseMessage;
        public EraseMessage() { }
    }
}
