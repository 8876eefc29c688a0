/*
 * Read-only collection of every integer from From to To inclusive, built once as a list at
 * construction and enumerated from that list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Seldelor.Utilities.Ranges
{
    public class IntRange : IReadOnlyCollection<int>
    {
        private readonly IReadOnlyList<int> _collection;

        public int From { get; }
        public int To { get; }
        public int Count { get; }

        /// <summary>
        /// Count is To - From + 1, so IntRange(3, 5) has Count 3 and yields 3, 4, 5. A from greater
        /// than to gives Count 0 or less and throws ArgumentException. Memory grows with Count,
        /// since every value is stored.
        /// </summary>
        public IntRange(int from, int to)
        {
            From = from;
            To = to;
            Count = To - From + 1;

            if (Count <= 0) throw new ArgumentException("'from' parameter must be less or equal to 'to' parameter");

            _collection = Enumerable.Range(From, Count).ToList();
        }

        public IEnumerator<int> GetEnumerator()
        {
            return _collection.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
