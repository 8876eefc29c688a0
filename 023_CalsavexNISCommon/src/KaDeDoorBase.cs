/*
 * A door linked by id to a KaDe controller. It adds exit-button and door log types, states and
 * orders to those of the base Door, and turns operator orders into calls on that controller.
 * ContId, which is also exposed as LogicalParentID, is resolved to the controller only when a
 * command runs. An access-granted or exit-button activation also starts a background reset of the
 * exit-button state five seconds later, which goes through the Kernel singleton.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Logs.Enum;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Vrata base
    /// </summary>
    [Serializable]
    public class KaDeDoorBase : Door, ILogicalChild
    {
        /// <summary>
        /// Controler id
        /// </summary>
        public long ContId { get; set; }


        /// <summary>
        /// Vrata base
        /// </summary>
        public KaDeDoorBase()
        {
        }

        /// <summary>
        /// KaDe kontrolera vrata
        /// </summary>
        /// <param name="name"></param>
        /// <param name="doorNb"> </param>
        /// <param name="contId"> Id Kontrolera </param>
        /// <param name="parentId"> </param>
        public KaDeDoorBase(string name, int doorNb, long contId, long parentId)
            : base(name, parentId, doorNb)
        {
            ContId = contId;
        }

        /// <summary>
        /// Set state
        /// </summary>
        /// <param name="state"> </param>
        /// <param name="val"> </param>
        /// <returns> </returns>
        public override bool SetState(State state, int val)
        {
            // Only these two momentary-open states trigger the delayed reset, and only when
            // Tools.IntToBool treats the value as true; every other call goes straight to the
            // base.
            if ((state == State.accessGranted || state == State.openByExitButton))
            {
                if (Tools.IntToBool(val))
                {
                    // The reset runs on the thread pool, so SetState returns at once. Each
                    // activation starts its own timer, so two activations two seconds apart
                    // produce two resets.
                    System.Threading.Tasks.Task.Run(new Action(ReturnAfter5Sec));
                }
            }
            // The base state change runs whether or not a reset was queued; the reset arrives
            // later through Kernel.SetState.
            return base.SetState(state, val);
        }

        /// <summary>
        /// Vrača stanje observerja po 5 sekundah
        /// </summary>
        public virtual void ReturnAfter5Sec()
        {
            System.Threading.Thread.Sleep(5000);
            // The reset always clears openByExitButton, even when the activation that started it
            // was accessGranted.
            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.openByExitButton, false);
        }

        /// <summary>
        /// Moguće naredbe
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                // unlockTemp carries a numeric parameter, but DoCommand ignores that value and
                // passes only the door number.
                return new List<Order> { new Order(OrderKind.unlock), new Order(OrderKind.block), new NumericOrder(OrderKind.unlockTemp, 1, 255, 10), new Order(OrderKind.resetForce) };
            }
        }

        /// <summary>
        /// Has card reader
        /// </summary>
        public override bool HasCardReaders
        {
            get { return true; }
        }


        /// <summary>
        /// Do Cmmand
        /// </summary>
        /// <param name="order"> </param>
        internal override void DoCommand(Order order)
        {

            // The controller is looked up on every command. If the id is unknown or the object is
            // not a KaDeControlerBase, the cast yields null and the order is dropped silently.
            var cont = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(ContId) as KaDeControlerBase;
            if (cont != null)
                switch (order.Kind)
                {
                    // bypass and unbypass are accepted but do nothing, as do any kinds not listed
                    // here.
                    case OrderKind.bypass:
                    case OrderKind.unbypass:
                        break;
                    case OrderKind.unlock:
                        // The controller addresses its doors by DoorNb, so DoorNb must match the
                        // door's number on that controller.
                        cont.ForceUnlock(DoorNb);
                        break;
                    case OrderKind.block:
                        cont.ForceLock(DoorNb);
                        break;
                    case OrderKind.unlockTemp:
                        {
                            cont.UnlockTemp(DoorNb);
                            break;
                        }
                    case OrderKind.resetForce:
                        {
                            cont.ResetToNormal(DoorNb);
                            break;
                        }
                }
        }

        /// <summary>
        /// Moguči log tipovi
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                // Door-specific log types come first, then the base ones; duplicates are not
                // removed.
                var list = new List<LogType> { LogType.doorOpen, LogType.doorOpenned, LogType.doorClosed };
                list.AddRange(base.PossibleLogTypes);
                return list;
            }
        }

        /// <summary>
        /// Moguća stanja
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                var list = new List<State>() { State.openByExitButton };
                list.AddRange(base.PossibleStates);
                return list;
            }
        }
        #region ILogicalChild

        /// <summary>
        /// Host id
        /// </summary>
        public long LogicalParentID
        {
            // This property shares its storage with ContId, so setting either one moves the door
            // to another controller.
            get { return ContId; }
            set { ContId = value; }
        }

        /// <summary>
        /// Host type
        /// </summary>
        public Type TypeofParent
        {
            get { return typeof(KaDeControlerBase); }
        }

        #endregion
    }
}
