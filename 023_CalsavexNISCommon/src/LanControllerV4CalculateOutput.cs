/*
 * Base output calculation: GetOutputValue returns the value unchanged and CompareTo reports every
 * pair as equal; subclasses such as the simple multiplier override both.
 */
using System;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class LanControllerV4CalculateOutput : IComparable
    {
        

        // PropertyGridEx required this to display Name correct 
        public LanControllerV4CalculateOutput()
        {
        }

        public virtual double GetOutputValue ( double value )
            {
            return value;
            }
       

        public virtual int CompareTo(object obj)
        {
            return 0;
        }
    }
}
