/*
 * Extends the read-only repository with writes that return success as bool. It can add or remove
 * one item or many, and replace the whole set sync or async. It can also update by id using a new
 * item and a comparison item.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Calsavex.NIS.Common.Repositories
{
    public interface IRepository<TId, TItem> : IReadOnlyRepository<TId, TItem>
    {
        bool TryAdd(TItem item);

        bool TryAdd(IEnumerable<TItem> items);

        bool TryRemove(TItem item);

        bool TryRemove(IEnumerable<TItem> items);

        bool TrySet(IEnumerable<TItem> items);

        Task<bool> TrySetAsync(IEnumerable<TItem> items);

        bool TryUpdate(TId id, TItem newItem, TItem comparisonItem);
    }
}
