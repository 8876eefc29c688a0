/*
 * Satisfies IRepositoryFactory with one existing repository, returning that same instance on every
 * CreateRepository call without conversion.
 */
using Calsavex.NIS.Common.Repositories;

namespace Server.Core.Factories
{
	internal class SingleRepositoryFactory<TId, TItem>
		: IRepositoryFactory<TId, TItem>
	{
		public SingleRepositoryFactory(IRepository<TId, TItem> source)
		{
			Source = source;
		}

		public IRepository<TId, TItem> CreateRepository()
		{
			return Source;
		}

		public IRepository<TId, TItem> Source { get; private set; }
	}
}
