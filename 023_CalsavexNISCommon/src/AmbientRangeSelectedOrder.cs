/*
 * An order that carries one selected value id as an unsigned 32-bit number; XML serialization
 * needs the parameterless constructor.
 */
using System;
namespace Calsavex.NIS.Common
{
    [Serializable]
    public class AmbientRangeSelectedOrder : Order
    {
        public UInt32 SelectedValueId { get; set; }

        public AmbientRangeSelectedOrder(OrderKind kind)
            : base(kind)
        {
        }
        public AmbientRangeSelectedOrder() { }
    }
}
