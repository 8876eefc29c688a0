/*
 * Keeps a list of state/value pairs in an array. Add, Insert, Remove and RemoveAt never change the
 * array's layout in place: they build a new array and publish it with Interlocked.CompareExchange.
 * If another thread swapped _pairs in the meantime, they read it again and retry. Readers and the
 * enumerator take one snapshot through Pairs and work on that array only. Lookup by State returns
 * the first pair with that key, while lookup of a pair goes by reference. ToString lists the keys
 * whose value is 1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class StateTable : IList<StateValuePair>
    {
        /// <summary>
        /// Shared empty array returned by Clear and by removing the last pair, so all empty tables
        /// use one instance.
        /// </summary>
        private static readonly StateValuePair[] s_emptyPairs = new StateValuePair[] { };
        private StateValuePair[] _pairs;

        public StateTable()
        {
            _pairs = s_emptyPairs;
        }

        public void Add(State key, int value)
        {
            Add(new StateValuePair(key, value));
        }

        public int this[State key]
        {
            get
            {
                // A key that is not present reads as -1.
                int value = -1;
                StateValuePair[] pairs = Pairs;
                int index = IndexOf(pairs, key);
                if (index >= 0)
                {
                    value = pairs[index].Value;
                }

                return value;
            }

            // Example: with {alarm:0}, setting [alarm] = 1 updates that pair object in place.
            // Setting [armed] = 1 instead publishes a new array {alarm:0, armed:1}.
            set
            {
                StateValuePair[] current, newValue;
                do
                {
                    current = Pairs;
                    int index = IndexOf(current, key);
                    if (index >= 0)
                    {
                        current[index].Value = value;
                        return;
                    }

                    var pair = new StateValuePair(key, value);
                    newValue = Add(current, pair);

                } while (current != Interlocked.CompareExchange(ref _pairs, newValue, current));
            }
        }

        public StateValuePair this[int index]
        {
            get
            {
                StateValuePair[] pairs = Pairs;
                // The uint casts turn a negative index into a large value, so one comparison
                // covers both bounds.
                if ((uint)index >= (uint)pairs.Length) throw new ArgumentOutOfRangeException();

                return pairs[index];
            }

            set
            {
                StateValuePair[] pairs = Pairs;
                if ((uint)index >= (uint)pairs.Length) throw new ArgumentOutOfRangeException();

                // The pair is replaced in the current array itself; no new array is published.
                pairs[index] = value;
            }
        }

        public int Count
        {
            get { return Pairs.Length; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Every read and write through Pairs is paired with a full memory barrier.
        /// </summary>
        private StateValuePair[] Pairs
        {
            get
            {
                StateValuePair[] pairs = _pairs;
                Thread.MemoryBarrier();
                return pairs;
            }
            set { Thread.MemoryBarrier(); _pairs = value; }
        }

        public int IndexOf(StateValuePair item)
        {
            return IndexOf(Pairs, item);
        }

        public void Insert(int index, StateValuePair item)
        {
            StateValuePair[] current, newValue;
            do
            {
                current = Pairs;
                // An index equal to Count is allowed and appends at the end.
                if ((uint)index > (uint)current.Length) throw new ArgumentOutOfRangeException("index");

                newValue = Insert(current, index, item);

            } while (current != Interlocked.CompareExchange(ref _pairs, newValue, current));
        }

        /// <summary>
        /// No key check is made, so adding a pair whose State already exists leaves duplicates, and
        /// the State indexer then finds only the first.
        /// </summary>
        public void Add(StateValuePair item)
        {
            StateValuePair[] current, newValue;
            do
            {
                current = Pairs;
                newValue = Add(current, item);

            } while (current != Interlocked.CompareExchange(ref _pairs, newValue, current));
        }

        public bool Remove(StateValuePair item)
        {
            StateValuePair[] current, newValue;
            int index;
            do
            {
                current = Pairs;
                index = IndexOf(current, item);
                // If the pair is not found, the loop exits with index -1 and no swap, so Remove
                // returns false.
                if (index < 0)
                    break;

                newValue = RemoveAt(current, index);

            } while (current != Interlocked.CompareExchange(ref _pairs, newValue, current));

            return index >= 0;
        }

        public void RemoveAt(int index)
        {
            StateValuePair[] current, newValue;
            do
            {
                current = Pairs;
                if ((uint)index >= (uint)current.Length) throw new ArgumentOutOfRangeException();

                newValue = RemoveAt(current, index);

            } while (current != Interlocked.CompareExchange(ref _pairs, newValue, current));
        }

        public void Clear()
        {
            Pairs = s_emptyPairs;
        }

        public bool Contains(StateValuePair item)
        {
            return IndexOf(Pairs, item) >= 0;
        }

        public void CopyTo(StateValuePair[] array, int arrayIndex)
        {
            StateValuePair[] pairs = _pairs;
            // Array.Copy throws if array lacks room for every pair after arrayIndex.
            Array.Copy(pairs, 0, array, arrayIndex, pairs.Length);
        }

        public IEnumerator<StateValuePair> GetEnumerator()
        {
            // The enumerator walks the array current at this call, so later additions or removals
            // are not seen.
            return new Enumerator(this);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new Enumerator(this);
        }

        private static StateValuePair[] Insert(StateValuePair[] current, int index, StateValuePair pair)
        {
            var dest = new StateValuePair[current.Length + 1];

            Array.Copy(current, dest, index);
            dest[index] = pair;
            // Example: [a, b, c] with index 1 becomes [a, pair, b, c].
            Array.Copy(current, index, dest, index + 1, current.Length - index);

            return dest;
        }

        private static StateValuePair[] Add(StateValuePair[] current, StateValuePair pair)
        {
            var dest = new StateValuePair[current.Length + 1];

            Array.Copy(current, dest, current.Length);
            dest[dest.Length - 1] = pair;

            return dest;
        }

        private StateValuePair[] RemoveAt(StateValuePair[] current, int index)
        {
            if (current.Length == 1)
                return s_emptyPairs;

            var dest = new StateValuePair[current.Length - 1];

            Array.Copy(current, dest, index);
            // Example: [a, b, c] with index 1 copies a, then c, giving [a, c].
            Array.Copy(current, index + 1, dest, index, dest.Length - index);

            return dest;
        }

        private static int IndexOf(StateValuePair[] pairs, StateValuePair item)
        {
            for (int i = 0; i < pairs.Length; i++)
            {
                // Matching is by reference, so a different pair object with the same key and value
                // is not found.
                if (object.ReferenceEquals(pairs[i], item))
                {
                    return i;
                }
            }

            return -1;
        }

        private static int IndexOf(StateValuePair[] pairs, State state)
        {
            for (int i = 0; i < pairs.Length; ++i)
            {
                if (pairs[i].Key == state)
                {
                    return i;
                }
            }

            return -1;
        }

        public override string ToString()
        {
            // Example: {alarm:1, armed:0} gives "alarm"; each key is written through its ToString.
            return string.Join(" ", this.Where(x => x.Value == 1).Select(x => x.Key));
        }

        /// <summary>
        /// Value-type enumerator over the array snapshot taken at construction.
        /// </summary>
        public struct Enumerator : IEnumerator<StateValuePair>
        {
            private StateValuePair[] _pairs;
            private int _index;
            private StateValuePair _current;

            public Enumerator(StateTable table)
            {
                _pairs = table.Pairs;
                _index = 0;
                _current = null;
            }

            public StateValuePair Current
            {
                get { return _current; }
            }

            object IEnumerator.Current
            {
                get { return _current; }
            }

            public bool MoveNext()
            {
                if (_index < _pairs.Length)
                {
                    _current = _pairs[_index];
                    _index++;
                    return true;
                }

                // Past the end, Current becomes null and every further MoveNext returns false.
                _current = null;
                return false;
            }

            public void Reset()
            {
                _index = 0;
            }

            public void Dispose()
            {
            }
        }
    }
}
