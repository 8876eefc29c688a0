/*
 * How long a person is valid: indefinitely 0, until a date 1, or blocked 2.
 */
namespace Calsavex.NIS.Common
{
    public enum SaikPersonState
    {
        Indefinitely = 0,
        ToDate = 1,
        Blocked = 2
    }
}
