/*
 * Describes a door that starts closed and lists its states, log types and four control orders.
 * Doors are matched only by DoorExternalId. DoCommand walks from the door to its parent
 * AssaController and then to that controller's parent AssaServer, through the AppObjects
 * singleton, and hands the order to that server.
 */
using Logs.Enum;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class AssaDoor : Door, IHasChildrenToChangeParentId
    {
        [NonSerialized]
        private IEnumerable<AssaInput> _inputs;
        [NonSerialized]
        private IEnumerable<AssaOutput> _outputs;
        [NonSerialized]
        private IEnumerable<AssaReader> _readers;
        [NonSerialized]
        private AssaServer _server;

        /// <summary>
        /// Every new door starts in the closed state, with empty reader, input and output
        /// collections.
        /// </summary>
        public AssaDoor()
        {
            _readers = Enumerable.Empty<AssaReader>();
            _inputs = Enumerable.Empty<AssaInput>();
            _outputs = Enumerable.Empty<AssaOutput>();
            SetState(State.closed, 1);
        }

        public bool DisableBreachAlarm { get; set; }

        /// <summary>
        /// alarm is removed after the base states are appended, so it is dropped even when the base
        /// lists it. List.Remove takes out only its first occurrence.
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                var result = new List<State>
                {
                    State.sabotage,
                    State.damage,
                    State.ForcedOpen
                };
                result.AddRange(base.PossibleStates);
                result.Remove(State.alarm);
                return result;
            }
        }

        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                var result = new List<LogType>
                {
                    LogType.lineProblem,
                    LogType.denied,
                    LogType.deniedCard,
                    LogType.deniedCardNotExisting,
                    LogType.accessGranted,
                    LogType.AccessGrantedToCoat,
                    LogType.notValidByIntervalTime,
                    LogType.documentEvent,
                    LogType.alert,
                    LogType.breachAlarm,
                    LogType.communicationLost,
                    LogType.communicationEstablished,
                    LogType.doorOpen,
                    LogType.illegalOpening,
                    LogType.doorHeldOpen,
                    LogType.passExitAllowed,
                    LogType.passExit,
                    LogType.accessAllowedWithoutCard
                };
                result.AddRange(base.PossibleLogTypes);
                return result;
            }
        }

        /// <summary>
        /// Returns a new list on each call and does not include any base orders. These four kinds
        /// are exactly the ones DoCommand dispatches.
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                return new List<Order>
                {
                    new Order(OrderKind.unlock),
                    new Order(OrderKind.lockdoor),
                    new Order(OrderKind.unlockTemp),
                    new Order(OrderKind.returnToSchedule)
                };
            }
        }

        public string DoorExternalId { get; set; }
        public long DacId { get; set; }
        public long DoorId { get; set; }
        public string Description { get; set; }
        internal IEnumerable<AssaOutput> Outputs { get { return _outputs; } }
        internal IEnumerable<AssaInput> Inputs { get { return _inputs; } }
        internal IEnumerable<AssaReader> Readers { get { return _readers; } }
        internal AssaServer Server { get { return _server; } set { _server = value; } }
        /// <summary>
        /// Reports card readers unconditionally, whatever the Readers collection holds.
        /// </summary>
        public override bool HasCardReaders { get { return true; } }

        /// <summary>
        /// A null or empty DoorExternalId on either side gives false, even when a door is compared
        /// with itself.
        /// </summary>
        public override bool IsTheSame(AppObject other)
        {
            if (other is AssaDoor)
            {
                var otherAD = ((AssaDoor)other);
                if (string.IsNullOrEmpty(otherAD.DoorExternalId) || string.IsNullOrEmpty(this.DoorExternalId))
                    return false;
                else
                    return otherAD.DoorExternalId == this.DoorExternalId;
            }
            return false;
        }

        /// <summary>
        /// Copies Name, DisableBreachAlarm, DoorExternalId and ParentId only. DacId, DoorId and
        /// Description stay as they are.
        /// </summary>
        internal override void CopyPropFromObject(AppObject device)
        {
            if (device is AssaDoor)
            {
                var door = (AssaDoor)device;
                this.Name = door.Name;
                this.DisableBreachAlarm = door.DisableBreachAlarm;
                this.DoorExternalId = door.DoorExternalId;
                this.ParentId = door.ParentId;
            }
        }
        
        internal void Disconnect()
        {
        }

        /// <summary>
        /// The door's ParentId must resolve to an AssaController, and that controller's ParentId
        /// must resolve to an AssaServer. If either lookup fails or has another type, nothing
        /// happens, and order kinds other than the four listed are ignored.
        /// </summary>
        internal override void DoCommand(Order order)
        {
            var ac = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(ParentId) as AssaController;
            if (ac != null)
            {
                var server = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(ac.ParentId) as AssaServer;
                if (server != null)
                {
                    switch (order.Kind)
                    {
                        case OrderKind.unlock:
                            server.UnlockDoor(this);
                            break;
                        case OrderKind.lockdoor:
                            server.LockDoor(this);
                            break;
                        case OrderKind.unlockTemp:
                            server.UnlockDoorTemporarily(this);
                            break;
                        case OrderKind.returnToSchedule:
                            server.ResetDoor(this);
                            break;
                    }
                }
            }
        }
    }
}
