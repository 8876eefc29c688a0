/*
 * Declares a change-notification event, and a server repository contract that combines read and
 * write access, read-only access and that event. The contract also exposes the id reader and a
 * TrySave method that returns a bool.
 */
using Calsavex.NIS.Common.Entities;
using Calsavex.NIS.Common.Helpers;
using Calsavex.NIS.Common.Repositories;
using Server.Core.Factories;
using Server.Core.Repositories;
using System;

namespace Server.Core.Repositories
{
    internal interface INotifyRepositoryChanged<T>
    {
        event EventHandler<RepositoryChangedEventArgs<T>> RepositoryChanged;
    }

    internal interface IServerRepository<TId,TItem> : IRepository<TId,TItem>, IReadOnlyRepository<TId, TItem>, INotifyRepositoryChanged<TItem>
    {
        /// <summary>
        /// The reader turns an item into its key.
        /// </summary>
        IIdReader<TId, TItem> Reader { get; }

        bool TrySave();
    }
}
