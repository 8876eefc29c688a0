using Calsavex.NIS.Common.AccessAreas;
using Calsavex.NIS.Common.AccessGroups;
using Calsavex.NIS.Common.AccessHolders;
using Calsavex.NIS.Common.CardFormats;
using Calsavex.NIS.Common.Cards;
using Calsavex.NIS.Common.HolidaySchedules;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Client.Core.Repositories
{
    /// <summary>
    /// The rest of a repository whose server link carries whole lists only (GetAll and TrySet,
    /// written in the derived class). As in the other client repositories, the single-item
    /// calls are not supported over the link: a station changes its copy through
    /// CachedTorlarenClient and sends the whole list with TrySet.
    /// </summary>
    internal abstract class WholeListRepositoryBase<T>
    {
        public bool TryAdd(T item)
        {
            throw new NotSupportedException();
        }

        public bool TryAdd(IEnumerable<T> items)
        {
            throw new NotSupportedException();
        }

        public bool TryRemove(T item)
        {
            throw new NotSupportedException();
        }

        public bool TryRemove(IEnumerable<T> items)
        {
            throw new NotSupportedException();
        }

        public Task<bool> TrySetAsync(IEnumerable<T> items)
        {
            throw new NotSupportedException();
        }

        public bool TryUpdate(long id, T newItem, T comparisonItem)
        {
            throw new NotSupportedException();
        }

        public T Get(Func<T, bool> predicate)
        {
            throw new NotSupportedException();
        }

        public T Get(long id)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<T> GetAll(Func<T, bool> predicate)
        {
            throw new NotSupportedException();
        }
    }

    internal partial class AccessAreaRepository : WholeListRepositoryBase<AccessArea> { }

    internal partial class AccessGroupRepository : WholeListRepositoryBase<AccessGroup> { }

    internal partial class AccessHolderRepository : WholeListRepositoryBase<CompositePerson> { }

    internal partial class CardRepository : WholeListRepositoryBase<CompositeCard> { }

    internal partial class CardFormatRepository : WholeListRepositoryBase<CompositeCardFormat> { }

    internal partial class HolidayScheduleRepository : WholeListRepositoryBase<CompositeHolidaySchedule> { }
}
