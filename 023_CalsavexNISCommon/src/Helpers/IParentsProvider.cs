/*
 * Returns the parents of a child, chosen from a supplied collection.
 */
using System.Collections.Generic;

namespace Calsavex.NIS.Common.Helpers
{
    public interface IParentsProvider<T>
    {
        IEnumerable<T> GetParents(T child, IEnumerable<T> collection);
    }
}
