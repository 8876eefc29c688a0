/*
 * An order with Min, Max and Value doubles that the kind-taking constructor stores unchanged; it
 * is listed separately in Order's XmlInclude.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class OffsetOrder : Order
    {
        public double Min { get; set; }
        public double Max { get; set; }
        public double Value { get; set; }

        public OffsetOrder(OrderKind kind, double min, double max, double value)
            : base(kind)
        {
            Min = min;
            Max = max;
            Value = value;
        }

        public OffsetOrder() { }
    }
}
