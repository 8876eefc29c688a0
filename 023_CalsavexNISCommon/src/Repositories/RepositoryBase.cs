using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Calsavex.NIS.Common.Repositories
{
    /// <summary>
    /// Passes every repository call to the matching Core method of the derived store.
    /// </summary>
    public abstract class RepositoryBase<TId, TItem> : IRepository<TId, TItem>
    {
        public bool TryAdd(TItem item) => TryAddCore(item);

        public bool TryAdd(IEnumerable<TItem> items) => TryAddCore(items);

        public bool TryRemove(TItem item) => TryRemoveCore(item);

        public bool TryRemove(IEnumerable<TItem> items) => TryRemoveCore(items);

        public TItem Get(Func<TItem, bool> predicate) => GetCore(predicate);

        public TItem Get(TId id) => GetCore(id);

        public IEnumerable<TItem> GetAll(Func<TItem, bool> predicate) => GetAllCore(predicate);

        public IEnumerable<TItem> GetAll() => GetAllCore();

        public bool TrySet(IEnumerable<TItem> items) => TrySetCore(items);

        public Task<bool> TrySetAsync(IEnumerable<TItem> items) => TrySetCoreAsync(items);

        public bool TryUpdate(TId id, TItem newItem, TItem comparisonItem) => TryUpdateCore(id, newItem, comparisonItem);

        protected abstract bool TryAddCore(TItem item);

        protected abstract bool TryAddCore(IEnumerable<TItem> items);

        protected abstract bool TryRemoveCore(TItem item);

        protected abstract bool TryRemoveCore(IEnumerable<TItem> items);

        protected abstract TItem GetCore(Func<TItem, bool> predicate);

        protected abstract TItem GetCore(TId id);

        protected abstract IEnumerable<TItem> GetAllCore(Func<TItem, bool> predicate);

        protected abstract IEnumerable<TItem> GetAllCore();

        protected abstract bool TrySetCore(IEnumerable<TItem> items);

        protected abstract bool TryUpdateCore(TId id, TItem newItem, TItem comparisonItem);

        protected abstract Task<bool> TrySetCoreAsync(IEnumerable<TItem> items);
    }
}
