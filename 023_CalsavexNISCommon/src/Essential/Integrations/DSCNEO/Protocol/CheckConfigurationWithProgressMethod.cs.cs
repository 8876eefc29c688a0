/*
 * Each call reads the configuration upper limit from the last frame in the list and returns true
 * while that limit rises and stays below UpperNumber. On each such rise it passes the percentage
 * reached to the optional progress callback. An empty list also returns true, in place of the
 * first-call rule used by the plain configuration check.
 */
using System.Collections.Generic;
using System.Linq;

namespace Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Protocol
{
    public class CheckConfigurationWithProgressMethod : CheckMethod
    {
        int UpperNumber;
        int tempUpperLimit;
        progressReportDel ProgressReporter;

        public CheckConfigurationWithProgressMethod(int upperNumber, progressReportDel progressReporter)
        {
            UpperNumber = upperNumber;
            ProgressReporter = progressReporter;
        }

        public bool checkConfiguration(List<FrameDSCPanel> AAAA)
        {
            number++;
            var framePanel = AAAA.LastOrDefault();
            if (framePanel != null)
            {
                int tempUpperLimitValue = DSCTools.getConfigurationUpperLimit(framePanel);
                if (tempUpperLimitValue > tempUpperLimit)
                {
                    tempUpperLimit = tempUpperLimitValue;
                    if (tempUpperLimit < UpperNumber)
                    {
                        if (ProgressReporter != null)
                        {
                            // Integer percentage: a limit of 37 out of 200 gives 3700 / 200 = 18;
                            // it stays below 100 because this branch needs tempUpperLimit <
                            // UpperNumber.
                            ProgressReporter(100 * tempUpperLimit / UpperNumber);
                        }
                        return true;
                    }
                }
            }
            else
                return true;
            return false;
        }
    }
}
