/*
 * Keeps an in-memory, thread-safe cache of a source repository, keyed by the id the reader
 * extracts from each item. The cache is filled from the source on first access. After that, adds,
 * removes and updates change only the cache, while a full set also writes the items to the source.
 * Reads come from the cache, and the full listing is ordered by id.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Calsavex.NIS.Common.Helpers;

namespace Calsavex.NIS.Common.Repositories
{
    public class ConcurrentRepository<TId, TItem> : RepositoryBase<TId, TItem>
    {
        private ConcurrentDictionary<TId, TItem> _dictionary;
        private IIdReader<TId, TItem> _reader;
        private IRepository<TId, TItem> _source;

        public ConcurrentRepository(IIdReader<TId, TItem> reader, IRepository<TId, TItem> source)
        {
            if (reader == null)
                throw new ArgumentNullException(nameof(reader));
            if (source == null)
                throw new ArgumentNullException(nameof(source));

            _reader = reader;
            _source = source;
        }

        private ConcurrentDictionary<TId, TItem> Dictionary
        {
            get
            {
                if (_dictionary != null)
                    return _dictionary;

                var created = new ConcurrentDictionary<TId, TItem>();
                // When items share an id, only the first one read is kept.
                foreach (var item in ((IReadOnlyRepository<TId, TItem>)_source).GetAll())
                {
                    var id = _reader.ReadId(item);
                    created.TryAdd(id, item);
                }

                // Exactly one dictionary is published, and only once it is filled. A thread that
                // loses the exchange returns the winner's instance.
                var existing = Interlocked.CompareExchange(ref _dictionary, created, null);
                if (existing != null)
                    return existing;

                return created;
            }
        }

        protected override bool TryAddCore(TItem item)
        {
            var id = _reader.ReadId(item);
            return Dictionary.TryAdd(id, item);
        }

        /// <summary>
        /// Every item is attempted. The result is true only if all were added, so one duplicate id
        /// gives false while the other items still go in.
        /// </summary>
        protected override bool TryAddCore(IEnumerable<TItem> items)
        {
            var result = true;
            foreach (var item in items)
            {
                var id = _reader.ReadId(item);
                result &= Dictionary.TryAdd(id, item);
            }

            return result;
        }

        protected override bool TryRemoveCore(TItem item)
        {
            var id = _reader.ReadId(item);
            return Dictionary.TryRemove(id, out TItem removed);
        }

        /// <summary>
        /// As with adding, all items are tried, and a single missing id makes the result false.
        /// </summary>
        protected override bool TryRemoveCore(IEnumerable<TItem> items)
        {
            var result = true;
            foreach (var item in items)
            {
                var id = _reader.ReadId(item);
                result &= Dictionary.TryRemove(id, out TItem removed);
            }

            return result;
        }

        /// <summary>
        /// Returns the first match in the dictionary's enumeration order, which is unspecified, or
        /// default when nothing matches.
        /// </summary>
        protected override TItem GetCore(Func<TItem, bool> predicate)
        {
            foreach (var item in Dictionary.Values)
            {
                if (predicate(item))
                    return item;
            }

            return default(TItem);
        }

        /// <summary>
        /// A missing id yields default(TItem).
        /// </summary>
        protected override TItem GetCore(TId id)
        {
            Dictionary.TryGetValue(id, out TItem item);
            return item;
        }

        protected override IEnumerable<TItem> GetAllCore(Func<TItem, bool> predicate)
        {
            var result = new List<TItem>();
            foreach (var item in Dictionary.Values)
            {
                if (predicate(item))
                    result.Add(item);
            }

            return result;
        }

        /// <summary>
        /// Copies into a SortedDictionary so items come back ordered by id under TId's default
        /// comparer.
        /// </summary>
        protected override IEnumerable<TItem> GetAllCore()
        {
            var sorted = new SortedDictionary<TId, TItem>(Dictionary);
            return sorted.Values;
        }

        /// <summary>
        /// The cache is cleared before it is refilled, so concurrent readers may briefly see it
        /// empty or partial. The items are enumerated twice, once for the cache and once for the
        /// source, and only the cache result is returned.
        /// </summary>
        protected override bool TrySetCore(IEnumerable<TItem> items)
        {
            Dictionary.Clear();
            var result = TryAddCore(items);
            _source.TrySet(items);
            return result;
        }

        protected override bool TryUpdateCore(TId id, TItem newItem, TItem comparisonItem)
        {
            return Dictionary.TryUpdate(id, newItem, comparisonItem);
        }

        /// <summary>
        /// Runs the synchronous set on a thread-pool task.
        /// </summary>
        protected override Task<bool> TrySetCoreAsync(IEnumerable<TItem> items)
        {
            return Task.Run(() => TrySetCore(items));
        }
    }
}
