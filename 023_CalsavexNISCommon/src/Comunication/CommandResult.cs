namespace Calsavex.NIS.Common.Comunication
{
    /// <summary>
    /// Positional: notFound is 0, so a default result is notFound, not initialState.
    /// </summary>
    public enum CommandResult
    {
        notFound,
        isWorking,
        isFinish,
        errorResult,
        initialState,
        acceptStop,
    }

}
