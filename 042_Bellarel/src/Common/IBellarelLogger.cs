/*
 * Logging contract that takes event arguments for errors and information, or text with exception
 * arguments.
 */
namespace Bellarel.Common
{
    public interface IBellarelLogger
    {
        void Error(BellarelEventArgs ev);
        void Information(BellarelEventArgs ev);
        void Error(string text, BellarelExceptionEventArgs ev);
    }
}
