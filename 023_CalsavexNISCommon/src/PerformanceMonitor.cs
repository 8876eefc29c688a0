/*
 * Samples total CPU load across all processors through a Windows performance counter. Monitor must
 * be called first to create the counter. If creation fails, the error is logged and
 * GetTotalCpusUsage returns NaN instead of a reading.
 */
namespace Calsavex.NIS.Common
{
    using System.Diagnostics;
    using System.Management;
    using Utilities;

    public class PerformanceMonitor
    {
        private PerformanceCounter TotalCpusUsageCounter { get; set; }


        public PerformanceMonitor()
        {
            
        }

        public void Monitor()
        {
            try
            {
                TotalCpusUsageCounter = new PerformanceCounter("Processor", "% Processor Time", "_Total", true);
            }
            catch (System.Exception exc)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("PerformanceMonitor Init error:", exc);
            }

        }

        public float GetTotalCpusUsage()
        {
            if (TotalCpusUsageCounter == null)
            {
                return float.NaN;
            }

            // NextValue works from the previous sample, so the first read after Monitor normally
            // yields 0.
            return TotalCpusUsageCounter.NextValue();
        }
    }

}
