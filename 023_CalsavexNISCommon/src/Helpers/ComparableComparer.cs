/*
 * Counts two values equal when CompareTo returns zero; hashes each value with its own GetHashCode.
 */
using System;
using System.Collections.Generic;
namespace Calsavex.NIS.Common.Helpers
{
	public class ComparableComparer<T> : IEqualityComparer<T> where T : IComparable
	{
		public bool Equals(T x, T y)
		{
			return x.CompareTo(y) == 0;
		}

		public int GetHashCode(T obj)
		{
			return obj.GetHashCode();
		}
	}
}
