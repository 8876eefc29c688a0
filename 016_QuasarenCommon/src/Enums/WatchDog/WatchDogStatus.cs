namespace Quasaren.Common.Enums.WatchDog
{
    /// <summary>
    /// Whether the watchdog engine runs (see IWatchDog_Engine.Start and Stop).
    /// </summary>
    public enum WatchDogStatus
    {
        Stopped = 0,
        Running = 1
    }
}

namespace Quasaren.Common.Interfaces
{
    /// <summary>
    /// Where a supervised element is in its watchdog pass.
    /// </summary>
    public enum WatchDogStatusElement
    {
        None = 0,
        Idle,
        Start,
        Call,
        PROCESS
    }
}
