/*
 * Represents an inclusive span of short values that can be counted, tested for membership, split
 * in two and enumerated. An empty range is encoded as To equal to From minus one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Utilities.Ranges
{
    public struct ShortRange
        : IReadOnlyCollection<short>
    {
        private short _from;
        private short _to;

        public ShortRange(short from, short to)
        {
            // The subtraction runs in int, so extreme bounds cannot overflow. to == from - 1 is
            // accepted as the empty range, while anything lower throws.
            if (to - from < -1)
            {
                throw new ArgumentException(
                    $"{nameof(from)} parameter must be less or equal to {nameof(to)} parameter");
            }
            _from = from;
            _to = to;
        }

        public short From => _from;
        public short To => _to;
        /// <summary>
        /// Returned as int because the full short span, -32768 to 32767, holds 65536 values.
        /// </summary>
        public int Count => _to - _from + 1;
        public bool IsEmpty => _to - _from == -1;

        public bool Contains(short number) =>
          _from <= number && number <= _to;

        public bool TrySpilt(
          short number,
          out ShortRange subrange0,
          out ShortRange subrange1)
        {
            // An empty range fails Contains, and a single value cannot be split into two non-empty
            // parts.
            if (!Contains(number) || Count == 1)
            {
                (subrange0, subrange1) = (s_empty, s_empty);
                return false;
            }

            if (number == From)
            {
                subrange0 = new ShortRange(number, number);
                subrange1 = new ShortRange(
                  (short)(number + 1), To);
                return true;
            }
            if (number == To)
            {
                subrange0 = new ShortRange(
                  From, (short)(number - 1));
                subrange1 = new ShortRange(number, number);
                return true;
            }
            // In the general case the split value starts the second part: splitting 3..5 at 4
            // gives 3..3 and 4..5, the same result as splitting at From = 3.
            subrange0 = new ShortRange(From, (short)(number - 1));
            subrange1 = new ShortRange(number, To);
            return true;
        }

        private static readonly ShortRange s_empty = new ShortRange(0, -1);

        public IEnumerator<short> GetEnumerator() =>
          new Enumerator(this);

        IEnumerator IEnumerable.GetEnumerator() =>
          new Enumerator(this);

        private struct Enumerator
          : IEnumerator<short>
        {
            private ShortRange _range;
            private short _current;

            public Enumerator(ShortRange range)
            {
                _range = range;
                // Starts one before From so that the first MoveNext lands on From.
                _current = (short)(_range.From - 1);
            }

            public short Current => _current;

            object IEnumerator.Current => Current;

            public bool MoveNext()
            {
                // Checking before incrementing keeps _current from passing To, so a range ending
                // at short.MaxValue stops without wrapping.
                if (_current >= _range.To)
                    return false;
                ++_current;
                return true;
            }

            public void Reset() =>
              _current = (short)(_range.From - 1);

            public void Dispose()
            {
              // Nothing to do.
            }
        }
    }
}
