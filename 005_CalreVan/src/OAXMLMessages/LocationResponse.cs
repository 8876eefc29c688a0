/*
 * Location_Response holds its locations inside one Location_Data element, with one Location child
 * per list item.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace CalreVan.OAXMLMessages
{
    [Serializable()]
    [XmlRoot(ElementName = "Location_Response")]
    public class LocationResponse : OAPServiceBody
    {
        public LocationResponse()
        {
        }

        /// <summary>
        /// A null list writes no Location_Data wrapper at all, while an empty list writes an empty
        /// wrapper.
        /// </summary>
        [XmlArray("Location_Data")]
        [XmlArrayItem("Location", typeof(Location))]
        public List<Location> Locations { get; set; }

        [XmlIgnore]
        public override OAPMessageAction MessageEnumType => OAPMessageAction.OAXMLLocationResponse;
    }
}
