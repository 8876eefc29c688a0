/*
 * Turns a running byte total into a transfer rate. Each assignment to TotalBytes stores the total.
 * When Time.IsTimeout(1, timeDiag, timeNow) reports true, it divides the bytes added since the
 * previous sample by the elapsed milliseconds and feeds the bytes-per-second figure into a
 * five-slot Average.
 */
using System;
using Quasaren.Common.Static;

namespace Quasaren.Common.Base
{
    public class Bandwidth
    {
        public Bandwidth() 
        {
            
        }
        public static readonly Bandwidth Empty = new Bandwidth();
        #region private fields
        private DateTime timeDiag;
        private Average average = new Average(5);
        private long total;
        private long lastDiagTotal;
        #endregion

        protected void OnSetTotalValue(long val)
        {
            DateTime timeNow = DateTime.Now;
            total = val;


            if (Static.Time.IsTimeout(1, timeDiag, timeNow))
            {
                int bytesPerSec;
                // Example: 250000 more bytes after 2000 ms gives 125000 bytes per second. A clock
                // that moved backwards gives 0, which Average counts as an empty slot.
                if (timeDiag < timeNow)
                    bytesPerSec = (int)((1000 * (total - lastDiagTotal)) / (timeNow - timeDiag).TotalMilliseconds);
                else
                    bytesPerSec = 0;
                timeDiag = timeNow;
                lastDiagTotal = val;

                average.AddValue(bytesPerSec);
            }
        }

        public int BytesPerSec { get { return (int)average.LastValue; } }
        public int BytesPerSecAverage { get { return (int)average.Result; } }
        /// <summary>
        /// The multiplication happens after the int cast, so 125000 bytes per second reports
        /// 1000000 bits per second.
        /// </summary>
        public int BitsPerSec { get { return (int)average.LastValue * 8; } }
        public int BitsPerSecAverage { get { return (int)average.Result * 8; } }
        public long TotalBytes { get { return total; } set { OnSetTotalValue(value); } }
    }
}
