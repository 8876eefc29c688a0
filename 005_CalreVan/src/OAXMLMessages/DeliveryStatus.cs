/*
 * Delivery_Status message body holding a single Status entry and the fixed delivery-status action
 * tag, which is kept out of the XML.
 */
using System;
using System.Xml.Serialization;

namespace CalreVan.OAXMLMessages
{
    [Serializable]
    [XmlRoot("Delivery_Status")]
    public class DeliveryStatus : OAPServiceBody
    {
        public DeliveryStatus() { }
        [XmlIgnore]
        public override OAPMessageAction MessageEnumType => OAPMessageAction.OAXMLDeliveryStatus;

        [XmlElement("Status", typeof(Status))]
        public Status StatusField { get; set; }

        /// <summary>
        /// Returns true only when StatusField is set.
        /// </summary>
        public bool ShouldSerializeStatus()
        {
            return StatusField != null;
        }
    }
}
