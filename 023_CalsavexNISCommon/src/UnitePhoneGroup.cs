/*
 * Represents a group of phones behind a UniteServer. It offers a single SendMessage order
 * addressed by the group's PhoneNumber and passes such orders to the parent server according to
 * their message type. It adds no states of its own. Its handlers for alarms, availability, log
 * status, response status and user data have empty bodies, so incoming messages for a group change
 * no state and write no log.
 */
using NorroTor.Interfaces;
using CalreVan;
using CalreVan.OAXMLMessages;
using CalreVan.Response;
using Logs.Enum;
using System;
using System.Collections.Generic;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class UnitePhoneGroup : SystemElem, IUniteElement, IPhoneDevice
    {
        public String PhoneNumber { get; set; }
        public UnitePhoneGroup() : base() { }
        public UnitePhoneGroup(string name, long parent) : base(name, parent) { }
        /// <summary>
        /// Base log types come first, then the group's own; the list is rebuilt on every read.
        /// </summary>
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                var res = new List<LogType>();
                res.AddRange(base.PossibleLogTypes);
                res.Add(LogType.noUniteConnection);
                res.Add(LogType.noConnection);
                res.Add(LogType.uniteAlarm);
                res.Add(LogType.uniteMessageConfirmed);
                res.Add(LogType.Service);
                res.Add(LogType.Guard);
                res.Add(LogType.Not_assigned);
                res.Add(LogType.damage);
                res.Add(LogType.stopAudio);
                res.Add(LogType.phoneOff);
                res.Add(LogType.Sos);
                res.Add(LogType.startAudio);
                res.Add(LogType.Health_Care_Provider);
                res.Add(LogType.broken);
                res.Add(LogType.Guard_Patrol);
                res.Add(LogType.Tour_Guide);
                res.Add(LogType.Doctor);
                res.Add(LogType.Nurse);
                res.Add(LogType.Technician);
                return res;
            }
        }

        public override IEnumerable<State> PossibleStates
        {
            get
            {
                // Returns a new list that holds only the base states.
                List<State> res = new List<State>();
                res.AddRange(base.PossibleStates);

                return res;
            }
        }
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                // As in UnitePhone, PhoneNumber goes through Convert.ToInt32: null yields 0, and
                // non-numeric or overly large text throws when the orders are read.
                return new List<Order>()
                {
                    new UniteSendBaseMessageOrder (OrderKind.SendMessage,Convert.ToInt32(this.PhoneNumber))
                };
            }
        }
        /// <summary>
        /// Dispatch requires the direct parent to be a UniteServer. NormalMessage,
        /// InteractiveMessage and MessageWithConfirmation each go to the matching server call, and
        /// any other type is dropped.
        /// </summary>
        private void SendMessage(UniteSendBaseMessageOrder order)
        {

            var par = AppObjects.Instance.GetAppObjectById(this.ParentId);
            if (par != null)
            {
                var server = par as UniteServer;
                if (server != null)
                {
                    if (order.MessageType == UniteMessages.NormalMessage)
                    {
                        server.SendNormalMessage(order);
                    }
                    else if (order.MessageType == UniteMessages.InteractiveMessage)
                    {
                        server.SendInteractiveMessage(order);
                    }
                    else if (order.MessageType == UniteMessages.MessageWithConfirmation)
                    {
                        server.SendMessageWithRequest(order);
                    }
                }
            }
        }
        /// <summary>
        /// Выполняет команду, посланную на объект
        /// </summary>
        /// <param name="order"></param>
        internal override void DoCommand(Order order)
        {
            // Only SendMessage orders are acted on; a null order and other kinds are ignored.
            if (order != null && order.Kind == OrderKind.SendMessage)
            {
                SendMessage(order as UniteSendBaseMessageOrder);
            }

        }
        #region внешние вызовы
        public void SetAlarmState(Alarm a, DateTime dt, bool hasError)
        {

        }
        public void OnAvailabilityResponse(AvailabilityResponse resp, DateTime dt, bool hasError)
        {
        }
        public void SetLogStatus(StatusLog s, OAPMessageAction requestAction, DateTime dt, bool hasError)
        {

        }
        public void SetResponseStatus(ResponseStatus r, OAPMessageAction requestAction, DateTime dt, bool hasError)
        {

        }
        public void SetUserDataMessage(UserData userdata, DateTime dt, bool hasError)
        {

        }
        public void OnAvailabilityStatus(AvailabilityStatus resp, DateTime dt, bool hasError)
        {
        }
        #endregion
    }
}
