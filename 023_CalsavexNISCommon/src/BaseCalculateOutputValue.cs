/*
 * Default value conversion: GetOutputValue returns its input unchanged, and CompareTo reports
 * every instance as equal to any object.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class BaseCalculateOutputValue : IComparable
    {
        public BaseCalculateOutputValue()
        {
        }

        public virtual double GetOutputValue(double value)
        {
            return value;
        }

        public virtual int CompareTo(object obj)
        {
            return 0;
        }
    }
}
