/*
 * Output_Activity is a Message with an extra Activation element that gives an output type and a
 * duration. It inherits every Message element and ShouldSerialize rule, but reports its own kind.
 */
using System;
using System.Xml.Serialization;

namespace CalreVan.OAXMLMessages
{
    [Serializable()]
    [XmlRoot(ElementName = "Output_Activity")]
    public class OutputActivity : Message
    {
        [XmlIgnore]
        public override OAPMessageAction MessageEnumType => OAPMessageAction.OAXMLOutputActivity;

        public OutputActivity()
        {
        }

        [XmlElement("Activation")]
        public Activation Activation { get; set; }
    }

    [Serializable()]
    public class Activation
    {
        [XmlElement("Type")]
        public OutputActivityType Type { get; set; }
        /// <summary>
        /// Duration has no ShouldSerialize method, so it is always written, as 0 when unset.
        /// </summary>
        [XmlElement("Duration")]
        public int Duration { get; set; }
    }
}
