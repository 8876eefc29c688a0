/*
 * Message kinds are numbered from Error at 0. Critical has the value 6, after None, so comparing
 * the numbers does not rank severity.
 */
namespace Quasaren.Common.Static
{
    public enum MessageType
    {
        Error = 0,
        Warning = 1,
        Information = 2,
        Debug = 3,
        TestMode = 4,
        None = 5,
        Critical = 6,
    }
}
