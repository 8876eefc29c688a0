/*
 * Internal enum with three values, off, su and on, in that order.
 */
namespace Calsavex.NIS.Client.Permissions.CaltetoPermission
{
    enum PINEnum
    {
        off,
        su,
        on
    }
}
