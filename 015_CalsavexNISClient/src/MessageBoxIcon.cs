/*
 * Four message box icon kinds, with None as the zero default.
 */
namespace Calsavex.NIS.Client
{
    public enum MessageBoxIcon
    {
        None,
        Information,
        Warning,
        Error
    }
}
