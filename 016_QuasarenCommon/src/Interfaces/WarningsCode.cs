/*
 * Lists warning levels; NoWarnings is an alias that shares OK's value, zero.
 */
namespace Quasaren.Common.Interfaces
{
    public enum WarningsCode
    {
        OK,
        Warning,
        Error,
        Null,
        None,
        Sign,
        Info,
        Debug,
        DETAIL,

        NoWarnings = OK,
    }
}
