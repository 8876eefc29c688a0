/*
 * Declares lookups of one item by predicate or id, and of many items, either filtered or all.
 */
using System;
using System.Collections.Generic;

namespace Calsavex.NIS.Common.Repositories
{
    public interface IReadOnlyRepository<TId, TItem>
    {
        TItem Get(Func<TItem, bool> predicate);
        
        TItem Get(TId id);

        IEnumerable<TItem> GetAll(Func<TItem, bool> predicate);

        IEnumerable<TItem> GetAll();
    }
}
