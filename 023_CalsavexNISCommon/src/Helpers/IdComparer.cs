/*
 * Equality comparer that counts two identifiable items equal when their Id values match, and
 * hashes by Id.
 */
using System.Collections.Generic;
using Calsavex.NIS.Common.Entities;
namespace Calsavex.NIS.Common.Helpers
{
	public class IdComparer<T> : IEqualityComparer<T> where T : IIdentifiable
	{
		public bool Equals(T x, T y)
		{
			return x.Id == y.Id;
		}

		public int GetHashCode(T obj)
		{
			return obj.Id.GetHashCode();
		}
	}
}
