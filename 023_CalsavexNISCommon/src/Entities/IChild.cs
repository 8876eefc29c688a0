/*
 * An identified entity that refers to its parents by id only.
 */
using System.Collections.Generic;

namespace Calsavex.NIS.Common.Entities
{
    public interface IChild : IIdentifiable
    {
        IEnumerable<long> ParentIds { get; }
    }
}
