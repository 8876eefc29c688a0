namespace Calsavex.NIS.Common.AccessGroups
{
    /// <summary>
    /// One permission of an access group; the kinds derive from it.
    /// </summary>
    public interface IAccessPermission
    {
    }

    /// <summary>
    /// A ValbeBex permission given for a whole access area.
    /// </summary>
    public interface IValbeBexAccessAreaPermission : IValbeBexAccessPermission, IAccessAreaPermission
    {
    }
}
