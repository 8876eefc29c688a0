/*
 * Maps progress from 0 to 100 onto the sub-range Lower to Upper and reports the mapped value
 * through the stored delegate.
 */
using System;
using Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Tool;

namespace Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Protocol
{
    public class NormalizedProgress
    {
        public NormalizedProgress(int lower, int upper, progressReportDel progress)
        {
            Lower = lower;
            Upper = upper;
            Progress = progress;
        }

        progressReportDel Progress { get; set; }
        int Lower { get; set; }
        int Upper { get; set; }
        public void NormalizedReport(int i)
        {
            if (i >= 0 && i <= 100)
            {
                // Example: Lower 20, Upper 60 and i 50 give 40 / 100 * 50 = 20, plus 20, so 40 is
                // reported; the float result is truncated before Lower is added.
                int currentProgress = ((int)((Upper - Lower) / 100f * i)) + Lower;
                Progress(currentProgress);
            }
        }
    }
}
