/*
 * Hands out free short indices that lie between indices already in use. IndexProviderBuilder
 * gathers the used values, and Build turns each gap between consecutive sorted values into a
 * range. IndexProvider then yields the values of those ranges one by one and returns
 * Int16.MinValue once the last range runs out.
 */
using System;
using System.Collections.Generic;
using Utilities.Ranges;

namespace Server.Core.Devices.ValbeBex
{
    internal class IndexProvider
    {
        private List<ShortRange> _ranges;
        private int _enumeratorIndex;
        private IEnumerator<short> _enumerator;

        public IndexProvider(IEnumerable<ShortRange> ranges)
        {
            _ranges = new List<ShortRange>(ranges);
            if (_ranges.Count > 0)
            {
                _enumerator = _ranges[0].GetEnumerator();
            }
            else
            {
                var r = new ShortRange(1, 0);
                _enumerator = r.GetEnumerator();
            }
        }

        public short Next()
        {
            if (_enumerator.MoveNext())
            {
                return _enumerator.Current;
            }
            else
            {
                // When one range runs out, it moves to the next range and returns that range's
                // first value. Build only creates ranges that hold at least one value, so this
                // first value exists.
                if (_enumeratorIndex < _ranges.Count - 1)
                {
                    _enumeratorIndex++;
                    _enumerator = _ranges[_enumeratorIndex].GetEnumerator();
                    _enumerator.MoveNext();
                    return _enumerator.Current;
                }
            }
            return Int16.MinValue;
        }    
    }

    internal class IndexProviderBuilder
    {
        private List<short> _used;

        public IndexProviderBuilder()
        {
            _used = new List<short>();
        }

        public void AddUsed(short index)
        {
            _used.Add(index);
        }

        public IndexProvider Build()
        {
            _used.Sort();
            var ranges = new List<ShortRange>();
            // Only gaps between used values are offered, never values below the smallest or above
            // the largest. For example, used values 3, 7, 8 and 12 give the ranges 4 to 6 and 9 to
            // 11. Duplicates and neighbouring values add no range.
            for (int i = 0; i < _used.Count - 1; i++)
            {
                if (_used[i + 1] - _used[i] > 1)
                {
                    ranges.Add(new ShortRange((short)(_used[i] + 1), (short)(_used[i + 1] - 1)));
                }
            }

            return new IndexProvider(ranges);
        }

        public void Clear()
        {
            _used.Clear();
        }
    }
}
