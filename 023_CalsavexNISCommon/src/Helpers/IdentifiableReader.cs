/*
 * Reads the long Id of an identifiable item for IIdReader.
 */
using Calsavex.NIS.Common.Entities;
namespace Calsavex.NIS.Common.Helpers
{
	public class IdentifiableReader<T> : IIdReader<long, T> where T : IIdentifiable
	{
		public long ReadId(T item)
		{
			return item.Id;
		}
	}
}
