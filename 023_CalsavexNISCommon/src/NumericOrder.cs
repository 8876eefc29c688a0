/*
 * An order carrying a numeric Value with Min and Max bounds. The constructor stores all three as
 * given, without checking Value against the range.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class NumericOrder:Order
    {
        public double Min { get; set; }
        public double Max { get; set; }
        public double Value { get; set; }

        public NumericOrder(OrderKind kind, double min, double max, double value)
            : base(kind) {
            Min = min;
            Max = max;
            Value = value;
        }
        
        public NumericOrder() { }
    }
}
