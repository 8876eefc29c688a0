/*
 * Presents a repository of TSource as a repository of TTarget, converting every item that crosses
 * between them with one IDataConverter. TrySet and TrySetAsync convert the whole target collection
 * back to source items and pass it on to Source. Get by id and GetAll convert source items into
 * targets.
 */
using Calsavex.NIS.Common.DataConverters;
using Calsavex.NIS.Common.Repositories;
using System;
using System.Collections.Generic;

namespace Server.Core.Repositories
{
    internal class ConvertableRepository<TId, TSource, TTarget> : IRepository<TId, TTarget>
    {
        public ConvertableRepository(
            IRepository<TId, TSource> source,
            IDataConverter<TSource, TTarget> converter)
        {
            Source = source;
            Converter = converter;
            // Built once from the same converter, so single items and whole collections are mapped
            // by the same rules.
            CollectionConverter = new CollectionConverter<TSource, TTarget>(Converter);
        }

        public IRepository<TId, TSource> Source { get; private set; }
        public IDataConverter<TSource, TTarget> Converter { get; private set; }
        public IDataConverter<IEnumerable<TSource>, IEnumerable<TTarget>> CollectionConverter { get; private set; }

        public bool TryAdd(TTarget item)
        {
            throw new NotImplementedException();
        }

        public bool TryAdd(IEnumerable<TTarget> items)
        {
            throw new NotImplementedException();
        }

        public bool TryRemove(TTarget item)
        {
            throw new NotImplementedException();
        }

        public bool TryRemove(IEnumerable<TTarget> items)
        {
            throw new NotImplementedException();
        }

        public bool TrySet(IEnumerable<TTarget> items)
        {
            // The argument is a target sequence, so this picks the target-to-source overload of
            // Convert.
            var sourceItems = CollectionConverter.Convert(items);
            return Source.TrySet(sourceItems);
        }

        public System.Threading.Tasks.Task<bool> TrySetAsync(IEnumerable<TTarget> items)
        {
            var sourceItems = CollectionConverter.Convert(items);
            return Source.TrySetAsync(sourceItems);
        }

        public TTarget Get(Func<TTarget, bool> predicate)
        {
            throw new NotImplementedException();
        }

        public TTarget Get(TId id)
        {
            var sourceItem = Source.Get(id);

            // A missing source item becomes default(TTarget) without calling the converter, so the
            // converter is never handed a null.
            if (sourceItem == null)
                return default(TTarget);

            return Converter.Convert(sourceItem);
        }

        public IEnumerable<TTarget> GetAll(Func<TTarget, bool> predicate)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<TTarget> GetAll()
        {
            var sourceItems = Source.GetAll();
            // Converts the full source set through CollectionConverter, which wraps the same
            // Converter used by Get(id).
            return CollectionConverter.Convert(sourceItems);
        }

        public bool TryUpdate(TId id, TTarget newItem, TTarget comparisonItem)
        {
            throw new NotImplementedException();
        }
    }
}
