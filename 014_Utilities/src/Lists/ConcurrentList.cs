/*
 * Wraps a List<T> behind a recursive ReaderWriterLockSlim: changes take the write lock, and
 * queries and enumeration take the read lock. The lock field is not serialized, so after
 * deserialization safeLock creates a new lock on first use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Utilities.Lists
{
    [Serializable]
    public class ConcurrentList<T> : IEnumerable<T>
    {
        List<T> list = new List<T>();

        [NonSerialized]
        ReaderWriterLockSlim _lock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

        ReaderWriterLockSlim safeLock
        {
            get
            {
                if (_lock == null)
                {
                    _lock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
                }
                return _lock;
            }
        }
        public void Add(T value)
        {
            // A thread that holds the read lock, for example inside a foreach over this list, gets
            // LockRecursionException here, because the lock can't be upgraded from read to write.
            safeLock.EnterWriteLock();
            list.Add(value);
            safeLock.ExitWriteLock();
        }
        public void Remove(T value)
        {
            safeLock.EnterWriteLock();
            list.Remove(value);
            safeLock.ExitWriteLock();
        }
        public void RemoveAll(Predicate<T> match)
        {
            safeLock.EnterWriteLock();
            list.RemoveAll(match);
            safeLock.ExitWriteLock();
        }
        public void Clear()
        {
            safeLock.EnterWriteLock();
            list.Clear();
            safeLock.ExitWriteLock();
        }

        public bool Contains(T value)
        {
            safeLock.EnterReadLock();
            bool result = list.Contains(value);
            safeLock.ExitReadLock();
            return result;
        }

        public bool Any(Func<T,bool> p)
        {
            safeLock.EnterReadLock();
            // The predicate runs under the read lock, so it must not change this list.
            bool result = list.Any(p);
            safeLock.ExitReadLock();
            return result;
        }

        public IEnumerable<T> Where(Func<T, bool> p)
        {
            safeLock.EnterReadLock();
            // The result is copied while the read lock is held, so the predicate runs under the
            // lock.
            IEnumerable<T> result = list.Where(p).ToList();
            safeLock.ExitReadLock();
            return result;
        }
        public T FirstOrDefault()
        {
            safeLock.EnterReadLock();
            T result = list.FirstOrDefault();
            safeLock.ExitReadLock();
            return result;
        }

        public IEnumerator<T> GetEnumerator()
        {
            // As an iterator, this body starts on the first MoveNext and holds the read lock until
            // enumeration ends or the enumerator is disposed, blocking writers meanwhile. Disposal
            // must happen on the same thread, because ReaderWriterLockSlim tracks the thread that
            // owns it.
            safeLock.EnterReadLock();
            try
            {
                for (int i = 0; i < list.Count; i++)
                {
                    yield return list[i];
                }
            }
            finally
            {
                safeLock.ExitReadLock();
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
