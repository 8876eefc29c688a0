/*
 * Phases an event passes through; the zero default is None, not Start.
 */
namespace Quasaren.Common.Base.Motion
{
    public enum EventsState
    {
        None = 0,
        Start = 1,
        Continues = 2,
        Stop = 3
    }
}
