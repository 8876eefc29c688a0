using System;
using System.Xml.Serialization;

namespace CalreVan
{
    /// <summary>
    /// An object of the user information
    /// </summary>
    [Serializable]
    public class OAPUser
    {
        /// <summary>
        /// A parameterless constructor is required by XmlSerializer.
        /// </summary>
        public OAPUser()
        {

        }
        /// <summary>
        /// First name
        /// </summary>
        [XmlElement("FirstName")]
        public string FirstName { get; set; }
        /// <summary>
        /// Last name
        /// </summary>
        [XmlElement("LastName")]
        public string LastName { get; set; }
    }
}
