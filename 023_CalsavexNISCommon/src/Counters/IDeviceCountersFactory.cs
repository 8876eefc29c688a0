/*
 * Factory over device counters. The device type is fixed to IDeviceCounters<AppObject, long,
 * long>, and the receiver type must derive from CountersReceiverBase and have a parameterless
 * constructor. It offers async initialization plus reads, adds, removes, updates and refreshes,
 * keyed by device, counter and variable ids.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Calsavex.NIS.Common.Counters
{
    public interface IDeviceCountersFactory<TCounterDevice, TReceiver>
        where TCounterDevice : IDeviceCounters<AppObject, long, long>
        where TReceiver : CountersReceiverBase<TCounterDevice>, new()
    {
        #region metody
        Task InitializeAsync();
        IEnumerable<(TCounterDevice counters, CounterResult result)> GetAllDeviceCounters();
        (ICounter<long> counter, CounterResult result) Get(long deveiceId, long counterId);

        CounterResult Add(TCounterDevice device);
        /// <summary>
        /// Bulk overloads return one (id, result) pair per item, so each item reports its own
        /// CounterResult instead of sharing one result for the batch.
        /// </summary>
        IEnumerable<(long deviceId, CounterResult result)> Add(IEnumerable<TCounterDevice> devices);
        CounterResult Add(long deviceId, ICounter<long> counter);
        IEnumerable<(long counterId, CounterResult result)> Add(long deviceId, IEnumerable<ICounter<long>> counters);

        CounterResult Remove(long deviceId);
        IEnumerable<(long deviceId, CounterResult result)> Remove(IEnumerable<long> deviceIds);

        CounterResult Remove(long deviceId, long counterId, long variableId, bool canRemoveDevice);
        IEnumerable<(long deviceId, CounterResult result)> Remove(long deviceId,
            IEnumerable<(long counterId, long variableId)> counters, bool canRemoveDevice);

        /// <summary>
        /// SendUpdate is the exception: it takes many device ids and returns one result.
        /// </summary>
        CounterResult SendUpdate(IEnumerable<long> deviceIds);
        CounterResult Update(long deviceId, ICounter<long> counter);
        IEnumerable<(long counterId, CounterResult result)> Update(long deviceId, IEnumerable<ICounter<long>> allDeviceCounters);

        CounterResult Refresh(long deviceId, long counterId, long variableId);
        #endregion metody
    }
}
