/*
 * Adds index log file information to the short log packet, which carries a list of logs.
 */
using System;

namespace Calsavex.NIS.Common.Comunication
{
    [Serializable]
    public class AdditionalLogsPacketShort : LogsPacketShort
    {
        public IndexLogFileInformation indexFileInfo { get; set; }

        public AdditionalLogsPacketShort()
        {

        }
    }
}
