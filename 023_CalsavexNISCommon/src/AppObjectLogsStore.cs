/*
 * Keeps one process-wide cache of device logs, keyed by device id, with at most MaxEventCount logs
 * per device and the oldest dropped first. Every read and write of the dictionary takes the same
 * lock, and the readers return copies, so callers never hold a list that AddLogToCache may change
 * under them.
 */
using System.Collections.Generic;

namespace Calsavex.NIS.Common
{
    public class AppObjectLogsStore
    {
        private static readonly AppObjectLogsStore instance = new AppObjectLogsStore();
        /// <summary>
        /// Lock object guarding dict; every member that touches dict takes it.
        /// </summary>
        private static readonly object dual = new object();

        private AppObjectLogsStore()
        {
        }

        public static AppObjectLogsStore Instance
        {
            get { return instance; }
        }


        /// <summary>
        /// Example: once a device holds 50 logs, adding a 51st removes the one at index 0.
        /// </summary>
        public static readonly int MaxEventCount = 50;
        /// <summary>
        /// Each list keeps insertion order, with the oldest log at index 0.
        /// </summary>
        private Dictionary<long, List<DeviceLog>> dict = new Dictionary<long, List<DeviceLog>>();


        /// <summary>
        /// A copy of the cache taken under the lock, so it can be sent while AddLogToCache runs.
        /// </summary>
        public Dictionary<long, List<DeviceLog>> Dict
        {
            get
            {
                lock (dual)
                {
                    // The dictionary and each list are new, but the DeviceLog objects in them are
                    // the same instances as in the cache.
                    var copy = new Dictionary<long, List<DeviceLog>>();
                    foreach (var pair in dict)
                        copy.Add(pair.Key, new List<DeviceLog>(pair.Value));
                    return copy;
                }
            }
        }

        /// <summary>
        /// Returns a copy of the cached list taken under the lock, so callers may read it
        /// while AddLogToCache runs.
        /// </summary>
        public List<DeviceLog> getLogs(long Id)
        {
            List<DeviceLog> list = null;
            lock (dual)
            {
                if (dict.TryGetValue(Id, out list))
                    return new List<DeviceLog>(list);
            }
            // An unknown id yields a new empty list, not null.
            return new List<DeviceLog>();
        }


        public void AddLogToCache(DeviceLog log)
        {
            long id = log.DevId;
            lock (dual)
            {
                if (!dict.ContainsKey(id))
                {
                    dict.Add(id, new List<DeviceLog>());
                }
                var eventLst = dict[id];
                // A log whose Id is already cached for this device is ignored, so it neither
                // re-adds nor refreshes the entry.
                if (!eventLst.Exists(x => x.Id == log.Id))
                {
                    eventLst.Add(log);
                    while (eventLst.Count > MaxEventCount)
                    {
                        eventLst.RemoveAt(0);
                    }
                }
            }
        }

        public void ReplaceData(Dictionary<long, List<DeviceLog>> data)
        {
            lock (dual)
            {
                // The passed dictionary is stored as is, not copied, so later changes through
                // either reference affect the cache.
                dict = data;
            }
        }
    }
}
