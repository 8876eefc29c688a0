/*
 * Serializable event entry with the same event, time and action fields as EventHistory, but with
 * Int32 user and system IDs.
 */
using System;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class EventOrig
    {
        public Int64 HistoryOrig { get; set; }

        public Int32 UserID { get; set; }

        public Int32 EventID { get; set; }

        public DateTime ActionTime { get; set; }

        public Int32 ActionField { get; set; }

        public Int32 SystemID { get; set; }
    }
}
