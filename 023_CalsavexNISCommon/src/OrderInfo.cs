/*
 * Reports whether an application object offers any PIN-required order; subclasses of that order
 * count too.
 */
using System.Linq;

namespace Calsavex.NIS.Common
{
    public class OrderInfo
    {
        public static bool HasAnyPinRequiredOrder(AppObject ao)
        {
            return ao.PossibleOrders.Any((x) => x is PinRequiredOrder);
        }
    }
}
