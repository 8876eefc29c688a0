/*
 * Access kinds 0 to 2: read, write or both.
 */
namespace Calsavex.NIS.Common.Listec
{
    public enum ListecCommandAccess : int
    {
        Read,
        Write,
        ReadWrite
    }
}
