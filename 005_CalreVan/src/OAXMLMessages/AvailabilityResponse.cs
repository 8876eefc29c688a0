/*
 * Availability_Response message body holding a status code, a user id, voice entries and a storage
 * address, alongside an action tag that is kept out of the XML.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace CalreVan.OAXMLMessages
{
    [Serializable]
    [XmlRoot("Availability_Response")]
    public class AvailabilityResponse : OAPServiceBody
    {
        [XmlIgnore]
        public override OAPMessageAction MessageEnumType => OAPMessageAction.OAXMLAvailabilityResponse;

        public AvailabilityResponse() { }

        [XmlElement("Code")]
        public StatusCode Code { get; set; }

        /// <summary>
        /// Typed as object, so the serializer does not convert its content to a fixed type.
        /// </summary>
        [XmlElement("UserID")]
        public object UserId { get; set; }

        [XmlElement("Voice")]
        public List<StatusVoice> Voices { get; set; }

        [XmlElement("Storage_Address")]
        public string StorageAddress { get; set; }
    }
}
