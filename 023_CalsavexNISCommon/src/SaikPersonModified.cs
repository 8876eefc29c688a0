namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Same numbering as PersonModified. NONE (0) is the default value.
    /// </summary>
    public enum SaikPersonModified
    {
        NONE = 0,
        ADDED = 1,
        MODIFIED = 2,
        REMOVED = 3
    }
}
