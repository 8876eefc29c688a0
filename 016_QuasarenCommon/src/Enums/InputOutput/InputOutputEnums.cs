namespace Quasaren.Common.Enums.InputOutput
{
    /// <summary>
    /// State a scenario input reports: Off (open contact) or On (closed contact, the input
    /// fires), or a pulse edge.
    /// </summary>
    public enum InputOutputState
    {
        Off = 0,
        On = 1,
        LowImpuls,
        HighImpuls,
        ON_RISING_EDGE,

        Open = Off,
        OFF = Off,
        Closed = On,
        ON = On,
        True = On
    }

    /// <summary>
    /// Edge a stream supervisor reacts to: a watched stream was lost (State_0) or all watched
    /// streams are connected again (State_1).
    /// </summary>
    public enum StreamSupervisorOperationType
    {
        Lost = 0,
        AllRecover = 1,

        State_0 = Lost,
        State_1 = AllRecover
    }

    /// <summary>
    /// Operation a scenario output performs on an action counter.
    /// </summary>
    public enum ActionCounterOutputOperationType
    {
        Increment = 0,
        Decrement,
        SetValue,
        Reset
    }
}
