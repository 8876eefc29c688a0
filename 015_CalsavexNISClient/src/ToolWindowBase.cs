using Calsavex.NIS.Client.Configuration;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Base of the client's dialogs and tool windows. As a NotClosingWindow it closes only through
    /// DoClose or by setting DialogResult.
    /// </summary>
    public class ToolWindowBase : NotClosingWindow
    {
    }
}
