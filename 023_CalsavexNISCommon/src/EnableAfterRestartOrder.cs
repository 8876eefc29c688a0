/*
 * An order holding five doubles: Min and Max bounds, a Value, and Enable and Keep, which the
 * constructor takes from its isEnable and isKeep arguments.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class EnableAfterRestartOrder : Order
    {
        public double Min { get; set; }
        public double Max { get; set; }
        public double Value { get; set; }
        public double Enable { get; set; }
        public double Keep { get; set; }

        /// <summary>
        /// Stores each argument as given; nothing checks that min is at most max or that value lies
        /// between them.
        /// </summary>
        public EnableAfterRestartOrder(OrderKind kind, double min, double max, double value, double isEnable, double isKeep)
            : base(kind)
        {
            Min = min;
            Max = max;
            Value = value;
            Enable = isEnable;
            Keep = isKeep;
        }
        public EnableAfterRestartOrder()
        {
        }
    }
}
