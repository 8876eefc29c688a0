/*
 * Serves application objects straight from the process-wide AppObjects.Instance collection, keyed
 * by their long Id, and saves through AppObjects.Instance.Save. Reads filter that collection with
 * LINQ and return null when nothing matches. TrySet does not write anything: it treats its
 * argument as an earlier snapshot, compares it with the current collection by Id and by item
 * comparison, and raises RepositoryChanged when anything was added, removed or changed.
 */
using Calsavex.NIS.Common.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AppObject = Calsavex.NIS.Common.AppObject;
using AppObjects = Calsavex.NIS.Common.AppObjects;

namespace Server.Core.Repositories
{
    internal class AppObjectRepository : IServerRepository<long, AppObject>
    {
        /// <summary>
        /// Passed to Except and Intersect in TrySet to decide which objects on the two sides count
        /// as the same object.
        /// </summary>
        private static readonly IEqualityComparer<AppObject> s_idComparer = new IdComparer<AppObject>();
        /// <summary>
        /// Decides whether two objects paired up by TrySet differ and therefore belong in Changed.
        /// </summary>
        private static readonly IEqualityComparer<AppObject> s_itemComparer = new ComparableComparer<AppObject>();
        private static readonly IIdReader<long, AppObject> s_idReader = new IdentifiableReader<AppObject>();
        public event EventHandler<RepositoryChangedEventArgs<AppObject>> RepositoryChanged;

        public IIdReader<long, AppObject> Reader => s_idReader;

        public bool TryAdd(AppObject item)
        {
            throw new NotImplementedException();
        }

        public bool TryAdd(IEnumerable<AppObject> items)
        {
            throw new NotImplementedException();
        }

        public bool TryRemove(AppObject item)
        {
            throw new NotImplementedException();
        }

        public bool TryRemove(IEnumerable<AppObject> items)
        {
            throw new NotImplementedException();
        }

        public AppObject Get(Func<AppObject, bool> predicate)
        {
            return AppObjects.Instance.Collection.Where(i => predicate(i)).FirstOrDefault();
        }

        public AppObject Get(long id)
        {
            // Linear scan of the live collection; yields null when no object has that Id.
            return AppObjects.Instance.Collection.Where(i => i.Id == id).FirstOrDefault();
        }

        public IEnumerable<AppObject> GetAll(Func<AppObject, bool> predicate)
        {
            // Where is deferred, so the predicate runs against the collection as it stands when
            // the caller enumerates the result, not at call time.
            return AppObjects.Instance.Collection.Where(predicate);
        }

        public IEnumerable<AppObject> GetAll()
        {
            return AppObjects.Instance.Collection;
        }

        /// <summary>
        /// Here the argument is the old state and the current collection is the new one; for
        /// example, old {1, 2} against current {2, 3} gives Added {3}, Removed {1}, and pairs the
        /// two objects with Id 2.
        /// </summary>
        public bool TrySet(IEnumerable<AppObject> oldItems)
        {
            var items = GetAll();

            var added = items.Except(oldItems, s_idComparer);
            var removed = oldItems.Except(items, s_idComparer);

            // Intersect yields elements of its first sequence, so triggers holds current objects
            // and conditions holds old ones; sorting both by Id lines them up pair by pair.
            var triggers = items.Intersect(oldItems, s_idComparer).OrderBy(i => i.Id);
            var conditions = oldItems.Intersect(items, s_idComparer).OrderBy(i => i.Id);

            var triggerEnumerator = triggers.GetEnumerator();
            var conditionEnumerator = conditions.GetEnumerator();

            var possible = new List<Tuple<AppObject, AppObject>>();
            var changed = new List<Tuple<AppObject, AppObject>>();
            // Each tuple carries the old object as Item1 and the current object as Item2, matching
            // the event args' convention.
            while (triggerEnumerator.MoveNext() && conditionEnumerator.MoveNext())
            {
                possible.Add(new Tuple<AppObject, AppObject>(conditionEnumerator.Current, triggerEnumerator.Current));
                if (!s_itemComparer.Equals(conditionEnumerator.Current, triggerEnumerator.Current))
                    changed.Add(new Tuple<AppObject, AppObject>(conditionEnumerator.Current, triggerEnumerator.Current));
            }

            var args = new RepositoryChangedEventArgs<AppObject>(changed, added, removed);
            OnRepositioryChanged(args);

            return false;
        }

        public Task<bool> TrySetAsync(IEnumerable<AppObject> items)
        {
            // Runs TrySet on the thread pool, so RepositoryChanged handlers may fire on a pool
            // thread.
            return Task.Run(() => TrySet(items));
        }

        public bool TryUpdate(long id, AppObject newItem, AppObject comparisonItem)
        {
            throw new NotImplementedException();
        }

        public bool TrySave()
        {
            return AppObjects.Instance.Save();
        }

        private void OnRepositioryChanged(RepositoryChangedEventArgs<AppObject> args)
        {
            // Copying the delegate first means a handler that unsubscribes between the null check
            // and the call cannot cause a null reference.
            var repositoryChanged = RepositoryChanged;
            // Skips the event when nothing differs; the Count() calls also force the deferred
            // Except queries to run here.
            if (repositoryChanged != null)
                if (args.Changed.Count() > 0 || args.Added.Count() > 0 || args.Removed.Count() > 0)
                    repositoryChanged.Invoke(this, args);
        }
    }
}
