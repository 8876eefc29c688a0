/*
 * An identified, named access group with flags for the no-access and full-access cases and the
 * permissions it grants.
 */
using Calsavex.NIS.Common.Entities;
using System.Collections.Generic;

namespace Calsavex.NIS.Common.AccessGroups
{
    public interface IAccessGroup : IIdentifiable, INameable
    {
        bool IsNoAccess { get; }
        bool IsFullAccess { get; }

        IEnumerable<IAccessPermission> AccessPermissions { get; }
    }
}
