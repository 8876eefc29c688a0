/*
 * Log levels are numbered from 1, so default(LogsType) is 0 and matches no named level.
 */
namespace Quasaren.Common.QuasarenLogger
{
    public enum LogsType
    {
        Information = 1,
        Warning = 2,
        Error = 3,
        Debug = 4,
    }
}
