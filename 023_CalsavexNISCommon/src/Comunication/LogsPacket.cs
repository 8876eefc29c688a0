/*
 * Describes a log query with a time filter, from and to bounds, a filter and a category;
 * XmlInclude lets XML serialization handle an AdditionalLogsPacket wherever a LogsPacket is
 * declared.
 */
using System;
using System.Xml.Serialization;
using DorsaTor.Essential;

namespace Calsavex.NIS.Common.Comunication
{
    [Serializable]
    [XmlType("LogsPacket")]
    [XmlInclude(typeof(AdditionalLogsPacket))]
    public class LogsPacket
    {
        public DorsaTor.Essential.SetTimeFilter TimeFilter { get; set; }
        public DateTime From { get; set; }
        public DateTime To { get; set; }
        public Filter Filter { get; set; }
        public LogCategory Category { get; set; }
    }
}
