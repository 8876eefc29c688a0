/*
 * Kind of change made to a Saik person, from NONE 0 to REMOVED 3, plus a set of XmlIgnore aliases.
 */
namespace Calsavex.NIS.Common
{
    public enum SaikPersonModified
    {
        NONE = 0,
        ADDED = 1,
        MODIFIED = 2,
        REMOVED = 3,
        [System.Xml.Serialization.XmlIgnore] None = NONE,
        [System.Xml.Serialization.XmlIgnore] NotModified = NONE,
        [System.Xml.Serialization.XmlIgnore] Unchanged = NONE,
        [System.Xml.Serialization.XmlIgnore] New = ADDED,
        [System.Xml.Serialization.XmlIgnore] IsNew = ADDED,
        [System.Xml.Serialization.XmlIgnore] Modified = MODIFIED,
        [System.Xml.Serialization.XmlIgnore] IsChanged = MODIFIED,
        [System.Xml.Serialization.XmlIgnore] PersonChanged = MODIFIED,
        /// <summary>
        /// AddCard maps to MODIFIED 2 and RemoveCard to REMOVED 3. Once cast to int, removing a
        /// card and removing a person carry the same value and cannot be told apart.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore] AddCard = MODIFIED,
        [System.Xml.Serialization.XmlIgnore] Deleted = REMOVED,
        [System.Xml.Serialization.XmlIgnore] Removed = REMOVED,
        [System.Xml.Serialization.XmlIgnore] IsRemoved = REMOVED,
        [System.Xml.Serialization.XmlIgnore] RemoveCard = REMOVED
    }
}
