/*
 * A permission that carries a sequence of ValbeBex access rights.
 */
using System.Collections.Generic;

namespace Calsavex.NIS.Common.AccessGroups
{
    public interface IValbeBexAccessPermission : IAccessPermission
    {
        IEnumerable<IValbeBexAccessRight> AccessRights { get; }
    }
}
