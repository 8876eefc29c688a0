/*
 * Three access group categories: Mutable 0, NoAccess 1 and FullAccess 2. Admin and Editable are
 * aliases of 2 and 0.
 */
using Calsavex.NIS.Common.AccessGroups;

namespace Calsavex.NIS.Common.AccessGroups
{
    public enum AccessGroupCategory
    {
        Mutable,
        NoAccess,
        FullAccess,
        [System.Xml.Serialization.XmlIgnore] Admin = FullAccess,
        [System.Xml.Serialization.XmlIgnore] Editable = Mutable
    }
}
