namespace Bellarel.Common
{
    /// <summary>
    /// Unknown comes first and is 0, so it is the value of a field that has never been set.
    /// </summary>
    public enum BellarelConnectionResult
    {
        Unknown,
        Connected,
        Disconnected,
        ConnectionLost,
        ConnectionError,
        ServerDisconnectedCauseServerNotRunning,

        // Names the server side uses for the same results.
        ServerDisconnected = ConnectionLost,
        CantConnect = ConnectionError
    }
    
}
