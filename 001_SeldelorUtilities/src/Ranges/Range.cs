/*
 * Generic interval over any IComparable<T>, with its ends put in order at construction, a
 * half-open membership test and a three-way comparison with another range.
 */
using System;

namespace Seldelor.Utilities.Ranges
{
    [Serializable]
    public struct Range<T> where T : IComparable<T>
    {
        /// <summary>
        /// Swaps the arguments when from is not below to, so Range(5, 2) has From 2 and To 5.
        /// </summary>
        public Range(T from, T to)
        {
            if (from.CompareTo(to) < 0)
            {
                From = from;
                To = to;
            }
            else
            {
                From = to;
                To = from;
            }
        }

        public T From { get; }

        public T To { get; }

        /// <summary>
        /// Half-open: From is included and To is not, so Range(2, 5) contains 2 and 4 but not 5.
        /// </summary>
        public bool Contains(T value) => From.CompareTo(value) <= 0 && To.CompareTo(value) > 0;
        /// <summary>
        /// OutSide only when the ranges share no point, not even at the ends; Included when this
        /// range covers the other; otherwise Overlap. For this range [2, 5], [5, 8] is Overlap
        /// because touching ends count, and [3, 4] is Included.
        /// </summary>
        public RangeContains CompareContains(Range<T> range)
        {
            if (To.CompareTo(range.From) < 0 || From.CompareTo(range.To) > 0)
            {
                return RangeContains.OutSide;
            }
            else if (From.CompareTo(range.From) <= 0 && To.CompareTo(range.To) >= 0)
            {
                return RangeContains.Included;
            }

            return RangeContains.Overlap;
        }

    }
}
