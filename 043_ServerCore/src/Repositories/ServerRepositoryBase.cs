/*
 * Base for server repositories that wrap another IRepository held in Source. It forwards each add,
 * remove, get and update call to Source. TrySet also compares the incoming items with
 * Source.GetAll() before writing: IdComparer matches items, Reader orders them by id and
 * ItemComparer finds edits. After the write it raises RepositoryChanged if anything was added,
 * removed or changed. TrySave writes the source's own contents back to it.
 */
using Calsavex.NIS.Common.Helpers;
using Calsavex.NIS.Common.Repositories;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Server.Core.Repositories
{
    internal abstract class ServerRepositoryBase<TId, TItem> : IServerRepository<TId, TItem>
    {
        public event EventHandler<RepositoryChangedEventArgs<TItem>> RepositoryChanged;

        /// <summary>
        /// This constructor leaves Source null until a derived class assigns it through the
        /// protected setter, and every forwarding member needs Source set before it is called.
        /// </summary>
        protected ServerRepositoryBase(
            IIdReader<TId, TItem> reader,
            IEqualityComparer<TItem> idComparer,
            IEqualityComparer<TItem> itemComparer)
        {
            Reader = reader;

            IdComparer = idComparer;
            ItemComparer = itemComparer;
        }

        protected ServerRepositoryBase(
            IRepository<TId, TItem> source,
            IIdReader<TId, TItem> reader,
            IEqualityComparer<TItem> idComparer,
            IEqualityComparer<TItem> itemComparer)
            : this(reader, idComparer, itemComparer)
        {
            Source = source;
        }

        public IRepository<TId, TItem> Source { get; protected set; }
        public IIdReader<TId, TItem> Reader { get; private set; }
        public IEqualityComparer<TItem> IdComparer { get; private set; }
        public IEqualityComparer<TItem> ItemComparer { get; private set; }

        public virtual bool TryAdd(TItem item)
        {
            return Source.TryAdd(item);
        }

        public virtual bool TryAdd(IEnumerable<TItem> items)
        {
            return Source.TryAdd(items);
        }

        public virtual bool TryRemove(TItem item)
        {
            return Source.TryRemove(item);
        }

        public virtual bool TryRemove(IEnumerable<TItem> items)
        {
            return Source.TryRemove(items);
        }

        public virtual TItem Get(Func<TItem, bool> predicate)
        {
            return Source.Get(predicate);
        }

        public virtual TItem Get(TId id)
        {
            return Source.Get(id);
        }

        public virtual IEnumerable<TItem> GetAll(Func<TItem, bool> predicate)
        {
            return Source.GetAll(predicate);
        }

        public virtual IEnumerable<TItem> GetAll()
        {
            return Source.GetAll();
        }

        /// <summary>
        /// The incoming items are the new state and Source.GetAll() the old; for example, old {1,
        /// 2} and new {2, 3} give Added {3}, Removed {1}, and a Changed pair for id 2 only if
        /// ItemComparer finds the two differ.
        /// </summary>
        public virtual bool TrySet(IEnumerable<TItem> items)
        {
            var oldItems = Source.GetAll();

            var added = oldItems.Except(items, IdComparer);
            var removed = items.Except(oldItems, IdComparer);

            // Intersect yields elements of its first sequence, so triggers are new items and
            // conditions old ones; ordering both by the Reader's id lines each old item up with
            // its new counterpart.
            var triggers = items.Intersect(oldItems, IdComparer).OrderBy(i => Reader.ReadId(i));
            var conditions = oldItems.Intersect(items, IdComparer).OrderBy(i => Reader.ReadId(i));

            var triggerEnumerator = triggers.GetEnumerator();
            var conditionEnumerator = conditions.GetEnumerator();

            var possible = new List<Tuple<TItem, TItem>>();
            var changed = new List<Tuple<TItem, TItem>>();
            // Each tuple holds the old item as Item1 and the new one as Item2.
            while (triggerEnumerator.MoveNext() && conditionEnumerator.MoveNext())
            {
                possible.Add(new Tuple<TItem, TItem>(conditionEnumerator.Current, triggerEnumerator.Current));
                if (!ItemComparer.Equals(conditionEnumerator.Current, triggerEnumerator.Current))
                    changed.Add(new Tuple<TItem, TItem>(conditionEnumerator.Current, triggerEnumerator.Current));
            }

            // The local added holds old-only items and removed holds new-only ones, and they are
            // passed in swapped order. As a result, Added receives items only in the new set and
            // Removed those only in the old. Changed is a filled list, while Added and Removed
            // stay deferred queries.
            var args = new RepositoryChangedEventArgs<TItem>(changed, removed, added);
            // The comparison is built before writing because after Source.TrySet, Source.GetAll()
            // would already return the new items.
            var success = Source.TrySet(items);
            OnRepositioryChanged(args);
            return success;
        }

        public virtual Task<bool> TrySetAsync(IEnumerable<TItem> items)
        {
            // Runs TrySet on the thread pool, so the event may be raised on a pool thread.
            return Task.Run(() => TrySet(items));
        }

        /// <summary>
        /// Unlike the other members this one is not virtual, so derived classes cannot change how
        /// updates reach Source.
        /// </summary>
        public bool TryUpdate(TId id, TItem newItem, TItem comparisonItem)
        {
            return Source.TryUpdate(id, newItem, comparisonItem);
        }

        public virtual bool TrySave()
        {
            // Rewrites the source with its own current contents by calling Source.TrySet directly,
            // so no comparison is made and no event is raised.
            var oldItems = Source.GetAll();
            return Source.TrySet(oldItems);
        }

        protected void OnRepositioryChanged(RepositoryChangedEventArgs<TItem> args)
        {
            // Copying the delegate first means a handler that unsubscribes between the null check
            // and the call cannot cause a null reference.
            var repositoryChanged = RepositoryChanged;
            // The event fires only when something differs; these Count() calls are what first
            // evaluate the deferred Added and Removed queries.
            if (repositoryChanged != null)
                if (args.Added.Count() > 0 || args.Removed.Count() > 0 || args.Changed.Count() > 0)
                    repositoryChanged.Invoke(this, args);
        }
    }
}
