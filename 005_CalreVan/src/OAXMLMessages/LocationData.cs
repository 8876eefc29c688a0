/*
 * Location_Data message body listing locations; each is written as a repeated Location element
 * directly under the root, with no wrapper.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace CalreVan.OAXMLMessages
{
    [Serializable]
    [XmlRoot("Location_Data")]
    public class LocationData : OAPServiceBody
    {
        public LocationData() { }

        [XmlIgnore]
        public override OAPMessageAction MessageEnumType => OAPMessageAction.OAXMLLocationData;

        [XmlElement("Location")]
        public List<Location> Locations { get; set; }
    }
}
