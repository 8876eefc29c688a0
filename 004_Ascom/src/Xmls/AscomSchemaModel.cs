/*
 * XML model for a location tree. No level class adds anything to AscomNismXmlLocation, so every
 * level can hold named child lists of every level, and nesting can go to any depth.
 */
using Ascom.Communication;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Ascom.Xmls
{
    [Serializable]
    public class AscomNismXmlLocationBuilding : AscomNismXmlLocation
    {
    }

    [Serializable]
    public class AscomNismXmlLocationFloor : AscomNismXmlLocation
    {
    }

    [Serializable]
    public class AscomNismXmlLocationCorridor : AscomNismXmlLocation
    {
    }

    [Serializable]
    public class AscomNismXmlLocationRoom : AscomNismXmlLocation
    {
    }

    [Serializable]
    public class AscomNismXmlLocationBed : AscomNismXmlLocation
    {
    }

    [Serializable]
    public class AscomNismXmlLocationToilet : AscomNismXmlLocation
    {
    }

    [Serializable]
    public class AscomNismXmlLocation
    {
        /// <summary>
        /// Each list below collects repeated child elements of its name, such as room, directly
        /// under this element with no wrapper element.
        /// </summary>
        [XmlAttribute("name")]
        public string Name { get; set; }
        [XmlElement(ElementName = "building")]
        public List<AscomNismXmlLocationBuilding> Buildings { get; set; }
        [XmlElement(ElementName = "floor")]
        public List<AscomNismXmlLocationFloor> Floors { get; set; }
        [XmlElement(ElementName = "corridor")]
        public List<AscomNismXmlLocationCorridor> Corridors { get; set; }
        [XmlElement(ElementName = "room")]
        public List<AscomNismXmlLocationRoom> Rooms { get; set; }
        [XmlElement(ElementName = "bed")]
        public List<AscomNismXmlLocationBed> Beds { get; set; }
        [XmlElement(ElementName = "toilet")]
        public List<AscomNismXmlLocationToilet> Toilets { get; set; }
    }
}
