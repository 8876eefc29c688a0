/*
 * Inclusive range of short values that also allows an empty form, where To is one below From. It
 * enumerates through a private struct enumerator, and TrySpilt cuts it in two around a given
 * value. Count and IsEmpty are computed in int arithmetic from the two ends rather than stored.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Seldelor.Utilities.Ranges
{
    public struct ShortRange : IReadOnlyCollection<short>
    {
        // hasło sugerujące puste pole
        private static readonly ShortRange s_empty = new ShortRange(0, -1);
        private short _from;
        private short _to;
        /// <summary>
        /// A to equal to from - 1 is accepted as an empty range, and anything lower throws:
        /// ShortRange(5, 4) is empty with Count 0, and ShortRange(5, 3) throws. The subtraction
        /// runs in int, so short ends cannot overflow here.
        /// </summary>
        public ShortRange(short from, short to)
        {
            if (to - from < -1)
            {
                throw new ArgumentException("from parameter must be less or equal to to parameter");
            }
            _from = from;
            _to = to;
        }

        public short From { get => _from; }
        public short To { get => _to; }
        /// <summary>
        /// Shorts are promoted to int before subtracting, so ShortRange(-32768, 32767) reports
        /// 65536.
        /// </summary>
        public int Count { get => To - From + 1; }
        public bool IsEmpty { get => To - From == -1; }

        public bool Contains(short number) => From <= number && number <= To;

        /// <summary>
        /// Fails, with both outputs empty, when number is outside the range or the range holds one
        /// value. For 5..9, splitting at 5 gives 5..5 and 6..9, at 7 gives 5..6 and 7..9, and at 9
        /// gives 5..8 and 9..9. number opens the second part, except at From, where it forms the
        /// first part alone.
        /// </summary>
        public bool TrySpilt(short number, out ShortRange subrange0, out ShortRange subrange1)
        {
            if (!Contains(number) || Count == 1)
            {
                subrange0 = s_empty;
                subrange1 = s_empty;
                return false;
            }

            if (number == From)
            {
                subrange0 = new ShortRange(number, number);
                subrange1 = new ShortRange((short)(number + 1), To);
                return true;
            }

            if (number == To)
            {
                subrange0 = new ShortRange(From, (short)(number - 1));
                subrange1 = new ShortRange(number, number);
                return true;
            }

            subrange0 = new ShortRange(From, (short)(number - 1));
            subrange1 = new ShortRange(number, To);
            return true;
        }

        public IEnumerator<short> GetEnumerator()
        {
            return new Enumerator(this);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new Enumerator(this);
        }

        // prywatny struct enumeratora
        private struct Enumerator : IEnumerator<short>
        {
            private ShortRange _range;
            private short _current;
            /// <summary>
            /// Starts one below From so the first MoveNext lands on From. For an empty range such
            /// as (0, -1) the start is -1, already at To, so MoveNext returns false at once.
            /// </summary>
            public Enumerator(ShortRange range)
            {
                _range = range;
                _current = (short)(_range.From - 1);
            }

            public short Current => _current;

            object IEnumerator.Current => Current;

            /// <summary>
            /// Stops once _current reaches To, so To itself is the last value yielded.
            /// </summary>
            public bool MoveNext()
            {
                if (_current >= _range.To)
                {
                    return false;
                }
                _current++;
                return true;
            }

            public void Reset()
            {
                _current = (short)(_range.From - 1);
            }

            public void Dispose()
            {
            }

        }
    }
}
