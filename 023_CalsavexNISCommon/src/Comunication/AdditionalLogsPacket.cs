/*
 * Extends the log query packet with index log file information and adds nothing else.
 */
using System;

namespace Calsavex.NIS.Common.Comunication
{
    [Serializable]
    public class AdditionalLogsPacket : LogsPacket
    {
        public IndexLogFileInformation indexFileInfo { get; set; }

        public AdditionalLogsPacket()
        {

        }
    }
}
