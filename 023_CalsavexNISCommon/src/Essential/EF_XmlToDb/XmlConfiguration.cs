/*
 * Adds a Type string to SimpleConfiguration; GenericToXmlConfiguration fills it with the
 * serialized object's runtime class name.
 */
using System.ComponentModel.DataAnnotations;

namespace Calsavex.NIS.Common.Essential.EF_XmlToDb
{
    public abstract class XmlConfiguration : SimpleConfiguration
    {
        public XmlConfiguration() { }

        public string Type { get; set; }
    }
}
