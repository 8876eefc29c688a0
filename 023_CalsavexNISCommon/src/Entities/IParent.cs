/*
 * An identified entity that refers to its children by id only.
 */
using System.Collections.Generic;
namespace Calsavex.NIS.Common.Entities
{
    public interface IParent : IIdentifiable
    {
        IEnumerable<long> ChildIds { get; }
    }
}
