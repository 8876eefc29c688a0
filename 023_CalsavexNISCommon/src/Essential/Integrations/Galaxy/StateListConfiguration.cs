/*
 * Holds seven boolean flags, each true by default. CompareTo returns 0 only when all seven flags
 * match and -1 otherwise, so it works as an equality test, not as an ordering.
 */
using System;

namespace Calsavex.NIS.Common.Essential.Integrations.Galaxy
{
    [Serializable]
    public class StateListConfiguration : IComparable
    {
        public int CompareTo(object obj)
        {
            StateListConfiguration s = (StateListConfiguration)obj;
            // The cast throws for an object of another type, so only a null argument reaches this
            // check.
            if (s == null)
                return -1;

            if(Alarm != s.Alarm || Open != s.Open || OC_SC != s.OC_SC || LowHigh != s.LowHigh 
                || Omitted != s.Omitted || Masked != s.Masked || Fault != s.Fault)
                return -1;

            return 0;

        }
        public bool Alarm { get; set; } = true;
        public bool Open { get; set; } = true;
        public bool OC_SC { get; set; } = true;
        public bool LowHigh { get; set; } = true;
        public bool Omitted { get; set; } = true;
        public bool Masked { get; set; } = true;
        public bool Fault { get; set; } = true;
    }
}
