/*
 * Single location record with a code, type, time, data, description and triggered value; each is a
 * plain get/set over a private backing field and is written as a child element.
 */
using System;
using System.Xml.Serialization;

namespace CalreVan.OAXMLMessages
{
    [Serializable]
    [XmlRoot("Location")]
    public class Location
    {
        public Location() { }

        private string codeField;
        private string typeField;
        private int timeField;
        private string dataField;
        private string descriptionField;
        private object triggeredField;

        [XmlElement("Code")]
        public string Code
        {
            get => this.codeField;
            set => this.codeField = value;
        }

        [XmlElement("Type")]
        public string Type
        {
            get => this.typeField;
            set => this.typeField = value;
        }

        /// <summary>
        /// Time is an int, so a missing Time element leaves it at 0.
        /// </summary>
        [XmlElement("Time")]
        public int Time
        {
            get => this.timeField;
            set => this.timeField = value;
        }

        [XmlElement("Data")]
        public string Data
        {
            get => this.dataField;
            set => this.dataField = value;
        }

        [XmlElement("Description")]
        public string Description
        {
            get => this.descriptionField;
            set => this.descriptionField = value;
        }

        /// <summary>
        /// Typed as object, so a deserialized value keeps whatever raw form the serializer produces
        /// rather than a converted type.
        /// </summary>
        [XmlElement("Triggered")]
        public object Triggered
        {
            get => this.triggeredField;
            set => this.triggeredField = value;
        }
    }
}
