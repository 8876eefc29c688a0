/*
 * Two levels numbered from zero: All is 0 and Message is 1.
 */
namespace Seldelor.Utilities.Logger
{
    public enum ExType
    {
        All = 0,
        Message = 1
    }
}
