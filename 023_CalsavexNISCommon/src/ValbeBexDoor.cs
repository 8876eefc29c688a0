/*
 * Models a door on a ValbeBex controller: default hardware settings, the orders and log types it
 * supports, and how it pushes its settings to the controller. Orders arrive in DoCommand and are
 * routed to the controller's manager, which is looked up in AppObjects by ContID. SendSettings
 * instead goes through ValbeBexAppObjectsManager, and the door marks itself dirty or clean by the
 * outcome and logs a configuration-changed entry either way. Setting accessGranted or
 * openByExitButton to true starts a background task that clears both states 5 seconds later. Week
 * schedule ids are resolved through the kernel into arrays for the controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Logs.Enum;
using Calsavex.NIS.Common.Entities;
using Calsavex.NIS.Common.HolidaySchedules;
using Calsavex.NIS.Common.Repositories;
using Calsavex.NIS.Common.WeekSchedules;
using ZENRIREN.Core.Entities;
using ZENRIREN.Entities;
using ZENRIREN.Entities.Enums;
using Kernel = Calsavex.NIS.Common.Kernel;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// A door driven by a ValbeBex controller, which it finds through ContID.
    /// </summary>
    [Serializable]
    public class ValbeBexDoor : Door, ZENRIREN.Entities.IValbeBexSettableDoor, IUndeletableElement, Entities.IAccessDoor
    {
        /// <summary>
        /// Starts true, so a new or deserialised door counts as unsent until a SETUP call succeeds.
        /// </summary>
        private bool _isDirty = true;
        public ValbeBexDoor()
        {
        }

        /// <summary>
        /// Gives a new door 5 for the open timeout, 3 for the lock delay, schedule id 301 for both
        /// schedules, and NO contacts. The lock relay number copies Nb, which reads DoorNb after
        /// the base constructor has run.
        /// </summary>
        public ValbeBexDoor(string name, long contId, long parentid, int nb)
            : base(name, parentid, nb)
        {
            ContID = contId;
            DoorOpenTimeout = 5;
            DoorLockDelay = 3;
            NormalOpenAccessScheduleId = 301;
            ExitButtonAccessScheduleId = 301;
            DoorLockRelayNb = Nb;
            ButtonType = NO_NC.NO;
            MagnetType = NO_NC.NO;
        }

        [IgnorePropertyOnComparasion]
        public long ContID { get; set; }
        [IgnorePropertyOnComparasion]
        public int Nb
        {
            // Assignments are discarded. The number always comes from DoorNb, so Nb cannot drift
            // from the base door number.
            get { return DoorNb; }
            set { }
        }

        /// <summary>
        /// Orders are dropped silently when ContID does not resolve to a ValbeBexControllerBase.
        /// </summary>
        internal override void DoCommand(Order order)
        {
            var controller = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(ContID) as ValbeBexControllerBase;
            if (controller != null)
            {
                // unlock and unlockTemp first pass the order to controller.Execute and then act
                // through the manager. block and resetForce use only the manager. Any other kind
                // is ignored.
                switch (order.Kind)
                {
                    case OrderKind.unlock:
                        controller.Execute(this, order);
                        controller.ControllerManager.ForceUnlockDoor(this);
                        break;

                    case OrderKind.block:
                        controller.ControllerManager.ForceLockDoor(this);
                        break;

                    case OrderKind.unlockTemp:
                        controller.Execute(this, order);
                        controller.ControllerManager.UnlockTempDoor(this);
                        break;
                    case OrderKind.resetForce:
                        controller.ControllerManager.ResetToNormalDoor(this);
                        break;
                    // Still needs the AppObjects lookup to succeed, even though SendSettings then
                    // resolves the controller again by its own route.
                    case OrderKind.sendSettings:
                        SendSettings();
                        break;
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// The reset task is started before base.SetState records the new state. Each true value
        /// starts its own task: two grants 3 s apart trigger clears at 5 s and at 8 s after the
        /// first.
        /// </summary>
        public override bool SetState(State state, int val)
        {
            if (state == State.accessGranted || state == State.openByExitButton)
            {
                if (val.IntToBool())
                {
                    Task.Run(ReturnAfter5Sec);
                }

            }
            return base.SetState(state, val);
        }
        /// <summary>
        /// Blocks a thread-pool thread for 5000 ms, then clears openByExitButton and accessGranted,
        /// whichever of the two started it.
        /// </summary>
        public virtual void ReturnAfter5Sec()
        {
            Thread.Sleep(5000);
            // Both states are cleared whichever one was set, so one exit-button opening also ends
            // a pending accessGranted.
            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.openByExitButton, false);
            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.accessGranted, false);
        }


        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                // A fresh list is built on each read, so callers can change it without affecting
                // other callers.
                return new List<Order>()
                           {
                               new Order(OrderKind.sendSettings),
                               new Order(OrderKind.unlock),
                               new Order(OrderKind.block),
                               new NumericOrder(OrderKind.unlockTemp, 1, 255, 10),
                               new Order(OrderKind.resetForce)
                           };
            }
        }
        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                // The door-specific types come first, followed by every type the base class
                // reports.
                var logs = new List<LogType>()
                               {
                                   LogType.AccessGranted,
                                   LogType.noOutputConfiguration,
                                   LogType.doorForcedOpen,
                                   LogType.doorConfigurationChanged,
                                   ConstantHelper.ACCESSDENYEDLOG,
                                   LogType.DOOROPENEDPERSERVER,
                                   LogType.NotResponding,

                               };
                logs.AddRange(base.PossibleLogTypes);
                return logs;
            }
        }

        #region IValbeBexSettableDoor Members

        public DOOR_OPEN_MODE OpenMode { get; set; }
        public int DoorLockRelayNb { get; set; }
        public NO_NC ButtonType { get; set; }
        public NO_NC MagnetType { get; set; }
        public int DoorLockDelay { get; set; }
        public int DoorOpenTimeout { get; set; }
        public long NormalOpenAccessScheduleId { get; set; }
        public long ExitButtonAccessScheduleId { get; set; }
        public bool InterlockGroup1 { get; set; }
        public bool InterlockGroup2 { get; set; }
        public bool IsDirty
        {
            get { return _isDirty; }
            set { _isDirty = value; }
        }

        #endregion

        public override IEnumerable<List<State>> GetPossiblePairState()
        {
            foreach (var pairs in base.GetPossiblePairState())
            {
                yield return pairs;
            }

            // Adds one extra combination after every pair the base class yields.
            yield return new List<State>() { State.connected, State.locked, State.closed };
        }

        public override int CompareTo(object obj)
        {
            return base.CompareTo(obj);
        }

        public void SetConnected()
        {
            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.connected, true);
        }

        public void SetDisconnected()
        {
            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.connected, false);
        }

        #region IValbeBexSettableElement Members

        /// <summary>
        /// Resolves the controller again on each access, so SendSettings performs two lookups.
        /// </summary>
        [IgnorePropertyOnComparasion]
        [XmlIgnore]
        private IValbeBexSettableController Controller
        {
            get
            {
                return ValbeBexAppObjectsManager.GetControllerWhereId(ContID);
            }
        }

        public int[] GetExitButtonWeekSchedule()
        {
            // Takes the first ValbeBex week token in the composite for the exit-button schedule.
            return GetWeekScheduleComposite(ExitButtonAccessScheduleId).WeekSchedules.OfType<IValbeBexWeekScheduleToken>().FirstOrDefault().ConvertToArray();
        }

        public int[] GetDoorOpenModeSchedule()
        {
            // First throws when the schedule has no IValbeBexWeekScheduleToken.
            return GetWeekScheduleComposite(NormalOpenAccessScheduleId).WeekSchedules.OfType<IValbeBexWeekScheduleToken>().First().ConvertToArray();
        }

        private CompositeWeekSchedule GetWeekScheduleComposite(long id)
        {
            return SingletonBase<Kernel, Kernel.KernelFactory>.Instance.Torlaren.WeekSchedules.Get(id);
        }

        /// <summary>
        /// When no controller resolves, neither IsDirty nor the log changes. Otherwise a failed
        /// SETUP leaves the door dirty, and the log entry records DENIED instead of GRANTED.
        /// </summary>
        public void SendSettings()
        {
            if (Controller != null)
            {
                var res = Controller.ControllerManager.SETUP(this);
                if (res)
                {
                    IsDirty = false;
                    Add(GetConfChangedLog(res));
                }
                else
                {
                    IsDirty = true;
                    Add(GetConfChangedLog(res));
                }
            }
        }

        /// <summary>
        /// The status is the only part that varies with the SETUP result. The text is the
        /// translated message with a trailing space.
        /// </summary>
        private DeviceLog GetConfChangedLog(bool status)
        {
            return new DeviceLog(ConstantHelper.DEVICE_CONFIGURATIONCHANGED, this, Name,
                                 Translation.dictionary.Instance["DoorConfigurationHasBeenChanged"] + " ", DateTime.Now,
                                 status ? LogStatus.GRANTED : LogStatus.DENIED, true);
        }

        private void Add(DeviceLog log)
        {
            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(log);
        }
        /// <summary>
        /// Sends elem, cast to a settable door, but updates this door's IsDirty and logs against
        /// this door.
        /// </summary>
        public void SendSettings(IValbeBexSettableElement elem)
        {
            if (Controller != null)
            {
                IValbeBexSettableDoor pd = elem as IValbeBexSettableDoor;
                var res = Controller.ControllerManager.SETUP(pd);
                if (res)
                {
                    IsDirty = false;
                    Add(GetConfChangedLog(res));
                }
                else
                {
                    IsDirty = true;
                    Add(GetConfChangedLog(res));
                }
            }
        }
        #endregion
    }
}
