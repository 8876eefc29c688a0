/*
 * An order carrying a date and time as separate year-to-second fields, or a TimeFromServer flag in
 * their place.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class TimeSetOrder : Order
    {
        public int Seconds { get; set; }
        public int Minute { get; set; }
        public int Hours { get; set; }
        public int Day { get; set; }
        public int Month { get; set; }
        public int Year { get; set; }
        public bool TimeFromServer { get; set; }

        public TimeSetOrder() {}

        public TimeSetOrder(OrderKind kind):base(kind){}

        /// <summary>
        /// Returns 0 only for the same kind and the same TimeFromServer value. When TimeFromServer
        /// is true the explicit fields are ignored, so two such orders with different Seconds still
        /// compare 0. Otherwise all six fields must match, and any other case returns 1.
        /// </summary>
        public override int CompareTo(object obj)
        {
            if (obj is TimeSetOrder)
            {
                TimeSetOrder o = obj as TimeSetOrder;
                if(this.Kind == o.Kind && this.TimeFromServer==o.TimeFromServer)
                        {
                    if (TimeFromServer == true)
                    {
                        return 0;
                    }
                    else
                    {
                        if (Seconds == o.Seconds && Minute == o.Minute && Hours == o.Hours && Day == o.Day && Month == o.Month && Year == o.Year)
                        {
                            return 0;
                        }
                    }
                }
            }
            return 1;
        }
    }
}
