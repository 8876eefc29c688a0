using System.Collections.Generic;
using Calsavex.NIS.Client.Unite;
using Calsavex.NIS.Common;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Base of the dialogs that complete a device order before it is sent.
    /// </summary>
    public abstract class CommandWindow : ToolWindowBase
    {
        /// <summary>
        /// Shows the dialog; true when the order was completed and may be sent.
        /// </summary>
        internal abstract bool Handle();

        /// <summary>
        /// The dialog for the order's kind, or null for an order that needs none (null included).
        /// </summary>
        internal static CommandWindow ObtainWindow(Order order, IEnumerable<AppObject> appObjects)
        {
            switch (order)
            {
                case NumericOrder numericOrder:
                    return new CommandNumberWindow(numericOrder);
                case OffsetOrder offsetOrder:
                    return new OffsetNumberWindow(offsetOrder);
                case EnableAfterRestartOrder enableAfterRestartOrder:
                    return new CommandWindowOutput(enableAfterRestartOrder, appObjects);
                case PinRequiredWitTimePeriodOrder pinWithTimeOrder:
                    return new CommandInputPinWindow(pinWithTimeOrder);
                case PinRequiredOrder pinOrder:
                    return new CommandInputPinWindow(pinOrder, false);
                case AmbientRangeSelectedOrder ambientRangeOrder:
                    return new AmbientCommandRangeSelectedWindow(ambientRangeOrder, appObjects);
                case RangeSelectedOrder rangeOrder:
                    return new CommandRangeSelectedWindow(rangeOrder, appObjects);
                case TimeSetOrder timeSetOrder:
                    return new CommandInputTimeSetOrderWindow(timeSetOrder);
                case UniteSendBaseMessageOrder messageOrder:
                    return new UniteSendMessageWindow(messageOrder);
                case UniteSubscriptionsOrder subscriptionsOrder:
                    return new UniteSubscriptionsWindow(subscriptionsOrder);
                default:
                    return null;
            }
        }
    }
}
