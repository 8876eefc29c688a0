namespace VSS.Common.ServiceStatus
{
    /// <summary>
    /// Base of a module's settings; EventModuleSettings adds the module's own values to it.
    /// </summary>
    public interface Settings
    {
    }
}
