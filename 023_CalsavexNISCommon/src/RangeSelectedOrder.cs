/*
 * An order pairing a list of allowed integers with a selected one. Range stays null until it is
 * assigned, and nothing ties SelectedValue to Range.
 */
using System;
using System.Collections.Generic;
namespace Calsavex.NIS.Common
{
    [Serializable]
    public class RangeSelectedOrder : Order
    {
        public int SelectedValue { get; set; }
        public List<int> Range { get; set; }

        public RangeSelectedOrder(OrderKind kind)
            : base(kind)
        {
        }
        public RangeSelectedOrder() { }
    }
}
