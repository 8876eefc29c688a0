/*
 * Availability_Query message body with no fields of its own; only its root name and its action tag
 * identify it.
 */
using System;
using System.Xml.Serialization;

namespace CalreVan.OAXMLMessages
{
    [Serializable]
    [XmlRoot("Availability_Query")]
    public class AvailabilityQuery : OAPServiceBody
    {
        [XmlIgnore]
        public override OAPMessageAction MessageEnumType => OAPMessageAction.OAXMLAvailabilityQuery;
        public AvailabilityQuery() { }
    }
}
