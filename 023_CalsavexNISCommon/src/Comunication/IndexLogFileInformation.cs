/*
 * Holds a start index, a stop index and a day for a log file, all settable.
 */
using System;

namespace Calsavex.NIS.Common.Comunication
{
    [Serializable]
    public class IndexLogFileInformation
    {
        public long startIndex { get; set; }
        public long stopIndex { get; set; }
        public DateTime dayFile { get; set; }

        public IndexLogFileInformation() { }
    }
}
