/*
 * Event argument types that hand subscribers a configuration, a door value or a list of audit
 * trail events.
 */
using System;
using System.Collections.Generic;

using Calteto.CaltetoDB;

namespace Calteto.Events
{
    public class EventConfArgs : EventArgs
    {
        public CaltetoConfiguration CaltetoConf { get; set; }
    }

    public class EventDoorsArgs : EventArgs
    {
        public string Id { get; set; }
        public Enum enu { get; set; }
        public bool Value { get; set; }
    }

    public class EventLogsArgs : EventArgs
    {
        public List<CaltetoDBAuditTrailEvent> ListOfEvents { get; set; }

        /// <summary>
        /// These read the list's first and last entries, so an empty list throws. They give the
        /// earliest and latest values only if the list is in time order.
        /// </summary>
        public DateTime FirstEventDateTime { get { return ListOfEvents[0].EventDateTime; } }
        public DateTime LastEventDateTime { get { return ListOfEvents[ListOfEvents.Count - 1].EventDateTime; } }
        public int LastEventID { get { return ListOfEvents[ListOfEvents.Count - 1].EventID; } }
    }
}
