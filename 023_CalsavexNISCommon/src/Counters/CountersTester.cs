/*
 * Simulates one QUASAREN device with id 22 for the counters receiver. It builds five counters at
 * construction. Once GetAllCounters starts the background thread, it raises each counter's value
 * every 2 seconds and pushes it through the counters factory. After 20 passes of that loop, only
 * the first three counters are updated and reported, so the receiver sees two counters disappear.
 */
using Calsavex.NIS.Common.Repositories;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Calsavex.NIS.Common.Counters
{
    class CountersTester
    {
        IDeviceCountersFactory<DeviceCounters, CountersReceiver> _deviceCounters;
        IReadOnlyRepository<long, AppObject> _devices;
        Thread thread = null;
        public CountersTester()
        {
            CreateCounterTest();
        }
        public void Initialize(IDeviceCountersFactory<DeviceCounters, CountersReceiver> deviceCounters, IReadOnlyRepository<long, AppObject> devices)
        {
            _deviceCounters = deviceCounters;
            _devices = devices;
        }
        /// <summary>
        /// With 5 counters and 2 removed, the kept set is counters with Id at most 5 - 2 = 3;
        /// removal starts when j reaches 20, about 40 seconds after the thread starts.
        /// </summary>
        readonly long testDeviceId = 22;
        readonly int createCounters = 5;
        readonly double updateCountersSecond = 2;
        readonly int simulateRemovedIteration = 20;
        readonly int counterRemoved = 2;
        List<Counter> counters;
        bool threadWork = false;
        /// <summary>
        /// j is written by the background thread and read by SendUpdate and GetAllCounters to
        /// decide which counters to report.
        /// </summary>
        int j = 0;
        public CounterResult SendUpdate()
        {
            if (j >= simulateRemovedIteration)
            {
                _deviceCounters.Update(testDeviceId, counters.Where(c => c.Id <= createCounters - counterRemoved));
            }
            else
            {
                _deviceCounters.Update(testDeviceId, counters);
            }
            return CounterResult.Ok;
        }
        public (DeviceCounters, CounterResult) GetAllCounters()
        {
            AppObject quasaRen = _devices.Get(testDeviceId);
            List<Counter> myCounters = counters;
            if(j >= simulateRemovedIteration)
            {
                myCounters = counters.Where(c => c.Id <= createCounters - counterRemoved).ToList();
            }
            DeviceCounters myCountersDevice = new DeviceCounters(quasaRen, myCounters);
            StartThread();
            return (myCountersDevice, CounterResult.Ok);
        }
        void CreateCounterTest()
        {
            counters = new List<Counter>();
            for (int i = 1; i <= createCounters; i++)
            {
                counters.Add(new Counter(i, $"CounterQUASAREN{i}", i));
            }
        }
        void StartThread()
        {
            threadWork = true;
            // The thread is created once; later calls only set threadWork again.
            if (thread == null)
            {
                thread = new Thread(CounterChangeSend) { Name = "SIMULATE QUASAREN 1 Counters", IsBackground = true };
                thread.Start();
            }
        }
        void CounterChangeSend()
        {
            // j restarts at 0 when the loop thread begins, which happens once per tester.
            j = 0;
            while (threadWork)
            {
                for (int i = 1; i <= createCounters; i++)
                {
                    if (!threadWork) break;
                    // Before pass 20 all five counters are raised; from pass 20 on, only list
                    // positions 1 to 3 are raised.
                    if((j >= simulateRemovedIteration && i <= (createCounters - counterRemoved)) || j < simulateRemovedIteration)
                    {
                        Counter counter = counters.ElementAt(i - 1);
                        counter.Value++;
                        _deviceCounters.Update(testDeviceId, counter);
                    }
                }
                Thread.Sleep((int)(updateCountersSecond * 1000));
                // At exactly pass 20 the reduced list is also sent once as a whole, in addition to
                // the single-counter updates.
                if (j == simulateRemovedIteration)
                {
                    _deviceCounters.Update(testDeviceId, counters.Where(c => c.Id <= createCounters - counterRemoved));
                }
                j++;
            }
        }
    }
}
