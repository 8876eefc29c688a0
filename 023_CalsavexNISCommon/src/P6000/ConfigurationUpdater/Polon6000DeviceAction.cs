using System.ComponentModel;

namespace Calsavex.NIS.Common.P6000.ConfigurationUpdater
{
    /// <summary>
    /// The result of comparing configurations; InProgress is a state and not a comparison result.
    /// </summary>
    public enum Polon6000DeviceAction
    {
        [Description("Identical element")]
        Identical = 0,
        [Description("Added element")]
        Added = 1,
        [Description("Changed element")]
        Changed = 2,
        [Description("Deleted element")]
        Deleted = 3,
        [Description("In Progress")]
        InProgress = 4
    }
}
