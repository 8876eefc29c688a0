/*
 * Supplies repositories of a target type by pairing one source repository with a converter.
 */
using Calsavex.NIS.Common.DataConverters;
using Calsavex.NIS.Common.Repositories;
using Server.Core.Repositories;

namespace Server.Core.Factories
{
	internal class ConvertableRepositoryFactory<TId, TSource, TTarget>
		: IRepositoryFactory<TId, TTarget>
	{
		public ConvertableRepositoryFactory(IRepository<TId, TSource> source, IDataConverter<TSource, TTarget> converter)
		{
			Source = source;
			Converter = converter;
		}

		public IRepository<TId, TSource> Source { get; private set; }

		public IDataConverter<TSource, TTarget> Converter { get; private set; }

		/// <summary>
		/// Each call builds a new ConvertableRepository over the same source and converter
		/// instances.
		/// </summary>
		public IRepository<TId, TTarget> CreateRepository()
		{
			return new ConvertableRepository<TId, TSource, TTarget>(Source, Converter);
		}
	}
}
