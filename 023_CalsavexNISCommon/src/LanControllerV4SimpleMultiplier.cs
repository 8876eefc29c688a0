/*
 * Output calculation that scales each input by a fixed Multiplier; for example, a multiplier of
 * 0.5 turns a reading of 40 into 20.
 */
using System;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class LanControllerV4SimpleMultiplier : LanControllerV4CalculateOutput
    {
        public double Multiplier { get; set; }
        

        // PropertyGridEx required this to display Name correct 
        public LanControllerV4SimpleMultiplier()
        {
        }

        public LanControllerV4SimpleMultiplier(double multiplier)
        {
            Multiplier = multiplier;
        }

        public override double GetOutputValue(double value)
        {
            return value * Multiplier;
        }

        public override int CompareTo(object obj)
        {
            // Multipliers are ordered by value; null or any other calculation type counts as
            // smaller, so CompareTo returns 1.
            if (obj != null && obj is LanControllerV4SimpleMultiplier)
            {
                return Multiplier.CompareTo((obj as LanControllerV4SimpleMultiplier).Multiplier);
            }
            return 1;
        }
    }
}
