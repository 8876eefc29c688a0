/*
 * Wraps free text as detection data; the text itself is the log message, so a null Info logs as
 * null.
 */
using System;

namespace Quasaren.Common.VssCommon.VideoEvents.Data
{
    [Serializable]
    public class InfoData : IDetectionData
    {
        public string Info { get; set; }

        public string LogMessage => Info;

        public InfoData() { }

        public InfoData(string info)
        {
            Info = info;
        }
    }
}
