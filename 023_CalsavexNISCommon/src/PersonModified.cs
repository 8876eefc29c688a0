/*
 * Kind of change made to a person: NONE 0, ADDED 1, MODIFIED 2, REMOVED 3.
 */
namespace Calsavex.NIS.Common
{
    public enum PersonModified
    {
        NONE = 0,
        ADDED = 1,
        MODIFIED = 2,
        REMOVED = 3,
        /// <summary>
        /// The XmlIgnore aliases share values with their targets: New is 1, Deleted is 3 and
        /// NoChange is 0.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore] New = ADDED,
        [System.Xml.Serialization.XmlIgnore] Modified = MODIFIED,
        [System.Xml.Serialization.XmlIgnore] Deleted = REMOVED,
        [System.Xml.Serialization.XmlIgnore] NoChange = NONE
    }
}
