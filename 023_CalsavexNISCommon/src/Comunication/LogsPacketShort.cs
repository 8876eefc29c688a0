/*
 * Carries a list of logs; XmlInclude lets the additional subclass be serialized wherever this type
 * is declared.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common.Comunication
{
    [Serializable]
    [XmlType("LogsPacketShort")]
    [XmlInclude(typeof(AdditionalLogsPacketShort))]
    public class LogsPacketShort
    {
        public List<Log> logs { get; set; }
    }
}
