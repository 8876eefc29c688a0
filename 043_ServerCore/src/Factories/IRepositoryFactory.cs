/*
 * Contract for an object that creates a repository of TItem keyed by TId.
 */
using Calsavex.NIS.Common.Repositories;

namespace Server.Core.Factories
{
    internal interface IRepositoryFactory<TId,TItem>
    {
        IRepository<TId, TItem> CreateRepository();
    }
}
