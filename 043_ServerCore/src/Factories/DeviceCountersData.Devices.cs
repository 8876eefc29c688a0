using System;
using System.Collections.Generic;

using Calsavex.NIS.Common.Counters;
using Calsavex.NIS.Common.Entities;

namespace Server.Core.Factories
{
    /// <summary>
    /// Adding whole devices, and removing a counter or one of its variable bindings.
    /// </summary>
    internal partial class DeviceCountersData<TCounterDevice, TDevice, TDeviceId, TCounter>
    {
        /// <summary>
        /// A device already held is kept as it is, with its counters, and DeviceExist is returned.
        /// </summary>
        public CounterResult Add(TCounterDevice device)
        {
            if (CountersData.ContainsKey(device.Id))
                return CounterResult.DeviceExist;
            CountersData.Add(device.Id, device);
            return CounterResult.Ok;
        }

        public IEnumerable<(TDeviceId, CounterResult)> Add(IEnumerable<TCounterDevice> devices)
        {
            var result = new List<(TDeviceId, CounterResult)>();
            foreach (var device in devices)
            {
                result.Add((device.Id, Add(device)));
            }
            return result;
        }

        /// <summary>
        /// Variable id 0 removes the whole counter; another id removes that binding, and the
        /// counter with its last one. With canRemoveDevice, a device left without counters goes
        /// too.
        /// </summary>
        private CounterResult Remove(TCounterDevice device, TCounter counterId, long variableId, bool canRemoveDevice)
        {
            (ICounter<TCounter> counter, CounterResult result) = Get(device, counterId);
            if (result != CounterResult.Ok)
                return result;

            if (variableId != 0)
                counter.VariableIds.Remove(variableId);
            if (variableId == 0 || counter.VariableIds.Count == 0)
                device.Counters.Remove(counterId);
            if (canRemoveDevice && device.Counters.Count == 0)
                CountersData.Remove(device.Id);
            return CounterResult.Ok;
        }
    }
}
