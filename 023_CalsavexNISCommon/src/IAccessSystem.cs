namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Marks a system of the access control, whose controllers are its children.
    /// </summary>
    public interface IAccessSystem
    {
    }
}
