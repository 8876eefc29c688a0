/*
 * Keeps per-device counters in a DeviceCountersData store and links that store to a counters
 * receiver of type TReceiver. InitializeAsync builds the empty store, then the receiver, then
 * loads one counter per counter variable. It runs synchronously and must come before every other
 * member, because they all use those two properties. Most interface members delegate straight to
 * the store. Once a client has asked for all counters, a full-list Update also queues the device
 * for the receiver.
 */
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.Counters;
using Calsavex.NIS.Common.Repositories;
using Server.Core.Repositories;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Server.Core.Factories
{
	internal class DeviceCountersFactory<TCounterDevice, TReceiver>
		: IDeviceCountersFactory<TCounterDevice, TReceiver>
		where TCounterDevice : IDeviceCounters<AppObject, long, long>
		where TReceiver : CountersReceiverBase<TCounterDevice>, new()
	{
		private readonly IReadOnlyRepository<long, AppObject> _devices;
		private Variables _variables;

		public DeviceCountersFactory(AppObjectRepository appObjects, Variables variables)
		{
			_devices = appObjects;
			_variables = variables;
		}

		private DeviceCountersData<TCounterDevice, AppObject, long, long> DeviceCountersData { get; set; }

		private TReceiver CountersReceiver { get; set; }

		public Task InitializeAsync()
		{
			InitDeviceCounters();
			InitCountersReceiver();
			LoadDefaultCounters();
			return Task.CompletedTask;
		}

		#region IDeviceCountersFactory

		public (ICounter<long>, CounterResult) Get(long deviceId, long counterId)
		{
			return DeviceCountersData.Get(deviceId, counterId);
		}

		public CounterResult Add(TCounterDevice deviceCounters)
		{
			return DeviceCountersData.Add(deviceCounters);
		}

		public IEnumerable<(long, CounterResult)> Add(IEnumerable<TCounterDevice> deviceCounters)
		{
			return DeviceCountersData.Add(deviceCounters);
		}

		public CounterResult Add(long deviceId, ICounter<long> counter)
		{
			return DeviceCountersData.Add(deviceId, counter);
		}

		public IEnumerable<(long, CounterResult)> Add(long deviceId, IEnumerable<ICounter<long>> counters)
		{
			return DeviceCountersData.Add(deviceId, counters);
		}

		public CounterResult Remove(long deviceId)
		{
			return DeviceCountersData.Remove(deviceId, true);
		}

		public IEnumerable<(long, CounterResult)> Remove(IEnumerable<long> deviceIds)
		{
			return DeviceCountersData.Remove(deviceIds);
		}

		public CounterResult Remove(long deviceId, long counterId, long variableId, bool canRemoveDevice)
		{
			return DeviceCountersData.Remove(deviceId, counterId, variableId, canRemoveDevice);
		}

		public IEnumerable<(long deviceId, CounterResult result)> Remove(long deviceId, IEnumerable<(long counterId, long variableId)> counterIds, bool canRemoveDevice)
		{
			return DeviceCountersData.Remove(deviceId, counterIds, canRemoveDevice);
		}

		public CounterResult SendUpdate(IEnumerable<long> deviceIds)
		{
			// Only ids the store already knows are passed on; the filter is lazy and runs when the
			// receiver enumerates it.
			var selectedDevices = deviceIds.Where(dId => DeviceCountersData.CountersData.ContainsKey(dId));
			return CountersReceiver.SendUpdate(selectedDevices);
		}

		public CounterResult Update(long deviceId, ICounter<long> counter)
		{
			return DeviceCountersData.Update(deviceId, counter);
		}

		public IEnumerable<(long, CounterResult)> Update(long deviceId, IEnumerable<ICounter<long>> allDeviceCounters)
		{
			// GetAllDeviceCounters sets this flag; after that, each full update is also queued for
			// the receiver before the store changes.
			if (CountersReceiver.IsClientGetCounters)
			{
				var deviceCountersReceive = new DeviceCounters(_devices.Get(deviceId), allDeviceCounters);
				// The cast through object succeeds only when TCounterDevice is DeviceCounters or
				// one of its base types or interfaces; otherwise it throws InvalidCastException.
				CountersReceiver.DeviceCounters.Add(((TCounterDevice)(object)deviceCountersReceive, CounterResult.Ok));
			}

			return DeviceCountersData.Update(deviceId, allDeviceCounters);
		}

		public CounterResult Refresh(long deviceId, long counterId, long variableId)
		{
			return DeviceCountersData.Refresh(deviceId, counterId, variableId);
		}

		public IEnumerable<(TCounterDevice, CounterResult)> GetAllDeviceCounters()
		{
			try
			{
				CountersReceiver.IsClientGetCounters = true;
				var tcs = new TaskCompletionSource<IEnumerable<(TCounterDevice, CounterResult)>>();
				CountersReceiver.GetAllCounters(tcs);
				// Blocks until the receiver completes the task source; any exception, including an
				// AggregateException from Result, yields one entry with a default device and
				// NotConnected.
				return tcs.Task.Result;
			}
			catch (Exception)
			{
				return new List<(TCounterDevice, CounterResult)>
				{
					(default, CounterResult.NotConnected)
				};
			}
		}

		#endregion

		private void InitDeviceCounters()
		{
			var counterData = new List<TCounterDevice>();
			DeviceCountersData = new DeviceCountersData<TCounterDevice, AppObject, long, long>();
			DeviceCountersData.Initialize(_variables, counterData);
		}

		private void InitCountersReceiver()
		{
			CountersReceiver = new TReceiver();
			// The as-cast gives null unless this is the DeviceCounters and CountersReceiver closed
			// type.
			CountersReceiver.Initialize(this as IDeviceCountersFactory<DeviceCounters, Calsavex.NIS.Common.Counters.CountersReceiver>, _devices);
		}

		private void LoadDefaultCounters()
		{
			var counterVariables = _variables.Items.OfType<CounterVariable>();

			if (counterVariables.Count() > 0)
			{
				foreach (var variable in counterVariables)
				{
					// A variable whose device is not in the repository still gets an entry, keyed
					// only by its device id.
					var device = _devices.Get(d => d.Id == variable.DeviceId);
					var deviceCountersReceive = (device != null) ? new DeviceCounters(device) : new DeviceCounters(variable.DeviceId);
					var counter = new Counter(variable.CounterId, variable.Id);

					DeviceCountersData.Add((TCounterDevice)(object)deviceCountersReceive);
					DeviceCountersData.Add(variable.DeviceId, counter);
				}

				// Resets all counter variables' values in one call after they are added; with no
				// counter variables the store is cleared instead.
				DeviceCountersData.ResetCounterValue(counterVariables.Select(v => v.Id));
			}
			else
			{
				DeviceCountersData.Clear();
			}
		}
	}
}
