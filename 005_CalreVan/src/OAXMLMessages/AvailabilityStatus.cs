/*
 * Availability_Status message body carrying the current and previous checksums and one Status
 * entry; PrevChecksum is written only when a status is present.
 */
using System;
using System.Xml.Serialization;

namespace CalreVan.OAXMLMessages
{
    [Serializable]
    [XmlRoot("Availability_Status")]
    public class AvailabilityStatus : OAPServiceBody
    {
        [XmlIgnore]
        public override OAPMessageAction MessageEnumType => OAPMessageAction.OAXMLAvailabilityStatus;
        public AvailabilityStatus() { }

        [XmlElement("Checksum")]
        public object Checksum { get; set; }

        [XmlElement("PrevChecksum")]
        public object PrevChecksum { get; set; }

        [XmlElement("Status", typeof(Status))]
        public Status StatusField { get; set; }

        public bool ShouldSerializeStatus()
        {
            return StatusField != null;
        }

        /// <summary>
        /// The serializer calls this for PrevChecksum, so a message without StatusField leaves
        /// PrevChecksum out even when it is set.
        /// </summary>
        public bool ShouldSerializePrevChecksum()
        {
            return StatusField != null;
        }
    }
}
