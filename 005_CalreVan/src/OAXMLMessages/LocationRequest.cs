/*
 * Location_Request has no child elements, so the root element alone forms the request, and its
 * kind is exposed through MessageEnumType.
 */
using System;
using System.Xml.Serialization;

namespace CalreVan.OAXMLMessages
{
    [Serializable()]
    [XmlRoot(ElementName = "Location_Request")]
    public class LocationRequest : OAPServiceBody
    {
        [XmlIgnore]
        public override OAPMessageAction MessageEnumType => OAPMessageAction.OAXMLLocationRequest;
    }
}
