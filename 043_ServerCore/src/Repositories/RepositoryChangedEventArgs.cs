using System;
using System.Collections.Generic;
using System.Linq;

namespace Server.Core.Repositories
{
    /// <summary>
    /// Describes one replacement of a repository's contents. The sequences are stored as given and
    /// re-enumerated on every access.
    /// </summary>
    internal class RepositoryChangedEventArgs<T> : EventArgs
    {
        /// <summary>
        /// Shared empty instance; the empty arrays keep every Has* property false.
        /// </summary>
        private static readonly RepositoryChangedEventArgs<T> s_none = new RepositoryChangedEventArgs<T>(new Tuple<T, T>[0], new T[0], new T[0]);

        private readonly IEnumerable<Tuple<T, T>> _changed;
        private readonly IEnumerable<T> _added;
        private readonly IEnumerable<T> _removed;

        /// <summary>
        /// Initializes a new instance 
        /// </summary>
        /// <param name="changed">
        /// Items that changed between the old pair.
        /// Item1 is the old item. Item2 is the new item.
        /// </param>
        /// <param name="added">The items that were added between the old and new.</param>
        /// <param name="removed">The items that were removed between the old and new.</param>
        public RepositoryChangedEventArgs(
            IEnumerable<Tuple<T, T>> changed,
            IEnumerable<T> added,
            IEnumerable<T> removed)
        {
            _changed = changed;
            _added = added;
            _removed = removed;
        }

        public static RepositoryChangedEventArgs<T> None => s_none;

        /// <summary>
        /// Gets the existing item that changed as paired to the item that changed it.
        /// Item1 is the old item. Item2 is the new item.
        /// </summary>
        public IEnumerable<Tuple<T, T>> Changed => _changed;
        /// <summary>
        /// Gets the items that were added between the existing and new.
        /// </summary>
        public IEnumerable<T> Added => _added;
        /// <summary>
        /// Gets the items that were removed between the existing and new.
        /// </summary>
        public IEnumerable<T> Removed => _removed;

        /// <summary>
        /// Count() enumerates the whole sequence each time, so a lazy LINQ source is re-evaluated
        /// on every call.
        /// </summary>
        public bool HasChanged => _changed.Count() > 0;
        public bool HasAdded => _added.Count() > 0;
        public bool HasRemoved => _removed.Count() > 0;
    }
}
