/*
 * Maps PTZ advanced order types to order kinds, one to one for autofocus, autoscan, home, pattern,
 * preset and tour.
 */
namespace Calsavex.NIS.Common
{
    public static class PTZOrderTypeExtensions
    {
        public static OrderKind GetOrderKind(this PTZAdvancedOrderType orderKind)
        {
            switch (orderKind)
            {
                case PTZAdvancedOrderType.Autofocus:
                    return OrderKind.autofocus;
                case PTZAdvancedOrderType.Autoscan:
                    return OrderKind.autoscan;
                case PTZAdvancedOrderType.Home:
                    return OrderKind.home;
                case PTZAdvancedOrderType.Pattern:
                    return OrderKind.pattern;
                case PTZAdvancedOrderType.Preset:
                    return OrderKind.preset;
                case PTZAdvancedOrderType.Tour:
                    return OrderKind.tour;
                // Any other value, including an integer outside the enum's named members, maps to
                // Indefinite instead of throwing.
                default:
                    return OrderKind.Indefinite;
            }
        }
    }
}
