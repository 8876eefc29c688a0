namespace Calsavex.NIS.Common.Counters
{
    /// <summary>
    /// Ok is 0 and the default. The other members are positional, up to UnexceptedError at 17.
    /// </summary>
    public enum CounterResult
    {
        Ok,
        DeviceIsNull,
        DeviceHaveDefaultId,
        DeviceDisconnected,
        DeviceNotFound,
        DeviceExist,
        DeviceExistWithDifferentName,
        DeviceExistWithDifferentCounters,
        CounterEmpty,
        CounterRemoved,
        CounterVariableRemoved,
        CounterHaveDefaultId,
        CounterNotFound,
        CounterExist,
        CounterExistWithDifferentName,
        CounterExistWithDifferentValue,
        CounterExistWithDifferentVariables,
        UnexceptedError
    }
}
