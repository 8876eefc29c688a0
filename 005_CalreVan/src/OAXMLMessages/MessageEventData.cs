/*
 * Models the Event_Data block of a Message: a priority string plus lists of event types,
 * locations, icons and assignments, all held as strings. Message.IsAlert treats any non-null
 * instance as an alert. Message.ToString reads the Description of each type and location.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace CalreVan.OAXMLMessages
{
    [Serializable()]
    public class MessageEventData
    {
        public MessageEventData() { }

        [XmlElement("Priority")]
        public string Priority { get; set; }

        /// <summary>
        /// Because this list uses XmlElement, each entry is written as a repeated Type element
        /// directly inside Event_Data, with no wrapper.
        /// </summary>
        [XmlElement("Type")]
        public List<MessageEventDataType> Types { get; set; }

        [XmlElement("Location")]
        public List<MessageEventDataLocation> Locations { get; set; }

        /// <summary>
        /// Unlike the other lists, Icons is wrapped in a single Icons element. With no XmlArrayItem
        /// name given, each entry is written as a MessageEventDataIcon element.
        /// </summary>
        [XmlArray("Icons")]
        public List<MessageEventDataIcon> Icons { get; set; }

        [XmlElement("Assignment")]
        public List<MessageEventDataAssignment> Assignments { get; set; }
    }

    [Serializable()]
    public class MessageEventDataType
    {
        public MessageEventDataType() { }

        [XmlElement("Id")]
        public string Id { get; set; }

        [XmlElement("Description")]
        public string Description { get; set; }
    }

    [Serializable()]
    public class MessageEventDataLocation
    {
        public MessageEventDataLocation() { }

        [XmlElement("Parent_Id")]
        public string ParentId { get; set; }

        [XmlElement("Id")]
        public string ID { get; set; }

        [XmlElement("Description")]
        public string Description { get; set; }

        [XmlElement("Short_Description")]
        public string ShortDescription { get; set; }
    }

    [Serializable()]
    public class MessageEventDataIcon
    {
        public MessageEventDataIcon() { }

        [XmlElement("Url")]
        public string URL { get; set; }

        [XmlElement("Revision")]
        public string Revision { get; set; }
    }

    [Serializable()]
    public class MessageEventDataAssignment
    {
        public MessageEventDataAssignment() { }

        [XmlElement("Current_level")]
        public string CurrentLevel { get; set; }

        [XmlElement("Response_timeout")]
        public string ResponseTimeout { get; set; }
    }
}
