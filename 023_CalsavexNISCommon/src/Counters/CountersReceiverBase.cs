/*
 * Base for counter receivers: holds the device repository, the shared list of (device counters,
 * result) pairs and a flag for client counter requests.
 */
using Calsavex.NIS.Common.Repositories;
using System.Collections.Generic;
using System.Threading.Tasks;
using Seldelor.Utilities;

namespace Calsavex.NIS.Common.Counters
{
    public abstract class CountersReceiverBase<TCounterDevice> where TCounterDevice : IDeviceCounters<AppObject, long, long>
    {
        public bool IsClientGetCounters { get; set; }
        protected IReadOnlyRepository<long, AppObject> _devices;
        public List<(TCounterDevice, CounterResult)> DeviceCounters { get; set; }

        public CountersReceiverBase()
        {
        }
        /// <summary>
        /// Must run before either abstract method, because _devices and DeviceCounters are null
        /// until then; calling it again replaces the list and resets the flag.
        /// </summary>
        public virtual void Initialize(IDeviceCountersFactory<DeviceCounters, CountersReceiver> deviceCounters, IReadOnlyRepository<long, AppObject> devices)
        {
            _devices = devices;
            IsClientGetCounters = false;
            DeviceCounters = new List<(TCounterDevice, CounterResult)>();
        }
        public abstract CounterResult SendUpdate(IEnumerable<long> deviceIds);
        public abstract void GetAllCounters(TaskCompletionSource<IEnumerable<(TCounterDevice, CounterResult)>> tcs);
    }
}
