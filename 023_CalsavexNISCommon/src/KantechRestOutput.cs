/*
 * Models a Kantech REST relay output under a controller. It offers turn on, turn off and timed
 * turn on, and DoCommand carries these out by walking ParentId links up to the owning
 * KantechRestServer and calling it with Nb. Matching, comparison and property copying key on Nb
 * and ParentId.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable()]
    public class KantechRestOutput : Output, IKantechRestElement, IHasChildrenToChangeParentId
    {
        public KantechRestOutput() : base() { }
        /// <summary>
        /// The relay number comes before the parent id, unlike the other Kantech REST elements.
        /// </summary>
        public KantechRestOutput(string name, int nb, long parentId) : base(name, nb, parentId) { }
        public override bool IsTheSame(AppObject objectToCompare)
        {
            // Any Output with the same Nb matches, whatever its concrete type or parent.
            return (objectToCompare is Output && (objectToCompare as Output).Nb == this.Nb);
        }

        /// <summary>
        /// Unlike the door, this does not call the base DoCommand, so only the three kinds in the
        /// switch have any effect.
        /// </summary>
        internal override void DoCommand(Order order)
        {
            AppObject appObject = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(this.ParentId);
            while (appObject != null && !(appObject is KantechRestServer))
            {
                appObject = appObject is IKantechRestElement ke ? SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(ke.ParentId) : null;
            }
            if (appObject is KantechRestServer)
            {
                switch (order.Kind)
                {
                    case OrderKind.turnOn:
                        ((KantechRestServer)appObject).TurnOnRelay(this.Nb);

                        break;
                    case OrderKind.turnOff:
                        ((KantechRestServer)appObject).TrunOffRelay(this.Nb);

                        break;
                    case OrderKind.turnOnTemp:
                        // Timed turn-on needs a NumericOrder; its value is cast to int.
                        if (order is NumericOrder)
                            ((KantechRestServer)appObject).TurnOnRelayTemp(this.Nb, (int)(order as NumericOrder).Value);
                        break;
                    default:
                        break;
                }
            }

        }

        public override int CompareTo(object obj)
        {
            KantechRestOutput anotherAccessPoint = obj as KantechRestOutput;
            if (anotherAccessPoint != null)
            {
                // Returns 1 when Nb or ParentId differs; otherwise defers to the base comparison.
                if (anotherAccessPoint.Nb != this.Nb ||
                    anotherAccessPoint.ParentId != this.ParentId)
                { return 1; }
            }
            return base.CompareTo(obj);
        }

        public override void CopyPropertiesFromAnother(AppObject anotherAppObject, bool actualiseNames = true)
        {
            // Beyond the base copy, only ParentId is taken, and only when the source is another
            // KantechRestOutput.
            base.CopyPropertiesFromAnother(anotherAppObject, actualiseNames);
            var typedDoor = anotherAppObject as KantechRestOutput;
            if (typedDoor != null)
            {
                this.ParentId = typedDoor.ParentId;
            }
        }

        [XmlIgnore()]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                // Replaces the base orders; these three are exactly the kinds DoCommand handles.
                return new List<Order>() { new Order(OrderKind.turnOn), new Order(OrderKind.turnOff), new NumericOrder(OrderKind.turnOnTemp, 1, 255, 10) };
            }
        }
        [XmlIgnore()]
        public override IEnumerable<Logs.Enum.LogType> PossibleLogTypes
        {
            get
            {
                var res = new List<Logs.Enum.LogType>() { Logs.Enum.LogType.RELAY_STATE_CHANGED, Logs.Enum.LogType.RELAY_DEVICE, Logs.Enum.LogType.ALL_RELAYS,  Logs.Enum.LogType.ALL, Logs.Enum.LogType.ALL_INPUTS_OUTPUTS };
                res.AddRange(base.PossibleLogTypes);
                return res;
            }
        }
    }
}
