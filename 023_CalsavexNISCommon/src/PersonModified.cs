namespace Calsavex.NIS.Common
{
    /// <summary>
    /// NONE is 0, so a default-initialised value means no change.
    /// </summary>
    public enum PersonModified
    {
        NONE = 0,
        ADDED = 1,
        MODIFIED = 2,
        REMOVED = 3
    }
}
