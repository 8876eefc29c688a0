/*
 * A generic abstract order carrying one typed Parametr, and a call order whose parameter is the
 * 64-bit id passed as its constructor's second argument.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public abstract class ParametrOrder<T>:Order
    {
        public T Parametr { get; set; }

        public ParametrOrder(OrderKind kind, T parametr)
            : base(kind) { Parametr = parametr; }
        public ParametrOrder() { }
    }
    [Serializable]
    public class StentofonCallOrder : ParametrOrder<Int64>
    {
        public StentofonCallOrder(OrderKind kind, long id)
            : base(kind, id)
        { }

        public StentofonCallOrder()
        {
        }
    }
}
