public enum PriorityQueue
{
    /// <summary>
    /// Aliases reuse these values, so Command and IceAlarm both equal High, 0.
    /// </summary>
    High = 0,
    Medium = 1,
    Low = 2,

    /// <summary>
    /// Names that callers use for the three levels; the working queues serve only High, Medium
    /// and Low, so each of these stands for one of them.
    /// </summary>
    Priority = High,
    Command = High,
    IceAlarm = High,
    FastAccess = Medium,
    IndependentCommand = Low
}
