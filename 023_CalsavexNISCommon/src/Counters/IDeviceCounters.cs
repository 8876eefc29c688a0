/*
 * A device's counters, keyed by counter id. TCounter is both the dictionary key type and the
 * counter's type argument, so each counter's Id and Value have that type too. TCounter must
 * implement IComparable<TCounter>.
 */
using System.Collections.Generic;

namespace Calsavex.NIS.Common.Counters
{
    public interface IDeviceCounters<TDevice, TDeviceId, TCounter>
        : Entities.IIdentifiable<TDeviceId>
        where TCounter : System.IComparable<TCounter>
    {
        #region properties
        IDictionary<TCounter, ICounter<TCounter>> Counters { get; }
        #endregion properties

        void AddCounter(TCounter id, ICounter<TCounter> counter);
    }
}
