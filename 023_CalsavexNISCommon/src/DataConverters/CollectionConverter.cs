/*
 * Applies a single-item converter to whole sequences in both directions, converting each element
 * in input order and collecting the results into a new List.
 */
using System.Collections.Generic;

namespace Calsavex.NIS.Common.DataConverters
{
    public class CollectionConverter<TSource, TTarget> : IDataConverter<IEnumerable<TSource>, IEnumerable<TTarget>>
    {
        public CollectionConverter(IDataConverter<TSource, TTarget> converter)
        {
            this.Converter = converter;
        }

        /// <summary>
        /// The input is enumerated once, eagerly. An empty sequence yields an empty list, and an
        /// exception from the item converter ends the call without returning any partial result.
        /// </summary>
        public IEnumerable<TTarget> Convert(IEnumerable<TSource> sources)
        {
            List<TTarget> res = new List<TTarget>();
            foreach (TSource source in sources)
            {
                TTarget target = this.Converter.Convert(source);
                res.Add(target);
            }
            return res;
        }

        public IEnumerable<TSource> Convert(IEnumerable<TTarget> targets)
        {
            List<TSource> res = new List<TSource>();
            foreach (TTarget target in targets)
            {
                TSource source = this.Converter.Convert(target);
                res.Add(source);
            }
            return res;
        }

        public IDataConverter<TSource, TTarget> Converter { get; private set; }
    }
}
