/*
 * Availability_Activation message body carrying its fixed action tag and any number of Status
 * entries.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace CalreVan.OAXMLMessages
{
    [Serializable]
    [XmlRoot("Availability_Activation")]
    public class AvailabilityActivation : OAPServiceBody
    {
        [XmlIgnore]
        public override OAPMessageAction MessageEnumType => OAPMessageAction.OAXMLAvailabilityActivation;
        public AvailabilityActivation() { }

        /// <summary>
        /// Each status is written as a sibling Status element directly under the root, with no
        /// wrapper element.
        /// </summary>
        [XmlElement("Status", typeof(Status))]
        public List<Status> Statuses { get; set; }
    }
}
