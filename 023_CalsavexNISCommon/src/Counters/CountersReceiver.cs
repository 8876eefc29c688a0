/*
 * Collects counter lists from QUASAREN devices in the device repository. Initialize must run
 * first: it stores the repository, creates the result list and passes the same inputs to the
 * simulator. SendUpdate only sends counter list requests. GetAllCounters sends them, waits for
 * entries to appear in DeviceCounters and completes the caller's TaskCompletionSource with that
 * list. When test is true, both calls are answered by CountersTester instead.
 */
using Calsavex.NIS.Common.Repositories;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Seldelor.Utilities;
namespace Calsavex.NIS.Common.Counters
{
    /// <summary>
    /// Gathers counters from connected QUASAREN devices; while the test flag is set it answers from the
    /// simulator instead.
    /// </summary>
    public class CountersReceiver : CountersReceiverBase<DeviceCounters>
    {
        bool test = false;
        CountersTester CountersTester { get; set; }
        /// <summary>
        /// The simulator is built in every instance, even when the test path is not used; it still
        /// needs Initialize to receive its factory and repository.
        /// </summary>
        public CountersReceiver()
        {
            CreateCountersTest();
        }
        public override void Initialize(IDeviceCountersFactory<DeviceCounters, CountersReceiver> deviceCounters, IReadOnlyRepository<long, AppObject> devices)
        {
            base.Initialize(deviceCounters, devices);
            InitializeCountersTest(deviceCounters, devices);
        }
        /// <summary>
        /// Returns Ok even when no id matches a device; any exception from the repository or a
        /// request is turned into UnexceptedError.
        /// </summary>
        public override CounterResult SendUpdate(IEnumerable<long> deviceIds)
        {
            if (!test)
            {
                try
                {
                    // Only QUASAREN devices whose id is in deviceIds are asked; disconnected ones are
                    // skipped without being reported.
                    foreach (var d in _devices.GetAll(d => d is QUASAREN && deviceIds.Any(dId => dId == d.Id)))
                    {
                        if (d.IsConnected)
                        {
                            ((QUASAREN)d).SendCounterListRequest();
                        }
                    }
                    return CounterResult.Ok;
                }
                catch (Exception)
                {
                    return CounterResult.UnexceptedError;
                }
            }
            else
            {
                return CountersTester.SendUpdate();
            }
        }
        /// <summary>
        /// Blocks the calling thread for up to about 5.5 seconds and completes tcs on that thread
        /// instead of returning a value.
        /// </summary>
        public override void GetAllCounters(TaskCompletionSource<IEnumerable<(DeviceCounters, CounterResult)>> tcs)
        {
            // The same list is cleared and refilled on every call and is the object handed to tcs,
            // so a result from an earlier call changes when this runs again.
            DeviceCounters.Clear();
            if (!test)
            {
                var nmss = _devices.GetAll(d => d is QUASAREN);
                int numberOfNmss = nmss.Count();
                foreach (var d in nmss)
                {
                    var a = (QUASAREN)d;
                    if (a.IsConnected)
                    {
                        (a).SendCounterListRequest();
                    }
                    else
                    {
                        // A disconnected device gets an entry built from the device alone right
                        // away, so it counts toward the wait below.
                        DeviceCounters deviceCounters = new DeviceCounters(d);
                        DeviceCounters.Add((deviceCounters, CounterResult.DeviceDisconnected));
                    }
                }
                // Waits until every QUASAREN has an entry, checking about 11 times at 500 ms each, so
                // roughly 5.5 seconds at most.
                bool move = numberOfNmss != DeviceCounters.Count;
                // This method does not add replies from connected devices, so the count can reach
                // numberOfNmss only through additions made elsewhere during the sleeps. For
                // example, three devices with one disconnected give a count of 1; once two replies
                // arrive, the next check clears move and the loop ends after that pass's sleep.
                for (int i = 0; move && i <= 10; i++)
                {
                    move = numberOfNmss != DeviceCounters.Count;
                    Thread.Sleep(500);
                }
                if (move)
                {
                    // When the wait runs out, devices still without a reply are reported as
                    // disconnected, so the result holds one entry per QUASAREN.
                    foreach (var a in nmss)
                    {
                        var quasaren = (QUASAREN)a;
                        if (!DeviceCounters.Any(d => d.Item1.Id == quasaren.Id))
                        {
                            DeviceCounters deviceCounters = new DeviceCounters(quasaren);
                            DeviceCounters.Add((deviceCounters, CounterResult.DeviceDisconnected));
                        }
                    }
                }
                // The flag is cleared only on the device path; the test path leaves it unchanged.
                IsClientGetCounters = false;
            }
            else
            {
                DeviceCounters.Add(CountersTester.GetAllCounters());
            }
            tcs.SetResult(DeviceCounters);
        }
        void CreateCountersTest()
        {
            CountersTester = new CountersTester();
        }
        void InitializeCountersTest(IDeviceCountersFactory<DeviceCounters, CountersReceiver> deviceCounters, IReadOnlyRepository<long, AppObject> devices)
        {
            CountersTester.Initialize(deviceCounters, devices);
        }
    }
}
