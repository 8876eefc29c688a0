/*
 * Input_Activity message built on Message, adding an input status and a free-text description; its
 * action tag is kept out of the XML.
 */
using System;
using System.Xml.Serialization;

namespace CalreVan.OAXMLMessages
{
    [Serializable]
    [XmlRoot("Input_Activity")]
    public class InputActivity : Message
    {
        [XmlIgnore]
        public override OAPMessageAction MessageEnumType => OAPMessageAction.OAXMLInputActivity;
        
        public InputActivity() { }

        [XmlElement("Status")]
        public InputStatus Status { get; set; }

        [XmlElement("Description")]
        public string Description { get; set; }

    }
}
