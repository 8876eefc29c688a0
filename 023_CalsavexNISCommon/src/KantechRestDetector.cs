/*
 * Models a Kantech REST input (detector) that sits under a controller and sends shunt commands to
 * its server. DoCommand finds the server by walking ParentId links through the shared object
 * store, then calls it with DetectorNb. The order kinds it handles are exactly the ones
 * PossibleOrders offers. Comparison, matching and property copying all key on DetectorNb and
 * ParentId.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable()]
    public class KantechRestDetector : Detector, IKantechRestElement, IHasChildrenToChangeParentId
    {

        public KantechRestDetector() : base()
        { }

        public KantechRestDetector(string name, long parentId, int detectorNb) : base(name, parentId, detectorNb)
        {
        }
        internal override void DoCommand(Order order)
        {
            AppObject appObject = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(this.ParentId);
            // Climbs parents until the server is reached; if the chain ends without one, no
            // command is sent.
            while (appObject != null && !(appObject is KantechRestServer))
            {
                // Only Kantech REST elements expose a ParentId to follow. Reaching any other kind
                // of object sets appObject to null and ends the search.
                appObject = appObject is IKantechRestElement ke ? SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(ke.ParentId) : null;
            }
            if (appObject is KantechRestServer)
            {
                switch (order.Kind)
                {
                    case OrderKind.shuntinput:
                        (appObject as KantechRestServer).ShuntInput(this.DetectorNb);
                        break;
                    case OrderKind.unshuntinput:
                        (appObject as KantechRestServer).UnshuntInput(this.DetectorNb);
                        break;
                    // ReturnToNormalState maps to ShuntNormalInput; any other order kind is
                    // ignored without error.
                    case OrderKind.ReturnToNormalState:
                        (appObject as KantechRestServer).ShuntNormalInput(this.DetectorNb);
                        break;
                }

            }
        }
        /// <summary>
        /// After the base copy, ParentId and PartitionNb are taken from the other object only when
        /// it is also a KantechRestDetector; otherwise only the base copy applies.
        /// </summary>
        public override void CopyPropertiesFromAnother(AppObject anotherAppObject, bool actualiseNames = true)
        {
            base.CopyPropertiesFromAnother(anotherAppObject, actualiseNames);
            var typedDetector = anotherAppObject as KantechRestDetector;
            if (typedDetector != null)
            {
                this.ParentId = typedDetector.ParentId;
                this.PartitionNb = typedDetector.PartitionNb;
            }
        }
        public override bool IsTheSame(AppObject objectToCompare)
        {
            // Any Detector with the same DetectorNb matches, whatever its concrete type or parent.
            return (objectToCompare is Detector && (objectToCompare as Detector).DetectorNb == this.DetectorNb);
        }
        [XmlIgnore()]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                List<State> res = new List<State>() { State.monitored, State.on };
                res.AddRange(base.PossibleStates);
                // List.Remove drops only the first occurrence, so a state present twice in the
                // base list would survive once.
                res.Remove(State.sabotage);
                res.Remove(State.violation);
                res.Remove(State.bypass);
                res.Remove(State.armed);
                return res;
            }
        }

        [XmlIgnore()]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                // Replaces the base orders entirely.
                return new List<Order>() { new Order(OrderKind.shuntinput), new Order(OrderKind.unshuntinput), new Order(OrderKind.ReturnToNormalState) };
            }
        }
        public override Type TypeofParent
        {
            get
            {
                // Agrees with the updater, which parents every detector to a controller element.
                return typeof(KantechRestController);
            }
        }
        public override long LogicalParentID
        {
            get
            {
                return this.ParentId;
            }
        }
        public override int CompareTo(object obj)
        {
            KantechRestDetector anotherDetector = obj as KantechRestDetector;
            if (anotherDetector != null)
            {
                // Returns 1 as soon as the number or the parent differs, as a not-equal signal
                // rather than an ordering. Only fully matching detectors, or objects of other
                // types, reach the base comparison.
                if (anotherDetector.DetectorNb != this.DetectorNb ||
                    anotherDetector.ParentId != this.ParentId ||
                    anotherDetector.LogicalParentID != this.LogicalParentID
                    )
                { return 1; }
            }
            return base.CompareTo(obj);
        }
        [XmlIgnore()]
        public override IEnumerable<Logs.Enum.LogType> PossibleLogTypes
        {
            get
            {
                var res = new List<Logs.Enum.LogType>() { Logs.Enum.LogType.INPUT_ACTIVATED, Logs.Enum.LogType.CONFIG_alarmEventDetector, Logs.Enum.LogType.ALL,Logs.Enum.LogType.CONFIG_alarmEventInputOutput, Logs.Enum.LogType.ALL_INPUTS_OUTPUTS };
                res.AddRange(base.PossibleLogTypes);
                // These two are appended after the base list, and the two removals below then
                // strip card-holder log types the base may contribute.
                res.Add(Logs.Enum.LogType.DEVICE_LOG_DEVICE_ENABLED);
                res.Add(Logs.Enum.LogType.LINK_OABP_DEVICE_STATUS);
                res.Remove(Logs.Enum.LogType.FIRST_CARD_TO_UKNOWN_CARDHOLDER_AND_COMMAND_DOOR);
                res.Remove(Logs.Enum.LogType.FIRST_CARD_TO_UKNOWN_CARDHOLDER);
                return res;
            }
        }
    }
}
