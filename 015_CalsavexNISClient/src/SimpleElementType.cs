namespace Calsavex.NIS.Client
{
    /// <summary>
    /// The highest number a panel's simple element may take: a Siemens door, as the door editor
    /// allows by default.
    /// </summary>
    public enum SimpleElementType : long
    {
        Door = 128
    }
}
