/*
 * Represents an access-controlled door on a Siemens panel. Each of the eight orders it offers maps
 * to one call on the parent Siemens object, which is looked up by ParentId. The log-type and state
 * lists extend the Door base lists, with the base locked state replaced by Blocked and Unblocked.
 * A helper pulses the accessGranted state through the Kernel singleton.
 */
using Logs.Enum;
using Calsavex.NIS.Common;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Xml.Serialization;
using Translation;
using Utilities;

namespace Calsavex.NIS.Common {
    [Serializable]
    public class SiemensDoor : Door, ISiemensElement {
        public bool isActiveElement { get; set; }

        /// <summary>
        /// Holds the calling thread for five seconds between raising and clearing accessGranted.
        /// The clear step runs only if the first SetState call and the sleep return normally.
        /// </summary>
        public void SetStateAccessGrantedFor5Sec() {
            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.accessGranted, true);
            Thread.Sleep(5000);
            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.accessGranted, false);
        }
        public SiemensDoor() { }
        public SiemensDoor(string name, long parentId, int doorNb) : base(name, parentId, doorNb) { }

        /// <summary>
        /// These orders and the switch in DoCommand must stay in step: an order listed here with no
        /// matching case does nothing.
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<Order> PossibleOrders { get { return new List<Order>() { new Order(OrderKind.inhibit), new Order(OrderKind.deInhibit), new Order(OrderKind.isolate), new Order(OrderKind.deIsolate), new Order(OrderKind.unblockTemp), new Order(OrderKind.unblockDoor), new Order(OrderKind.resetForce), new Order(OrderKind.blockDoor) }; } }
        /// <summary>
        /// Order names differ from the panel calls: unblockDoor unlocks, unblockTemp unlocks
        /// temporarily, resetForce returns the door to its normal state and blockDoor locks. A
        /// missing or non-Siemens parent leaves the order unhandled.
        /// </summary>
        internal override void DoCommand(Order order) {
            Siemens sie = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(ParentId) as Siemens;

            if (sie != null)
                switch (order.Kind) {
                    case OrderKind.inhibit:
                        sie.InhibitDoor(this);
                        break;
                    case OrderKind.deInhibit:
                        sie.DeInhibitDoor(this);
                        break;
                    case OrderKind.isolate:
                        sie.IsolateDoor(this);
                        break;
                    case OrderKind.deIsolate:
                        sie.DeIsolateDoor(this);
                        break;
                    case OrderKind.unblockDoor:
                        sie.UnlockDoor(this);
                        break;
                    case OrderKind.unblockTemp:
                        sie.UnlockTempDoor(this);
                        break;
                    case OrderKind.resetForce:
                        sie.SetDoorToNormalState(this);
                        break;
                    case OrderKind.blockDoor:
                        sie.LockDoor(this);
                        break;
                }
        }
        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes {
            get {
                // Door-specific log types come first; the base list is appended unchanged.
                List<LogType> l = new List<LogType>() { LogType.test_costrol_enters_armed_mode, LogType.open_circuit, LogType.door_forced_open, LogType.request_to_exit, LogType.mode_off_normal, LogType.door_held_open, LogType.access_granted, LogType.mode_toggle, LogType.mode_on_normal, LogType.access_denied, LogType.no_LogType };
                l.AddRange(base.PossibleLogTypes);
                return l;
            }
        }

        [XmlIgnore]
        public override IEnumerable<State> PossibleStates {
            get {
                // locked from the base list is removed below, and Blocked and Unblocked are listed
                // instead.
                List<State> l = new List<State>() { State.open, State.sabotage, State.dcsub, State.offline, State.Blocked, State.Unblocked, State.accessGranted };
                l.AddRange(base.PossibleStates);
                l.Remove(State.locked);
                return l;
            }
        }

    }
}
