/*
 * Returns true on the first call, then true only while each call's last frame reports a
 * configuration upper limit above the highest seen so far and below UpperNumber.
 */
using System.Collections.Generic;
using System.Linq;

namespace Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Protocol
{
    public class CheckConfigurationMethod : CheckMethod
    {
        int UpperNumber;
        int tempUpperLimit;

        public CheckConfigurationMethod(int upperNumber)
        {
            UpperNumber = upperNumber;
        }

        public bool checkConfiguration(List<FrameDSCPanel> AAAA)
        {
            number++;
            if (number == 1)
                return true;
            if (AAAA.Count >= 1)
            {
                int tempUpperLimitValue = DSCTools.getConfigurationUpperLimit(AAAA.LastOrDefault());
                // A repeated or lower limit gives false: with UpperNumber 100, limits 20 then 20
                // return true, then false.
                if (tempUpperLimitValue > tempUpperLimit)
                {
                    tempUpperLimit = tempUpperLimitValue;
                    if (tempUpperLimit < UpperNumber)
                        return true;
                }
            }
            return false;
        }
    }
}
