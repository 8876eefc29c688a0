/*
 * Serializable record of one event entry: Int64 history and user IDs, plus event ID, action time,
 * action field and system ID.
 */
using System;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class EventHistory
    {
        public Int64 HistoryID { get; set; }

        public Int64 HistoryUserID { get; set; }

        public Int32 EventID { get; set; }

        public DateTime ActionTime { get; set; }
        
        public Int32 ActionField { get; set; }

        public Int32 HistorySystemID { get; set; }
    }
}
