/*
 * Holds a call counter that several list checks use, together with the number of frames already
 * collected, to decide whether to return true. Derived checks increment the same counter, and
 * nothing here resets it, so each instance serves a single run.
 */
using System.Collections.Generic;

namespace Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Protocol
{
    public class CheckMethod
    {
        protected int number = 0;

        public bool checkOnce(List<FrameDSCPanel> AAAA)
        {
            if (number == 0)
            {
                number = 1;
                return true;
            }
            return false;
        }

        /// <summary>
        /// True only while the list grows in step with the calls: 0 frames on the first call, 1 on
        /// the second, 2 on the third; every later call returns false.
        /// </summary>
        public bool checkThreeTimes(List<FrameDSCPanel> AAAA)
        {
            number++;
            if (number == 1)
            {
                if (AAAA.Count == 0)
                    return true;
            }
            else if (number == 2)
            {
                if (AAAA.Count == 1)
                    return true;
            }
            else if (number == 3)
            {
                if (AAAA.Count == 2)
                    return true;
            }
            return false;
        }

        public CheckMethod() { }
        public CheckMethod(int limit)
        {
            this.Limit = limit;
        }

        int Limit { get; set; }

        /// <summary>
        /// Same rule for Limit calls: with Limit 2, call 1 with 0 frames and call 2 with 1 frame
        /// are true, and call 3 is false. Through the parameterless constructor Limit is 0, so it
        /// returns false.
        /// </summary>
        public bool checkSpecifiedTimes(List<FrameDSCPanel> AAAA)
        {
            number++;
            if (number <= Limit && AAAA.Count == number - 1)
                return true;
            return false;
        }

    }
}
