using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Utilities.StaticClasses
{
    /// <summary>
    /// Small generic helpers for arrays, lists and lazily created lock objects.
    /// </summary>
    public static class GenericStatic
    {
        /// <summary>
        /// The length items of data that start at index.
        /// </summary>
        public static T[] SubArray<T>(this T[] data, int index, int length)
        {
            var result = new T[length];
            System.Array.Copy(data, index, result, 0, length);
            return result;
        }

        /// <summary>
        /// The items of first followed by those of second.
        /// </summary>
        public static T[] ConcateArray<T>(this T[] first, T[] second)
        {
            var result = new T[first.Length + second.Length];
            System.Array.Copy(first, result, first.Length);
            System.Array.Copy(second, 0, result, first.Length, second.Length);
            return result;
        }

        public static bool arrayHasIndex<T>(T[] array, int index)
        {
            return array != null && index >= 0 && index < array.Length;
        }

        /// <summary>
        /// The object held in the field, created once even when several threads ask at once.
        /// </summary>
        public static object EnsureObject(ref object field)
        {
            if (field == null)
            {
                Interlocked.CompareExchange(ref field, new object(), null);
            }
            return field;
        }

        /// <summary>
        /// The items as a list; an empty list for null.
        /// </summary>
        public static List<T> EnsureList<T>(this IEnumerable<T> items)
        {
            return items as List<T> ?? (items == null ? new List<T>() : items.ToList());
        }

        public static List<T> CastItems<T>(IEnumerable items)
        {
            return items == null ? new List<T>() : items.Cast<T>().ToList();
        }

        public static void Swap<T>(ref T first, ref T second)
        {
            var temporary = first;
            first = second;
            second = temporary;
        }
    }
}
