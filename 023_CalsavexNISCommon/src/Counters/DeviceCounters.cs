/*
 * Groups the counters of one device in a dictionary keyed by counter id; DeviceCounters fixes the
 * device type to AppObject and both id types to long. The constructor that takes counters sends
 * each one through AddCounter keyed by its own Id, so ids below the default are dropped and, for
 * repeated ids, the first counter wins. Equality compares the device id and the sequence of keys
 * only, and the hash uses the device id alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Calsavex.NIS.Common.Entities;

namespace Calsavex.NIS.Common.Counters
{
    /// <summary>
    /// Коллекция счетчиков
    /// </summary>
    [Serializable]
    public class DeviceCounters : DeviceCountersBase<AppObject, long, long>
    {
        public DeviceCounters(long id) : base(id)
        { }

        /// <summary>
        /// Only the device's Id is kept; the AppObject itself is not stored.
        /// </summary>
        public DeviceCounters(AppObject device) : this(device.Id)
        { }

        public DeviceCounters(AppObject device, IEnumerable<ICounter<long>> counters) : base(device, counters)
        { }
    }

    /// <summary>
    /// Базовый класс, описывающий коллекцию счетчиков
    /// </summary>
    /// <typeparam name="TDevice">Тип устройства</typeparam>
    /// <typeparam name="TDeviceId">Тип идентификатора устройства</typeparam>
    /// <typeparam name="TCounter">Тип идентификатора счетчика</typeparam>
    [Serializable]
    public abstract class DeviceCountersBase<TDevice, TDeviceId, TCounter> : IDeviceCounters<TDevice, TDeviceId, TCounter>
        where TDevice : IIdentifiable<TDeviceId>
        where TCounter : IComparable<TCounter>
    {
        public DeviceCountersBase(TDeviceId id)
        {
            this.Id = id;
            this.Counters = new Dictionary<TCounter, ICounter<TCounter>>();
        }

        /// <summary>
        /// Example: counters with ids 3, 3 and -1 give a dictionary that holds only the first
        /// counter with id 3.
        /// </summary>
        public DeviceCountersBase(TDevice device, IEnumerable<ICounter<TCounter>> counters) : this(device.Id)
        {
            foreach (ICounter<TCounter> counter in counters)
            {
                this.AddCounter(counter.Id, counter);
            }
        }

        public TDeviceId Id { get; }

        public IDictionary<TCounter, ICounter<TCounter>> Counters { get; }

        public override int GetHashCode()
        {
            return this.Id.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            // Keys are compared in the order each dictionary enumerates them, and counter values
            // are not compared, so two collections with the same ids but different counter
            // contents are equal.
            DeviceCountersBase<TDevice, TDeviceId, TCounter> deviceCounters = obj as DeviceCountersBase<TDevice,  TDeviceId, TCounter>;
            if (deviceCounters != null)
            {
                //Принципиально говорить, что они равны по содержимому
                return this.Id.Equals(deviceCounters.Id) && this.Counters.Keys.SequenceEqual(deviceCounters.Counters.Keys);
            }
            return false;
        }

        /// <summary>
        /// Добавление счетчика по Id
        /// </summary>
        /// <param name="id">Id счетчика</param>
        /// <param name="counter"></param>
        public void AddCounter(TCounter id, ICounter<TCounter> counter)
        {
            // CompareTo(default) >= 0 accepts zero and above for long ids, so -1 is skipped. An
            // existing id keeps its first counter instead of letting Dictionary.Add throw.
            if (id.CompareTo(default(TCounter)) >= 0)
            {
                if (!this.Counters.ContainsKey(id))
                {
                    this.Counters.Add(id, counter);
                }
            }
        }

    }
}
