/*
 * Log levels numbered from one, running from Information at 1 to Debug at 4.
 */
namespace Seldelor.Utilities.Logger
{
    public enum LogsType
    {
        Information = 1,
        Warning,
        Error,
        Debug
    }
}
