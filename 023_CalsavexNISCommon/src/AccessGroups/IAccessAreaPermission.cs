/*
 * A permission tied to one access area, which it names by a long id.
 */
namespace Calsavex.NIS.Common.AccessGroups
{
    public interface IAccessAreaPermission : IAccessPermission
    {
        long AccessAreaId { get; }
    }
}
