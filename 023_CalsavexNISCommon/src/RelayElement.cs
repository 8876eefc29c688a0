/*
 * Relay element that, when asked for a temporary switch-on order, stamps its configured delay onto
 * the order built by the base on/off element.
 */
namespace Calsavex.NIS.Common
{
    using System;

    [Serializable]
    public class RelayElement : OnOffElement, IImages
    {
        double delayTime = 10;
        [UserPropertyNumeric("DelayTime", 1, 255, 1)]
        public double DelayTime { get => delayTime; set => delayTime = value; }

        public RelayElement()
        {
            ImagePath = @"Relay\";
            ImageFolder = "Default";
        }

        public RelayElement(Output output) : this()
        {
            appObject = output;
        }

        public override Order ObtainOrder(OrderKind kindOfOrder)
        {
            var t = base.ObtainOrder(kindOfOrder);
            // Only turnOnTemp orders carry the delay; other kinds of order pass through untouched.
            if (kindOfOrder == OrderKind.turnOnTemp) (t as NumericOrder).Value = DelayTime;
            return t;
        }
    }
}
