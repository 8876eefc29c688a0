/*
 * Holds a first and last name, written as FirstName and LastName child elements under whatever
 * element contains this object.
 */
using System;
using System.Xml.Serialization;

namespace CalreVan.Request
{
    [Serializable]
    public class OAPHeaderUser
    {
        public OAPHeaderUser() { }
        
        [XmlElement("FirstName")]
        public string FirstName { get; set; }
        
        [XmlElement("LastName")]
        public string LastName { get; set; }
    }
}
