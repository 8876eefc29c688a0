/*
 * Generic repository backed by a public List, which derived containers expose as the document type
 * that XmlFileRepository reads and writes. GetAll hands out the list itself and TrySet swaps in a
 * new list copied from the input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.Repositories;


namespace Server.Core.Repositories
{
    public class Container<TId, TItem> : IRepository<TId, TItem>
    {
        public Container()
        {
            Items = new List<TItem>();
        }

        public List<TItem> Items { get; set; }

        public bool TryAdd(TItem item)
        {
            throw new NotImplementedException();
        }

        public bool TryAdd(IEnumerable<TItem> items)
        {
            throw new NotImplementedException();
        }

        public bool TryRemove(TItem item)
        {
            throw new NotImplementedException();
        }

        public bool TryRemove(IEnumerable<TItem> items)
        {
            throw new NotImplementedException();
        }

        public TItem Get(Func<TItem, bool> predicate)
        {
            throw new NotImplementedException();
        }

        public TItem Get(TId id)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<TItem> GetAll(Func<TItem, bool> predicate)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<TItem> GetAll()
        {
            // Returns the live List, not a copy, so a caller that casts it back and edits it
            // changes Items.
            return Items;
        }

        public bool TrySet(IEnumerable<TItem> items)
        {
            // ToList snapshots the input, so later changes to the passed sequence do not reach
            // Items; a null argument makes ToList throw ArgumentNullException, and otherwise the
            // result is true.
            Items = items.ToList();
            return true;
        }

        public Task<bool> TrySetAsync(IEnumerable<TItem> items)
        {
            throw new NotImplementedException();
        }

        public bool TryUpdate(TId id, TItem newItem, TItem comparisonItem)
        {
            throw new NotImplementedException();
        }
    }
}
