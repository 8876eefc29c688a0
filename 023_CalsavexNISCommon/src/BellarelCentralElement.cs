/*
 * Resolves orders for a Bellarel central: ObtainOrder returns the first entry in PossibleOrders
 * whose kind matches, or the default value when none does. Both constructors just defer to
 * CentralElement.
 */
using System;
using System.Linq;
using System.Xml.Serialization;



namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Bellarel panel; image and state handling come from CentralElement.
    /// </summary>
    [Serializable]
    public class BellarelCentralElement : CentralElement
    {
        public BellarelCentralElement()
            : base()
        { }

        public BellarelCentralElement(BellarelCentral c)
            : base(c)
        { }

        public override Order ObtainOrder(OrderKind kindOfOrder)
        {
            return PossibleOrders.FirstOrDefault(x => x.Kind == kindOfOrder);
        }
    }
}
