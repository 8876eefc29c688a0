using System;
using System.Xml.Serialization;

namespace CalreVan.OAXMLMessages
{
    /// <summary>
    /// Alarm raised on a handset or a connected device.
    /// </summary>
    [Serializable]
    [XmlRoot("Alarm")]
    public class Alarm : Message
    {
        public Alarm() { }

        [XmlIgnore]
        public override OAPMessageAction MessageEnumType => OAPMessageAction.OAXMLAlarm;

        [XmlElement("Type")]
        public AlarmType Type { get; set; }

        [XmlElement("Description")]
        public string Description { get; set; }

        /// <summary>
        /// Present only when the alarm reports a low battery.
        /// </summary>
        [XmlElement("Low_battery")]
        public object LowBattery { get; set; }

        /// <summary>
        /// Time of the alarm as the device sends it.
        /// </summary>
        [XmlElement("Time")]
        public string Time { get; set; }
    }
}
