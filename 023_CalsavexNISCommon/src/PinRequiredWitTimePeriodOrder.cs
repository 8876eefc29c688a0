/*
 * A PIN-required order that also carries a time period as separate hours, minutes and seconds,
 * plus a flag for whether the user may set that period.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class PinRequiredWitTimePeriodOrder : PinRequiredOrder
    {
        public bool UserCanSetTimePeriod { get; set; }

        public int Seconds { get; set; }
        public int Minutes { get; set; }
        public int Hours { get; set; }

        /// <summary>
        /// The parts are stored as given and never normalized, so 90 seconds and 1 minute 30
        /// seconds are different orders under CompareTo.
        /// </summary>
        public PinRequiredWitTimePeriodOrder(OrderKind kind, int seconds, int minutes, int hours) : base(kind)
        {
            Seconds = seconds;
            Minutes = minutes;
            Hours = hours;
        }
        
        public PinRequiredWitTimePeriodOrder()
        {
            
        }

        /// <summary>
        /// Adds the time parts and the user flag to the base checks. obj must be of this exact
        /// family, so comparing with a plain PIN-required order gives 1 here. The base method
        /// called in the other direction can give 0 for the same pair.
        /// </summary>
        public override int CompareTo(object obj)
        {
            if (obj is PinRequiredWitTimePeriodOrder)
            {
                PinRequiredWitTimePeriodOrder o = obj as PinRequiredWitTimePeriodOrder;
                if (this.Kind == o.Kind
                    && CodeWithPrefixIsRequired == o.CodeWithPrefixIsRequired
                    && Hours == o.Hours && Minutes == o.Minutes && Seconds == o.Seconds
                    && UserCanSetTimePeriod == o.UserCanSetTimePeriod
                    && CodeWithPrefixIsDeclared == o.CodeWithPrefixIsDeclared)
                {
                    if (CodeWithPrefixIsRequired)
                    {
                        if (CodeWithPrefix == o.CodeWithPrefix)
                        {
                            return 0;
                        }
                        else
                        {
                            return 1;
                        }
                    }
                    else
                    {
                        return 0;
                    }
                }

            }
            return 1;
        }
    }
}
