namespace Calsavex.NIS.Client.ActionTriggers
{
    /// <summary>
    /// Underlying values follow declaration order from 0, so inserting or reordering members
    /// renumbers them.
    /// </summary>
    public enum TriggerType
    {
        LogApp,
        LogCategory,
        Log,
        State,
        Schedule,
        ButtonOrCommand,
        Variable,
        VirtualZone,
        IdleTimeout,
        Trigger,
        /// <summary>
        /// The operators' application events: the editor slot of LogApp.
        /// </summary>
        LogAccountApp = LogApp
    }
}
