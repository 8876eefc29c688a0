/*
 * Describes a door identified by its number, with the states and log types it adds. It accepts
 * unlock and lock orders, which DoCommand forwards to the access-control device above it.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Logs.Enum;
using Calsavex.NIS.Common.Essential.EF_XmlToDb;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Класс, описывающий данные для двери.
    /// Наследуется от класса SystemElem.
    /// Имеет 1 поле:
    /// DoorNb: номер двери.
    /// </summary>
    [System.Serializable]
    public class Door : SystemElem
    {
        public Door()
            : base()
        {
        }
        public Door(string name, long parentId, int doorNb)
            : base(name, parentId)
        {
            DoorNb = doorNb;
        }
        /// <summary>
        /// Both card-reader flags are false here and can be overridden by subclasses.
        /// </summary>
        public virtual bool HasCardReaders { get { return false; } }
        public virtual bool HasCardReadersWithCardInformation { get { return false; } }
        public int DoorNb { get; set; }

        #region PropertiesOverride

        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                List<State> states = new List<State>() { State.alarm, State.closed, State.locked, State.openToLong, State.openByExitButton };
                states.AddRange(base.PossibleStates);
                return states;
            }
        }

        [XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                // Unlike the state and log type lists, this one replaces the base orders instead
                // of extending them, so a door offers only unlock and lock.
                List<Order> commands = new List<Order>() { new Order(OrderKind.unlock), new Order(OrderKind.lockdoor) };
                return commands;
            }
        }

        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                List<LogType> logTypes = new List<LogType>() { LogType._0x37, LogType._0x38 };
                logTypes.AddRange(base.PossibleLogTypes);
                return logTypes;
            }
        }
        #endregion


        #region IsTheSame
        public override bool IsTheSame(AppObject objectToCompare)
        {
            // Doors match on DoorNb alone; the parent and name are not compared.
            if (objectToCompare is Door && (objectToCompare as Door).DoorNb == this.DoorNb)
            {
                return true;
            }
            return false;
        }

        #endregion
        /// <summary>
        /// Функция с выполнением заказа для двери: разблокировать или заблокировать.
        /// Заказ передается родительскому прибору контроля доступа.
        /// </summary>
        internal override void DoCommand(Order order)
        {     
            AppObject parentDevice = null;
            
            // For an IKantechRestElement door, the parent chain is walked upward until an
            // IAccessControl device is reached, reading ParentId through IKantechRestElement at
            // each step. Any other door uses its direct parent.
            if (this is IKantechRestElement)
            {
                parentDevice = Manager.LoadFromManager<AppObjects>().GetAppObjectById(this.ParentId);
                while (!(parentDevice is IAccessControl))
                    parentDevice = Manager.LoadFromManager<AppObjects>().GetAppObjectById((parentDevice as IKantechRestElement).ParentId);

            }
            else
                parentDevice = Manager.LoadFromManager<AppObjects>().GetAppObjectById(this.ParentId);

            // When no access-control parent was found, the order is dropped, and order kinds other
            // than unlock and lockdoor are ignored. The door passes its DoorNb so the controller
            // acts on the right door.
            if (parentDevice is IAccessControl)
            {
                switch (order.Kind)
                {
                    case OrderKind.unlock:
                        (parentDevice as IAccessControl).UnlockDoor(this.DoorNb);
                        break;
                    case OrderKind.lockdoor:
                        (parentDevice as IAccessControl).LockDoor(this.DoorNb);
                        break;
                }
            }
        }

    }
}
