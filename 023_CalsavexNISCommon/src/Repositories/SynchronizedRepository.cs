using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Calsavex.NIS.Common.Repositories
{
    /// <summary>
    /// A store that is read and written whole (GetAllCore and TrySetCore); the other calls are
    /// built on those two under SyncRoot. It knows no ids, so Get by id and TryUpdate are not
    /// supported: a keyed cache (ConcurrentRepository) stands in front of it.
    /// </summary>
    public abstract class SynchronizedRepository<TId, TItem> : RepositoryBase<TId, TItem>
    {
        protected object SyncRoot { get; } = new object();

        protected override bool TryAddCore(TItem item) => TryAddCore(new[] { item });

        protected override bool TryAddCore(IEnumerable<TItem> items)
        {
            lock (SyncRoot)
            {
                return TrySetCore(GetAllCore().Concat(items).ToList());
            }
        }

        protected override bool TryRemoveCore(TItem item) => TryRemoveCore(new[] { item });

        protected override bool TryRemoveCore(IEnumerable<TItem> items)
        {
            lock (SyncRoot)
            {
                var all = GetAllCore().ToList();
                var removed = items.Count(i => all.Remove(i));
                return removed > 0 && TrySetCore(all);
            }
        }

        protected override TItem GetCore(Func<TItem, bool> predicate)
        {
            return GetAllCore().FirstOrDefault(predicate);
        }

        protected override TItem GetCore(TId id)
        {
            throw new NotSupportedException("A whole-file store is not keyed by id.");
        }

        protected override IEnumerable<TItem> GetAllCore(Func<TItem, bool> predicate)
        {
            return GetAllCore().Where(predicate).ToList();
        }

        protected override bool TryUpdateCore(TId id, TItem newItem, TItem comparisonItem)
        {
            throw new NotSupportedException("A whole-file store is not keyed by id.");
        }

        protected override Task<bool> TrySetCoreAsync(IEnumerable<TItem> items)
        {
            return Task.Run(() => TrySetCore(items));
        }
    }
}
