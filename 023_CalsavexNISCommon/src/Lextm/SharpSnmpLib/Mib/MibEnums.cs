/*
 * Enums for MIB definitions that give the definition kind, the access level and the status.
 * Unknown, NotAccessible and Current are their zero defaults.
 */
namespace Lextm.SharpSnmpLib.Mib
{
    public enum DefinitionType
    {
        Unknown,
        OidValueAssignment,
        Scalar,
        Table,
        Entry,
        Column
    }

    public enum MaxAccess
    {
        NotAccessible,
        AccessibleForNotify,
        ReadOnly,
        ReadWrite,
        ReadCreate,
        Read
    }

    public enum Status
    {
        Current,
        Deprecated,
        Obsolete,
        Mandatory,
        Optional
    }
}
